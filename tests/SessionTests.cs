/*
 * Checks that a session saved in the session file is loaded and used when the plug-in starts.
 * Saved builds a run with two targets and three results. StartWithSaved writes that run for a
 * fresh account that has one list, then starts the plug-in. The tests cover restoring the controls
 * and continuing the run, saving results into the list with insert, update and ignore counts, and
 * exporting results to CSV. They also cover opening a result's address from the grid.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Obsalin;
using Obsalin.Shared;
using Sunny.UI;
using Xunit;

namespace Tests
{
    public class SessionTests
    {
        /// <summary>A run saved mid-way: two targets left, three results of which one has no phone.</summary>
        private static AppSession Saved(string listId, bool processing)
        {
            // IsSaveOnlyHasPhone makes r3, which has neither phone, the one result to ignore; r2
            // passes through Phone2 alone.
            var session = new AppSession("c", "n", new AppSettings { IsSaveOnlyHasPhone = true, IntervalDetailMin = 3, IntervalDetailMax = 3 })
            {
                // Both tests expect BtnContinue to show whether or not the saved run was
                // processing.
                IsProcessing = processing,
                Category = "Hotels",
                TargetLimit = 5,
                ListIds = new List<string> { listId },
            };
            session.Targets.Add(new LeadTarget("t1", "Target one", "https://ads.example/t1", "c", ""));
            session.Targets.Add(new LeadTarget("t2", "Target two", "https://ads.example/t2", "c", ""));
            session.Results.Add(new Lead { ExtId = "r1", Name = "One", Phone = "88881111", Url = "https://ads.example/r1" });
            session.Results.Add(new Lead { ExtId = "r2", Name = "Two, Ltd", Phone2 = "77772222", Url = "https://ads.example/r2" });
            session.Results.Add(new Lead { ExtId = "r3", Name = "Three", Url = "https://ads.example/r3" });
            return session;
        }

        private static async System.Threading.Tasks.Task<(AppPlugin, LeadService)> StartWithSaved(bool processing)
        {
            Ui.NewData();
            var service = new LeadService(Ui.Account);
            // The id comes from the store, so the saved ListIds point at a list that exists.
            string listId = (await service.AddListAsync("Restaurants")).Id;
            // Written before StartPlugin, under the account's code and id, so the plug-in can find
            // the session when it starts.
            File.WriteAllText(Ui.SessionFile, Newtonsoft.Json.JsonConvert.SerializeObject(Saved(listId, processing)));
            return (await Ui.StartPlugin(), service);
        }

        [Fact]
        public void SavedRunIsRestoredAndContinued() => Ui.Run(async () =>
        {
            var (plugin, service) = await StartWithSaved(true);
            var form = plugin.FrmPlugin;
            Assert.True(Ui.Get<UIButton>(form, "BtnContinue").Visible);
            Assert.Equal("Hotels", Ui.Get<UIComboBox>(form, "Category").Text);
            Assert.Equal("5", Ui.Get<UITextBox>(form, "LimitResults").Text);
            Assert.True(Ui.Get<UIComboTreeView>(form, "SaveToList").Nodes[0].Checked);
            // All three saved results are shown, r3 included.
            Assert.Equal(3, Ui.Get<AxScrape>(form, "Result").Datas.Count);

            var session = Ui.Get<AppSession>(form, "Session");
            // Added before continuing; after the run only t0 must remain in Targets, and the log
            // must name both saved targets.
            session.Targets.Insert(0, new LeadTarget("t0", "Target zero", "ads.example/t0", "c", ""));
            var completed = Ui.AnswerOk();
            Ui.Click(form, "BtnContinue");
            Assert.EndsWith(" completed.", await completed);
            Assert.Equal("t0", session.Targets.Single().Id);
            var messages = Ui.Get<AxLog>(form, "Log").Datas.Select(l => l.Message).ToList();
            Assert.Contains(messages, m => m.EndsWith("Target one"));
            Assert.Contains(messages, m => m.EndsWith("Target two"));
            // Two leads reach the list, r1 and r2, while r3 is ignored, which gives 2 inserted and
            // 1 ignored in the saved file.
            Assert.Equal(2, (await service.GetListsAsync()).Single().Leads.Count);
            var saved = Ui.SavedSession();
            Assert.Equal((2, 1), (saved.JmlInsert, saved.JmlIgnored));
            Ui.Close(plugin);
        });

        [Fact]
        public void LeadsGoIntoTheListsWithTheirCounts() => Ui.Run(async () =>
        {
            var (plugin, service) = await StartWithSaved(false);
            var form = plugin.FrmPlugin;
            Assert.True(Ui.Get<UIButton>(form, "BtnContinue").Visible);
            var session = Ui.Get<AppSession>(form, "Session");
            var results = Ui.Get<AxScrape>(form, "Result").Datas;

            // Called directly rather than through a button; afterwards every result, r3 included,
            // must have Progres 2.
            form.SaveToMyObsaLin();
            Assert.Equal((2, 0, 1), (session.JmlInsert, session.JmlUpdate, session.JmlIgnored));
            Assert.All(results, lead => Assert.Equal(2, lead.Progres));
            // A second save must leave the counts unchanged; only setting Progres back to 0 below
            // makes the results count again.
            form.SaveToMyObsaLin();
            Assert.Equal((2, 0, 1), (session.JmlInsert, session.JmlUpdate, session.JmlIgnored));

            results.ForEach(lead => lead.Progres = 0);
            session.Cfg.IsSaveOnlyHasPhone = false;
            form.SaveToMyObsaLin();
            // The counts add up: r1 and r2 are already in the list and become 2 updates, r3 is a
            // new insert (2 to 3), and ignored stays 1.
            Assert.Equal((3, 2, 1), (session.JmlInsert, session.JmlUpdate, session.JmlIgnored));
            Assert.Equal(new[] { "r1", "r2", "r3" }, (await service.GetListsAsync()).Single().Leads.Select(l => l.ExtId));
            Ui.Close(plugin);
        });

        [Fact]
        public void ResultsExportAndOpen() => Ui.Run(async () =>
        {
            var (plugin, service) = await StartWithSaved(false);
            var form = plugin.FrmPlugin;
            var export = Ui.Get<UIButton>(form, "BtnExportToExcel");
            Assert.True(export.Visible);
            export.PerformClick();
            // Single requires that exactly one export file exists.
            var lines = File.ReadAllLines(Directory.GetFiles(App.PathExports).Single());
            // A header line plus one line per result: 4 lines for 3 results.
            Assert.Equal(4, lines.Length);
            Assert.StartsWith("ExtId,Name,Phone", lines[0]);
            // The name with a comma is quoted, and the empty Phone leaves an empty field before
            // 77772222.
            Assert.StartsWith("r2,\"Two, Ltd\",,77772222", lines[2]);

            var grid = Ui.Get<AxScrape>(form, "Result").Controls.OfType<DataGridView>().Single();
            // The protected handler is called by reflection to fire a double-click on row 1, which
            // holds r2.
            typeof(DataGridView).GetMethod("OnCellDoubleClick", BindingFlags.Instance | BindingFlags.NonPublic)
                .Invoke(grid, new object[] { new DataGridViewCellEventArgs(0, 1) });
            // Opening a result must send the browser to that result's Url.
            Assert.True(Ui.Get<AxBrowser>(form, "Browser").WebView.Source.ToString() == "https://ads.example/r2");
            Ui.Close(plugin);
        });
    }
}
