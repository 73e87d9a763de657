// Stand-in for the EO.WebBrowser engine (a Chromium browser control, a paid library that no
// registry serves). It renders nothing. It keeps the page functions the program registers and
// the scripts the program sends to the page; CallPageFunction and EvaluatedScripts let a test,
// a try or the example play the page.
using System;
using System.Collections.Generic;

namespace EO.WebBrowser
{
    public delegate void JSExtInvokeHandler(object sender, JSExtInvokeArgs e);

    public class JSExtInvokeArgs : EventArgs
    {
        public JSExtInvokeArgs(object[] arguments)
        {
            Arguments = arguments;
        }

        public object[] Arguments { get; private set; }
    }

    public partial class WebView
    {
        readonly Dictionary<string, JSExtInvokeHandler> pageFunctions = new Dictionary<string, JSExtInvokeHandler>();
        readonly List<string> evaluatedScripts = new List<string>();

        public void RegisterJSExtensionFunction(string name, JSExtInvokeHandler handler)
        {
            pageFunctions[name] = handler;
        }

        public object EvalScript(string script)
        {
            lock (evaluatedScripts) evaluatedScripts.Add(script);
            return null;
        }

        /// <summary>Plays the page: calls a registered page function by name.</summary>
        public void CallPageFunction(string name, params object[] arguments)
        {
            pageFunctions[name](this, new JSExtInvokeArgs(arguments));
        }

        /// <summary>Plays the page: the scripts the program evaluated, oldest first.</summary>
        public string[] EvaluatedScripts
        {
            get { lock (evaluatedScripts) return evaluatedScripts.ToArray(); }
        }
    }

    public static partial class Runtime
    {
        /// <summary>Accepts no key: the stand-in stays unlicensed, as an unlicensed copy runs as a trial.</summary>
        public static void AddLicense(string key)
        {
        }
    }
}
