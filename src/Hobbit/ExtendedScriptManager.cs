/*
 * Turns a ScriptManager into a side bar docked to the right edge of the chosen screen. The side
 * bar is shown again at its last address when another instance broadcasts the show-first-instance
 * message. When finished, it stores the version and upgrade link that the page set.
 */
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using MutexManager;

namespace EvnoRel
{
    [ComVisible(true)]
    public class ExtendedScriptManager : ScriptManager, IWindowProcedureSuplement, IUpgradeData
    {
        private readonly UpgradeManager upgradeManager;
        private readonly int width;
        private string url;

        public ExtendedScriptManager(UpgradeManager upgradeManager, int width)
        {
            this.upgradeManager = upgradeManager;
            this.width = width;
        }

        public string UpgradeLink { get; set; }
        public string Version { get; set; }

        public void Use(string url)
        {
            this.url = url;
            Use(url, DockRight);
        }

        private void DockRight(WebBrowserForm sideBar)
        {
            var area = UseScreen.WorkingArea;
            // A width of zero or less keeps the form's own width; e.g. 300 on an area with Right
            // 1920 gives Left 1620.
            var sideBarWidth = width > 0 ? width : sideBar.Width;
            sideBar.Fixed();
            sideBar.Bounds = new Rectangle(area.Right - sideBarWidth, area.Top, sideBarWidth, area.Height);
            sideBar.Fixed(sideBar.Left, sideBar.Top);
        }

        public override void WhenAssigned(WebBrowserForm webBrowserForm)
        {
            base.WhenAssigned(webBrowserForm);
            // Routes the form's window messages to WndProc below.
            webBrowserForm.WindowProcedureSuplement = this;
        }

        public void WndProc(ref Message message)
        {
            // Reuses the last URL given to Use, so the side bar comes back at the same address.
            if(message.Msg == SingleInstance.WM_SHOWFIRSTINSTANCE)
                Use(url);
        }

        public override void Done()
        {
            // The upgrade is stored only when both values are set, so pages that never set them
            // leave the upgrade file as it is.
            if(!string.IsNullOrEmpty(Version) && !string.IsNullOrEmpty(UpgradeLink))
                upgradeManager.Keep(this);
            base.Done();
        }
    }
}
