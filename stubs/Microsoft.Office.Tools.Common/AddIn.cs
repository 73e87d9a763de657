// Stand-in for the common part of Visual Studio Tools for Office (no registry serves it): the
// base of an Office add-in, which the Office host starts with FinishInitialization and stops with
// OnShutdown, and the add-in's task panes. Word shows a visible task pane beside the document;
// the stand-in shows it in a window of its own.
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace Microsoft.Office.Tools
{
    public abstract partial class AddInBase
    {
        public event EventHandler Startup;
        public event EventHandler Shutdown;

        public virtual void FinishInitialization()
        {
            if (Startup != null)
            {
                Startup(this, EventArgs.Empty);
            }
        }

        public virtual void OnShutdown()
        {
            if (Shutdown != null)
            {
                Shutdown(this, EventArgs.Empty);
            }
        }
    }

    public partial class CustomTaskPaneCollection
    {
        readonly List<CustomTaskPane> panes = new List<CustomTaskPane>();

        public CustomTaskPane Add(UserControl control, string title)
        {
            CustomTaskPane pane = new CustomTaskPane(control, title);
            panes.Add(pane);
            return pane;
        }
    }

    public partial class CustomTaskPane
    {
        Form window;

        internal CustomTaskPane(UserControl control, string title)
        {
            Control = control;
            Title = title;
        }

        public UserControl Control { get; private set; }

        public string Title { get; private set; }

        public bool Visible
        {
            get { return window != null && window.Visible; }
            set
            {
                if (value && window == null)
                {
                    window = new Form { Text = Title, ClientSize = Control.Size };
                    Control.Dock = DockStyle.Fill;
                    window.Controls.Add(Control);
                }
                if (window != null)
                {
                    window.Visible = value;
                }
            }
        }
    }
}
