/*
 * Adapts an account and a menu object into an IPlugin2 implementation: the constructor builds the
 * working form and a template form that wraps it, and Start, Stop and ResetCount forward to that
 * working form.
 */
using System.Threading.Tasks;

namespace Obsalin
{
    public class AppPlugin : IPlugin2
    {
        public readonly Account Account;
        public readonly FrmEncuentra24CostaRica FrmPlugin;
        public readonly FrmTemplate FrmTemplate;

        public AppPlugin(Account account, dynamic frmMenu)
        {
            this.Account = account;
            this.FrmPlugin = new FrmEncuentra24CostaRica(account, frmMenu);
            // FrmPlugin must already exist here because the template form is given it.
            this.FrmTemplate = new FrmTemplate(account, frmMenu, this.FrmPlugin);
        }
        public string Name()
        {
            // The name joins the account code and id with a separator that SERT yields from the
            // encoded literal at run time.
            return this.Account.Code + Module1.SERT("诜", 1239845869) + this.Account.Id;
        }
        public FrmTemplate PluginForm()
        {
            return FrmTemplate;
        }
        public async Task Start()
        {
            FrmPlugin.Start();
        }
        public void Stop()
        {
            this.FrmPlugin.Close();
        }
        public void ResetCount()
        {
            this.FrmPlugin.ResetCount();
        }
    }
}
