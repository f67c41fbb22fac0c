/*
 * A settings dialog that edits the shared session configuration (Session.Cfg). On load it copies
 * the stored values into its controls, and BtnReset copies in a fresh AppSettings instead. The
 * phone format combo and the save-only-with-phone checkbox write to Session.Cfg as soon as they
 * change. OK writes the remaining fields, parsing each interval box as an integer. SdhInit holds
 * back the phone-prefix preview until loading has filled the controls, and after that every edit
 * to the format or prefixes rebuilds it.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using Sunny.UI;

namespace Obsalin
{
    public partial class FrmEncuentra24CostaRicaSetting : UIEditForm
    {
        /// <summary>
        /// The session whose Cfg this dialog reads and writes directly, so changes are visible to
        /// other code holding the same session even before OK.
        /// </summary>
        private AppSession Session;

        /// <summary>
        /// Stays false while Load runs SetCfg, so the change events that SetCfg raises skip the
        /// preview. Load then builds the preview once, after the controls hold their final values.
        /// </summary>
        private bool SdhInit = false;
        private IContainer components = null;
        private UITabControl Tab1;
        private TabPage TabOptions;
        private TabPage TabFilters;
        private UITextBox FilterUrls;
        private UILabel LblFilterUrls;
        private UILabel LblSecond1;
        private UITextBox IntervalListMin;
        private UILabel LblIntervalList;
        private UILabel uiLabel11;
        private UITextBox IntervalListMax;
        private UILabel uiLabel7;
        private UITextBox IntervalNextPageMax;
        private UILabel LblSecond2;
        private UITextBox IntervalNextPageMin;
        private UILabel LblIntervalNextPage;
        private UILabel uiLabel1;
        private UITextBox IntervalDetailMax;
        private UILabel LblSecond3;
        private UITextBox IntervalDetailMin;
        private UILabel LblIntervalDetail;
        private UISymbolButton BtnReset;
        private UITextBox Password;
        private UILabel LblPassword;
        private UITextBox Username;
        private UILabel LblUsername;
        private UILabel LblLogin;
        private UILabel LblInterval;
        private UILabel LblOptions;
        private UICheckBox IsSaveOnlyHasPhone;
        private UILabel FilterPhoneInitialInfo;
        private UITextBox FilterPhoneInitial;
        private UILabel LblPhoneFormat;
        private UILabel LblFilterPhoneInitial;
        private UIComboBox PhoneFormat;

        public FrmEncuentra24CostaRicaSetting(AppSession session)
        {
            // The login controls are disabled right after the designer creates them, so they are
            // shown but cannot be edited.
            InitializeComponent();

            LblLogin.Enabled = false;
            LblPassword.Enabled = false;
            LblUsername.Enabled = false;
            Password.Enabled = false;
            Username.Enabled = false;

            Session = session;

            TabOptions.BackColor = this.BackColor;
            TabFilters.BackColor = this.BackColor;

            // Registering in App.TranslateForms lets this form take part in translation along with
            // the other registered forms; TranslateForm then applies the current language
            // immediately.
            App.TranslateForms.Add(this);
            TranslateForm();
        }

        private void PhoneFormat_SelectedIndexChanged(object sender, EventArgs e)
        {
            // This also fires when SetCfg selects an item, so it writes the same value back to
            // Session.Cfg. If FindStringExact finds no item, the index becomes -1.
            Session.Cfg.PhoneFormat = this.PhoneFormat.Text;
            if (SdhInit) SetFilterPhoneInitial();
        }

        private void FrmEncuentra24CostaRicaSetting_Load(object sender, EventArgs e)
        {
            SetCfg(Session.Cfg);
            SdhInit = true;
            SetFilterPhoneInitial();
        }

        private void BtnReset_Click(object sender, EventArgs e)
        {
            // Only the controls are reset to default values; Session.Cfg keeps its old interval
            // and URL values until OK copies them from the controls.
            SetCfg(new AppSettings());
        }

        private void IsSaveOnlyHasPhone_CheckedChanged(object sender, EventArgs e)
        {
            Session.Cfg.IsSaveOnlyHasPhone = IsSaveOnlyHasPhone.Checked;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            // The step number goes into the debug log so a failure can be traced to the stage that
            // threw: 1 phone fields, 2 text cleanup, 3 parsing and copying.
            int step = 0;
            try
            {
                step = 1;

                Session.Cfg.PhoneFormat = this.PhoneFormat.Text;
                Session.Cfg.FilterPhoneInitial = this.FilterPhoneInitial.Text;

                step = 2;

                // When a box holds one specific placeholder character, it is replaced with a fixed
                // default number before parsing, so that value parses instead of throwing.
                if (IntervalListMin.Text == "า") IntervalListMin.Text = "1";
                if (IntervalListMax.Text == "ฒ") IntervalListMax.Text = "2";
                if (IntervalNextPageMin.Text == "ถ") IntervalNextPageMin.Text = "6";
                if (IntervalNextPageMax.Text == "ย") IntervalNextPageMax.Text = "8";
                if (IntervalDetailMin.Text == "ำ") IntervalDetailMin.Text = "17";
                if (IntervalDetailMax.Text == "ี") IntervalDetailMax.Text = "21";
                // Only one trailing "|" is removed; for example "a|b||" becomes "a|b|".
                if (StringHelper.Right(FilterUrls.Text, 1) == "|") FilterUrls.Text = StringHelper.Left(FilterUrls.Text, FilterUrls.Text.Length - 1);

                step = 3;

                Session.Cfg.IsSaveOnlyHasPhone = IsSaveOnlyHasPhone.Checked;
                // Convert.ToInt32 throws on empty or non-numeric text. Fields assigned before the
                // failing line keep their new values in Session.Cfg, and the later ones stay
                // unchanged.
                Session.Cfg.IntervalListMin = Convert.ToInt32(IntervalListMin.Text);
                Session.Cfg.IntervalListMax = Convert.ToInt32(IntervalListMax.Text);
                Session.Cfg.IntervalNextPageMin = Convert.ToInt32(IntervalNextPageMin.Text);
                Session.Cfg.IntervalNextPageMax = Convert.ToInt32(IntervalNextPageMax.Text);
                Session.Cfg.IntervalDetailMin = Convert.ToInt32(IntervalDetailMin.Text);
                Session.Cfg.IntervalDetailMax = Convert.ToInt32(IntervalDetailMax.Text);
                Session.Cfg.FilterUrls = this.FilterUrls.Text;
                // LastUpdate is stamped only when every conversion succeeds.
                Session.LastUpdate = DateTime.UtcNow;
            }
            catch (Exception ex)
            {
                App.Debug(string.Format("{0},{1}", step, ex.Message), "FrmEncuentra24CostaRicaSetting.btnOK_Click");
                ShowWarningDialog(ex.Message, false);
                // Setting DialogResult to None keeps the dialog open after the warning, so the
                // user can correct the bad field.
                DialogResult = DialogResult.None;
            }
        }

        private void FilterPhoneInitial_TextChanged(object sender, EventArgs e)
        {
            if (SdhInit) SetFilterPhoneInitial();
        }

        public void SetCfg(AppSettings cfg)
        {
            this.FilterPhoneInitial.Text = cfg.FilterPhoneInitial;
            // When no item matches exactly, the selection is cleared (index -1) rather than
            // falling back to a default.
            this.PhoneFormat.SelectedIndex = this.PhoneFormat.FindStringExact(cfg.PhoneFormat);
            this.IsSaveOnlyHasPhone.Checked = cfg.IsSaveOnlyHasPhone;
            this.IntervalListMin.Text = cfg.IntervalListMin.ToString();
            this.IntervalListMax.Text = cfg.IntervalListMax.ToString();
            this.IntervalNextPageMin.Text = cfg.IntervalNextPageMin.ToString();
            this.IntervalNextPageMax.Text = cfg.IntervalNextPageMax.ToString();
            this.IntervalDetailMin.Text = cfg.IntervalDetailMin.ToString();
            this.IntervalDetailMax.Text = cfg.IntervalDetailMax.ToString();
            this.FilterUrls.Text = cfg.FilterUrls;
        }

        public void TranslateForm()
        {
            var trans = FormTranslations.Current;
            this.Text = trans.Options;
            TabOptions.Text = trans.Options;
            TabFilters.Text = trans.Filters;

            LblLogin.Text = trans.Login;
            LblUsername.Text = trans.Username;
            LblPassword.Text = trans.Password;
            LblOptions.Text = trans.Options;
            IsSaveOnlyHasPhone.Text = trans.IsSaveOnlyHasPhone;
            LblInterval.Text = trans.Interval;
            LblIntervalList.Text = trans.GetDetail;
            LblIntervalNextPage.Text = trans.NextPage;
            LblIntervalDetail.Text = trans.GetDetail;
            LblSecond1.Text = trans.Seconds;
            LblSecond2.Text = trans.Seconds;
            LblSecond3.Text = trans.Seconds;
            LblFilterUrls.Text = trans.FilterBlockedUrls;
            BtnReset.Text = trans.ResetDefault;
        }

        /// <summary>
        /// Builds the preview text shown under the prefix box and saves the cleaned prefixes to
        /// Session.Cfg.
        /// </summary>
        public void SetFilterPhoneInitial()
        {
            // "#" is the fallback preview whenever the format or the prefix list is empty, or when
            // an exception occurs.
            string initial = "#";
            try
            {
                // Any "#" characters are removed from the user's input before it is stored.
                FilterPhoneInitial.Text = FilterPhoneInitial.Text.Replace("#", "");
                Session.Cfg.FilterPhoneInitial = this.FilterPhoneInitial.Text;

                if (!string.IsNullOrEmpty(this.PhoneFormat.Text) && !string.IsNullOrEmpty(this.FilterPhoneInitial.Text))
                {
                    var tmpInitial = StringHelper.GetBetween(this.PhoneFormat.Text, "%PHONE_INITIAL%", "%PHONE%");
                    
                    if (!string.IsNullOrEmpty(this.FilterPhoneInitial.Text))
                    {
                        // Empty entries are kept (StringSplitOptions.None), so "8||6" produces
                        // three items, one with an empty prefix.
                        var tmps = Extensions.Split(this.FilterPhoneInitial.Text, "|", StringSplitOptions.None);
                        List<string> nPhones = new List<string>();

                        for (int i = 0; i < tmps.Length; i += 1)
                        {
                            // For example, if GetBetween returns "X" and the prefixes are "8|6",
                            // the items are "X8()" and "X6()". They are then joined with the fixed
                            // separator.
                            nPhones.Add(tmpInitial + tmps[i] + "()");
                        }
                        initial = string.Join(" หห", nPhones);
                    }
                }
            }
            catch (Exception ex)
            {
                App.Debug("SetFilterPhoneInitial error: " + ex.Message, "SetFilterPhoneInitial");
            }

            // The label is written even after an exception, so it always shows either the built
            // list or "#", followed by "-" and the translated suffix.
            FilterPhoneInitialInfo.Text = initial + "-" + FormTranslations.Current.PhoneInitial;
        }

        protected override void Dispose(bool disposing)
        {
            // components holds designer-created resources; it is disposed only during an explicit
            // Dispose, not during finalization.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
