/*
 * Exercises the start button and the category choice. The first test walks the button through its
 * cases: a warning when no list is checked, no start when the limit is not a number, a run stopped
 * by the user, and a full run. The full run ends with a completed message and leaves the session
 * idle and saved. The second test picks a category and waits for the browser's address to change.
 */
using System.Linq;
using System.Windows.Forms;
using Obsalin;
using Obsalin.Shared;
using Sunny.UI;
using Xunit;

namespace Tests
{
    public class RunTests
    {
        [Fact]
        public void StartWarnsWithoutAListThenRunsBackToIdle() => Ui.Run(async () =>
        {
            Ui.NewData();
            await new LeadService(Ui.Account).AddListAsync("Restaurants");
            var plugin = await Ui.StartPlugin();
            var form = plugin.FrmPlugin;
            // Messages are compared with the plug-in's own translations, so the test does not
            // depend on their wording.
            var texts = FormTranslations.Current;
            var start = Ui.Get<UIButton>(form, "BtnProses");

            var warning = Ui.AnswerOk();
            start.PerformClick();
            Assert.Equal(texts.SelectListBeforeStart, await warning);
            Assert.False(Ui.Get<AppSession>(form, "Session").IsProcessing);

            Ui.Get<UIComboTreeView>(form, "SaveToList").Nodes[0].Checked = true;
            Ui.Get<UITextBox>(form, "LimitResults").Text = "three";
            // A limit that is not a number must not start a run: the button stays enabled and
            // keeps its Start text.
            start.PerformClick();
            Assert.True(start.Enabled && start.Text == texts.Start);
            Ui.Get<UITextBox>(form, "LimitResults").Text = "3";
            // A short browser timeout keeps the runs in this test quick.
            Ui.Get<AxBrowser>(form, "Browser").Cfg.DefaultTimeout = 100;
            var log = Ui.Get<AxLog>(form, "Log");
            start.PerformClick();
            Assert.True(start.Enabled && start.Text == texts.Stop);
            // A second click while running must stop the run; the text turns back to Start at
            // once, but the log entries come later, so they are awaited.
            start.PerformClick();
            Assert.Equal(texts.Start, start.Text);
            await Ui.Until(() => log.Datas.Any(l => l.Message == texts.NoResultStop));
            Assert.Contains(texts.StopByUser, log.Datas.Select(l => l.Message));

            // Set up before the click, as the completed message is a modal dialog shown later in
            // the run.
            var completed = Ui.AnswerOk();
            start.PerformClick();
            Assert.Equal(texts.Stop, start.Text);
            Assert.False(Ui.Get<UIComboBox>(form, "Category").Enabled);
            string done = await completed;
            Assert.EndsWith(" completed.", done);
            Assert.Equal(texts.Start, start.Text);
            // Exactly these three messages, in this order; entries from the stopped run must no
            // longer be in the log.
            Assert.True(log.Datas.Select(l => l.Message).SequenceEqual(new[] { texts.Starting, texts.NoResultStop, done }));
            var session = Ui.Get<AppSession>(form, "Session");
            Assert.False(session.IsProcessing);
            Assert.Equal(3, session.TargetLimit);
            Assert.True(Ui.Get<UIComboBox>(form, "Category").Enabled);
            // The chosen lists must also be written to the session file.
            Assert.Equal(session.ListIds, Ui.SavedSession().ListIds);
            Ui.Close(plugin);
        });

        [Fact]
        public void ChoosingACategorySendsTheBrowserToItsAddress() => Ui.Run(async () =>
        {
            Ui.NewData();
            var plugin = await Ui.StartPlugin();
            var category = Ui.Get<UIComboBox>(plugin.FrmPlugin, "Category");
            category.SelectedIndex = category.FindStringExact("Hotels");
            var browser = Ui.Get<AxBrowser>(plugin.FrmPlugin, "Browser");
            // Until polls because the address may change after the selection has returned.
            await Ui.Until(() => browser.WebView.Source.ToString().EndsWith("1020"));
            Assert.Equal("Hotels", Ui.Get<AppSession>(plugin.FrmPlugin, "Session").Category);
            Ui.Close(plugin);
        });
    }
}
