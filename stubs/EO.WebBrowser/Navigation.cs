// Stand-in for the EO.WebBrowser engine: the page state of a WebView and its events. Nothing is
// rendered: setting Url or reloading raises BeforeNavigate, scripts sent to the page are kept
// (see WebView.cs); context menus, new windows, downloads and permission requests never come.
using System;
using System.Collections.Generic;

namespace EO.WebBrowser
{
    public partial class WebView
    {
        string url = "";
        bool closed;

        public event EventHandler<BeforeRequestLoadEventArgs> BeforeRequestLoad;
        public event EventHandler<RequestPermissionEventArgs> RequestPermissions;
        public event EventHandler<BeforeContextMenuEventArgs> BeforeContextMenu;
        public event EventHandler<BeforeNavigateEventArgs> BeforeNavigate;
        public event EventHandler<NewWindowEventArgs> NewWindow;
        public event EventHandler<BeforeDownloadEventArgs> BeforeDownload;
        public event EventHandler<DownloadEventArgs> DownloadCompleted;
        public event EventHandler<LoadFailedEventArgs> LoadFailed;

        public string Url
        {
            get { return url; }
            set
            {
                var handler = BeforeNavigate;
                if (handler != null) handler(this, new BeforeNavigateEventArgs(value ?? "", url));
                url = value ?? "";
            }
        }

        public bool IsCreated { get { return !closed; } }

        public bool IsReady { get { return !closed; } }

        public bool CanEvalScript { get { return !closed; } }

        public void Reload()
        {
            Url = url;
        }

        public void Close(bool force)
        {
            closed = true;
        }

        /// <summary>Queues the script for the page; kept with the evaluated scripts.</summary>
        public object QueueScriptCall(string script)
        {
            return EvalScript(script);
        }
    }

    public class BeforeRequestLoadEventArgs : EventArgs
    {
    }

    public class RequestPermissionEventArgs : EventArgs
    {
        /// <summary>
        /// Allow does nothing in this stub, and no permission request ever arrives; in the engine,
        /// it grants the permissions the page asked for.
        /// </summary>
        public void Allow()
        {
        }
    }

    public class MenuItem
    {
        /// <summary>
        /// The text and command id are dropped here, so an added item keeps neither. The engine's
        /// menu item shows its text and reports its command id when it is chosen.
        /// </summary>
        public MenuItem(string text, int commandId)
        {
        }
    }

    public class ContextMenuModel
    {
        public ContextMenuModel()
        {
            Items = new List<MenuItem>();
        }

        public List<MenuItem> Items { get; private set; }
    }

    public class BeforeContextMenuEventArgs : EventArgs
    {
        public BeforeContextMenuEventArgs()
        {
            Menu = new ContextMenuModel();
        }

        public ContextMenuModel Menu { get; private set; }
    }

    public class BeforeNavigateEventArgs : EventArgs
    {
        public BeforeNavigateEventArgs(string newUrl, string oldUrl)
        {
            NewUrl = newUrl;
            OldUrl = oldUrl;
        }

        public string NewUrl { get; private set; }

        public string OldUrl { get; private set; }
    }

    public class NewWindowEventArgs : EventArgs
    {
    }

    public class BeforeDownloadEventArgs : EventArgs
    {
        public string FilePath { get; set; }
    }

    public class DownloadItem
    {
        public string FullPath { get; set; }
    }

    public class DownloadEventArgs : EventArgs
    {
        public DownloadItem Item { get; set; }
    }

    public class LoadFailedEventArgs : EventArgs
    {
    }

    /// <summary>A JavaScript array handed to a page function.</summary>
    public class JSRealObject
    {
        readonly object[] items;

        public JSRealObject(object[] items)
        {
            this.items = items;
        }

        public object ToArray()
        {
            return items;
        }
    }
}
