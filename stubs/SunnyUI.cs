// Stand-in for SunnyUI (Sunny.UI), the WinForms control library the plug-in's forms are built on.
// SunnyUI is not served by the package registry here, so this file holds the members the plug-in
// calls, each written from its callers over the plain WinForms control of the same kind. Dialogs are
// real modal forms.
using System;
using System.Drawing;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Sunny.UI
{
    public enum UIStyle { Blue, Orange }

    /// <summary>A setting kept once per program, read through Current.</summary>
    public class BaseConfig<T> where T : BaseConfig<T>, new()
    {
        public static T Current { get; } = new T();
    }

    public class UIForm : Form
    {
        public UIStyle Style { get; set; } = UIStyle.Blue;

        public UIForm()
        {
            Font = new Font(FontFamily.GenericSansSerif, 9f);
            StartPosition = FormStartPosition.CenterScreen;
        }

        /// <summary>Paints the form in its style's colour.</summary>
        public void Render()
        {
            BackColor = UIMessageForm.StyleColor(Style, true);
        }

        public bool ShowAskDialog(string title, string message) => ShowAskDialog(title, message, Style, true);

        public bool ShowAskDialog(string title, string message, UIStyle style, bool showMask) =>
            UIMessageForm.ShowMessage(this, title, message, style, true);

        public void ShowWarningDialog(string message, bool showMask) =>
            UIMessageForm.ShowMessage(this, "Warning", message, UIStyle.Orange, false);

        public void ShowSuccessDialog(string message, bool showMask) =>
            UIMessageForm.ShowMessage(this, "Success", message, Style, false);
    }

    /// <summary>The modal message dialog: OK, and Cancel when it asks.</summary>
    public class UIMessageForm : UIForm
    {
        public UIMessageForm(string title, string message, UIStyle style, bool ask)
        {
            Text = title;
            Size = new Size(420, 200);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MinimizeBox = MaximizeBox = false;
            Controls.Add(new Label { Name = "Message", Text = message, Dock = DockStyle.Fill, Padding = new Padding(12), BackColor = StyleColor(style, true) });
            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 40, FlowDirection = FlowDirection.RightToLeft };
            if (ask) buttons.Controls.Add(new UIButton { Name = "btnCancel", Text = "Cancel", DialogResult = DialogResult.Cancel });
            buttons.Controls.Add(new UIButton { Name = "btnOK", Text = "OK", DialogResult = DialogResult.OK, BackColor = StyleColor(style, false) });
            Controls.Add(buttons);
        }

        internal static Color StyleColor(UIStyle style, bool light) => style == UIStyle.Orange
            ? (light ? Color.FromArgb(255, 244, 229) : Color.FromArgb(220, 155, 40))
            : (light ? Color.FromArgb(235, 243, 255) : Color.FromArgb(80, 160, 255));

        public static bool ShowMessage(IWin32Window owner, string title, string message, UIStyle style, bool ask)
        {
            using (var form = new UIMessageForm(title, message, style, ask))
            {
                return form.ShowDialog(owner) == DialogResult.OK;
            }
        }
    }

    /// <summary>A form with OK and Cancel at its foot; IsOK tells which closed it.</summary>
    public class UIEditForm : UIForm
    {
        protected readonly UIButton btnOK = new UIButton { Name = "btnOK", Text = "OK" };
        protected readonly UIButton btnCancel = new UIButton { Name = "btnCancel", Text = "Cancel", DialogResult = DialogResult.Cancel };

        /// <summary>True when the dialog was closed with OK.</summary>
        public bool IsOK => base.DialogResult == DialogResult.OK;

        /// <summary>
        /// OK sets it before its Click handlers run and the dialog closes with it after them; a handler
        /// that sets it back to None keeps the dialog open, as on .NET (Mono closes a dialog as soon as
        /// the form's own DialogResult is set).
        /// </summary>
        public new DialogResult DialogResult { get; set; }

        public UIEditForm()
        {
            var foot = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 40, FlowDirection = FlowDirection.RightToLeft };
            foot.Controls.Add(btnCancel);
            foot.Controls.Add(btnOK);
            Controls.Add(foot);
            btnOK.Click += (sender, e) => DialogResult = DialogResult.OK;
            AcceptButton = btnOK;
            CancelButton = btnCancel;
        }

        /// <summary>By now the form's own handlers of OK are wired; this one runs after them.</summary>
        protected override void OnLoad(EventArgs e)
        {
            btnOK.Click += (sender, args) => base.DialogResult = DialogResult;
            base.OnLoad(e);
        }
    }

    public static class UIInputDialog
    {
        /// <summary>Asks for a text in a modal dialog; false when the user cancels.</summary>
        public static bool InputStringDialog(this Form owner, ref string value, string description)
        {
            using (var form = new UIEditForm { Text = description, Size = new Size(360, 140) })
            {
                var input = new UITextBox { Name = "Input", Text = value, Dock = DockStyle.Top };
                form.Controls.Add(input);
                if (form.ShowDialog(owner) != DialogResult.OK || !form.IsOK) return false;
                value = input.Text;
                return true;
            }
        }
    }

    public static class UIMessageBox
    {
        public static Task<bool> ShowAskAsync(string message) =>
            Task.FromResult(UIMessageForm.ShowMessage(null, "Ask", message, UIStyle.Blue, true));
    }

    /// <summary>A short note in a small window that closes itself.</summary>
    public static class UIMessageTip
    {
        public static void ShowOk(string text)
        {
            var tip = new Form { Name = "UIMessageTip", Text = text, FormBorderStyle = FormBorderStyle.None, ShowInTaskbar = false, Size = new Size(320, 40), StartPosition = FormStartPosition.CenterScreen, BackColor = Color.FromArgb(230, 255, 230) };
            tip.Controls.Add(new Label { Text = text, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter });
            var timer = new Timer { Interval = 2000 };
            timer.Tick += (sender, e) => { timer.Dispose(); tip.Close(); };
            tip.Show();
            timer.Start();
        }
    }

    public static class UIControlExtensions
    {
        public static void ShowContextMenuStrip(this Control control, ContextMenuStrip menu, int x, int y) => menu.Show(control, x, y);
    }

    public class UIButton : Button { }

    public class UISymbolButton : Button { }

    public class UICheckBox : CheckBox { }

    public class UITextBox : TextBox { }

    public class UILabel : Label { }

    public class UIComboBox : ComboBox
    {
        public UIComboBox() { DropDownStyle = ComboBoxStyle.DropDownList; }
    }

    /// <summary>A tree of check boxes; its Text is the names of the checked nodes.</summary>
    public class UIComboTreeView : TreeView
    {
        public UIComboTreeView()
        {
            CheckBoxes = true;
        }

        public override string Text
        {
            get => string.Join("; ", Nodes.Cast<TreeNode>().Where(n => n.Checked).Select(n => n.Text));
            set { }
        }
    }

    public class UISplitContainer : SplitContainer { }

    public class UITabControl : TabControl { }

    public class UIProcessBar : ProgressBar { }

    public class UIProgressIndicator : ProgressBar
    {
        public UIProgressIndicator() { Style = ProgressBarStyle.Marquee; }
    }

    public class UIContextMenuStrip : ContextMenuStrip
    {
        public UIContextMenuStrip(System.ComponentModel.IContainer container) : base(container) { }
    }
}
