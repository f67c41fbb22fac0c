/*
 * Checks the plug-in as the host drives it: each test makes a fresh data folder, starts the
 * plug-in through Ui and closes it at the end. The first test covers the plug-in's name, its form
 * sitting inside the host window, and Stop disposing that form. The second covers the lists shown
 * in the SaveToList tree, adding a list through the input dialog, and pressing OK without typing a
 * name.
 */
using System.Linq;
using System.Windows.Forms;
using Obsalin;
using Obsalin.Shared;
using Sunny.UI;
using Xunit;

namespace Tests
{
    public class HostTests
    {
        [Fact]
        public void HostBuildsStartsAndStopsThePlugin() => Ui.Run(async () =>
        {
            Ui.NewData();
            var plugin = await Ui.StartPlugin();
            string name = plugin.Name();
            // With Ui.Account the name must begin with E24CR and end with 7.
            Assert.True(name.StartsWith(Ui.Account.Code) && name.EndsWith(Ui.Account.Id));
            Assert.Contains(plugin.FrmPlugin, plugin.PluginForm().Controls.Cast<Control>());
            plugin.Stop();
            Assert.True(plugin.FrmPlugin.IsDisposed);
            Ui.Close(plugin);
        });

        [Fact]
        public void ListsAreShownAndAdded() => Ui.Run(async () =>
        {
            Ui.NewData();
            var service = new LeadService(Ui.Account);
            await service.AddListAsync("Restaurants");
            await service.AddListAsync("Cafes");
            var plugin = await Ui.StartPlugin();
            var lists = Ui.Get<UIComboTreeView>(plugin.FrmPlugin, "SaveToList");
            Assert.Equal(new[] { "Restaurants", "Cafes" }, lists.Nodes.Cast<TreeNode>().Select(n => n.Text));

            // The answer is started before the click because the input dialog is modal: the click
            // returns only once the dialog closes, and the answering task polls the open forms
            // while the dialog's own loop runs.
            var answer = Ui.Answer<UIEditForm>(dialog => { dialog.Controls.Find("Input", true)[0].Text = "Hotels"; Ui.Click(dialog, "btnOK"); });
            Ui.Click(plugin.FrmPlugin, "BtnAddList");
            await answer;
            await Ui.Until(() => lists.Nodes.Count == 3);
            // The tree's Text joins only checked nodes, so "Hotels" alone means the new list is
            // checked and the older two are not.
            Assert.True(lists.Nodes.Cast<TreeNode>().Single(n => n.Text == "Hotels").Checked);
            Assert.Equal("Hotels", lists.Text);
            Assert.Contains("Hotels", (await service.GetListsAsync()).Select(l => l.Name));

            // OK without typing a name must leave three lists, both in the store and in the tree.
            answer = Ui.Answer<UIEditForm>(dialog => Ui.Click(dialog, "btnOK"));
            Ui.Click(plugin.FrmPlugin, "BtnAddList");
            await answer;
            Ui.Click(plugin.FrmPlugin, "BtnRefreshList");
            Assert.Equal(3, (await service.GetListsAsync()).Count);
            Assert.Equal(3, lists.Nodes.Count);
            // After the refresh, Hotels, the third node, must still be checked.
            Assert.True(lists.Nodes[2].Checked);
            Ui.Close(plugin);
        });
    }
}
