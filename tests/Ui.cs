using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using Newtonsoft.Json;
using Obsalin;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// Runs the tests on one WinForms thread, as the host runs the plug-in, builds the plug-in as the
    /// host does, and answers its dialogs as a user would.
    /// </summary>
    internal static class Ui
    {
        public static readonly Account Account = new Account { Code = "E24CR", Id = "7" };

        private static readonly SynchronizationContext Context = StartThread();

        private static SynchronizationContext StartThread()
        {
            var ready = new TaskCompletionSource<SynchronizationContext>();
            var thread = new Thread(() =>
            {
                var context = new WindowsFormsSynchronizationContext();
                SynchronizationContext.SetSynchronizationContext(context);
                ready.SetResult(context);
                Application.Run();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            return ready.Task.Result;
        }

        /// <summary>Runs the body on the WinForms thread and waits for it.</summary>
        public static void Run(Func<Task> body)
        {
            var done = new TaskCompletionSource<bool>();
            Context.Post(async state =>
            {
                try
                {
                    await body();
                    done.SetResult(true);
                }
                catch (Exception ex)
                {
                    done.SetException(ex);
                }
            }, null);
            if (!done.Task.Wait(TimeSpan.FromSeconds(120))) throw new TimeoutException();
            done.Task.GetAwaiter().GetResult();
        }

        public static async Task Until(Func<bool> condition, int seconds = 30)
        {
            var until = DateTime.Now.AddSeconds(seconds);
            while (!condition())
            {
                if (DateTime.Now > until) throw new TimeoutException();
                await Task.Delay(50);
            }
        }

        /// <summary>Waits for an open form of type T and lets the user's part answer it.</summary>
        public static async Task Answer<T>(Action<T> user) where T : Form
        {
            T form = null;
            await Until(() => (form = Application.OpenForms.OfType<T>().FirstOrDefault(f => f.Visible)) != null);
            user(form);
        }

        /// <summary>Answers the next message dialog with OK; gives its message.</summary>
        public static async Task<string> AnswerOk()
        {
            string message = null;
            await Answer<Sunny.UI.UIMessageForm>(dialog =>
            {
                message = dialog.Controls.Find("Message", true)[0].Text;
                Click(dialog, "btnOK");
            });
            return message;
        }

        public static void Click(Control root, string button) => ((Button)root.Controls.Find(button, true)[0]).PerformClick();

        public static T Get<T>(object owner, string name) =>
            (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).GetValue(owner);

        /// <summary>A fresh host data folder.</summary>
        public static void NewData()
        {
            App.PathData = Path.Combine(Path.GetTempPath(), "plugin-tests", Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(App.PathSessions);
        }

        public static string SessionFile => Path.Combine(App.PathSessions, Account.Code + "_" + Account.Id + ".json");

        public static AppSession SavedSession() => JsonConvert.DeserializeObject<AppSession>(File.ReadAllText(SessionFile));

        /// <summary>The plug-in built as the host builds it, its window shown and started; ready once its browser is.</summary>
        public static async Task<AppPlugin> StartPlugin()
        {
            var plugin = new AppPlugin(Account, new FrmMenu());
            plugin.PluginForm().Show();
            await plugin.Start();
            await Until(() => Get<object>(plugin.FrmPlugin, "Driver") != null);
            return plugin;
        }

        public static void Close(AppPlugin plugin)
        {
            plugin.FrmPlugin.Stop();
            plugin.PluginForm().Close();
        }
    }
}
