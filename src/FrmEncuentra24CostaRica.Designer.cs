namespace Obsalin
{
    partial class FrmEncuentra24CostaRica
    {
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.MainContainer = new Sunny.UI.UISplitContainer();
            this.Tab1 = new Sunny.UI.UITabControl();
            this.TabProcess = new System.Windows.Forms.TabPage();
            this.TabResult = new System.Windows.Forms.TabPage();
            this.TabLogs = new System.Windows.Forms.TabPage();
            this.LblCategory = new Sunny.UI.UILabel();
            this.Category = new Sunny.UI.UIComboBox();
            this.LblLimitResults = new Sunny.UI.UILabel();
            this.LimitResults = new Sunny.UI.UITextBox();
            this.LblSaveToList = new Sunny.UI.UILabel();
            this.SaveToList = new Sunny.UI.UIComboTreeView();
            this.BtnAddList = new Sunny.UI.UISymbolButton();
            this.BtnRefreshList = new Sunny.UI.UISymbolButton();
            this.LblOptions = new Sunny.UI.UILabel();
            this.IsDebug = new Sunny.UI.UICheckBox();
            this.IsLoadImages = new Sunny.UI.UICheckBox();
            this.BtnOtherOptions = new Sunny.UI.UIButton();
            this.LblData = new Sunny.UI.UILabel();
            this.BtnProses = new Sunny.UI.UIButton();
            this.BtnContinue = new Sunny.UI.UIButton();
            this.BtnActions = new Sunny.UI.UIButton();
            this.BtnExportToExcel = new Sunny.UI.UIButton();
            this.Progres = new Sunny.UI.UIProcessBar();
            this.Waiting = new Sunny.UI.UIProgressIndicator();
            this.TimerWaiting = new System.Windows.Forms.Timer(this.components);
            this.MnActions = new Sunny.UI.UIContextMenuStrip(this.components);
            this.MnClearCache = new System.Windows.Forms.ToolStripMenuItem();
            this.MnTest = new System.Windows.Forms.ToolStripMenuItem();
            this.MainContainer.Panel2.SuspendLayout();
            this.MainContainer.SuspendLayout();
            this.Tab1.SuspendLayout();
            this.TabProcess.SuspendLayout();
            this.MnActions.SuspendLayout();
            this.SuspendLayout();
            //
            // MainContainer
            //
            this.MainContainer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.MainContainer.Name = "MainContainer";
            this.MainContainer.Panel2.Controls.Add(this.Tab1);
            this.MainContainer.Size = new System.Drawing.Size(1200, 760);
            this.MainContainer.SplitterDistance = 770;
            //
            // Tab1
            //
            this.Tab1.Controls.Add(this.TabProcess);
            this.Tab1.Controls.Add(this.TabResult);
            this.Tab1.Controls.Add(this.TabLogs);
            this.Tab1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.Tab1.Name = "Tab1";
            this.Tab1.SelectedIndex = 0;
            //
            // TabProcess
            //
            this.TabProcess.Controls.Add(this.LblCategory);
            this.TabProcess.Controls.Add(this.Category);
            this.TabProcess.Controls.Add(this.LblLimitResults);
            this.TabProcess.Controls.Add(this.LimitResults);
            this.TabProcess.Controls.Add(this.LblSaveToList);
            this.TabProcess.Controls.Add(this.SaveToList);
            this.TabProcess.Controls.Add(this.BtnAddList);
            this.TabProcess.Controls.Add(this.BtnRefreshList);
            this.TabProcess.Controls.Add(this.LblOptions);
            this.TabProcess.Controls.Add(this.IsDebug);
            this.TabProcess.Controls.Add(this.IsLoadImages);
            this.TabProcess.Controls.Add(this.BtnOtherOptions);
            this.TabProcess.Controls.Add(this.LblData);
            this.TabProcess.Controls.Add(this.BtnProses);
            this.TabProcess.Controls.Add(this.BtnContinue);
            this.TabProcess.Controls.Add(this.BtnActions);
            this.TabProcess.Controls.Add(this.BtnExportToExcel);
            this.TabProcess.Controls.Add(this.Progres);
            this.TabProcess.Controls.Add(this.Waiting);
            this.TabProcess.Name = "TabProcess";
            this.TabProcess.Text = "Process";
            //
            // TabResult
            //
            this.TabResult.Name = "TabResult";
            this.TabResult.Text = "Result";
            //
            // TabLogs
            //
            this.TabLogs.Name = "TabLogs";
            this.TabLogs.Text = "Logs";
            //
            // LblCategory
            //
            this.LblCategory.Location = new System.Drawing.Point(10, 12);
            this.LblCategory.Name = "LblCategory";
            this.LblCategory.Size = new System.Drawing.Size(370, 20);
            this.LblCategory.Text = "Category";
            //
            // Category
            //
            this.Category.Location = new System.Drawing.Point(10, 34);
            this.Category.Name = "Category";
            this.Category.Size = new System.Drawing.Size(370, 28);
            this.Category.SelectedIndexChanged += new System.EventHandler(this.Category_SelectedIndexChanged);
            //
            // LblLimitResults
            //
            this.LblLimitResults.Location = new System.Drawing.Point(10, 70);
            this.LblLimitResults.Name = "LblLimitResults";
            this.LblLimitResults.Size = new System.Drawing.Size(370, 20);
            this.LblLimitResults.Text = "Limit results";
            //
            // LimitResults
            //
            this.LimitResults.Location = new System.Drawing.Point(10, 92);
            this.LimitResults.Name = "LimitResults";
            this.LimitResults.Size = new System.Drawing.Size(120, 25);
            this.LimitResults.KeyDown += new System.Windows.Forms.KeyEventHandler(this.LimitResults_KeyDown);
            this.LimitResults.TextChanged += new System.EventHandler(this.LimitResults_TextChanged);
            //
            // LblSaveToList
            //
            this.LblSaveToList.Location = new System.Drawing.Point(10, 128);
            this.LblSaveToList.Name = "LblSaveToList";
            this.LblSaveToList.Size = new System.Drawing.Size(300, 20);
            this.LblSaveToList.Text = "Save to list";
            //
            // SaveToList
            //
            this.SaveToList.Location = new System.Drawing.Point(10, 150);
            this.SaveToList.Name = "SaveToList";
            this.SaveToList.Size = new System.Drawing.Size(300, 90);
            //
            // BtnAddList
            //
            this.BtnAddList.Location = new System.Drawing.Point(316, 150);
            this.BtnAddList.Name = "BtnAddList";
            this.BtnAddList.Size = new System.Drawing.Size(30, 30);
            this.BtnAddList.Text = "+";
            this.BtnAddList.Click += new System.EventHandler(this.BtnAddList_Click);
            //
            // BtnRefreshList
            //
            this.BtnRefreshList.Location = new System.Drawing.Point(350, 150);
            this.BtnRefreshList.Name = "BtnRefreshList";
            this.BtnRefreshList.Size = new System.Drawing.Size(30, 30);
            this.BtnRefreshList.Text = "↻";
            this.BtnRefreshList.Click += new System.EventHandler(this.BtnRefreshList_Click);
            //
            // LblOptions
            //
            this.LblOptions.Location = new System.Drawing.Point(10, 250);
            this.LblOptions.Name = "LblOptions";
            this.LblOptions.Size = new System.Drawing.Size(370, 20);
            this.LblOptions.Text = "Options";
            //
            // IsDebug
            //
            this.IsDebug.Location = new System.Drawing.Point(10, 272);
            this.IsDebug.Name = "IsDebug";
            this.IsDebug.Size = new System.Drawing.Size(110, 25);
            this.IsDebug.Text = "Debug";
            this.IsDebug.CheckedChanged += new System.EventHandler(this.IsDebug_CheckedChanged);
            //
            // IsLoadImages
            //
            this.IsLoadImages.Location = new System.Drawing.Point(125, 272);
            this.IsLoadImages.Name = "IsLoadImages";
            this.IsLoadImages.Size = new System.Drawing.Size(120, 25);
            this.IsLoadImages.Text = "Load images";
            this.IsLoadImages.CheckedChanged += new System.EventHandler(this.IsLoadImages_CheckedChanged);
            //
            // BtnOtherOptions
            //
            this.BtnOtherOptions.Location = new System.Drawing.Point(250, 268);
            this.BtnOtherOptions.Name = "BtnOtherOptions";
            this.BtnOtherOptions.Size = new System.Drawing.Size(130, 30);
            this.BtnOtherOptions.Text = "Other options";
            this.BtnOtherOptions.Click += new System.EventHandler(this.BtnOtherOptions_Click);
            //
            // LblData
            //
            this.LblData.Location = new System.Drawing.Point(10, 315);
            this.LblData.Name = "LblData";
            this.LblData.Size = new System.Drawing.Size(370, 20);
            this.LblData.Text = "Data";
            //
            // BtnProses
            //
            this.BtnProses.Location = new System.Drawing.Point(10, 338);
            this.BtnProses.Name = "BtnProses";
            this.BtnProses.Size = new System.Drawing.Size(120, 35);
            this.BtnProses.Text = "Start";
            this.BtnProses.Click += new System.EventHandler(this.BtnProses_Click);
            //
            // BtnContinue
            //
            this.BtnContinue.Location = new System.Drawing.Point(136, 338);
            this.BtnContinue.Name = "BtnContinue";
            this.BtnContinue.Size = new System.Drawing.Size(120, 35);
            this.BtnContinue.Text = "Continue";
            this.BtnContinue.Visible = false;
            this.BtnContinue.Click += new System.EventHandler(this.BtnContinue_Click);
            //
            // BtnActions
            //
            this.BtnActions.Location = new System.Drawing.Point(262, 338);
            this.BtnActions.Name = "BtnActions";
            this.BtnActions.Size = new System.Drawing.Size(118, 35);
            this.BtnActions.Text = "Actions";
            this.BtnActions.Click += new System.EventHandler(this.BtnActions_Click);
            //
            // BtnExportToExcel
            //
            this.BtnExportToExcel.Location = new System.Drawing.Point(10, 382);
            this.BtnExportToExcel.Name = "BtnExportToExcel";
            this.BtnExportToExcel.Size = new System.Drawing.Size(180, 30);
            this.BtnExportToExcel.Text = "Export to Excel";
            this.BtnExportToExcel.Visible = false;
            this.BtnExportToExcel.Click += new System.EventHandler(this.BtnExportToExcel_Click);
            //
            // Progres
            //
            this.Progres.Location = new System.Drawing.Point(10, 422);
            this.Progres.Name = "Progres";
            this.Progres.Size = new System.Drawing.Size(370, 20);
            this.Progres.Visible = false;
            //
            // Waiting
            //
            this.Waiting.Location = new System.Drawing.Point(10, 448);
            this.Waiting.Name = "Waiting";
            this.Waiting.Size = new System.Drawing.Size(370, 10);
            this.Waiting.Visible = false;
            //
            // TimerWaiting
            //
            this.TimerWaiting.Tick += new System.EventHandler(this.TimerWaiting_Tick);
            //
            // MnActions
            //
            this.MnActions.Items.AddRange(new System.Windows.Forms.ToolStripItem[] { this.MnClearCache, this.MnTest });
            this.MnActions.Name = "MnActions";
            //
            // MnClearCache
            //
            this.MnClearCache.Name = "MnClearCache";
            this.MnClearCache.Text = "Clear cache";
            this.MnClearCache.Click += new System.EventHandler(this.MnClearCache_Click);
            //
            // MnTest
            //
            this.MnTest.Name = "MnTest";
            this.MnTest.Text = "Test";
            this.MnTest.Click += new System.EventHandler(this.MnTest_Click);
            //
            // FrmEncuentra24CostaRica
            //
            this.ClientSize = new System.Drawing.Size(1200, 760);
            this.Controls.Add(this.MainContainer);
            this.Name = "FrmEncuentra24CostaRica";
            this.MainContainer.Panel2.ResumeLayout(false);
            this.MainContainer.ResumeLayout(false);
            this.Tab1.ResumeLayout(false);
            this.TabProcess.ResumeLayout(false);
            this.MnActions.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
