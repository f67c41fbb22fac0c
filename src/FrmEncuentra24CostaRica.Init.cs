/*
 * Sets up the form for one account. InitForm loads the account's session from its JSON file, or
 * starts a new one with default settings, and marks an unfinished earlier run. It then builds the
 * log and result views on the session's lists, hooks the save timers and fills the controls from
 * the session. InitForm is reached through the dynamic call site in FormAccountSites. AddLog and
 * ShowWaiting serve the run, and SessionFileLock is the lock that the session writer takes.
 */
using Microsoft.CSharp.RuntimeBinder;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows.Forms;

namespace Obsalin
{
    /// <summary>The constructor's dynamic call site, bound to the form's InitForm.</summary>
    internal static class FormAccountSites
    {
        /// <summary>
        /// Invokes InitForm by simple name and discards the result. The form and the account are
        /// bound by their compile-time types; the third argument, the menu, is bound by its runtime
        /// type.
        /// </summary>
        public static CallSite<Action<CallSite, FrmEncuentra24CostaRica, Account, object>> FormAccountSite =
            CallSite<Action<CallSite, FrmEncuentra24CostaRica, Account, object>>.Create(Binder.InvokeMember(
                CSharpBinderFlags.InvokeSimpleName | CSharpBinderFlags.ResultDiscarded, "InitForm", null, typeof(FrmEncuentra24CostaRica),
                new[]
                {
                    CSharpArgumentInfo.Create(CSharpArgumentInfoFlags.UseCompileTimeType, null),
                    CSharpArgumentInfo.Create(CSharpArgumentInfoFlags.UseCompileTimeType, null),
                    CSharpArgumentInfo.Create(CSharpArgumentInfoFlags.None, null),
                }));
    }

    public partial class FrmEncuentra24CostaRica : FrmWithCallBack
    {
        /// <summary>The site's categories and their ids.</summary>
        private static readonly Dictionary<string, string> Categories = new Dictionary<string, string>
        {
            ["Restaurants"] = "1010",
            ["Hotels"] = "1020",
            ["Real estate"] = "2010",
            ["Vehicles"] = "3010",
            ["Services"] = "4010",
        };

        /// <summary>
        /// Static, so one lock covers every form instance; the session writer holds it while it
        /// creates the folder and writes the file.
        /// </summary>
        private static readonly object SessionFileLock = new object();

        /// <summary>The file that keeps this account's session.</summary>
        private string SessionFile => Path.Combine(App.PathSessions, Account.Code + "_" + Account.Id + ".json");

        /// <summary>
        /// Account must be set before SessionFile is read, because the path is built from
        /// Account.Code and Account.Id; for example code "E24CR" and id "1" give E24CR_1.json under
        /// App.PathSessions.
        /// </summary>
        private void InitForm(Account account, object frmMenu)
        {
            Account = account;
            FrmMenu = frmMenu;
            Session = File.Exists(SessionFile)
                ? JsonConvert.DeserializeObject<AppSession>(File.ReadAllText(SessionFile))
                : new AppSession(ToolCode, ToolName, new AppSettings());
            // An earlier run counts as unfinished if it was still flagged as processing or left
            // targets behind. The flag is then cleared so the loaded session starts idle, and
            // BtnContinue is shown from this value.
            IsLastSessionNotCompleted = Session.IsProcessing || Session.Targets.Count > 0;
            Session.IsProcessing = false;

            Log = new AxLog { Dock = DockStyle.Fill };
            TabLogs.Controls.Add(Log);
            Result = new AxScrape { Dock = DockStyle.Fill };
            Result.OpenUrl += OnResultOpenUrl;
            TabResult.Controls.Add(Result);
            Log.Datas = Session.Logs;
            Result.Datas = Session.Results;

            timerSaveToDb.Elapsed += OnTimerSaveToDb;
            // Each elapse saves the session together with its results and logs.
            timerSaveSetting.Elapsed += (sender, e) => SaveSession(true);

            Category.Items.AddRange(Categories.Keys.ToArray());
            // FindStringExact returns -1 for an empty or unknown saved category, and Math.Max
            // turns that into the first item.
            Category.SelectedIndex = Math.Max(0, Category.FindStringExact(Session.Category));
            LimitResults.Text = Session.TargetLimit.ToString();
            IsDebug.Checked = Session.IsDebug;
            IsLoadImages.Checked = Session.IsLoadImage;
            BtnContinue.Visible = IsLastSessionNotCompleted;
            BtnExportToExcel.Visible = Result.Datas.Count > 0;

            App.TranslateForms.Add(this);
            SetupBrowser();
        }

        private string GetCategoryId(string category)
        {
            // A null category is looked up as "", and any name not in Categories yields "".
            return Categories.TryGetValue(category ?? "", out string id) ? id : "";
        }

        /// <summary>A Log entry; with invoke it is queued on the form's thread once the form has a handle.</summary>
        private void AddLog(string message, string type, bool invoke)
        {
            var entry = new Shared.Model.Log { Time = DateTime.Now, Type = type, Message = message };
            // BeginInvoke needs a window handle; before one exists, the entry is added directly on
            // the calling thread.
            if (invoke && IsHandleCreated)
            {
                BeginInvoke(new Action(() => Log.AddData(entry)));
            }
            else
            {
                Log.AddData(entry);
            }
        }

        /// <summary>Shows Waiting for the given seconds; TimerWaiting hides it.</summary>
        private void ShowWaiting(int seconds)
        {
            // Stopping first restarts the countdown, so a new wait replaces one that is still
            // running.
            TimerWaiting.Stop();
            // Seconds become milliseconds, with a floor of 1; for example 7 gives 7000, and 0 or a
            // negative value gives 1.
            TimerWaiting.Interval = Math.Max(1, seconds * 1000);
            Waiting.Visible = true;
            TimerWaiting.Start();
        }

        private void Run()
        {
            DriverInitiated();
        }

        private class ExtIdMatcher
        {
            public string ExtId;

            /// <summary>
            /// A plain string comparison, so a null ExtId matches only a target whose ExtId is also
            /// null.
            /// </summary>
            public bool MatchesExtId(LeadTarget target) => target.ExtId == ExtId;
        }
    }
}
