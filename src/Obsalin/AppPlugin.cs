/*
 * Ties one account to a plugin form and the host's template form that wraps it. Name joins the
 * account code and id around a decoded separator. The other methods pass stop and counter reset on
 * to the plugin form.
 */
using System.Threading.Tasks;

namespace Obsalin
{
    public class AppPlugin : IPlugin2
    {
        public readonly Account Account;

        public readonly FrmExpatriatesComCapeVerde FrmPlugin;

        public readonly FrmTemplate FrmTemplate;

        public AppPlugin(Account account, dynamic frmMenu)
        {
            this.Account = account;
            this.FrmPlugin = new FrmExpatriatesComCapeVerde(account, frmMenu);
            // The template takes the already built plugin form, so the order of these assignments
            // matters.
            this.FrmTemplate = new FrmTemplate(account, frmMenu, this.FrmPlugin);
        }

        public string Name()
        {
            return this.Account.Code + Module1.SERT("뷂", 539213295) + this.Account.Id;
        }

        public FrmTemplate PluginForm()
        {
            return this.FrmTemplate;
        }

        public void Stop()
        {
            this.FrmPlugin.Close();
        }

        public void ResetCount()
        {
            this.FrmPlugin.ResetCount();
        }

        public async Task Start()
        {
            // Nothing is awaited, so this runs synchronously and returns a completed task.
            this.FrmPlugin.Start();
        }
    }
}
