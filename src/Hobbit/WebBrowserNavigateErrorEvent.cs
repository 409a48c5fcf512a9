namespace EvnoRel
{
    public delegate void WebBrowserNavigateErrorEventHandler(
        object sender, WebBrowserNavigateErrorEventArgs e);
}
