// Stand-in for Microsoft.Web.WebView2 (the WinForms browser control and its core), its
// DevToolsProtocolExtension, and WebView2.DevTools.Dom. The real control needs the Edge WebView2
// runtime and calls user32 to paint, neither of which exists under Mono, and the other two are not
// served by the package registry here. This control fetches no page: it keeps the address it is
// sent to; the DevTools context reads the current page's document, which stays
// empty, through AngleSharp.
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;
using AngleSharp.Dom;
using AngleSharp.Html.Parser;
using Microsoft.Web.WebView2.Core;

namespace Microsoft.Web.WebView2.WinForms
{
    public class CoreWebView2CreationProperties
    {
        public string UserDataFolder { get; set; }
    }

    public class WebView2 : Control
    {
        public CoreWebView2CreationProperties CreationProperties { get; set; }

        public CoreWebView2 CoreWebView2 { get; private set; }

        /// <summary>The address the control was last sent to.</summary>
        public Uri Source { get; set; }

        public WebView2()
        {
            BackColor = Color.White;
        }

        public Task EnsureCoreWebView2Async()
        {
            string folder = CreationProperties?.UserDataFolder;
            if (!string.IsNullOrEmpty(folder)) Directory.CreateDirectory(folder);
            CoreWebView2 = CoreWebView2 ?? new CoreWebView2(this);
            return Task.CompletedTask;
        }

        public void Stop() { }

        protected override void OnPaint(PaintEventArgs e)
        {
            base.OnPaint(e);
            e.Graphics.DrawString("Browser (stand-in: no page is fetched)", Font, Brushes.DimGray, 8, 8);
        }
    }
}

namespace Microsoft.Web.WebView2.Core
{
    using Microsoft.Web.WebView2.WinForms;

    public enum CoreWebView2WebResourceContext { All }

    public class CoreWebView2
    {
        private readonly WebView2 control;

        public CoreWebView2(WebView2 control)
        {
            this.control = control;
            Profile = new CoreWebView2Profile(control);
        }

        public CoreWebView2Profile Profile { get; }

        public void Navigate(string uri) => control.Source = new Uri(uri);
    }

    public class CoreWebView2Profile
    {
        private readonly WebView2 control;

        public CoreWebView2Profile(WebView2 control) { this.control = control; }

        /// <summary>Empties the browser's user data folder, where its cache and cookies live.</summary>
        public Task ClearBrowsingDataAsync()
        {
            var folder = new DirectoryInfo(control.CreationProperties?.UserDataFolder ?? "");
            if (folder.Exists)
            {
                foreach (var file in folder.GetFiles()) file.Delete();
                foreach (var dir in folder.GetDirectories()) dir.Delete(true);
            }
            return Task.CompletedTask;
        }
    }
}

namespace Microsoft.Web.WebView2.Core.DevToolsProtocolExtension
{
    public static class Runtime
    {
        public class ConsoleAPICalledEventArgs : EventArgs { }
    }
}

namespace WebView2.DevTools.Dom
{
    public static class CoreWebView2Extensions
    {
        public static Task<WebView2DevToolsContext> CreateDevToolsContextAsync(this CoreWebView2 coreWebView) =>
            Task.FromResult(new WebView2DevToolsContext());
    }

    /// <summary>The DOM of the current page; no page is fetched here, so it is empty.</summary>
    public class WebView2DevToolsContext
    {
        private readonly IDocument document = new HtmlParser().ParseDocument(string.Empty);

        public Task<HtmlElement> QuerySelectorAsync(string selector)
        {
            var element = document.QuerySelector(selector);
            return Task.FromResult(element == null ? null : new HtmlElement(element));
        }

        public Task<HtmlElement[]> QuerySelectorAllAsync(string selector) =>
            Task.FromResult(document.QuerySelectorAll(selector).Select(e => new HtmlElement(e)).ToArray());

        public Task DisposeAsync() => Task.CompletedTask;
    }

    public class HtmlElement
    {
        private static readonly Regex Function = new Regex(@"^\s*(\w+)\s*=>\s*\1\.(?:getAttribute\('([^']*)'\)|(textContent|innerHTML))\s*$");
        private readonly IElement element;

        public HtmlElement(IElement element) { this.element = element; }

        public Task<string> GetOuterHtmlAsync() => Task.FromResult(element.OuterHtml);

        public Task<HtmlElement> QuerySelectorAsync(string selector)
        {
            var found = element.QuerySelector(selector);
            return Task.FromResult(found == null ? null : new HtmlElement(found));
        }

        /// <summary>
        /// No script engine is here: the one-line functions the callers pass, reading an attribute,
        /// textContent or innerHTML of the element, are answered from the element itself.
        /// </summary>
        public Task<T> EvaluateFunctionAsync<T>(string script, params object[] args)
        {
            var match = Function.Match(script);
            if (!match.Success) throw new NotSupportedException(script);
            object value = match.Groups[2].Success ? element.GetAttribute(match.Groups[2].Value)
                : match.Groups[3].Value == "textContent" ? element.TextContent : element.InnerHtml;
            return Task.FromResult((T)value);
        }

        public Task ScrollIntoViewIfNeededAsync() => Task.CompletedTask;
    }
}
