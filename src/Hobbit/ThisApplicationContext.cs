/*
 * Tray-resident application context that builds a notify icon with show, hide and exit menu items
 * and reads the url and monitor settings. It sends every show, hide and exit request to one
 * ExtendedScriptManager and reports each one as an Activity. The order of initialization matters:
 * the screen choice must be set before the script manager is created, and the manager must exist
 * before the first show. On exit the activity is reported first, then ExitThreadCore finishes the
 * manager and hides the icon.
 */
using System;
using System.Configuration;
using System.Windows.Forms;
using EvnoRel.Properties;

namespace EvnoRel
{
    public class ThisApplicationContext : ApplicationContext
    {
        private string serviceUrl;
        private bool useOtherMonitor;
        private NotifyIcon notifyIcon;
        private System.ComponentModel.IContainer components;
        private ExtendedScriptManager scriptManager;
        private readonly UpgradeManager upgradeManager;

        public ThisApplicationContext(UpgradeManager upgradeManager)
        {
            this.upgradeManager = upgradeManager;
            InitializeContext();
        }

        private void InitializeContext()
        {
            components = new System.ComponentModel.Container();

            notifyIcon = new NotifyIcon(components)
                             {
                                 ContextMenuStrip = new ContextMenuStrip(),
                                 Icon = Resources.icon16x16,
                                 Text = Sidekick.GetApplicationDescription(),
                                 Visible = true
                             };
            notifyIcon.DoubleClick += ShowUserInterface;
            notifyIcon.MouseUp += notifyIcon_MouseUp;

            BuildMenu();
            LoadConfiguration();
            // Any non-empty monitor setting, with two or more screens attached, picks the second
            // screen (index 1); this static setting is assigned before the script manager is
            // built.
            if(useOtherMonitor && Screen.AllScreens.Length > 1)
                ScriptManager.UseScreen = Screen.AllScreens[1];
            int width;
            // A missing or non-numeric width setting falls back to 0, so "abc" gives 0 and "640"
            // gives 640.
            scriptManager = new ExtendedScriptManager(upgradeManager, int.TryParse(ConfigurationManager.AppSettings["width"], out width) ? width : 0);
            ShowUserInterface();
        }

        protected override void Dispose(bool disposing)
        {
            if(disposing)
                components?.Dispose();
        }

        private void BuildMenu()
        {
            notifyIcon.ContextMenuStrip.Items.Add(MakeMenuItem("Pokaż", ShowUserInterface));
            notifyIcon.ContextMenuStrip.Items.Add(MakeMenuItem("Ukryj", HideUserInterface));
            notifyIcon.ContextMenuStrip.Items.Add(new ToolStripSeparator());
            notifyIcon.ContextMenuStrip.Items.Add(MakeMenuItem("&Zakończ", Exit));
        }

        private static ToolStripMenuItem MakeMenuItem(string displayText, EventHandler eventHandler)
        {
            var menuItem = new ToolStripMenuItem(displayText);
            // A null handler yields a menu item that does nothing when clicked.
            if(eventHandler != null)
            {
                menuItem.Click += eventHandler;
            }
            return menuItem;
        }

        private void ShowUserInterface(object sender, EventArgs e) => ShowUserInterface();

        private void HideUserInterface(object sender, EventArgs e) => HideUserInterface();

        private void notifyIcon_MouseUp(object sender, MouseEventArgs e)
        {
            // Only the left button shows the interface; other buttons do nothing here.
            if(e.Button == MouseButtons.Left)
                ShowUserInterface();
        }

        private void ShowUserInterface()
        {
            scriptManager.Use(serviceUrl);
            scriptManager.RegisterActivity(Activity.Show);
        }

        private void HideUserInterface()
        {
            // The hide is reported while the window is still visible, before it is hidden.
            scriptManager.RegisterActivity(Activity.Hide);
            scriptManager.Hide();
        }

        private void Exit(object sender, EventArgs e)
        {
            scriptManager.RegisterActivity(Activity.Exit);
            // ExitThread runs the ExitThreadCore override below, which ends the message loop
            // started by Application.Run.
            ExitThread();
        }

        protected override void ExitThreadCore()
        {
            // The null-conditional call covers a context whose script manager was never created.
            scriptManager?.Done();
            // Hides the tray icon so it does not stay in the notification area after the loop
            // ends.
            notifyIcon.Visible = false;
            base.ExitThreadCore();
        }

        private void LoadConfiguration()
        {
            serviceUrl = ConfigurationManager.AppSettings["url"];
            // Any non-empty value, even "0", turns the other-monitor option on.
            useOtherMonitor = !string.IsNullOrEmpty(ConfigurationManager.AppSettings["monitor"]);
        }
    }
}
