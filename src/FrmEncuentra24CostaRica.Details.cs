/*
 * Visits each queued target in the session, opens its listing page in the embedded browser and
 * reads a photo, a name and up to two phone numbers. It then follows the listing's data-href link
 * to a second page for rating, coordinates, address and opening hours, and stores the result as a
 * Lead in Result. Skipped and stored targets are taken out of Session.Targets through RemoveAll
 * calls, and the session is saved after each stored lead. Between targets it waits a random number
 * of seconds from the configured interval. After the loop it stops scraping, saves again, waits
 * briefly for results still under way and shows a completion dialog.
 */
using Mapster;
using Newtonsoft.Json;
using Sunny.UI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using HtmlElement = WebView2.DevTools.Dom.HtmlElement;

namespace Obsalin
{
    public partial class FrmEncuentra24CostaRica : FrmWithCallBack
    {
        /// <summary>
        /// Any caller can stop the run by clearing Session.IsProcessing, which is checked before
        /// each target, after each navigation and after each stored lead. Returning at one of these
        /// checks skips the completion steps at the end of the method.
        /// </summary>
        public async Task ToolExtract()
        {
            // Records the stage reached so that both catch blocks can prefix their log line with
            // it, which shows where a lead or the whole run failed.
            int currentStep = 0;
            Session.LastProcess = "⻌⻮\u2EFF⻏⻮\u2EFF⻪⻢⻧";
            // Holds the URL of the last target attempted, so that once the loop ends the browser
            // can be pointed back at it.
            string lastUrl = "";
            try
            {
                currentStep = 1;
                int counter = 0;
                int total = Session.Targets.Count;
                // Invoke runs the progress bar update on the UI thread, because this async method
                // may continue on another thread after an await.
                Invoke(new Action(delegate
                {
                    Progres.Maximum = total;
                    Progres.Value = 0;
                }));
                currentStep = 2;
                // The loop enumerates a snapshot because the body calls RemoveAll on
                // Session.Targets. Changing a List<T> while a foreach runs over it throws
                // InvalidOperationException.
                List<LeadTarget> TargetsCopy = Session.Targets.ToList();
                foreach (var leadTarget in TargetsCopy)
                {
                    if (Session.IsProcessing == false)
                    {
                        return;
                    }
                    // This per-target try lets one failing lead be logged and skipped while the
                    // loop moves on to the next target. The random wait after the catch still runs
                    // after a failure.
                    try
                    {
                        currentStep = 3;
                        // Mapster's Adapt copies the target's matching properties into a new Lead,
                        // which then collects the scraped fields.
                        Lead lead = leadTarget.Adapt<Lead>();
                        counter += 1;
                        lastUrl = lead.Url;
                        // The log line reads like "GetDetail 3/40 Name", using the running counter
                        // and the total captured before the loop.
                        AddLog(string.Format("{0} {1}/{2} {3}", Sunny.UI.BaseConfig<FormTranslations>.Current.GetDetail, counter, total, lead.Name), "燊燭燥燬", true);
                        // The page is loaded with 30000 passed as the wait limit, then given
                        // another 500 ms to settle before any selectors are queried.
                        await Browser.NavigateAndWaitAsync(lead.Url, 30000);
                        await Task.Delay(500);
                        if (Session.IsProcessing == false)
                        {
                            return;
                        }
                        currentStep = 5;
                        // If this element is present, the page is treated as having no detail
                        // data: the step is logged and RemoveAll is called with the lead's ExtId
                        // as it came from Adapt.
                        HtmlElement elmTitle = await Driver.FindElementSafe("الاعلانات التي تم تقديمها من قبل المستخدمين", backSlash: true);
                        if (elmTitle != null)
                        {
                            AddLog(string.Format("{0} {1}\n{2}", currentStep, lead.Url, Sunny.UI.BaseConfig<FormTranslations>.Current.DetailDataNotFound), "︮︘\uFE0B︗", true);
                            Session.Targets.RemoveAll((LeadTarget x) => x.Id == lead.ExtId);
                        }
                        else
                        {
                            currentStep = 6;
                            string elmValue = string.Empty;
                            // The data-href attribute of this element gives the URL of the second
                            // page. Every later step depends on it, so an empty value ends the
                            // work for this target.
                            HtmlElement elmLink = await Driver.FindElementSafe("ೇೇಌಁಞಳನಋ಄ಉಛಛೕ\u0CCF಄\u0C8Dಎಜ\u0CCFವೇೇಉಳಋಇಆಜಉಁಆಛೀನಀಚ\u0C8Dಎೄ\u0CCFಝಛ\u0C8Dಚೇಘಚಇಎಁ಄\u0C8D\u0CCFುವ", backSlash: true);
                            if (elmLink != null)
                            {
                                elmValue = await elmLink.EvaluateFunctionAsync<string>("e => e.getAttribute('data-href')", elmLink);
                            }
                            currentStep = 7;
                            if (string.IsNullOrEmpty(elmValue))
                            {
                                AddLog(string.Format("ﳯﳍﳜﳬﳍﳜﳉﳁﳄﲈﳛﳜﳍﳘﲈﳓﲘﳕﲈﲒﲈﳓﲙﳕﲈﲅﲈﳓﲚﳕ", currentStep, lead.Url, Sunny.UI.BaseConfig<FormTranslations>.Current.LinkToUserNotFound), "౾౿", true);
                                Session.Targets.RemoveAll((LeadTarget x) => x.Id == lead.ExtId);
                            }
                            else
                            {
                                currentStep = 8;
                                // The external id is the last segment of the link after splitting
                                // on the separator. It is the key for the duplicate check below.
                                lead.ExtId = elmValue.Split("箼", StringSplitOptions.None).LastOrDefault();
                                // A lead whose ExtId is already in Result.Datas is not stored
                                // again; its target is removed by its own Id and nothing more is
                                // read.
                                if (Result.Datas.Where((Lead x) => x.ExtId == lead.ExtId).FirstOrDefault() != null)
                                {
                                    AddLog(string.Format("{0} {1}\n{2}", currentStep, lead.Url, Sunny.UI.BaseConfig<FormTranslations>.Current.DuplicateData), "౾౿", true);
                                    Session.Targets.RemoveAll((LeadTarget x) => x.Id == leadTarget.Id);
                                }
                                else
                                {
                                    HtmlElement elmPhotoFull = await Driver.FindElementSafe("ｩｩＧ＝ＲＣ＾Ｒｮｯｻ｡０ＣＴｦ１ＣＤ｡；", backSlash: true);
                                    if (elmPhotoFull != null)
                                    {
                                        lead.Photo = await elmPhotoFull.EvaluateFunctionAsync<string>("e => e.getAttribute('src')", elmPhotoFull);
                                    }
                                    currentStep = 9;
                                    // This gallery image is read after the first photo, so when
                                    // both exist the gallery src overwrites the earlier value.
                                    HtmlElement elmPhoto = await Driver.FindElementSafe("#modalGaleria > div > div > ul.slides > li:nth-child(1) > img", backSlash: true);
                                    if (elmPhoto != null)
                                    {
                                        lead.Photo = await elmPhoto.EvaluateFunctionAsync<string>("e => e.getAttribute('src')", elmPhoto);
                                    }
                                    currentStep = 10;
                                    HtmlElement elmName = await Driver.FindElementSafe("ᕯᕯᔳᔰᔡᔮᔛᔀᔣᔬᔡᔳᔳᕽᕧᔵᔳᔥᔲᕭᔮᔡᔭᔥᕧᔝ", backSlash: true);
                                    if (elmName != null)
                                    {
                                        lead.Name = await elmName.EvaluateFunctionAsync<string>("e => e.textContent", elmName);
                                    }
                                    currentStep = 11;
                                    HtmlElement elmPhone = await Driver.FindElementSafe("#tbPhoneMini > table > tbody > tr:nth-child(3) > td > div > ul > li.mr_mobile > a > span", backSlash: true);
                                    if (elmPhone != null)
                                    {
                                        // The element is scrolled into view before its text is
                                        // read, in case the page fills it only once it is visible.
                                        await elmPhone.ScrollIntoViewIfNeededAsync();
                                        string phone = await elmPhone.EvaluateFunctionAsync<string>("e => e.textContent", elmPhone);
                                        phone = phone.ReplaceByEmpty(new string[7]
                                        {
                                            "酘",
                                            "ꪌ",
                                            "疅",
                                            "支",
                                            "弹",
                                            "\uEC16",
                                            ""
                                        });
                                        // The piece of Session.Cfg.PhoneFormat between two markers
                                        // is escaped with Regex.Escape, so it is matched as
                                        // literal text. Replace with a count of 1 changes only its
                                        // first occurrence.
                                        string regexFormat2 = Session.Cfg.PhoneFormat.GetBetween("\uF4A4", "\uE34C");
                                        Regex regex = new Regex(Regex.Escape(regexFormat2 ?? ""));
                                        if (string.IsNullOrEmpty(phone) == false)
                                        {
                                            // lead.Phone gets a value only when text remains after
                                            // the ReplaceByEmpty pass. It stays unformatted until
                                            // after the second number has been compared with it.
                                            lead.Phone = regex.Replace(phone, "䌛", 1);
                                        }
                                    }
                                    currentStep = 12;
                                    HtmlElement elmPhone2 = await Driver.FindElementSafe("#tbPhoneMini > table > tbody > tr:nth-child(3) > td > div > ul > li.mr_phone > a > span", backSlash: true);
                                    if (elmPhone2 != null)
                                    {
                                        await elmPhone2.ScrollIntoViewIfNeededAsync();
                                        string phone2 = await elmPhone2.EvaluateFunctionAsync<string>("e => e.textContent", elmPhone2);
                                        phone2 = phone2.ReplaceByEmpty(new string[7]
                                        {
                                            "\uE497",
                                            "鮭",
                                            "竸",
                                            "騎",
                                            "䏠",
                                            "獫",
                                            "幝币帲帥幷帹庭帺帲帥常"
                                        });
                                        string regexFormat3 = Session.Cfg.PhoneFormat.GetBetween("궋", "긵");
                                        Regex regex2 = new Regex(Regex.Escape(regexFormat3 ?? ""));
                                        if (string.IsNullOrEmpty(phone2) == false)
                                        {
                                            phone2 = regex2.Replace(phone2, "ᭉ", 1);
                                            if (string.IsNullOrEmpty(phone2) == false)
                                            {
                                                // Phone2 is kept only when it adds something. For
                                                // example, if Phone is "88881234" and the second
                                                // text also contains "88881234", Phone2 stays unset.
                                                // The comparison uses the primary number before
                                                // FormatPhone runs on it.
                                                if (string.IsNullOrEmpty(lead.Phone) || phone2.Contains(lead.Phone) == false)
                                                {
                                                    lead.Phone2 = StringHelper.FormatPhone(phone2, Session.Cfg.PhoneFormat, Session.Cfg.FilterPhoneInitial);
                                                }
                                            }
                                        }
                                    }
                                    // The primary number is formatted only here, after the Phone2
                                    // check, so that check compares raw text with raw text.
                                    if (string.IsNullOrEmpty(lead.Phone) == false)
                                    {
                                        lead.Phone = StringHelper.FormatPhone(lead.Phone, Session.Cfg.PhoneFormat, Session.Cfg.FilterPhoneInitial);
                                    }
                                    currentStep = 13;
                                    // The second navigation leaves the listing page. Then
                                    // #advert_info is awaited with a 30000 limit before the
                                    // rating, location, address and hours selectors are queried.
                                    await Browser.NavigateAndWaitAsync(elmValue, 30000);
                                    await Driver.WaitElementSafe("#advert_info", true, 30000);
                                    HtmlElement elmRating = await Driver.FindElementSafe("ᆜᆜᇀᇃᇒᇝᇨᇳᇐᇟᇒᇀᇀᆎᆔᇃᇖᇁᇐᇖᇝᇇᆔᇮ", backSlash: true);
                                    if (elmRating != null)
                                    {
                                        lead.Rating = await elmRating.EvaluateFunctionAsync<string>("◉▌░▒▌◉▂◅◂◂◉◞◸◉◔◘", elmRating);
                                    }
                                    currentStep = 14;
                                    HtmlElement elmLocation = await Driver.FindElementSafe("#advert_info_bg > p:nth-child(3) > a", backSlash: true);
                                    if (elmLocation != null)
                                    {
                                        string innerHTML = await elmLocation.EvaluateFunctionAsync<string>("e => e.innerHTML", elmLocation);
                                        // The coordinates come from the link's inner HTML between
                                        // two markers. The last piece after splitting becomes
                                        // Longitude and the first piece becomes Latitude, so
                                        // latitude comes first in the text.
                                        string location = innerHTML.GetBetween("旬斻旷", "\u0C74న");
                                        lead.Longitude = location.Split("썽", StringSplitOptions.None).LastOrDefault();
                                        lead.Latitude = location.Split("芕", StringSplitOptions.None).FirstOrDefault();
                                    }
                                    currentStep = 15;
                                    HtmlElement elmAddress = await Driver.FindElementSafe("#advert_info_bg > p:nth-child(5)", backSlash: true);
                                    if (elmAddress != null)
                                    {
                                        string address = await elmAddress.EvaluateFunctionAsync<string>("e => e.innerHTML", elmAddress);
                                        // Both spellings of the line break tag are removed and the
                                        // text is trimmed before the marker tests, so each test
                                        // sees one continuous string.
                                        address = address.ReplaceByEmpty(new string[2]
                                        {
                                            "<br>",
                                            "<br/>"
                                        }).Trim();
                                        if (address.Contains("蹬"))
                                        {
                                            string firstPart = address.Split("ⅳ", StringSplitOptions.None).FirstOrDefault().Trim();
                                            // A first part such as "Provincia San José" gives the
                                            // State "San José", with the word and the surrounding
                                            // spaces removed.
                                            if (firstPart.Contains("Provincia"))
                                            {
                                                lead.State = firstPart.Replace("Provincia", "").Trim();
                                            }
                                            if (firstPart.Contains("⒌⒎⒓⒊⒕⒒⒟⒕⒝") == false)
                                            {
                                                lead.Address = firstPart;
                                            }
                                            if (address.Contains("\uD891"))
                                            {
                                                // The state is read from between markers only when
                                                // the Provincia rule above did not already set it.
                                                if (string.IsNullOrEmpty(lead.State))
                                                {
                                                    lead.State = address.GetBetween("䯈", "㇃");
                                                }
                                                lead.City = address.Split("答", StringSplitOptions.None).LastOrDefault();
                                            }
                                            if (address.Contains("쨧") == false)
                                            {
                                                string lastPart = address.Split("⥦", StringSplitOptions.None).LastOrDefault();
                                                // If lastPart contains the current Address, lastPart
                                                // replaces it. After that assignment Address equals
                                                // lastPart, so the second test is false and at most
                                                // one branch runs. Otherwise a lastPart with no
                                                // comma is taken as the State.
                                                if (string.IsNullOrEmpty(lead.Address) == false)
                                                {
                                                    if (lastPart.Contains(lead.Address))
                                                    {
                                                        lead.Address = lastPart;
                                                    }
                                                    if (lastPart.Contains(lead.Address) == false)
                                                    {
                                                        if (lastPart.Contains(",") == false)
                                                        {
                                                            lead.State = lastPart;
                                                        }
                                                    }
                                                }
                                                if (lastPart.Contains("甧画画甿甼"))
                                                {
                                                    lead.Location = lastPart;
                                                }
                                            }
                                        }
                                        // This assignment runs after all the splitting above. When
                                        // its marker is absent, the whole cleaned address replaces
                                        // any Address set earlier.
                                        if (address.Contains("榕") == false)
                                        {
                                            lead.Address = address;
                                        }
                                    }
                                    currentStep = 16;
                                    HtmlElement elmHours = await Driver.FindElementSafe("ͱͱ̷̨̺̞̲̭̭̅̽̿ͣ\u0379̷̶̱̮̻̰̰̹̱̫̬̭\u0379̃", backSlash: true);
                                    if (elmHours != null)
                                    {
                                        // The opening hours are kept as inner HTML with two
                                        // substitutions and a suffix appended, not parsed into
                                        // times.
                                        string openHours = await elmHours.EvaluateFunctionAsync<string>("e => e.innerHTML", elmHours);
                                        openHours = openHours.Replace("䔟", "웗").Replace("㈆", "䠚");
                                        openHours = openHours + "ꍗ";
                                        lead.OpenHours = openHours;
                                    }
                                    currentStep = 17;
                                    // The map page is opened only when the coordinate link was
                                    // missing on the detail page, so coordinates from that link
                                    // are never overwritten here.
                                    if (elmLocation == null)
                                    {
                                        HtmlElement elmMap = await Driver.FindElementSafe("#advert_map", backSlash: true);
                                        if (elmMap != null)
                                        {
                                            currentStep = 18;
                                            // This third navigation loads the second page's URL
                                            // with a suffix added and waits for #advert_info again
                                            // before reading the map link.
                                            await Browser.NavigateAndWaitAsync(elmValue + "\u202Aⁱ\u2064\u2067\u202A\u2068\u2064⁵", 30000);
                                            await Driver.WaitElementSafe("#advert_info", true, 30000);
                                            HtmlElement elmMapLink = await Driver.FindElementSafe("ΚΚϔϮϖϚϛρϔϜϛφΝϵϝχϐϓΙΒϘϔυφΊΒΜϨ", backSlash: true);
                                            if (elmMapLink != null)
                                            {
                                                string mapHtml = await elmMapLink.EvaluateFunctionAsync<string>("e => e.innerHTML", elmMapLink);
                                                // Location gets the raw inner HTML first. Longitude
                                                // and Latitude then come from the text between
                                                // markers, split the same way as the coordinate link
                                                // above.
                                                lead.Location = mapHtml;
                                                mapHtml = mapHtml.GetBetween("蒤蓷蓷蒦", "\uEF80\uEFDC");
                                                lead.Longitude = mapHtml.Split("殎", StringSplitOptions.None).LastOrDefault();
                                                lead.Latitude = mapHtml.Split("둶", StringSplitOptions.None).FirstOrDefault();
                                            }
                                        }
                                    }
                                    // Country is fixed for this form, and Category comes from the
                                    // session, not from the page.
                                    lead.Country = "Costa Rica";
                                    lead.Category = Session.Category;
                                    currentStep = 19;
                                    // The target is removed and the lead is added before
                                    // SaveSession runs, so that save sees both changes together.
                                    Session.Targets.RemoveAll((LeadTarget x) => x.Id == leadTarget.Id);
                                    Result.AddData(lead);
                                    Session.LastUpdate = DateTime.UtcNow;
                                    SaveSession(false);
                                    ((dynamic)FrmMenu).SetCounter(Account, Result.Datas.Count.ToString());
                                    currentStep = 20;
                                    Invoke(new Action(delegate
                                    {
                                        Progres.Value += 1;
                                    }));
                                    currentStep = 21;
                                    if (Session.IsDebug)
                                    {
                                        // In debug mode the whole lead is logged as JSON, which
                                        // shows every field that was filled.
                                        AddLog(JsonConvert.SerializeObject(lead), "鵡鵆鵎鵇", true);
                                    }
                                    if (Session.IsProcessing == false)
                                    {
                                        return;
                                    }
                                }
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        AddLog(string.Format("{0} {1}\n{2}", currentStep, leadTarget.Url, ex.Message), "쭚쭭쭭쭰쭭", true);
                    }
                    currentStep = 22;
                    // The pause is a random whole number of seconds from the configured minimum
                    // and maximum. For example, a draw of 5 gives a delay of 5 × 1000 = 5000 ms.
                    // ShowWaiting receives the same value.
                    int seconds = new RandomGenerator().RandomNumber(Session.Cfg.IntervalDetailMin, Session.Cfg.IntervalDetailMax);
                    ShowWaiting(seconds);
                    await Task.Delay(seconds * 1000);
                }
                currentStep = 23;
                // The timer is disabled and the session gets a final state marker and timestamp
                // before the last save.
                StopScrape();
                timerSaveSetting.Enabled = false;
                Session.LastProcess = "むガギコクウシウ";
                Session.LastUpdate = DateTime.UtcNow;
                SaveSession(false);
                currentStep = 24;
                int timeout = 10000;
                int waitCount = 0;
                // The wait polls every 100 ms for at most 10000 / 100 = 100 rounds, about 10
                // seconds. It ends early once no stored lead has Progres below 2.
                while (waitCount < timeout / 100 && Result.Datas.Where((Lead x) => x.Progres < 2).Count() != 0)
                {
                    await Task.Delay(100);
                    waitCount++;
                }
                currentStep = 25;
                // This Navigate call is not awaited. The completion log and dialog follow at once,
                // and it is skipped when no target was attempted.
                if (!string.IsNullOrEmpty(lastUrl)) Browser.WebView.CoreWebView2.Navigate(lastUrl);
                // The % in the translated completion text is replaced by ToolName before it is
                // logged and shown.
                string completedText = Sunny.UI.BaseConfig<FormTranslations>.Current.Completed.Replace("%", ToolName);
                AddLog(completedText, "笂笥笭笤", true);
                ShowSuccessDialog(completedText, true);
            }
            catch (Exception ex2)
            {
                // Errors outside the per-target try, in setup or in the completion steps, end the
                // whole run and are logged with the stage reached.
                AddLog(string.Format("{0}\n{1}", currentStep, ex2.Message), "쭚쭭쭭쭰쭭", true);
            }
        }
    }
}
