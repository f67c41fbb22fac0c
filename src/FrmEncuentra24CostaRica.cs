/*
 * A Windows Forms tool window that runs an embedded browser against one category of a site,
 * collects results, and can log, export and save them. The constructor fills in the tool's
 * identifiers and URLs and builds the controls. It then passes the account and menu object to a
 * member that is found at runtime through a cached dynamic call site. Most button, menu and
 * browser events start async state machines. Start and stop are switched by Session.IsProcessing.
 * SetupBrowser builds the browser from the session folder and the category URL, and Stop takes the
 * pieces down again.
 */
namespace Obsalin
{
    using AngleSharp.Dom;
    using AngleSharp.Html.Parser;
    using Microsoft.CSharp.RuntimeBinder;
    using Newtonsoft.Json;
    using Sunny.UI;
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using System.Runtime.CompilerServices;
    using System.Runtime.InteropServices;
    using System.Threading.Tasks;
    using System.Windows.Forms;
    using WebView2.DevTools.Dom;
    using Z.ExtensionMethods;

    [ComVisible(true)]
    [ClassInterface(ClassInterfaceType.AutoDual)]
    public partial class FrmEncuentra24CostaRica : FrmWithCallBack
    {
        /// <summary>
        /// Fields are set before InitializeComponent, so any designer code that reads them sees the
        /// final values.
        /// </summary>
        public FrmEncuentra24CostaRica(Account account, object frmMenu)
        {
            ToolId = 240;
            ToolCode = Module1.SERT("\u0375\u0378\u0377\u0378\u0378", 1314744679);
            ToolName = Module1.SERT("ⱔⱐⱓⱏⱕ", 1296093999);
            UrlUtama = Module1.SERT("ἮἲἲἶἵὼὩὩἱἱἱὨἣἨἥἳἣἨἲἴἧὴὲὨἥἩἫὩἥἩἵἲἧὫἴἯἥἧὫἣἵὩἥἪἧἵἯἠἯἥἧἢἩἵ", 1583226694);
            BaseUrl = Module1.SERT("꧵ꧩꧩꧭꧮꦧꦲꦲꧪꧪꧪ꦳꧸꧳ꧾꧨ꧸꧳ꧩꧯꧼꦯꦩ꦳ꧾ꧲꧰ꦲꧾ꧲ꧮꧩꧼꦰꧯ꧴ꧾꧼꦰ꧸ꧮ", 1652861341);
            CountNewMessage = 0;
            IsLastSessionNotCompleted = false;
            // Both timers are created disabled. Neither one fires until it is enabled or started:
            // the settings timer would run every 30 seconds and the database timer every 3
            // seconds.
            timerSaveSetting = new System.Timers.Timer();
            timerSaveSetting.Interval = 30000.0;
            timerSaveSetting.Enabled = false;
            timerSaveToDb = new System.Timers.Timer();
            timerSaveToDb.Interval = 3000.0;
            timerSaveToDb.Enabled = false;
            InitializeComponent();
            // The call site is built once, on first construction, and kept in a static field.
            // Every later instance reuses the same binding.
            if (FormAccountSites.FormAccountSite == null)
            {
                // Entry 0 is the receiver and entry 1 the Account, both bound by compile-time
                // type. Entry 2, frmMenu, has no flags, so its runtime type decides overload
                // resolution.
                var array = new CSharpArgumentInfo[3];
                array[0] = CSharpArgumentInfo.Create(CSharpArgumentInfoFlags.UseCompileTimeType, null);
                array[1] = CSharpArgumentInfo.Create(CSharpArgumentInfoFlags.UseCompileTimeType, null);
                array[2] = CSharpArgumentInfo.Create(CSharpArgumentInfoFlags.None, null);
                // InvokeSimpleName binds the name as an unqualified call made from inside this
                // class, and ResultDiscarded drops any return value.
                FormAccountSites.FormAccountSite = CallSite<Action<CallSite, FrmEncuentra24CostaRica, Account, object>>.Create(Binder.InvokeMember(CSharpBinderFlags.InvokeSimpleName | CSharpBinderFlags.ResultDiscarded, Module1.SERT("ᝪᝯᝣ᝘᝶᝹ᝬ᝶᝱", 491220868), null, typeof(FrmEncuentra24CostaRica), array));
            }
            // The actual binding happens on this first invocation. If no member fits, the runtime
            // binder throws a RuntimeBinderException out of the constructor.
            FormAccountSites.FormAccountSite.Target(FormAccountSites.FormAccountSite, this, account, frmMenu);
        }

        /// <summary>
        /// This one button toggles: it starts scraping when idle, and otherwise stops and writes a
        /// log entry marked as a user stop.
        /// </summary>
        private void BtnProses_Click(object sender, EventArgs e)
        {
            if (!Session.IsProcessing)
            {
                StartScrape();
                return;
            }
            StopScrape();
            AddLog(BaseConfig<FormTranslations>.Current.StopByUser, Module1.SERT("튊튭튥튬", 641127107), true);
        }

        private void BtnContinue_Click(object sender, EventArgs e)
        {
            Invoke(new Action(ApplyResumeState));
        }

        /// <summary>
        /// The handler only builds and starts the state machine, which begins at State -1 and runs
        /// synchronously up to its first await. The click handler then returns, and any exception
        /// after that point surfaces through the void builder rather than here.
        /// </summary>
        private void BtnAddList_Click(object sender, EventArgs e)
        {
            var stateMachine = new AddListStateMachine();
            stateMachine.Builder = AsyncVoidMethodBuilder.Create();
            stateMachine.Owner = this;
            stateMachine.sender = sender;
            stateMachine.e = e;
            stateMachine.State = -1;
            stateMachine.Builder.Start(ref stateMachine);
        }

        private void BtnRefreshList_Click(object sender, EventArgs e)
        {
            var stateMachine = new RefreshDataListStateMachine();
            stateMachine.Builder = AsyncVoidMethodBuilder.Create();
            stateMachine.Owner = this;
            stateMachine.sender = sender;
            stateMachine.e = e;
            stateMachine.State = -1;
            stateMachine.Builder.Start(ref stateMachine);
        }

        private void BtnExportToExcel_Click(object sender, EventArgs e)
        {
            Result.ExportData(Module1.SERT("\u0379\u0372\u0370\u0379\u0376", 1070733084));
        }

        private void BtnActions_Click(object sender, EventArgs e)
        {
            // The context menu opens directly under the button, lined up with its left edge: x is
            // 0 and y is the button height.
            BtnActions.ShowContextMenuStrip(MnActions, 0, BtnActions.Height);
        }

        private void BtnOtherOptions_Click(object sender, EventArgs e)
        {
            var stateMachine = new OtherOptionsStateMachine();
            stateMachine.Builder = AsyncVoidMethodBuilder.Create();
            stateMachine.Owner = this;
            stateMachine.sender = sender;
            stateMachine.e = e;
            stateMachine.State = -1;
            stateMachine.Builder.Start(ref stateMachine);
        }

        private void MnClearCache_Click(object sender, EventArgs e)
        {
            var stateMachine = new ClearCacheStateMachine();
            stateMachine.Builder = AsyncVoidMethodBuilder.Create();
            stateMachine.Owner = this;
            stateMachine.sender = sender;
            stateMachine.e = e;
            stateMachine.State = -1;
            stateMachine.Builder.Start(ref stateMachine);
        }

        private void MnTest_Click(object sender, EventArgs e)
        {
        }

        private void Category_SelectedIndexChanged(object sender, EventArgs e)
        {
            var stateMachine = new CategoryChangeStateMachine();
            stateMachine.Builder = AsyncVoidMethodBuilder.Create();
            stateMachine.Owner = this;
            stateMachine.sender = sender;
            stateMachine.e = e;
            stateMachine.State = -1;
            stateMachine.Builder.Start(ref stateMachine);
        }

        private void LimitResults_KeyDown(object sender, KeyEventArgs e)
        {
            // Pressing Enter in the limit box behaves like a click on the process button, so it
            // stops a run that is already in progress.
            if (e.KeyCode == Keys.Enter)
            {
                e.Handled = true;
                BtnProses_Click(this, e);
            }
        }

        private void LimitResults_TextChanged(object sender, EventArgs e)
        {
            // Empty or non-numeric text leaves the previous TargetLimit unchanged. If IsNumber
            // accepts digits above 2147483647, Convert.ToInt32 throws OverflowException.
            if (!string.IsNullOrEmpty(LimitResults.Text) && StringHelper.IsNumber(LimitResults.Text))
            {
                Session.TargetLimit = Convert.ToInt32(LimitResults.Text);
            }
        }

        private void IsDebug_CheckedChanged(object sender, EventArgs e)
        {
            // The session flag is always updated, while the browser config is only updated once a
            // browser exists. Before that, SetupBrowser reads the checkbox directly.
            Session.IsDebug = IsDebug.Checked;
            if (Browser != null)
            {
                Browser.Cfg.IsDebug = IsDebug.Checked;
            }
        }

        private void IsLoadImages_CheckedChanged(object sender, EventArgs e)
        {
            // This setting is not stored in the session, so before the browser exists only the
            // checkbox holds it.
            if (Browser != null)
            {
                Browser.Cfg.IsAllowImages = IsLoadImages.Checked;
            }
        }

        private void TimerWaiting_Tick(object sender, EventArgs e)
        {
            Invoke(new Action(HideWaitingIndicator));
        }

        private void OnBrowserInitiated()
        {
            try
            {
                // Any exception from the marshalled call is swallowed, including the case where
                // the form's handle is already gone.
                Invoke(new Action(ApplyFilterUrls));
            }
            catch
            {
            }
        }

        private void OnBrowserReady()
        {
            var stateMachine = new BrowserReadyStateMachine();
            stateMachine.Builder = AsyncVoidMethodBuilder.Create();
            stateMachine.Owner = this;
            stateMachine.State = -1;
            stateMachine.Builder.Start(ref stateMachine);
        }

        private void OnDriverInitiated()
        {
            var stateMachine = new DriverInitiatedStateMachine();
            stateMachine.Builder = AsyncVoidMethodBuilder.Create();
            stateMachine.Owner = this;
            stateMachine.State = -1;
            stateMachine.Builder.Start(ref stateMachine);
        }

        private void OnResponseFiltered(object sender, ObsalinEventArgs e)
        {
        }

        private void OnResultOpenUrl(object sender, string e)
        {
            // A string that is not an absolute URI makes the Uri constructor throw, and the
            // browser must already be set up.
            Browser.WebView.Source = new Uri(e);
        }

        private void OnTimerSaveToDb(object source, EventArgs e)
        {
            // The timer is stopped while saving so that ticks do not overlap, and the finally
            // block restarts it even if the save throws. SaveToMyObsaLin returns at its first
            // await, so the pause only covers the work before that point.
            try
            {
                try
                {
                    timerSaveToDb.Stop();
                    SaveToMyObsaLin();
                }
                catch
                {
                }
            }
            finally
            {
                timerSaveToDb.Start();
            }
        }

        private void SetupBrowser()
        {
            // currentCount records which stage was reached: 1 is building the config, 2 is wiring
            // events, and 3 is adding the view. The error log reports this number.
            int currentCount = 0;
            try
            {
                currentCount = 1;
                // The session folder is App.PathSessions followed by Account.Code and Account.Id,
                // joined and ended by two constant separators. This gives each account its own
                // folder.
                string text = string.Concat(new string[]
                {
                    App.PathSessions,
                    Account.Code,
                    Module1.SERT("滑", 890662652),
                    Account.Id,
                    Module1.SERT("ⴔ", 1061694792)
                });
                // The opening URL is BaseUrl, a constant, and the id looked up for the currently
                // selected category.
                string categoryId = GetCategoryId(Session.Category);
                string url = string.Concat(BaseUrl, Module1.SERT("竓", 605387516), categoryId);
                // AutoInitBrowser and AutoInitDriver are false, so creating AxBrowser does not
                // start either one. Both have to be initialised explicitly.
                ObsalinBrowserConfig cfg = new ObsalinBrowserConfig
                {
                    IsDefaultImageDetection = true,
                    SessionFolder = text,
                    OpeningUrl = url,
                    AutoInitBrowser = false,
                    AutoInitDriver = false,
                    AutoOpenDevTools = false,
                    IsAllowImages = IsLoadImages.Checked,
                    DeleteFolderBeforeStart = false,
                    IsDebug = IsDebug.Checked
                };
                Browser = new AxBrowser(cfg);
                currentCount = 2;
                // Handlers are attached before the view is added to the panel.
                Browser.BrowserInitiated += OnBrowserInitiated;
                Browser.BrowserReady += OnBrowserReady;
                Browser.DriverInitiated += OnDriverInitiated;
                Browser.ResponseFiltered += OnResponseFiltered;
                currentCount = 3;
                MainContainer.Panel1.Controls.Add(Browser.WebView);
            }
            catch (Exception ex)
            {
                // The message template takes the stage number and the exception message, and the
                // entry is logged with a constant level.
                string messageText = string.Format(Module1.SERT("ᘎᘸᘩᘨᘭᘟᘯᘲᘪᘮᘸᘯᙽᘮᘩᘸᘭᙽᘦ᙭ᘠᙽᙧᙽᘦᙬᘠ", 1729304157), currentCount, ex.Message);
                AddLog(messageText, Module1.SERT("初刪刪刷刪", 55071320), true);
            }
        }

        private void StartScrape()
        {
            var stateMachine = new StartScrapeStateMachine();
            stateMachine.Builder = AsyncVoidMethodBuilder.Create();
            stateMachine.Owner = this;
            stateMachine.State = -1;
            stateMachine.Builder.Start(ref stateMachine);
        }

        private void StopScrape()
        {
            // Stopping here only switches the UI to its idle state through ApplyIdleState. Stop,
            // further down, is what disposes the driver and browser.
            Invoke(new Action(ApplyIdleState));
        }

        public void SaveSession(bool SaveData = false)
        {
            var stateMachine = new SaveSessionStateMachine();
            stateMachine.Builder = AsyncVoidMethodBuilder.Create();
            stateMachine.Owner = this;
            stateMachine.SaveData = SaveData;
            stateMachine.State = -1;
            stateMachine.Builder.Start(ref stateMachine);
        }

        public void SaveToMyObsaLin()
        {
            var stateMachine = new SaveLeadsStateMachine();
            stateMachine.Builder = AsyncVoidMethodBuilder.Create();
            stateMachine.Owner = this;
            stateMachine.State = -1;
            stateMachine.Builder.Start(ref stateMachine);
        }

        /// <summary>
        /// Unlike the fire-and-forget launchers, this returns the builder's Task, so callers can
        /// await it and exceptions are carried in that Task.
        /// </summary>
        public Task SetDataList(bool CallFromRefresh = false)
        {
            var stateMachine = new RefreshListsStateMachine();
            stateMachine.Builder = AsyncTaskMethodBuilder.Create();
            stateMachine.Owner = this;
            stateMachine.CallFromRefresh = CallFromRefresh;
            stateMachine.State = -1;
            stateMachine.Builder.Start(ref stateMachine);
            return stateMachine.Builder.Task;
        }

        public void Start()
        {
            var stateMachine = new StartStateMachine();
            stateMachine.Builder = AsyncVoidMethodBuilder.Create();
            stateMachine.Owner = this;
            stateMachine.State = -1;
            stateMachine.Builder.Start(ref stateMachine);
        }

        public void Stop()
        {
            // The processing flag is cleared first, and then each part is shut down.
            // Null-conditional calls let Stop run even if a part was never created.
            Session.IsProcessing = false;
            Log?.Stop();
            Result?.Stop();
            // The driver's disposal is started without being awaited before the browser is
            // disposed.
            Driver?.DisposeAsync();
            Browser?.DisposeBrowser();
        }

        public void ResetCount()
        {
            // Resets the counter that CountNewMessage holds, with no other side effect.
            CountNewMessage = 0;
        }

        public Account Account;

        public object FrmMenu;

        public int ToolId;

        public string ToolCode;

        public string ToolName;

        public string UrlUtama;

        public string BaseUrl;

        /// <summary>
        /// Starts at 0 in the constructor and goes back to 0 in ResetCount.
        /// </summary>
        public int CountNewMessage;

        private AxLog Log;

        private AxScrape Result;

        private AxBrowser Browser;

        private AppSession Session;

        private WebView2DevToolsContext Driver;

        private bool IsLastSessionNotCompleted;

        /// <summary>
        /// Initialised when the form object is created, not when a session starts.
        /// </summary>
        private DateTime LastUpdateSession = DateTime.Now;

        private List<string> LstStr = new List<string>();

        /// <summary>
        /// One parser instance is created per form and reused.
        /// </summary>
        private readonly HtmlParser Parser = new HtmlParser();

        private readonly System.Timers.Timer timerSaveSetting;

        private readonly System.Timers.Timer timerSaveToDb;

        private IContainer components = null;

        private UISplitContainer MainContainer;

        private UITabControl Tab1;

        private TabPage TabProcess;

        private TabPage TabResult;

        private TabPage TabLogs;

        private UIButton BtnProses;

        private UICheckBox IsLoadImages;

        private UIButton BtnExportToExcel;

        private UILabel LblOptions;

        private UILabel LblLimitResults;

        private UITextBox LimitResults;

        private UILabel LblData;

        private UICheckBox IsDebug;

        private UIButton BtnActions;

        private UIProcessBar Progres;

        private UIButton BtnOtherOptions;

        private UIProgressIndicator Waiting;

        private System.Windows.Forms.Timer TimerWaiting;

        /// <summary>
        /// The selected item is passed to GetCategoryId when SetupBrowser builds the opening URL,
        /// and changing it starts CategoryChangeStateMachine.
        /// </summary>
        private UIComboBox Category;

        private UILabel LblCategory;

        private UIButton BtnContinue;

        private UILabel LblSaveToList;

        /// <summary>
        /// Filled by the list state machines that the add and refresh buttons start.
        /// </summary>
        private UIComboTreeView SaveToList;

        private UISymbolButton BtnAddList;

        private UISymbolButton BtnRefreshList;

        /// <summary>
        /// Opened by BtnActions and holds the clear-cache and test items.
        /// </summary>
        private UIContextMenuStrip MnActions;

        private ToolStripMenuItem MnClearCache;

        private ToolStripMenuItem MnTest;
    }
}
