/*
 * Handles browser events for the form: a confirmed cache clear that shows a success tip and
 * navigates to the returned URL, a console-message hook that runs Run on the UI thread, and a
 * driver-ready hook that starts a new ScrapeRunner there. Errors raised through Invoke are logged
 * with AddLog.
 */
using System;
using System.Windows.Forms;
using Sunny.UI;
using WebView2.DevTools.Dom;
using Newtonsoft.Json;


namespace Obsalin
{
    public partial class FrmEncuentra24CostaRica : FrmWithCallBack
    {

        async void ButtonClearCache_Click(object sender, EventArgs e)
        {
            if (ShowAskDialog(QS("&9&1"), QS("&9&2"), UIStyle.Orange, false))
            {
                var redirectUrl = await WebView2Helper.ClearCache(Browser.WebView);
                // The success tip and the navigation happen only when a non-empty URL comes back.
                if (!string.IsNullOrEmpty(redirectUrl))
                {
                    Sunny.UI.UIMessageTip.ShowOk(Sunny.UI.BaseConfig<FormTranslations>.Current.Successfully);

                    await Browser.NavigateToAsync(redirectUrl);
                }
            }
        }

        async void DevTools_ConsoleAPICalled(object sender, Microsoft.Web.WebView2.Core.DevToolsProtocolExtension.Runtime.ConsoleAPICalledEventArgs e)
        {
            try
            {
                // Invoke runs Run on the form's UI thread and waits for it to finish, so
                // exceptions that Invoke rethrows reach this catch.
                this.Invoke(new Action(Run));
            }
            catch (Exception ex)
            {
                AddLog("错误#" + ex.Message, "픇픰픰픭픰", true);
            }
        }

        async void DriverInitiated()
        {
            var scrapeRunner = new ScrapeRunner();
            // Owner is set before the runner starts, so the runner is linked to this form.
            scrapeRunner.Owner = this;
            scrapeRunner.Step = 0;
            try
            {
                this.Invoke(new Action(scrapeRunner.RunScrapeAsync));
            }
            catch (Exception ex)
            {
                AddLog(string.Format("", scrapeRunner.Step, ex.Message), "줋줼줼줡줼", true);
            }
        }
    }
}
