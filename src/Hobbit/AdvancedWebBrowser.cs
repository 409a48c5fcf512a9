/*
 * Extends the WinForms WebBrowser so that the ActiveX control's NavigateError callback reaches
 * .NET code as an event. CreateSink connects a nested COM sink to the control's DWebBrowserEvents2
 * connection point, and DetachSink disconnects it. The sink passes each error's URL and status
 * code on to the NavigateError subscribers.
 */
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace EvnoRel
{
    public class AdvancedWebBrowser : WebBrowser
    {
        private AxHost.ConnectionPointCookie cookie;

        public event WebBrowserNavigateErrorEventHandler NavigateError;

        /// <summary>
        /// Hides the base Enabled with a plain settable flag; setting it does not itself enable or
        /// disable the control.
        /// </summary>
        public new bool Enabled { get; set; } = true;

        protected override void CreateSink()
        {
            base.CreateSink();
            // The cookie holds the connection so that DetachSink can undo it.
            cookie = new AxHost.ConnectionPointCookie(ActiveXInstance, new EventSink(this), typeof(DWebBrowserEvents2));
        }

        protected override void DetachSink()
        {
            cookie?.Disconnect();
            cookie = null;
            base.DetachSink();
        }

        internal class EventSink : StandardOleMarshalObject, DWebBrowserEvents2
        {
            private readonly AdvancedWebBrowser webBrowser;

            public EventSink(AdvancedWebBrowser webBrowser)
            {
                this.webBrowser = webBrowser;
            }

            /// <summary>
            /// The casts expect the control to pass the URL as a string and the status as an int;
            /// cancel is left unchanged.
            /// </summary>
            public void NavigateError(object pDisp, ref object url, ref object frame, ref object statusCode, ref bool cancel) =>
                webBrowser.NavigateError?.Invoke(webBrowser, new WebBrowserNavigateErrorEventArgs((string) url, (int) statusCode));
        }
    }

    [ComImport, Guid("34A715A0-6587-11D0-924A-0020AFC7AC4D"), InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
    public interface DWebBrowserEvents2
    {
        [DispId(271)]
        void NavigateError([In, MarshalAs(UnmanagedType.IDispatch)] object pDisp, [In] ref object url,
                           [In] ref object frame, [In] ref object statusCode, [In, Out] ref bool cancel);
    }
}
