// Stand-in for Microsoft.Office.Tools.Word, the Visual Studio Tools for Office layer over Word's
// interop objects (no registry serves it). A Document here is the VSTO object over one interop
// document: it hands on its content, ranges and bookmarks, raises SelectionChange when Word's
// selection in it changes and BeforeClose when it is about to close, and adds bookmark controls.
// ApplicationFactory gives the one VSTO Document of an interop document.
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Wd = Microsoft.Office.Interop.Word;

namespace Microsoft.Office.Tools.Word
{
    public delegate void SelectionEventHandler(object sender, SelectionEventArgs e);

    public class SelectionEventArgs : EventArgs
    {
        public SelectionEventArgs(Wd.Selection selection)
        {
            Selection = selection;
        }

        public Wd.Selection Selection { get; private set; }
    }

    public partial class ApplicationFactory
    {
        readonly ConditionalWeakTable<Wd.Document, Document> documents = new ConditionalWeakTable<Wd.Document, Document>();

        public Document GetVstoObject(Wd.Document document)
        {
            return documents.GetValue(document, d => new Document(d));
        }
    }

    public partial class Document
    {
        readonly Wd.Document inner;

        internal Document(Wd.Document document)
        {
            inner = document;
            Controls = new ControlCollection(document);
            document.Application.WindowSelectionChange += selection =>
            {
                if (selection.Document == inner && SelectionChange != null)
                {
                    SelectionChange(this, new SelectionEventArgs(selection));
                }
            };
            document.Application.DocumentBeforeClose += (Wd.Document closing, ref bool cancel) =>
            {
                if (closing == inner && BeforeClose != null)
                {
                    CancelEventArgs e = new CancelEventArgs(cancel);
                    BeforeClose(this, e);
                    cancel = e.Cancel;
                }
            };
        }

        public event SelectionEventHandler SelectionChange;
        public event CancelEventHandler BeforeClose;

        public Wd.Application Application
        {
            get { return inner.Application; }
        }

        public Wd.Range Content
        {
            get { return inner.Content; }
        }

        public Wd.Bookmarks Bookmarks
        {
            get { return inner.Bookmarks; }
        }

        public ControlCollection Controls { get; private set; }

        public Wd.Range Range(ref object Start, ref object End)
        {
            return inner.Range(ref Start, ref End);
        }

        public Wd.Range Range(int Start, int End)
        {
            object start = Start;
            object end = End;
            return inner.Range(ref start, ref end);
        }

        public void Close(object SaveChanges, object OriginalFormat, object RouteDocument)
        {
            ((Wd._Document)inner).Close(ref SaveChanges, ref OriginalFormat, ref RouteDocument);
        }
    }

    public partial class ControlCollection
    {
        readonly Wd.Document document;

        internal ControlCollection(Wd.Document document)
        {
            this.document = document;
        }

        public Bookmark AddBookmark(Wd.Range range, string name)
        {
            object at = range;
            return new Bookmark(document.Bookmarks.Add(name, ref at));
        }
    }

    public partial class Bookmark
    {
        readonly Wd.Bookmark inner;

        internal Bookmark(Wd.Bookmark bookmark)
        {
            inner = bookmark;
        }

        public string Name
        {
            get { return inner.Name; }
        }

        public int Start
        {
            get { return inner.Start; }
        }

        public int End
        {
            get { return inner.End; }
        }

        public Wd.Range Range
        {
            get { return inner.Range; }
        }

        public void Delete()
        {
            inner.Delete();
        }

        public void Select()
        {
            inner.Range.Select();
        }

        public int MoveEnd(Wd.WdUnits Unit, int Count)
        {
            // Unit is ignored and Count is always taken as characters, so wdStory moves the end by
            // Count characters rather than to the end of the story as in VSTO.
            int end = inner.End;
            inner.End = end + Count;
            return inner.End - end;
        }
    }
}
