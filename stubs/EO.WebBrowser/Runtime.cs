// Part of the EO.WebBrowser stand-in: the engine's global settings and the address a view shows.
// The stand-in keeps them and loads nothing.
namespace EO.WebBrowser
{
    public static partial class Runtime
    {
        public static int RemoteDebugPort { get; set; }

        static EO.WebEngine.BrowserOptions defaultOptions;

        public static void SetDefaultBrowserOptions(EO.WebEngine.BrowserOptions options)
        {
            defaultOptions = options;
        }
    }

    public partial class WebView
    {
        public string Url { get; set; }
    }
}

namespace EO.WebEngine
{
    public partial class BrowserOptions
    {
        public bool AllowJavaScriptCloseWindow { get; set; }

        public bool EnableWebSecurity { get; set; }

        public bool AllowPlugins { get; set; }
    }
}
