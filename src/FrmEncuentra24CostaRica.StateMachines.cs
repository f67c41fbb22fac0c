/*
 * Hand-written async state machines run the form's handlers and longer tasks. Each subclass
 * supplies Body. FormStateMachine.MoveNext starts Body once, resumes itself when the awaited task
 * ends, and hands the outcome to Complete, which sets the builder's result or exception. Most
 * complete an AsyncVoidMethodBuilder; RefreshListsStateMachine completes an AsyncTaskMethodBuilder
 * so its caller can await it. They work on the form's Session, Result and Log. ScrapeRunner is a
 * plain async void loop that pages through search results and then calls ToolExtract.
 */
using Newtonsoft.Json;
using Obsalin.Shared;
using Sunny.UI;
using System;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using WebView2.DevTools.Dom;

namespace Obsalin
{
    public partial class FrmEncuentra24CostaRica : FrmWithCallBack
    {
        /// <summary>
        /// What the form's async state machines share: MoveNext starts the body and, once it has run
        /// its course, completes the builder with its outcome.
        /// </summary>
        private abstract class FormStateMachine : IAsyncStateMachine
        {
            /// <summary>
            /// -1 means not started, 0 means waiting on Body, and -2 means finished. A caller must
            /// set it to -1 before the first MoveNext; any other value skips starting Body.
            /// </summary>
            public int State;
            private TaskAwaiter awaiter;

            protected abstract Task Body();

            protected abstract void Complete(Exception error);

            public void MoveNext()
            {
                try
                {
                    if (State == -1)
                    {
                        State = 0;
                        // Body runs synchronously up to its first await that is not yet complete.
                        awaiter = Body().GetAwaiter();
                        if (!awaiter.IsCompleted)
                        {
                            // When Body finishes, MoveNext runs again with State 0. It skips the
                            // start branch and falls through to GetResult.
                            awaiter.OnCompleted(MoveNext);
                            return;
                        }
                    }
                    State = -2;
                    // Rethrows any exception from Body, so the catch below passes it to Complete.
                    awaiter.GetResult();
                }
                catch (Exception ex)
                {
                    State = -2;
                    Complete(ex);
                    // Returning here keeps Complete from being called a second time with null.
                    return;
                }
                Complete(null);
            }

            /// <summary>
            /// Nothing to do here: the machine is a class, so any reference to it already reaches
            /// this instance.
            /// </summary>
            public void SetStateMachine(IAsyncStateMachine stateMachine)
            {
            }
        }

        private abstract class VoidStateMachine : FormStateMachine
        {
            public AsyncVoidMethodBuilder Builder;

            protected override void Complete(Exception error)
            {
                // A null error means Body ran to completion; any other value fails the builder.
                if (error == null) Builder.SetResult();
                else Builder.SetException(error);
            }
        }

        private class StartScrapeStateMachine : VoidStateMachine
        {
            public FrmEncuentra24CostaRica Owner;

            protected override Task Body()
            {
                Owner.BtnProsesClicked();
                return Task.CompletedTask;
            }
        }

        private class RefreshDataListStateMachine : VoidStateMachine
        {
            public FrmEncuentra24CostaRica Owner;
            public object sender;
            public EventArgs e;

            protected override Task Body()
            {
                Owner.RefreshDataList();
                return Task.CompletedTask;
            }
        }

        private class OtherOptionsStateMachine : VoidStateMachine
        {
            public FrmEncuentra24CostaRica Owner;
            public object sender;
            public EventArgs e;

            protected override Task Body()
            {
                Owner.btnSetting_Click(sender, e);
                return Task.CompletedTask;
            }
        }

        private class ClearCacheStateMachine : VoidStateMachine
        {
            public FrmEncuentra24CostaRica Owner;
            public object sender;
            public EventArgs e;

            protected override Task Body()
            {
                Owner.ButtonClearCache_Click(sender, e);
                return Task.CompletedTask;
            }
        }

        private class CategoryChangeStateMachine : VoidStateMachine
        {
            public FrmEncuentra24CostaRica Owner;
            public object sender;
            public EventArgs e;

            protected override Task Body()
            {
                Owner.ChangeCategory(sender, e);
                return Task.CompletedTask;
            }
        }

        private class StartStateMachine : VoidStateMachine
        {
            public FrmEncuentra24CostaRica Owner;

            protected override Task Body()
            {
                Owner.InitializeBrowser();
                return Task.CompletedTask;
            }
        }

        private class BrowserReadyStateMachine : VoidStateMachine
        {
            public FrmEncuentra24CostaRica Owner;

            protected override async Task Body()
            {
                Owner.Driver = await Owner.Browser.WebView.CoreWebView2.CreateDevToolsContextAsync();
            }
        }

        /// <summary>The run's driver is ready: the Start button, disabled while it started, now stops the run.</summary>
        private class DriverInitiatedStateMachine : VoidStateMachine
        {
            public FrmEncuentra24CostaRica Owner;

            protected override async Task Body()
            {
                // The driver must exist before the button is re-enabled and DriverInitiated is
                // called again.
                Owner.Driver = await Owner.Browser.WebView.CoreWebView2.CreateDevToolsContextAsync();
                Owner.BtnProses.Enabled = true;
                Owner.DriverInitiated();
            }
        }

        /// <summary>The user's lists from the lead service into SaveToList, checked as Session.ListIds (from Refresh: as the user checked them).</summary>
        private class RefreshListsStateMachine : FormStateMachine
        {
            public AsyncTaskMethodBuilder Builder;
            public FrmEncuentra24CostaRica Owner;
            public bool CallFromRefresh;

            protected override void Complete(Exception error)
            {
                if (error == null) Builder.SetResult();
                else Builder.SetException(error);
            }

            protected override async Task Body()
            {
                var lists = await new LeadService(Owner.Account).GetListsAsync();
                var nodes = Owner.SaveToList.Nodes;
                // When called from Refresh, the check marks are read from the tree before it is
                // cleared, so they survive the reload; otherwise the saved Session.ListIds are
                // used.
                var checkedIds = CallFromRefresh
                    ? TreeviewHelper.Descendants(nodes).Where(n => n.Checked).Select(n => n.Name).ToList()
                    : Owner.Session.ListIds;
                nodes.Clear();
                foreach (var list in lists)
                {
                    // Each node is keyed by list.Id, which lets AddListStateMachine find a list's
                    // node by its id.
                    nodes.Add(list.Id, list.Name).Checked = checkedIds.Contains(list.Id);
                }
            }
        }

        /// <summary>Asks the new list's name, adds the list on the lead service and shows it checked.</summary>
        private class AddListStateMachine : VoidStateMachine
        {
            public FrmEncuentra24CostaRica Owner;
            public object sender;
            public EventArgs e;

            protected override async Task Body()
            {
                string name = "";
                // A cancelled dialog or a blank name ends the task with no list added.
                if (!Owner.InputStringDialog(ref name, BaseConfig<FormTranslations>.Current.NewListName) || string.IsNullOrWhiteSpace(name))
                {
                    return;
                }
                var list = await new LeadService(Owner.Account).AddListAsync(name.Trim());
                await Owner.SetDataList(true);
                // The new list's node is looked up by its id only after the lists have been
                // reloaded.
                Owner.SaveToList.Nodes[list.Id].Checked = true;
            }
        }

        /// <summary>Writes the session into its file, with the results and logs when SaveData.</summary>
        private class SaveSessionStateMachine : VoidStateMachine
        {
            public FrmEncuentra24CostaRica Owner;
            public bool SaveData;

            protected override Task Body()
            {
                try
                {
                    // Copies the current results and logs into the session before it is
                    // serialized.
                    if (SaveData) Owner.Session.SetData(Owner.Result.Datas, Owner.Log.Datas);
                    lock (SessionFileLock)
                    {
                        Directory.CreateDirectory(App.PathSessions);
                        File.WriteAllText(Owner.SessionFile, JsonConvert.SerializeObject(Owner.Session, Formatting.Indented));
                    }
                }
                catch (Exception ex)
                {
                    // Failures are only logged, so a failed write never fails the builder.
                    App.Debug(ex.Message, nameof(SaveSession));
                }
                return Task.CompletedTask;
            }
        }

        /// <summary>
        /// Saves each lead not yet saved into each list of Session.ListIds, counting new ones in
        /// JmlInsert and those already there in JmlUpdate; with IsSaveOnlyHasPhone a lead without a
        /// phone is counted in JmlIgnored instead. Each handled lead gets Progres 2.
        /// </summary>
        private class SaveLeadsStateMachine : VoidStateMachine
        {
            public FrmEncuentra24CostaRica Owner;

            protected override async Task Body()
            {
                try
                {
                    var session = Owner.Session;
                    var service = new LeadService(Owner.Account);
                    // A snapshot taken before any await holds only leads with Progres below 2.
                    foreach (Lead lead in Owner.Result.Datas.Where(x => x.Progres < 2).ToList())
                    {
                        // A lead is ignored only when both phone fields are null or empty.
                        if (session.Cfg.IsSaveOnlyHasPhone && string.IsNullOrEmpty(lead.Phone) && string.IsNullOrEmpty(lead.Phone2))
                        {
                            session.JmlIgnored++;
                        }
                        else
                        {
                            foreach (string listId in session.ListIds)
                            {
                                // Each list adds one count, so a lead saved into 3 lists adds 3
                                // across JmlInsert and JmlUpdate.
                                if (await service.SaveLeadAsync(listId, lead)) session.JmlInsert++;
                                else session.JmlUpdate++;
                            }
                        }
                        // Ignored leads are marked too, so a later pass skips them.
                        lead.Progres = 2;
                    }
                }
                catch (Exception ex)
                {
                    // An exception ends the loop, and leads not yet reached keep Progres below 2
                    // for the next call.
                    App.Debug(ex.Message, nameof(SaveToMyObsaLin));
                }
            }
        }

        /// <summary>A run: the category's pages searched for ads until the limit, then each ad's details.</summary>
        private class ScrapeRunner
        {
            public FrmEncuentra24CostaRica Owner;
            /// <summary>
            /// Records the stage the run has reached, so a logged exception such as "4 - …" shows
            /// that it failed during navigation.
            /// </summary>
            public int Step;

            public async void RunScrapeAsync()
            {
                var session = Owner.Session;
                try
                {
                    Step = 1;
                    // The page shown at the start is the base from which every later page address
                    // is built.
                    string firstPage = Owner.Browser.WebView.Source?.ToString() ?? "";
                    while (session.IsProcessing)
                    {
                        Step = 2;
                        var ads = await Owner.SearchAdsAsync();
                        // The loop stops when a page yields no ads or when the targets have
                        // reached TargetLimit.
                        if (ads.Count == 0 || session.Targets.Count >= session.TargetLimit) break;
                        Step = 3;
                        await Wait(session.Cfg.IntervalListMin, session.Cfg.IntervalListMax);
                        session.Page += 1;
                        await Wait(session.Cfg.IntervalNextPageMin, session.Cfg.IntervalNextPageMax);
                        // Processing may have been cleared during the waits; if so the run returns
                        // before navigating or extracting.
                        if (!session.IsProcessing) return;
                        Step = 4;
                        // The page number goes after "&" if the base already has a query string,
                        // otherwise after "?"; with Page 3 that adds "&page=3" or "?page=3".
                        await Owner.Browser.NavigateAndWaitAsync(firstPage + (firstPage.Contains("?") ? "&" : "?") + "page=" + session.Page, 30000);
                    }
                    // A loop that ended because processing stopped returns here without extracting
                    // details.
                    if (!session.IsProcessing) return;
                    Step = 5;
                    await Owner.ToolExtract();
                }
                catch (Exception ex)
                {
                    // As an async void method, this has to catch its own exceptions; the log entry
                    // carries Step in front of the message.
                    Owner.AddLog(string.Format("{0} - {1}", Step, ex.Message), "EXCEPTION", true);
                }
            }

            private async Task Wait(int min, int max)
            {
                // Waiting is shown for the same number of seconds that is awaited; for example 7
                // seconds gives a 7000 ms delay.
                int seconds = new RandomGenerator().RandomNumber(min, max);
                Owner.ShowWaiting(seconds);
                await Task.Delay(seconds * 1000);
            }
        }
    }
}
