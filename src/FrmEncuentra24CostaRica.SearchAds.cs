/*
 * Collects listing elements from the page in Driver using two selector queries and keeps each
 * element's outer HTML in LstStr, in the same order as the returned list. It then parses each
 * saved HTML string to build a link, and reads a title from the live element. A new LeadTarget is
 * added to Session.Targets only when no existing target matches the id taken from that link.
 * Adding stops once Session.TargetLimit is reached. Exceptions are logged with the step reached,
 * and whatever was collected is returned.
 */
using AngleSharp.Dom;
using AngleSharp.Html.Dom;
using AngleSharp.Html.Parser;
using Sunny.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using WebView2.DevTools.Dom;
using HtmlElement = WebView2.DevTools.Dom.HtmlElement;

namespace Obsalin
{
    public partial class FrmEncuentra24CostaRica : FrmWithCallBack
    {
        /// <summary>
        /// Returns the collected live elements, while Session.Targets is updated as a side effect.
        /// An empty list comes back when nothing is found, and a partial list comes back after an
        /// exception.
        /// </summary>
        private async Task<List<HtmlElement>> SearchAdsAsync()
        {
            var result = new List<HtmlElement>();

            // Holds the last step reached so that the catch block can report where a failure
            // happened.
            int stepIndex = 0;

            try
            {
                stepIndex = 1;

                Session.LastProcess = Module1.SERT("ၔမဒဗၕထမ", 1892586168);
                // Cleared first because later code reads LstStr by position alongside result, and
                // leftover entries would pair HTML with the wrong element.
                LstStr.Clear();

                stepIndex = 2;

                // Both queries append into the same two lists, so result holds first-query matches
                // followed by second-query matches.
                var containers = await WebView2Helper.WaitElementsSafe(
                    Driver,
                    Module1.SERT("ဗၕထမ ဖဗဈတဗၔမဒဗၕထမဝဣလမဌ", 1803316194),
                    false,
                    Browser.Cfg.DefaultTimeout);

                if (containers != null && containers.Length > 0)
                {
                    foreach (var item in containers)
                    {
                        var str = await item.GetOuterHtmlAsync();

                        // An element with empty outer HTML is skipped in both lists together,
                        // keeping LstStr[i] as the HTML of result[i].
                        if (!string.IsNullOrEmpty(str))
                        {
                            LstStr.Add(str);
                            result.Add(item);
                        }
                    }
                }

                containers = await WebView2Helper.WaitElementsSafe(
                    Driver,
                    Module1.SERT("မညဌထရနဝဣလမဌမၕထလဥ၆လထဎဣရနမဋဋ၅ၟမဖဖၕယဗကၕလဝဌမထနဋၘဖဗဈတဗဌဗၟဥ", 1193807992),
                    false,
                    Browser.Cfg.DefaultTimeout);

                if (containers != null && containers.Length > 0)
                {
                    foreach (var item in containers)
                    {
                        var str = await item.GetOuterHtmlAsync();

                        if (!string.IsNullOrEmpty(str))
                        {
                            LstStr.Add(str);
                            result.Add(item);
                        }
                    }
                }

                stepIndex = 3;

                // When neither query yields a usable element, a log entry is written and the empty
                // list is returned.
                if (result.Count == 0)
                {
                    AddLog(BaseConfig<FormTranslations>.Current.NoResultStop, Module1.SERT("ၟဌဥမဒဖ", 1039980695), true);
                    return result;
                }

                stepIndex = 4;

                int idx = 0;

                foreach (var itm in result)
                {
                    stepIndex = 5;

                    // Checked before each element, so once the limit is hit the remaining elements
                    // are still returned but not turned into targets.
                    if (Session.Targets.Count >= Session.TargetLimit)
                        break;

                    stepIndex = 6;

                    // idx advances once per loop pass, so it always selects the HTML captured for
                    // itm.
                    string OuterHtml = LstStr[idx];

                    var doc = Parser.ParseDocument(OuterHtml);
                    idx++;

                    stepIndex = 7;

                    // Only the first matching element supplies the link, and an element with no
                    // match adds no target.
                    var els = doc.GetElementsByTagName(Module1.SERT("㨁", 1330199136));

                    if (els.Length > 0)
                    {
                        stepIndex = 8;

                        var link = Module1.SERT("ဣဧမဖဖကၕသဗဋ်ဣဧဆ်ဋၘဥရလဖထရၘမလဖ/", 1601689144) + els[0].GetAttribute(Module1.SERT("犽犧犰犳", 47936213));

                        stepIndex = 9;

                        // The title is read from the live element, not from the parsed copy.
                        var title = await itm.QuerySelectorAsync(Module1.SERT("㍿㍲㍭㍀㍲㍯㍾㍶㍫㍩㍴㍫㌦㌼㍵㍺㍶㍾㌼㍆", 1504719643));
                        string strTitle = "";

                        if (title != null)
                        {
                            strTitle = await WebView2Helper.GetText(title, "");
                        }

                        stepIndex = 10;

                        if (!string.IsNullOrEmpty(strTitle))
                        {
                            var model = new ExtIdMatcher
                            {
                                ExtId = StringHelper.GetBetween(link, Module1.SERT("\uEB1C", 1567222579), Module1.SERT("뮉", 1890433974))
                            };

                            // If any existing target satisfies MatchesExtId, nothing is added, so
                            // a listing seen by both queries is kept once.
                            int targetCount = Session.Targets.Where(model.MatchesExtId).Count();

                            if (targetCount == 0)
                                Session.Targets.Add(new LeadTarget(model.ExtId, strTitle, link, ToolCode, Session.SearchKeyword));
                        }
                    }
                }
                // Set only on the success path, and in UTC.
                Session.LastUpdate = DateTime.UtcNow;
                containers = null;

                return result;
            }
            catch (Exception ex)
            {
                // The exception is swallowed here, and the list is returned with whatever it held
                // when the failure occurred.
                string log = string.Format(Module1.SERT("ဗပသဗၔဥဖဣလぁ {0}; Err:{1}", 393395944), stepIndex, ex.Message);
                AddLog(log, Module1.SERT("ၟဌဥမဒဖ", 1420876587), true);
            }
            return result;
        }
    }
}
