// Stand-in for the EO.WebBrowser engine: the default engine's options and the base runtime
// (logging, error event). The stand-in starts no browser process, so it only keeps them.
using System;

namespace EO.WebEngine
{
    public class EngineOptions
    {
        public string[] AdditionalPluginsDirs { get; set; }

        public bool AutoScanCommonPlugins { get; set; }
    }

    public class Engine
    {
        static readonly Engine defaultEngine = new Engine();

        Engine()
        {
            Options = new EngineOptions();
        }

        public static Engine Default { get { return defaultEngine; } }

        public EngineOptions Options { get; private set; }
    }
}

namespace EO.Base
{
    public delegate void ExceptionEventHandler(object sender, ExceptionEventArgs e);

    public class ExceptionEventArgs : EventArgs
    {
        public ExceptionEventArgs(Exception errorException)
        {
            ErrorException = errorException;
        }

        public Exception ErrorException { get; private set; }
    }

    public static class Runtime
    {
        public static bool EnableEOWP { get; set; }

        public static string LogFileName { get; set; }

        public static event ExceptionEventHandler Exception;
    }
}
