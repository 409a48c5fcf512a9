/*
 * xUnit tests drive the side bar through its script managers and read private fields by reflection
 * to check forms, bounds and state. They cover the tray menu, address checks, error lines from the
 * browser sink, single-instance handling, upgrade decisions and child windows. The tests close the
 * forms they open with Done or Dispose.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using MutexManager;
using Xunit;

namespace EvnoRel.Tests
{
    public class HobbitTests
    {
        private const string ServiceUrl = "http://localhost/";

        /// <summary>
        /// Reads an instance or static non-public field by name; for a static field the owner only
        /// supplies the type.
        /// </summary>
        private static T Field<T>(object owner, string name) =>
            (T) owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static).GetValue(owner);

        private static ExtendedScriptManager SideBarManager(out WebBrowserForm sideBar)
        {
            var scriptManager = new ExtendedScriptManager(new UpgradeManager(), 300);
            scriptManager.Use(ServiceUrl);
            // Use has created the form by this point, so the field is set.
            sideBar = Field<WebBrowserForm>(scriptManager, "form");
            return scriptManager;
        }

        [Fact]
        public void TrayMenuStartsHidesShowsAndEndsTheDockedSideBar()
        {
            var context = new ThisApplicationContext(new UpgradeManager());
            var notifyIcon = Field<NotifyIcon>(context, "notifyIcon");
            var sideBar = Field<WebBrowserForm>(Field<ExtendedScriptManager>(context, "scriptManager"), "form");
            var area = Screen.PrimaryScreen.WorkingArea;
            Assert.True(sideBar.Visible);
            Assert.Equal(new Rectangle(area.Right - 300, area.Top, 300, area.Height), sideBar.Bounds);
            Assert.True(Field<AdvancedWebBrowser>(sideBar, "webBrowser").ScriptErrorsSuppressed);
            // Menu items by index: 1 hides, 0 shows and 3 ends the application, as the assertions
            // after each click show.
            notifyIcon.ContextMenuStrip.Items[1].PerformClick();
            Assert.False(sideBar.Visible);
            notifyIcon.ContextMenuStrip.Items[0].PerformClick();
            Assert.True(sideBar.Visible);
            notifyIcon.ContextMenuStrip.Items[3].PerformClick();
            Assert.True(sideBar.IsDisposed);
            Assert.False(notifyIcon.Visible);
            context.Dispose();
        }

        [Fact]
        public void AddressThatIsNotOneIsRefused()
        {
            var scriptManager = new ExtendedScriptManager(new UpgradeManager(), 300);
            // Use is expected to throw UriFormatException for an empty address.
            Assert.Throws<UriFormatException>(() => scriptManager.Use(""));
            scriptManager.Done();
        }

        [Theory]
        [InlineData(-2146697212, "Wystąpiły problemy techniczne z połączeniem. [800C0004]", "Spróbuj później")]
        [InlineData(404, "Brak połączenia z Internetem. [404]", "Sprawdź ustawienia sieciowe")]
        [InlineData(0, "", "")]
        public void NavigateErrorFromTheBrowserSinkGivesTheErrorPageItsLines(int statusCode, string firstLine, string secondLine)
        {
            var scriptManager = SideBarManager(out var sideBar);
            // Boxed arguments shaped like a COM callback; status is an int so the sink's cast
            // succeeds.
            object url = ServiceUrl, frame = "", status = statusCode;
            var cancel = false;
            // Calls the sink directly, without the COM connection point.
            new AdvancedWebBrowser.EventSink(Field<AdvancedWebBrowser>(sideBar, "webBrowser"))
                .NavigateError(null, ref url, ref frame, ref status, ref cancel);
            Assert.Equal(firstLine, scriptManager.GetLastErrorMessage(1));
            Assert.Equal(secondLine, scriptManager.GetLastErrorMessage(2));
            scriptManager.Done();
        }

        [Fact]
        public void SecondInstanceIsRefusedAndItsMessageShowsTheHiddenSideBar()
        {
            // A second Start in the same process sees the mutex already taken and returns false;
            // after Stop, Start succeeds again.
            Assert.True(SingleInstance.Start());
            Assert.False(SingleInstance.Start());
            SingleInstance.Stop();
            Assert.True(SingleInstance.Start());
            SingleInstance.Stop();

            var scriptManager = SideBarManager(out var sideBar);
            scriptManager.Hide();
            Assert.False(sideBar.Visible);
            // WndProc is protected, so it is invoked by reflection with a message carrying the
            // registered id.
            var arguments = new object[] { Message.Create(sideBar.Handle, SingleInstance.WM_SHOWFIRSTINSTANCE, IntPtr.Zero, IntPtr.Zero) };
            typeof(WebBrowserForm).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(sideBar, arguments);
            Assert.True(sideBar.Visible);
            scriptManager.Done();
        }

        [Theory]
        [InlineData("99.0", ServiceUrl + "setup.exe", true)]
        [InlineData("1.0.0.0", ServiceUrl + "setup.exe", false)]
        [InlineData("2", ServiceUrl + "setup.exe", false)]
        [InlineData("99.0", "http://localhost:8000/setup.exe", false)]
        public void UpgradeHandedOnByThePageIsInstalledOnlyWhenNewerAndFromTheService(string version, string upgradeLink, bool required)
        {
            var upgradeManager = new UpgradeManager();
            // Done on a manager with no form still stores the upgrade, because the override checks
            // only Version and UpgradeLink.
            new ExtendedScriptManager(upgradeManager, 300) { Version = version, UpgradeLink = upgradeLink }.Done();
            try
            {
                Assert.Equal(required, upgradeManager.InstallationRequired());
            }
            finally
            {
                // Deletes the shared upgrade file so later cases start without it.
                File.Delete(Field<string>(upgradeManager, "upgradeFile"));
            }
        }

        [Fact]
        public void ChildWindowKeepsTheSideBarDisabledUntilItIsDone()
        {
            var scriptManager = SideBarManager(out var sideBar);
            scriptManager.Open("http://localhost/okno", 400, 300);
            var child = sideBar.OwnedForms.OfType<WebBrowserForm>().Single();
            var area = Screen.PrimaryScreen.WorkingArea;
            Assert.Equal(new Rectangle(area.Left + (area.Width - 400) / 2, area.Top + (area.Height - 300) / 2, 400, 300), child.Bounds);
            // While the child is open, Hide leaves the disabled side bar visible.
            scriptManager.Hide();
            Assert.True(sideBar.Visible);

            ((ScriptManager) child.ObjectForScripting).Done();
            // Finishing the child closes it and re-enables the owner, after which Hide takes
            // effect again.
            Assert.True(child.IsDisposed);
            Assert.True(sideBar.Enabled);
            scriptManager.Hide();
            Assert.False(sideBar.Visible);
            scriptManager.Done();
        }
    }
}
