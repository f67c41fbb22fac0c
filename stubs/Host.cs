// Stand-in for the host program that loads this plug-in (namespace Obsalin): its plug-in interface,
// account, windows and menu, its shared library's helpers and models, and its lead service. The host
// is a separate program that is not part of this repository; each member here is written from the
// plug-in's calls. Its data (sessions, exports, the lead service's lists) lives under App.PathData.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Newtonsoft.Json;
using Obsalin.Shared.Models;
using Sunny.UI;

namespace Obsalin
{
    public interface IPlugin2
    {
        string Name();
        FrmTemplate PluginForm();
        Task Start();
        void Stop();
        void ResetCount();
    }

    public class Account
    {
        public string Code { get; set; }
        public string Id { get; set; }
    }

    public static class App
    {
        /// <summary>The host's data folder: OBSALIN_DATA, else Obsalin in the user's local application data.</summary>
        public static string PathData { get; set; } = Environment.GetEnvironmentVariable("OBSALIN_DATA")
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "Obsalin");

        public static string PathSessions => Path.Combine(PathData, "Sessions") + Path.DirectorySeparatorChar;

        public static string PathExports => Path.Combine(PathData, "Exports") + Path.DirectorySeparatorChar;

        /// <summary>The open forms that follow the host's language.</summary>
        public static readonly List<Form> TranslateForms = new List<Form>();

        public static void Debug(string message, string source) => Console.Error.WriteLine(source + ": " + message);
    }

    /// <summary>The host's main menu, which the plug-in reaches through dynamic calls.</summary>
    public class FrmMenu
    {
        public string Counter { get; private set; }
        public bool IsLoggedIn { get; private set; }
        public List<string> RecordSessions { get; } = new List<string>();

        public void DoLogin(Account account, string counter)
        {
            IsLoggedIn = true;
            SetCounter(account, counter);
        }

        public void SetCounter(Account account, string counter) => Counter = counter;

        public void CreateRecordSession(Account account, string status) =>
            RecordSessions.Add(account.Code + "/" + account.Id + " " + status + " " + DateTime.Now.ToString("s"));
    }

    /// <summary>The host's window that holds a plug-in's window.</summary>
    public class FrmTemplate : UIForm
    {
        public FrmTemplate(Account account, object frmMenu, Form plugin)
        {
            Text = account.Code + " " + account.Id;
            Size = new Size(1280, 800);
            plugin.TopLevel = false;
            plugin.FormBorderStyle = FormBorderStyle.None;
            plugin.Dock = DockStyle.Fill;
            Controls.Add(plugin);
            plugin.Show();
        }
    }

    /// <summary>A plug-in's form; QS gives the host's text for a key.</summary>
    public class FrmWithCallBack : UIForm
    {
        private static readonly Dictionary<string, string> Texts = new Dictionary<string, string>
        {
            ["&9&1"] = "Clear cache",
            ["&9&2"] = "Clear the browser's cache and cookies and open the page again?",
        };

        public string QS(string key) => Texts.TryGetValue(key, out string text) ? text : key;
    }

    public class FormTranslations : BaseConfig<FormTranslations>
    {
        public string Start { get; set; } = "Start";
        public string Stop { get; set; } = "Stop";
        public string Starting { get; set; } = "Starting";
        public string ReadyToStart { get; set; } = "Ready to start";
        public string StopByUser { get; set; } = "Stopped by the user";
        public string SessionNotCompleted { get; set; } = "The last session of % was not completed. Continue it?";
        public string SelectListBeforeStart { get; set; } = "Select a list to save to before you start.";
        public string NoResultStop { get; set; } = "No result found, stopped.";
        public string GetDetail { get; set; } = "Get detail";
        public string DetailDataNotFound { get; set; } = "Detail data not found";
        public string LinkToUserNotFound { get; set; } = "Link to the user not found";
        public string DuplicateData { get; set; } = "Duplicate data";
        public string Completed { get; set; } = "% completed.";
        public string Successfully { get; set; } = "Successfully";
        public string NewListName { get; set; } = "Name of the new list";
        public string Options { get; set; } = "Options";
        public string Filters { get; set; } = "Filters";
        public string Login { get; set; } = "Login";
        public string Username { get; set; } = "Username";
        public string Password { get; set; } = "Password";
        public string IsSaveOnlyHasPhone { get; set; } = "Save only leads that have a phone";
        public string Interval { get; set; } = "Interval";
        public string NextPage { get; set; } = "Next page";
        public string Seconds { get; set; } = "seconds";
        public string FilterBlockedUrls { get; set; } = "Blocked addresses (comma between them)";
        public string ResetDefault { get; set; } = "Reset to default";
        public string PhoneInitial { get; set; } = "phone initials";
    }

    public static class StringHelper
    {
        /// <summary>The text between the first start and the next end after it; "" when either is missing.</summary>
        public static string GetBetween(this string text, string start, string end)
        {
            int from = text.IndexOf(start, StringComparison.Ordinal);
            if (from < 0) return "";
            from += start.Length;
            int to = text.IndexOf(end, from, StringComparison.Ordinal);
            return to < 0 ? "" : text.Substring(from, to - from);
        }

        public static bool IsNumber(string text) => text.Length > 0 && text.All(char.IsDigit);

        public static string Left(string text, int length) => text.Substring(0, Math.Min(length, text.Length));

        public static string Right(string text, int length) => text.Substring(Math.Max(0, text.Length - length));

        /// <summary>
        /// Puts a phone's digits into a format's %PHONE_INITIAL% and %PHONE%: the initial is the first
        /// of the '|'-separated initials that the digits start with, %PHONE% the digits after it.
        /// </summary>
        public static string FormatPhone(string phone, string format, string initials)
        {
            string digits = new string(phone.Where(char.IsDigit).ToArray());
            if (string.IsNullOrEmpty(format)) return digits;
            string initial = !format.Contains("%PHONE_INITIAL%") ? "" :
                (initials ?? "").Split('|').FirstOrDefault(i => i.Length > 0 && digits.StartsWith(i)) ?? "";
            return format.Replace("%PHONE_INITIAL%", initial).Replace("%PHONE%", digits.Substring(initial.Length));
        }
    }

    public class RandomGenerator
    {
        private static readonly Random Random = new Random();

        /// <summary>A whole number from min to max, both included.</summary>
        public int RandomNumber(int min, int max)
        {
            lock (Random) return Random.Next(min, max + 1);
        }
    }

    public class ObsalinEventArgs : EventArgs
    {
        public string Url { get; set; }
    }

    public class LeadTarget
    {
        /// <summary>The ad's id is kept as Id and as ExtId, so that Adapt carries it to Lead.ExtId.</summary>
        public LeadTarget(string id, string name, string url, string toolCode, string keyword)
        {
            Id = id;
            ExtId = id;
            Name = name;
            Url = url;
            ToolCode = toolCode;
            Keyword = keyword;
        }

        public string Id { get; set; }
        public string ExtId { get; set; }
        public string Name { get; set; }
        public string Url { get; set; }
        public string ToolCode { get; set; }
        public string Keyword { get; set; }
    }

    public class Lead
    {
        public string ExtId { get; set; }
        public string Name { get; set; }
        public string Phone { get; set; }
        public string Phone2 { get; set; }
        public string Website { get; set; }
        public string Photo { get; set; }
        public string Rating { get; set; }
        public string Address { get; set; }
        public string City { get; set; }
        public string State { get; set; }
        public string Country { get; set; }
        public string Location { get; set; }
        public string Latitude { get; set; }
        public string Longitude { get; set; }
        public string OpenHours { get; set; }
        public string Category { get; set; }
        public string Url { get; set; }
        /// <summary>2 once the lead is saved into the lists.</summary>
        public int Progres { get; set; }
    }
}

namespace Obsalin.Shared
{
    public static class TreeviewHelper
    {
        public static IEnumerable<TreeNode> Descendants(TreeNodeCollection nodes)
        {
            foreach (TreeNode node in nodes)
            {
                yield return node;
                foreach (TreeNode child in Descendants(node.Nodes)) yield return child;
            }
        }
    }

    /// <summary>The host's lead service: the account's lists and the leads saved into them, in one JSON file.</summary>
    public class LeadService
    {
        private static readonly object FileLock = new object();
        private readonly string path;

        public LeadService(Account account)
        {
            path = Path.Combine(App.PathData, "lists_" + account.Code + "_" + account.Id + ".json");
        }

        public Task<List<LeadList>> GetListsAsync()
        {
            lock (FileLock) return Task.FromResult(Load());
        }

        public Task<LeadList> AddListAsync(string name)
        {
            lock (FileLock)
            {
                var lists = Load();
                var list = new LeadList { Id = Guid.NewGuid().ToString("N"), Name = name };
                lists.Add(list);
                Save(lists);
                return Task.FromResult(list);
            }
        }

        /// <summary>Saves the lead into the list: true when it is new there, false when the lead with its ExtId is updated.</summary>
        public Task<bool> SaveLeadAsync(string listId, Lead lead)
        {
            lock (FileLock)
            {
                var lists = Load();
                var leads = lists.First(l => l.Id == listId).Leads;
                int index = leads.FindIndex(l => l.ExtId == lead.ExtId);
                if (index < 0) leads.Add(lead);
                else leads[index] = lead;
                Save(lists);
                return Task.FromResult(index < 0);
            }
        }

        private List<LeadList> Load() =>
            File.Exists(path) ? JsonConvert.DeserializeObject<List<LeadList>>(File.ReadAllText(path)) ?? new List<LeadList>() : new List<LeadList>();

        private void Save(List<LeadList> lists)
        {
            Directory.CreateDirectory(App.PathData);
            File.WriteAllText(path, JsonConvert.SerializeObject(lists, Formatting.Indented));
        }
    }
}

namespace Obsalin.Shared.Model
{
    public class Log
    {
        public DateTime Time { get; set; }
        public string Type { get; set; }
        public string Message { get; set; }
    }

    public class OlxUserData { }
}

namespace Obsalin.Shared.Models
{
    public class LeadList
    {
        public string Id { get; set; }
        public string Name { get; set; }
        public List<Lead> Leads { get; set; } = new List<Lead>();
    }
}
