/*
 * When the category selection changes, stores the chosen category in the session and navigates the
 * browser to that category's listing page, waiting up to 30 seconds; failures are logged with the
 * last step reached.
 */
using System;

namespace Obsalin
{
    public partial class FrmEncuentra24CostaRica : FrmWithCallBack
    {
        private async void RefreshDataList()
        {
            await SetDataList(true);
        }

        private async void ChangeCategory(object sender, EventArgs e)
        {
            // Holds the last step begun, so a logged error shows where it failed; 0 means it
            // failed before step 1.
            int phase = 0;
            try
            {
                phase = 1;
                Session.Category = Category.Text;
                phase = 2;
                string categoryId = GetCategoryId(Session.Category);
                phase = 3;
                string url = BaseUrl + "/s/مطاعم-و-مشريب" + categoryId;
                phase = 4;
                // Without a browser, the session category is still updated, but no page is loaded.
                if (Browser == null)
                {

                    return;

                }

                Browser.WebView.Stop();
                await Browser.NavigateAndWaitAsync(url, 30000);



            }
            catch (Exception ex)
            {
                // Exceptions are caught here because an async void handler has no task for callers
                // to observe.
                this.AddLog(string.Format("{0}  {1}", phase, ex.Message), "⨫⨜⨜⨁⨜", true);
            }
        }
    }
}
