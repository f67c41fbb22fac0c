/*
 * Handles the form's Start and Settings buttons. Start either resumes an unfinished session,
 * rebinding its saved logs and results and logging in through the menu form, or resets the
 * session, then starts the save timer and the driver. Settings snapshots the config, shows the
 * settings dialog, and on OK saves and rebuilds the browser only if FilterUrls changed; on cancel
 * it restores the snapshot.
 */
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Core.DevToolsProtocolExtension;
using Obsalin.Shared;
using Sunny.UI;
using System;
using System.Windows.Forms;
using Newtonsoft.Json;
using Mapster;
using AngleSharp.Common;
using Microsoft.Web.WebView2.WinForms;

namespace Obsalin
{
    public partial class FrmEncuentra24CostaRica : FrmWithCallBack
    {
#region Interaction Event
        public async void BtnStart_Click(object sender, EventArgs e)
        {
            BtnProses.Enabled = false;
            BtnActions.Enabled = false;
            AddLog(BaseConfig<FormTranslations>.Current.ReadyToStart, "⬡⬆⬎⬇", true);
            if (IsLastSessionNotCompleted)
            {
                // The flag is cleared before asking, so a later click does not offer resumption
                // again.
                IsLastSessionNotCompleted = false;
                if (ShowAskDialog("", BaseConfig<FormTranslations>.Current.SessionNotCompleted.Replace("%", ToolName)))
                {
                    BtnContinue.Visible = true;
                    // Resuming binds the saved lists with AdaPerubahan false and returns before
                    // the reset below.
                    Log.Datas = Session.Logs;
                    Log.AdaPerubahan = false;

                    Result.Datas = Session.Results;
                    Result.AdaPerubahan = false;

                    ((dynamic)FrmMenu).DoLogin(Account, Result.Datas.Count.ToString());
                    timerSaveSetting.Enabled = true;

                    await Browser.InitDriver(string.Empty);
                    return;
                }
                else BtnContinue.Visible = false;
            }

            // For a fresh run the page and scroll counters restart at 1 and new lists replace the
            // targets, logs and results, so nothing from the previous session carries over.
            Session.Page = 1;
            Session.ScrollKe = 1;
            Session.IsProcessing = false;
            Session.IsStopScroll = false;

            Session.Targets = new();
            Session.Logs = new();
            Session.Results = new();

            Log.Datas = Session.Logs;
            Log.AdaPerubahan = false;

            Result.Datas = Session.Results;
            Result.AdaPerubahan = false;

            Session.LastUpdate = DateTime.UtcNow;
            timerSaveSetting.Enabled = true;
            await Browser.InitDriver(string.Empty);
        }
#endregion

        private async void btnSetting_Click(object sender, EventArgs e)
        {
            // Mapster builds a separate copy before the dialog edits Session.Cfg; it is compared
            // for FilterUrls changes and restored on cancel.
            var cfg = Session.Cfg.Adapt<AppSettings>();
            FrmEncuentra24CostaRicaSetting frmSetting = new(Session);
            frmSetting.Render();
            frmSetting.ShowDialog();


            if (frmSetting.IsOK)
            {
                SaveSession();

                string current = Session.Cfg.FilterUrls;
                // Other changed settings are saved without restarting the browser.
                if (cfg.FilterUrls != current)
                {
                    if (Driver != null) Driver.DisposeAsync();
                    if (Browser != null) Browser.DisposeBrowser();

                    SetupBrowser();
                    await Browser.InitBrowser();
                }
            }
            else Session.Cfg = cfg;
            frmSetting.Dispose();
        }
    }
}
