/*
 * Loads the list data and starts the browser when the form opens, then turns a start-button click
 * into a running session. InitializeBrowser waits for Browser to exist before initializing it.
 * BtnProsesClicked copies the form's options into Session, clears earlier results and counters,
 * locks the inputs, starts the save timers and saves the session before starting the driver. Both
 * methods record a step number so a caught exception is logged with the step where it failed.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;
using Obsalin.Shared;
using Obsalin.Shared.Models;
using Sunny.UI;

namespace Obsalin;

public partial class FrmEncuentra24CostaRica : FrmWithCallBack
{
	private async void InitializeBrowser()
	{
		int stepNumber = 0;
		try
		{
			stepNumber = 1;
			await SetDataList(false);
			stepNumber = 2;
			int timeout = 10000;
			int waitCount = 0;
			// Polls at most timeout / 100 = 100 times at 100 ms, about ten seconds; if Browser is
			// still null, the call below throws and is logged as step 3.
			while (waitCount < timeout / 100)
			{
				if (Browser != null)
				{
					break;
				}
				await Task.Delay(100);
				waitCount++;
			}
			stepNumber = 3;
			await Browser.InitBrowser();
		}
		catch (Exception ex)
		{
			AddLog(string.Format("{0} - {1}", stepNumber, ex.Message), "EXCEPTION", true);
		}
	}

	private async void BtnProsesClicked()
	{
		int stepNumber = 0;
		try
		{
			stepNumber = 1;
			if (string.IsNullOrEmpty(SaveToList.Text))
			{
				ShowWarningDialog(BaseConfig<FormTranslations>.Current.SelectListBeforeStart, false);
				return;
			}
			stepNumber = 2;
			BtnProses.Enabled = false;
			stepNumber = 3;
			Session.Category = Category.Text;
			// A non-numeric limit throws here and is logged as step 3.
			Session.TargetLimit = Convert.ToInt32(LimitResults.Text);
			Session.IsDebug = IsDebug.Checked;
			Session.IsLoadImage = IsLoadImages.Checked;
			stepNumber = 4;
			Session.LastProcess = "";
			AddLog(BaseConfig<FormTranslations>.Current.Starting, "INFO", true);
			((dynamic)FrmMenu).CreateRecordSession(Account, "S");
			Log.ClearData();
			Result.ClearData();
			Session.Targets.Clear();
			// A limit of "0" becomes 10 before the second conversion, so TargetLimit ends as 10.
			if (LimitResults.Text == "0")
			{
				LimitResults.Text = "10";
			}
			Session.SearchKeyword = "";
			Session.Category = Category.Text;
			Session.TargetLimit = Convert.ToInt32(LimitResults.Text);
			// Names and texts of the checked nodes come from the same traversal, so the two lists
			// stay in the same order.
			Session.ListIds = TreeviewHelper.Descendants(SaveToList.Nodes).Where((TreeNode n) => n.Checked).Select((TreeNode n) => n.Name).ToList();
			Session.ListIdsStr = TreeviewHelper.Descendants(SaveToList.Nodes).Where((TreeNode n) => n.Checked).Select((TreeNode n) => n.Text).ToList();
			Session.IsDebug = IsDebug.Checked;
			Category.Enabled = false;
			LimitResults.Enabled = false;
			SaveToList.Enabled = false;
			BtnAddList.Enabled = false;
			BtnRefreshList.Enabled = false;
			BtnOtherOptions.Enabled = false;
			BtnActions.Enabled = false;
			Progres.Visible = false;
			BtnExportToExcel.Visible = Result.Datas.Count > 0;
			Session.Page = 1;
			Session.ScrollKe = 1;
			Session.IsProcessing = true;
			Session.IsStopScroll = false;
			BtnProses.Text = BaseConfig<FormTranslations>.Current.Stop;
			Session.JmlInsert = 0;
			Session.JmlUpdate = 0;
			Session.JmlIgnored = 0;
			stepNumber = 5;
			timerSaveSetting.Enabled = true;
			timerSaveToDb.Enabled = true;
			Session.LastUpdate = DateTime.UtcNow;
			SaveSession(false);
			stepNumber = 6;
			await Browser.InitDriver("");
		}
		catch (Exception ex)
		{
			AddLog(string.Format("{0} - {1}", stepNumber, ex.Message), "EXCEPTION", true);
			// Only the start button is re-enabled, so the user can try again.
			BtnProses.Enabled = true;
		}
	}
}
