// Stand-in for the host's shared controls and browser helpers (namespace Obsalin): the log and result
// grids, the browser that wraps the WebView2 control, and the element helpers over its DevTools
// context. The host is not part of this repository; each member is written from the plug-in's calls.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Windows.Forms;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;
using Obsalin.Shared.Model;
using Sunny.UI;
using WebView2.DevTools.Dom;
using HtmlElement = WebView2.DevTools.Dom.HtmlElement;

namespace Obsalin
{
    /// <summary>A grid over a list; it shows the list again when AdaPerubahan says it changed.</summary>
    public class AxGrid<T> : UserControl
    {
        protected readonly DataGridView Grid = new DataGridView
        {
            Dock = DockStyle.Fill,
            ReadOnly = true,
            AllowUserToAddRows = false,
            SelectionMode = DataGridViewSelectionMode.FullRowSelect,
        };
        private readonly Timer refresh = new Timer { Interval = 500 };
        private List<T> datas = new List<T>();

        public AxGrid()
        {
            Controls.Add(Grid);
            refresh.Tick += (sender, e) => { if (AdaPerubahan) ShowDatas(); };
            refresh.Start();
        }

        public bool AdaPerubahan { get; set; }

        public List<T> Datas
        {
            get => datas;
            set { datas = value ?? new List<T>(); ShowDatas(); }
        }

        public void AddData(T data)
        {
            datas.Add(data);
            AdaPerubahan = true;
        }

        public void ClearData()
        {
            datas.Clear();
            ShowDatas();
        }

        public void Stop() => refresh.Stop();

        private void ShowDatas()
        {
            AdaPerubahan = false;
            Grid.DataSource = datas.ToList();
        }
    }

    public class AxLog : AxGrid<Log> { }

    public class AxScrape : AxGrid<Lead>
    {
        /// <summary>Raised with a lead's address when its row is double-clicked.</summary>
        public event EventHandler<string> OpenUrl;

        public AxScrape()
        {
            Grid.CellDoubleClick += (sender, e) =>
            {
                if (e.RowIndex >= 0 && Grid.Rows[e.RowIndex].DataBoundItem is Lead lead) OpenUrl?.Invoke(this, lead.Url);
            };
        }

        /// <summary>Writes the leads as CSV (UTF-8, which Excel opens) into App.PathExports, says where, and gives the file's path.</summary>
        public string ExportData(string name)
        {
            Directory.CreateDirectory(App.PathExports);
            string path = Path.Combine(App.PathExports, name + DateTime.Now.ToString("_yyyyMMdd_HHmmss") + ".csv");
            var fields = typeof(Lead).GetProperties();
            var lines = new List<string> { string.Join(",", fields.Select(f => f.Name)) };
            lines.AddRange(Datas.Select(lead => string.Join(",", fields.Select(f => Csv(f.GetValue(lead))))));
            File.WriteAllLines(path, lines, new UTF8Encoding(true));
            UIMessageTip.ShowOk("Exported into " + App.PathExports);
            return path;
        }

        private static string Csv(object value)
        {
            string text = Convert.ToString(value) ?? "";
            return text.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0 ? text : "\"" + text.Replace("\"", "\"\"") + "\"";
        }
    }

    public class ObsalinBrowserConfig
    {
        public bool IsDefaultImageDetection { get; set; }
        public string SessionFolder { get; set; }
        public string OpeningUrl { get; set; }
        public bool AutoInitBrowser { get; set; }
        public bool AutoInitDriver { get; set; }
        public bool AutoOpenDevTools { get; set; }
        public bool IsAllowImages { get; set; }
        public bool DeleteFolderBeforeStart { get; set; }
        public bool IsDebug { get; set; }
        public int DefaultTimeout { get; set; } = 3000;
    }

    /// <summary>The host's browser: a WebView2 control whose data lives in the config's session folder.</summary>
    public class AxBrowser
    {
        public AxBrowser(ObsalinBrowserConfig cfg)
        {
            Cfg = cfg;
            WebView = new Microsoft.Web.WebView2.WinForms.WebView2
            {
                Dock = DockStyle.Fill,
                CreationProperties = new CoreWebView2CreationProperties { UserDataFolder = cfg.SessionFolder },
            };
        }

        public ObsalinBrowserConfig Cfg { get; }

        public Microsoft.Web.WebView2.WinForms.WebView2 WebView { get; }

        /// <summary>The addresses whose responses the browser blocks.</summary>
        public string[] FilterUrls { get; private set; } = new string[0];

        public event Action BrowserInitiated;
        public event Action BrowserReady;
        public event Action DriverInitiated;
        public event EventHandler<ObsalinEventArgs> ResponseFiltered;

        public async Task InitBrowser()
        {
            await WebView.EnsureCoreWebView2Async();
            BrowserInitiated?.Invoke();
            if (!string.IsNullOrEmpty(Cfg.OpeningUrl)) await NavigateToAsync(Cfg.OpeningUrl);
            BrowserReady?.Invoke();
        }

        public async Task InitDriver(string url)
        {
            if (WebView.CoreWebView2 == null) await InitBrowser();
            if (!string.IsNullOrEmpty(url)) await NavigateToAsync(url);
            DriverInitiated?.Invoke();
        }

        public Task NavigateToAsync(string url)
        {
            WebView.CoreWebView2.Navigate(url);
            return Task.CompletedTask;
        }

        /// <summary>No page loads here, so the navigation is done once the address is taken.</summary>
        public Task NavigateAndWaitAsync(string url, int timeout) => NavigateToAsync(url);

        public void InitFilterUrl(string[] urls, CoreWebView2WebResourceContext context) => FilterUrls = urls;

        public void DisposeBrowser()
        {
            WebView.Parent?.Controls.Remove(WebView);
            WebView.Dispose();
        }
    }

    public static class WebView2Helper
    {
        // backSlash asks for backslashes to be escaped for a script string; here the selectors go to
        // the DevTools context as they are, so it changes nothing. A selector the context can't read
        // finds nothing.
        public static async Task<HtmlElement> FindElementSafe(this WebView2DevToolsContext driver, string selector, bool backSlash = false)
        {
            try { return await driver.QuerySelectorAsync(selector); }
            catch (Exception) { return null; }
        }

        public static async Task<HtmlElement> WaitElementSafe(this WebView2DevToolsContext driver, string selector, bool backSlash, int timeout) =>
            (await WaitElementsSafe(driver, selector, backSlash, timeout))?.FirstOrDefault();

        /// <summary>The elements the selector finds, asked again until some are there or the timeout (ms) ends; else null.</summary>
        public static async Task<HtmlElement[]> WaitElementsSafe(WebView2DevToolsContext driver, string selector, bool backSlash, int timeout)
        {
            var until = DateTime.Now.AddMilliseconds(timeout);
            do
            {
                HtmlElement[] found;
                try { found = await driver.QuerySelectorAllAsync(selector); }
                catch (Exception) { return null; }
                if (found.Length > 0) return found;
                await Task.Delay(100);
            } while (DateTime.Now < until);
            return null;
        }

        public static async Task<string> GetText(HtmlElement element, string defaultValue)
        {
            string text = element == null ? null : await element.EvaluateFunctionAsync<string>("e => e.textContent");
            return string.IsNullOrWhiteSpace(text) ? defaultValue : text.Trim();
        }

        /// <summary>Clears the browser's cache and cookies; gives the address it was on.</summary>
        public static async Task<string> ClearCache(Microsoft.Web.WebView2.WinForms.WebView2 webView)
        {
            string url = webView.Source?.ToString();
            await webView.CoreWebView2.Profile.ClearBrowsingDataAsync();
            return url;
        }
    }
}
