/*
 * Drives the plug-in's options dialog and its clear-cache menu item. The first test opens
 * FrmEncuentra24CostaRicaSetting twice. The first time it changes intervals, phone format, phone
 * filter and blocked addresses, then checks that they reach the saved session and a new AxBrowser.
 * The second time it resets the defaults, enters a bad value, and sees the dialog stay open until
 * the value is corrected. The second test puts a file into the browser's user data folder. It then
 * checks that the menu item asks first, empties the folder and sends the browser back to the same
 * address.
 */
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Obsalin;
using Sunny.UI;
using Xunit;

namespace Tests
{
    public class OptionsTests
    {
        /// <summary>
        /// Finds the field by control name anywhere in the dialog; indexing the result throws when
        /// no control has that name.
        /// </summary>
        private static void Set(Form dialog, string field, string text) => dialog.Controls.Find(field, true)[0].Text = text;

        [Fact]
        public void OptionsAreShownKeptAndHandedToTheBrowser() => Ui.Run(async () =>
        {
            Ui.NewData();
            var plugin = await Ui.StartPlugin();
            var form = plugin.FrmPlugin;
            // Kept so the test can tell a replaced browser from this one after OK.
            var before = Ui.Get<AxBrowser>(form, "Browser");
            string info = null;
            var answer = Ui.Answer<FrmEncuentra24CostaRicaSetting>(dialog =>
            {
                Assert.Equal("17", dialog.Controls.Find("IntervalDetailMin", true)[0].Text);
                Set(dialog, "IntervalDetailMin", "5");
                Set(dialog, "IntervalDetailMax", "9");
                ((ComboBox)dialog.Controls.Find("PhoneFormat", true)[0]).SelectedIndex = 2;
                Set(dialog, "FilterPhoneInitial", "8|7");
                // Read right after the filter is typed, so the info label must follow the filter
                // while the dialog is still open.
                info = dialog.Controls.Find("FilterPhoneInitialInfo", true)[0].Text;
                Set(dialog, "FilterUrls", "ads.example,track.example");
                Ui.Click(dialog, "btnOK");
            });
            Ui.Click(form, "BtnOtherOptions");
            await answer;
            Assert.StartsWith("-8()", info);
            var cfg = Ui.SavedSession().Cfg;
            // The format expected is the third entry of AppSettings.PhoneFormats, matching
            // SelectedIndex 2; one tuple shows every differing field in a single failure.
            Assert.Equal((5, 9, "8|7", AppSettings.PhoneFormats[2]), (cfg.IntervalDetailMin, cfg.IntervalDetailMax, cfg.FilterPhoneInitial, cfg.PhoneFormat));
            var after = Ui.Get<AxBrowser>(form, "Browser");
            // OK must put a new browser in place, and that browser carries the comma-separated
            // addresses split into two entries.
            Assert.NotSame(before, after);
            Assert.Equal(new[] { "ads.example", "track.example" }, after.FilterUrls);

            Task corrected = null;
            answer = Ui.Answer<FrmEncuentra24CostaRicaSetting>(dialog =>
            {
                Assert.Equal("5", dialog.Controls.Find("IntervalDetailMin", true)[0].Text);
                Ui.Click(dialog, "BtnReset");
                Assert.Equal("17", dialog.Controls.Find("IntervalDetailMin", true)[0].Text);
                Set(dialog, "IntervalListMin", "abc");
                // Set up before OK because the warning is modal: OK's click returns only after the
                // warning is answered, so the task is already complete on the next line.
                var warning = Ui.AnswerOk();
                Ui.Click(dialog, "btnOK");
                Assert.True(warning.IsCompleted);
                // The callback cannot wait, since the options dialog's modal loop is running; it
                // hands back a task that later checks the dialog stayed open and corrects the
                // value.
                corrected = StillOpenThenCorrected(dialog);
            });
            Ui.Click(form, "BtnOtherOptions");
            await answer;
            await corrected;
            cfg = Ui.Get<AppSession>(form, "Session").Cfg;
            // The corrected list minimum 4 and the reset detail minimum 17 must both be kept.
            Assert.Equal((4, 17), (cfg.IntervalListMin, cfg.IntervalDetailMin));
            Ui.Close(plugin);
        });

        private static async Task StillOpenThenCorrected(Form dialog)
        {
            // The pause gives a dialog that closed by mistake time to be hidden before Visible is
            // checked.
            await Task.Delay(300);
            Assert.True(dialog.Visible);
            Set(dialog, "IntervalListMin", "4");
            Ui.Click(dialog, "btnOK");
        }

        [Fact]
        public void ClearCacheEmptiesTheBrowserFolderAndGoesBack() => Ui.Run(async () =>
        {
            Ui.NewData();
            var plugin = await Ui.StartPlugin();
            var webView = Ui.Get<AxBrowser>(plugin.FrmPlugin, "Browser").WebView;
            string cached = Path.Combine(webView.CreationProperties.UserDataFolder, "Cookies");
            File.WriteAllText(cached, "");
            var page = webView.Source;

            var ask = Ui.AnswerOk();
            Ui.Get<ToolStripMenuItem>(plugin.FrmPlugin, "MnClearCache").PerformClick();
            // The confirmation must carry the form's QS text for that key, used here as given.
            Assert.Equal(plugin.FrmPlugin.QS("&9&2"), await ask);
            Assert.False(File.Exists(cached));
            // The browser must be sent back to an equal address held in a new Uri, since Navigate
            // builds a fresh one.
            Assert.True(page.Equals(webView.Source) && !ReferenceEquals(page, webView.Source));
            // Checked at once, as the tip closes itself on its two-second timer.
            Assert.Contains(Application.OpenForms.Cast<Form>(), f => f.Name == "UIMessageTip");
            Ui.Close(plugin);
        });
    }
}
