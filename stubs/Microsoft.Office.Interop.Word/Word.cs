// Stand-in for Microsoft.Office.Interop.Word, the interop assembly of Word (Word itself does not
// run here and no registry serves the assembly). It holds a real document in memory: its
// characters, paragraphs (each ends with "\r"), inline pictures (one character each, read as "/"
// in Text, as in Word), bookmarks and the selection. Ranges, bookmarks and the selection move
// with the text when pictures are inserted or deleted: text put at a region's start goes inside
// it, text put at its end stays outside, and a caret moves on past it. Documents are opened from
// .docx files (Docx.cs), or added empty and typed into through Range.Text. Only the members the
// add-in and its host call are here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Microsoft.Office.Interop.Word
{
    public enum WdUnits { wdCharacter = 1, wdStory = 6 }
    public enum WdSaveOptions { wdPromptToSaveChanges = -2, wdSaveChanges = -1, wdDoNotSaveChanges = 0 }
    public enum WdSelectionType { wdSelectionIP = 1, wdSelectionNormal = 2 }
    public enum WdInformation { wdWithInTable = 12 }
    public enum WdCollapseDirection { wdCollapseEnd = 0, wdCollapseStart = 1 }

    public delegate void ApplicationEvents4_WindowSelectionChangeEventHandler(Selection Sel);
    public delegate void ApplicationEvents4_DocumentBeforeCloseEventHandler(Document Doc, ref bool Cancel);

    public interface _Application
    {
        void Quit(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument);
    }

    public interface _Document
    {
        void Close(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument);
        Bookmarks Bookmarks { get; }
    }

    public partial class Application : _Application
    {
        public Application()
        {
            Documents = new Documents(this);
        }

        /// <summary>
        /// Setting it shows no window here; the value is only kept, whereas Word shows or hides its
        /// application window.
        /// </summary>
        public bool Visible { get; set; }

        public Documents Documents { get; private set; }

        /// <summary>The document opened or added last among those still open.</summary>
        public Document ActiveDocument
        {
            // This is always the last document still open, with no way to switch to another one,
            // while Word gives the document of the active window. With none open this throws
            // ArgumentOutOfRangeException, where Word raises a COM error.
            get { return Documents.list[Documents.list.Count - 1]; }
        }

        public Selection Selection
        {
            get { return ActiveDocument.selection; }
        }

        public event ApplicationEvents4_WindowSelectionChangeEventHandler WindowSelectionChange;
        public event ApplicationEvents4_DocumentBeforeCloseEventHandler DocumentBeforeClose;

        public void Quit()
        {
            object missing = Type.Missing;
            Quit(ref missing, ref missing, ref missing);
        }

        /// <summary>Closes every document without asking.</summary>
        public void Quit(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument)
        {
            // SaveChanges and the other arguments are ignored, and no DocumentBeforeClose is
            // raised, so nothing is saved, unlike Word, which saves when given wdSaveChanges and
            // asks when given wdPromptToSaveChanges.
            Documents.list.Clear();
        }

        internal void OnSelectionChange(Selection selection)
        {
            if (WindowSelectionChange != null)
            {
                WindowSelectionChange(selection);
            }
        }

        internal bool OnBeforeClose(Document document)
        {
            bool cancel = false;
            if (DocumentBeforeClose != null)
            {
                DocumentBeforeClose(document, ref cancel);
            }
            return cancel;
        }
    }

    public partial class Documents : IEnumerable
    {
        internal readonly List<Document> list = new List<Document>();
        readonly Application application;

        internal Documents(Application application)
        {
            this.application = application;
        }

        public int Count
        {
            get { return list.Count; }
        }

        public IEnumerator GetEnumerator()
        {
            return list.ToList().GetEnumerator();
        }

        /// <summary>A new document holding one empty paragraph.</summary>
        public Document Add()
        {
            Document document = new Document(application);
            list.Add(document);
            return document;
        }

        public Document Open(ref object FileName, ref object ConfirmConversions, ref object ReadOnly, ref object AddToRecentFiles,
            ref object PasswordDocument, ref object PasswordTemplate, ref object Revert, ref object WritePasswordDocument,
            ref object WritePasswordTemplate, ref object Format, ref object Encoding, ref object Visible,
            ref object OpenAndRepair, ref object DocumentDirection, ref object NoEncodingDialog, ref object XMLTransform)
        {
            Document document = new Document(application);
            // Only FileName is read. ReadOnly, the passwords, Visible and the other arguments are
            // ignored, though Word honours them.
            Docx.Load(document, (string)FileName);
            list.Add(document);
            return document;
        }
    }

    public partial class Document : _Document
    {
        /// <summary>One character; a paragraph mark carries its paragraph's table and list facts.</summary>
        internal class Character
        {
            public char C;
            public InlineShape Shape;
            public bool InTable;
            public string ListString = "";
        }

        internal readonly List<Character> text = new List<Character>();
        internal readonly List<Bookmark> bookmarks = new List<Bookmark>();
        readonly List<WeakReference> ranges = new List<WeakReference>();
        internal readonly Selection selection;
        bool closing;

        internal Document(Application application)
        {
            Application = application;
            text.Add(new Character { C = '\r' });
            selection = new Selection(this);
        }

        public Application Application { get; private set; }

        public Bookmarks Bookmarks
        {
            get { return new Bookmarks(this); }
        }

        public Range Content
        {
            get { return new Range(this, 0, text.Count); }
        }

        public Range Range(ref object Start, ref object End)
        {
            return new Range(this, Start is int ? (int)Start : 0, End is int ? (int)End : text.Count);
        }

        /// <summary>
        /// Raises DocumentBeforeClose and closes unless a handler cancels. A Close made by a handler
        /// while the document is closing closes it at once, without asking again.
        /// </summary>
        public void Close(ref object SaveChanges, ref object OriginalFormat, ref object RouteDocument)
        {
            if (!closing)
            {
                bool cancel;
                closing = true;
                try
                {
                    cancel = Application.OnBeforeClose(this);
                }
                finally
                {
                    closing = false;
                }
                if (cancel)
                {
                    return;
                }
            }
            // SaveChanges is ignored and nothing is written back to a file, whereas Word saves
            // when given wdSaveChanges.
            Application.Documents.list.Remove(this);
        }

        internal void Track(Range range)
        {
            ranges.RemoveAll(r => !r.IsAlive);
            ranges.Add(new WeakReference(range));
        }

        internal void Insert(int position, Character character)
        {
            text.Insert(position, character);
            Moved(position, 1);
        }

        internal void Remove(int position)
        {
            text.RemoveAt(position);
            Moved(position, -1);
        }

        void Moved(int position, int count)
        {
            foreach (Bookmark b in bookmarks)
            {
                Move(ref b.start, ref b.end, position, count, false);
            }
            foreach (WeakReference w in ranges.ToList())
            {
                Range r = w.Target as Range;
                if (r != null)
                {
                    Move(ref r.start, ref r.end, position, count, true);
                }
            }
        }

        static void Move(ref int start, ref int end, int position, int count, bool caretMoves)
        {
            if (position < start || (count > 0 && caretMoves && position == start && start == end))
            {
                start += count;
                end += count;
            }
            else if (position < end)
            {
                end += count;
            }
        }

        /// <summary>Each paragraph as [start, end), its end just past its "\r".</summary>
        internal List<int[]> Paragraphs()
        {
            List<int[]> list = new List<int[]>();
            int start = 0;
            for (int i = 0; i < text.Count; i++)
            {
                if (text[i].C == '\r')
                {
                    list.Add(new[] { start, i + 1 });
                    start = i + 1;
                }
            }
            return list;
        }

        /// <summary>The mark of the paragraph holding the position.</summary>
        internal Character MarkOf(int position)
        {
            for (int i = position; i < text.Count; i++)
            {
                if (text[i].C == '\r')
                {
                    return text[i];
                }
            }
            return text[text.Count - 1];
        }

        internal void Select(int start, int end)
        {
            selection.SetRange(start, end);
            Application.OnSelectionChange(selection);
        }
    }

    public partial class Range
    {
        internal readonly Document document;
        internal int start;
        internal int end;

        internal Range(Document document, int start, int end)
        {
            this.document = document;
            SetRange(start, end);
            document.Track(this);
        }

        public int Start
        {
            get { return start; }
        }

        public int End
        {
            get { return end; }
        }

        public Document Document
        {
            get { return document; }
        }

        /// <summary>Setting it types the text over the range ("\r" ends a paragraph).</summary>
        public string Text
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                for (int i = start; i < end; i++)
                {
                    sb.Append(document.text[i].C);
                }
                return sb.ToString();
            }
            set
            {
                int at = start;
                for (int i = end - 1; i >= start; i--)
                {
                    document.Remove(i);
                }
                for (int i = 0; i < value.Length; i++)
                {
                    document.Insert(at + i, new Document.Character { C = value[i] });
                }
                if (document.text.Count == 0 || document.text[document.text.Count - 1].C != '\r')
                {
                    document.Insert(document.text.Count, new Document.Character { C = '\r' });
                }
                SetRange(at, at + value.Length);
            }
        }

        public void SetRange(int Start, int End)
        {
            int count = document.text.Count;
            start = Math.Max(0, Math.Min(Start, count));
            end = Math.Max(start, Math.Min(End, count));
        }

        /// <summary>Every paragraph the range touches, whole.</summary>
        public Paragraphs Paragraphs
        {
            get
            {
                List<Paragraph> list = new List<Paragraph>();
                foreach (int[] p in document.Paragraphs())
                {
                    if ((p[0] < end && p[1] > start) || (start == end && p[0] <= start && start < p[1]))
                    {
                        list.Add(new Paragraph(new Range(document, p[0], p[1])));
                    }
                }
                return new Paragraphs(list);
            }
        }

        public InlineShapes InlineShapes
        {
            get { return new InlineShapes(this); }
        }

        public Words Words
        {
            get { return new Words(this); }
        }

        public ListFormat ListFormat
        {
            get { return new ListFormat(document.MarkOf(start).ListString); }
        }

        public bool get_Information(WdInformation Type)
        {
            // The argument is ignored: every WdInformation gives whether the range's start lies in
            // a table, while Word answers each kind on its own.
            return document.MarkOf(start).InTable;
        }

        public void Select()
        {
            document.Select(start, end);
        }
    }

    public partial class Selection : Range
    {
        internal Selection(Document document)
            : base(document, 0, 0)
        {
        }

        public WdSelectionType Type
        {
            // Only these two kinds are told apart. Word also reports others, such as
            // wdSelectionInlineShape when a picture alone is selected.
            get { return start == end ? WdSelectionType.wdSelectionIP : WdSelectionType.wdSelectionNormal; }
        }

        public void Collapse(object Direction)
        {
            // Equals needs a boxed WdCollapseDirection here, so passing the number 0 as an int
            // collapses to the start, while Word takes 0 as wdCollapseEnd.
            if (WdCollapseDirection.wdCollapseEnd.Equals(Direction))
            {
                start = end;
            }
            else
            {
                end = start;
            }
            document.Application.OnSelectionChange(this);
        }
    }

    public partial class Paragraphs : IEnumerable
    {
        readonly List<Paragraph> list;

        internal Paragraphs(List<Paragraph> list)
        {
            this.list = list;
        }

        public int Count
        {
            get { return list.Count; }
        }

        public IEnumerator GetEnumerator()
        {
            return list.GetEnumerator();
        }
    }

    public partial class Paragraph
    {
        internal Paragraph(Range range)
        {
            Range = range;
        }

        public Range Range { get; private set; }
    }

    public partial class Words
    {
        readonly Range range;

        internal Words(Range range)
        {
            this.range = range;
        }

        /// <summary>
        /// The last word: a run of letters or digits, or any other single character (a paragraph
        /// mark is a word of its own), with the spaces after it. A collapsed range gives the word
        /// at its position.
        /// </summary>
        public Range Last
        {
            get
            {
                List<Document.Character> text = range.document.text;
                int end = range.end > range.start ? range.end : Math.Min(range.start + 1, text.Count);
                int low = range.start;
                int s = end;
                while (s > low && text[s - 1].C == ' ')
                {
                    s--;
                }
                if (s > low && char.IsLetterOrDigit(text[s - 1].C))
                {
                    while (s > low && char.IsLetterOrDigit(text[s - 1].C))
                    {
                        s--;
                    }
                }
                else if (s > low)
                {
                    s--;
                }
                return new Range(range.document, s, end);
            }
        }
    }

    public partial class ListFormat
    {
        internal ListFormat(string listString)
        {
            ListString = listString;
        }

        public string ListString { get; private set; }
    }

    /// <summary>
    /// The pictures in a range, live as Word's: read again at each step, so a picture deleted while
    /// enumerating shifts the ones after it down and the next one is passed over.
    /// </summary>
    public partial class InlineShapes : IEnumerable
    {
        readonly Range range;

        internal InlineShapes(Range range)
        {
            this.range = range;
        }

        List<InlineShape> Shapes()
        {
            List<InlineShape> shapes = new List<InlineShape>();
            for (int i = range.start; i < range.end; i++)
            {
                if (range.document.text[i].Shape != null)
                {
                    shapes.Add(range.document.text[i].Shape);
                }
            }
            return shapes;
        }

        public int Count
        {
            get { return Shapes().Count; }
        }

        public IEnumerator GetEnumerator()
        {
            List<InlineShape> shapes;
            for (int i = 0; i < (shapes = Shapes()).Count; i++)
            {
                yield return shapes[i];
            }
        }

        /// <summary>Puts the picture in at the range's start.</summary>
        public InlineShape AddPicture(string FileName)
        {
            // Only the file name is kept, so a missing or unreadable file goes unnoticed until
            // get_XML reads it, whereas Word reads the picture here and fails at once.
            InlineShape shape = new InlineShape(range.document, FileName);
            range.document.Insert(range.start, new Document.Character { C = '/', Shape = shape });
            return shape;
        }
    }

    public partial class InlineShape
    {
        readonly Document document;

        internal InlineShape(Document document, string fileName)
        {
            this.document = document;
            FileName = fileName;
        }

        /// <summary>The picture file it was made from.</summary>
        internal string FileName { get; private set; }

        public string AlternativeText { get; set; }

        public void Delete()
        {
            int i = document.text.FindIndex(c => c.Shape == this);
            if (i >= 0)
            {
                document.Remove(i);
            }
        }
    }

    public partial class Bookmarks : IEnumerable
    {
        readonly Document document;

        internal Bookmarks(Document document)
        {
            this.document = document;
        }

        public int Count
        {
            get { return document.bookmarks.Count; }
        }

        public IEnumerator GetEnumerator()
        {
            return document.bookmarks.ToList().GetEnumerator();
        }

        public bool Exists(string Name)
        {
            return document.bookmarks.Any(b => b.Name == Name);
        }

        /// <summary>Puts the bookmark over the range; one of the same name is moved there.</summary>
        public Bookmark Add(string Name, ref object Range)
        {
            Range range = (Range)Range;
            // No name is checked here, whereas Word rejects bookmark names with spaces or a
            // leading digit.
            document.bookmarks.RemoveAll(b => b.Name == Name);
            Bookmark bookmark = new Bookmark(document, Name, range.start, range.end);
            document.bookmarks.Add(bookmark);
            return bookmark;
        }
    }

    public partial class Bookmark
    {
        readonly Document document;
        internal int start;
        internal int end;

        internal Bookmark(Document document, string name, int start, int end)
        {
            this.document = document;
            Name = name;
            this.start = start;
            this.end = end;
        }

        public string Name { get; private set; }

        public int Start
        {
            get { return start; }
        }

        public int End
        {
            get { return end; }
            set { end = Math.Max(start, Math.Min(value, document.text.Count)); }
        }

        public Range Range
        {
            get { return new Range(document, start, end); }
        }

        public void Delete()
        {
            document.bookmarks.Remove(this);
        }
    }
}
