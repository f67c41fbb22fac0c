/*
 * Switches the form between running and idle states. ApplyResumeState locks the inputs, shows
 * progress, starts both save timers and calls ToolExtract when Session.LastProcess is empty.
 * ApplyIdleState reverses this, stops the timers and saves the session. BeginAsyncRun asks for
 * confirmation before destroying a running session. The Session flags IsProcessing and
 * IsStopScroll are the state the methods share, alongside helpers for URL filtering, the waiting
 * indicator and progress.
 */
using AngleSharp.Dom;
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.Core.DevToolsProtocolExtension;
using Newtonsoft.Json;
using Sunny.UI;
using System;
using System.Linq;
using System.Windows.Forms;

namespace Obsalin {
    public partial class FrmEncuentra24CostaRica : FrmWithCallBack {

        void ApplyResumeState() {
            BtnContinue.Visible = false;
            // The running-mode setup happens only when Session.LastProcess is empty; otherwise the
            // method just hides the continue button.
            if (Session.LastProcess == "") {
                Category.Enabled = false;
                LimitResults.Enabled = false;
                SaveToList.Enabled = false;
                BtnOtherOptions.Enabled = false;
                BtnActions.Enabled = false;
                Progres.Visible = true;
                BtnExportToExcel.Visible = false;
                Session.IsProcessing = true;
                Session.IsStopScroll = true;
                BtnProses.Text = BaseConfig<FormTranslations>.Current.Stop;
                BtnProses.Enabled = true;
                // Both save timers run only while processing; ApplyIdleState turns them off again.
                timerSaveSetting.Enabled = true;
                timerSaveToDb.Enabled = true;
                ToolExtract();
            }
        }
        void HideWaitingIndicator() {
            TimerWaiting.Stop();
            Waiting.Visible = false;
        }

        void ApplyFilterUrls() {
            if (!string.IsNullOrEmpty(Session.Cfg.FilterUrls)) {
                // Entries are split on commas exactly as written, with no trimming, and all are
                // passed to the browser for every resource context.
                string[] urls = Session.Cfg.FilterUrls.Split(",", StringSplitOptions.None);
                Browser.InitFilterUrl(urls, CoreWebView2WebResourceContext.All);
            }
        }

        async void BeginAsyncRun() {
            if (Session.IsProcessing) {
                bool ok = await UIMessageBox.ShowAskAsync("Do you want stop current process?");
                if (ok == false) return;
            }
            // The second argument is true only when nothing was running; after a confirmed stop it
            // is false.
            Session.Destroy(this, Session.IsProcessing == false);
        }

        void ApplyIdleState() {
            Session.IsStopScroll = true;
            Session.IsProcessing = false;
            Category.Enabled = true;
            LimitResults.Enabled = true;
            SaveToList.Enabled = true;
            BtnAddList.Enabled = true;
            BtnRefreshList.Enabled = true;
            BtnOtherOptions.Enabled = true;
            BtnActions.Enabled = true;
            BtnProses.Text = BaseConfig<FormTranslations>.Current.Start;
            BtnProses.Enabled = true;
            Progres.Visible = false;
            // Export is shown only when at least one result has been collected.
            BtnExportToExcel.Visible = Result.Datas.Count > 0;
            timerSaveSetting.Enabled = false;
            timerSaveToDb.Enabled = false;
            // LastUpdate is stamped in UTC before the session is saved.
            Session.LastUpdate = DateTime.UtcNow;
            SaveSession(false);
        }

        void IncrementProgress() {
            Progres.Value += 1;
        }
    }
}
