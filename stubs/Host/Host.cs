/*
 * Stands in for the host program: its plug-in interface, account and template form, and a start
 * that loads the plug-in from Obsalin.dll beside it and offers Start, Stop and Reset count.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Obsalin
{
    /// <summary>
    /// Imitates the host: builds the first IPlugin2 type in Obsalin.dll beside the executable with
    /// an account from the arguments, shows its form, and wires Start, Stop and Reset count to menu
    /// items.
    /// </summary>
    public interface IPlugin2
    {
        string Name();

        FrmTemplate PluginForm();

        void Stop();

        void ResetCount();

        Task Start();
    }

    public class Account
    {
        public string Code { get; set; }

        public int Id { get; set; }
    }

    public class FrmTemplate : Form
    {
        public FrmTemplate(Account account, object frmMenu, Form pluginForm)
        {
            pluginForm.TopLevel = false;
            pluginForm.FormBorderStyle = FormBorderStyle.None;
            pluginForm.Dock = DockStyle.Fill;
            this.Controls.Add(pluginForm);
            this.Load += (s, e) => pluginForm.Show();
        }
    }

    public static class Program
    {
        [STAThread]
        public static void Main(string[] args)
        {
            var account = new Account { Code = args.Length > 0 ? args[0] : "cv", Id = args.Length > 1 ? int.Parse(args[1]) : 1 };
            var menu = new Form { Text = "Host", IsMdiContainer = true, Width = 900, Height = 600 };
            var dll = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Obsalin.dll"));
            var plugin = (IPlugin2)Activator.CreateInstance(dll.GetTypes().First(t => typeof(IPlugin2).IsAssignableFrom(t)), account, menu);
            var strip = new MenuStrip();
            strip.Items.Add("Start", null, (s, e) => plugin.Start());
            strip.Items.Add("Stop", null, (s, e) => plugin.Stop());
            strip.Items.Add("Reset count", null, (s, e) => plugin.ResetCount());
            menu.Controls.Add(strip);
            var template = plugin.PluginForm();
            template.Text = plugin.Name();
            template.MdiParent = menu;
            template.WindowState = FormWindowState.Maximized;
            template.Show();
            Application.Run(menu);
        }
    }
}
