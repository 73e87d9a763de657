// Stand-in for the EO.WebBrowser engine: the engine-wide settings the client makes before it
// creates a WebView. The stand-in starts no browser process, so it only keeps them.
namespace EO.WebBrowser
{
    public static partial class Runtime
    {
        static EO.WebEngine.BrowserOptions defaultBrowserOptions;

        public static int RemoteDebugPort { get; set; }

        public static bool AutoScanCommonPlugins { get; set; }

        public static string ExtraCommandLineArgs { get; set; }

        public static void SetDefaultBrowserOptions(EO.WebEngine.BrowserOptions options)
        {
            defaultBrowserOptions = options;
        }
    }
}

namespace EO.WebEngine
{
    public class BrowserOptions
    {
        public bool AllowJavaScriptCloseWindow { get; set; }

        public bool EnableWebSecurity { get; set; }

        public bool AllowPlugins { get; set; }
    }
}
