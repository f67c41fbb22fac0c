using System;
using System.Windows.Forms;
using Obsalin;

namespace Host
{
    /// <summary>The host's part: an account, its menu, the plug-in built and started once its window shows.</summary>
    internal static class Program
    {
        [STAThread]
        private static void Main()
        {
            Application.EnableVisualStyles();
            var account = new Account { Code = "E24CR", Id = "1" };
            var menu = new FrmMenu();
            var plugin = new AppPlugin(account, menu);
            var window = plugin.PluginForm();
            window.Shown += async (sender, e) => await plugin.Start();
            Application.Run(window);
        }
    }
}
