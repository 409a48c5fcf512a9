/*
 * Event delegate and immutable arguments that carry a failed navigation's url and status code,
 * which WebBrowserForm uses to record the error.
 */
using System;

namespace EvnoRel
{
    public delegate void WebBrowserNavigateErrorEventHandler(
        object sender, WebBrowserNavigateErrorEventArgs e);

    public class WebBrowserNavigateErrorEventArgs : EventArgs
    {
        public WebBrowserNavigateErrorEventArgs(string url, int statusCode)
        {
            Url = url;
            StatusCode = statusCode;
        }

        public string Url { get; }
        public int StatusCode { get; }
    }
}
