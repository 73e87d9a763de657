// Stand-in for the EO.WebBrowser engine: the thread that owns headless WebViews. Send runs the
// work and returns when it is done; one runner does one piece of work at a time.
using System;

namespace EO.WebBrowser
{
    public class ThreadRunner
    {
        readonly object sync = new object();

        public WebView CreateWebView()
        {
            return new WebView();
        }

        public void Send(Action action)
        {
            lock (sync) action();
        }
    }
}
