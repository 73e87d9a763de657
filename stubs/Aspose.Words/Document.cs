// Stand-in for Aspose.Words (a paid library): a Word document held as an Open XML package in
// memory, loaded from a .docx file or stream or from Word's XML (a flat package, as the Word
// stand-in's Range.get_XML gives it), saved as .docx or as PDF (Pdf.cs). DocumentFormat.OpenXml
// does the file format. A document has one section: its body, and the page setup at the body's end.
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Aspose.Words
{
    public enum SaveFormat { Pdf }

    public class Document : CompositeNode
    {
        readonly WordprocessingDocument package;

        /// <summary>A blank document: one empty paragraph on a Letter page with 1 inch margins.</summary>
        public Document()
            : this(Blank())
        {
        }

        public Document(Stream stream)
            : this(Open(ReadAll(stream)))
        {
        }

        public Document(string fileName)
            : this(Open(File.ReadAllBytes(fileName)))
        {
        }

        Document(WordprocessingDocument package)
            : base(package.MainDocumentPart.Document, null, NodeType.Document)
        {
            this.package = package;
            document = this;
            Register(element, this);
        }

        internal MainDocumentPart Main
        {
            get { return package.MainDocumentPart; }
        }

        static byte[] ReadAll(Stream stream)
        {
            MemoryStream copy = new MemoryStream();
            stream.CopyTo(copy);
            return copy.ToArray();
        }

        static WordprocessingDocument Open(byte[] bytes)
        {
            string start = Encoding.UTF8.GetString(bytes, 0, System.Math.Min(bytes.Length, 16)).TrimStart('\uFEFF', ' ', '\r', '\n', '\t');
            MemoryStream stream = new MemoryStream();
            if (start.StartsWith("<"))
            {
                // Written out as a .docx package first: the package read from the XML is whole once closed.
                WordprocessingDocument.FromFlatOpcString(Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF'), stream, true).Dispose();
                bytes = stream.ToArray();
                stream = new MemoryStream();
            }
            stream.Write(bytes, 0, bytes.Length);
            return WordprocessingDocument.Open(stream, true);
        }

        static WordprocessingDocument Blank()
        {
            WordprocessingDocument package = WordprocessingDocument.Create(new MemoryStream(), WordprocessingDocumentType.Document);
            package.AddMainDocumentPart().Document = new W.Document(new W.Body(new W.Paragraph(), DefaultSetup()));
            return package;
        }

        static W.SectionProperties DefaultSetup()
        {
            return new W.SectionProperties(new W.PageSize { Width = 12240U, Height = 15840U },
                new W.PageMargin { Top = 1440, Bottom = 1440, Left = 1440U, Right = 1440U, Header = 720U, Footer = 720U, Gutter = 0U });
        }

        W.Body body
        {
            get { return ((W.Document)element).Body; }
        }

        public Section FirstSection
        {
            get { return new Section(this); }
        }

        public Range Range
        {
            get { return new Range(this); }
        }

        public Document Clone()
        {
            return new Document(Open(Bytes()));
        }

        byte[] Bytes()
        {
            // Pictures that no longer stand in the document are left out.
            foreach (IdPartPair pair in Main.Parts.Where(p => p.OpenXmlPart is ImagePart).ToList())
            {
                if (!element.Descendants<DocumentFormat.OpenXml.Drawing.Blip>().Any(b => b.Embed != null && b.Embed.Value == pair.RelationshipId))
                {
                    Main.DeletePart(pair.OpenXmlPart);
                }
            }
            package.Save();
            MemoryStream stream = new MemoryStream();
            using (package.Clone(stream))
            {
            }
            return stream.ToArray();
        }

        /// <summary>Removes the section: all content and the page setup.</summary>
        public override void RemoveAllChildren()
        {
            body.RemoveAllChildren();
        }

        /// <summary>Gives a document without a section one, with an empty paragraph.</summary>
        public void EnsureMinimum()
        {
            if (body.GetFirstChild<W.Paragraph>() == null)
            {
                body.InsertAt(new W.Paragraph(), 0);
            }
            if (body.GetFirstChild<W.SectionProperties>() == null)
            {
                body.AppendChild(DefaultSetup());
            }
        }

        /// <summary>The page layout is made when the document is saved as PDF.</summary>
        public void UpdatePageLayout()
        {
        }

        W.DocumentBackground Background(bool make)
        {
            W.Document root = (W.Document)element;
            if (root.DocumentBackground == null && make)
            {
                root.DocumentBackground = new W.DocumentBackground();
            }
            return root.DocumentBackground;
        }

        void DropEmptyBackground()
        {
            W.DocumentBackground background = Background(false);
            if (background != null && background.Color == null && !background.HasChildren)
            {
                background.Remove();
            }
        }

        public Color PageColor
        {
            get
            {
                W.DocumentBackground background = Background(false);
                return background == null || background.Color == null ? Color.Empty : ColorTranslator.FromHtml("#" + background.Color.Value);
            }
            set
            {
                Background(true).Color = value.IsEmpty ? null : string.Format("{0:X2}{1:X2}{2:X2}", value.R, value.G, value.B);
                DropEmptyBackground();
            }
        }

        /// <summary>The shape drawn as the page background; null without one.</summary>
        public Drawing.Shape BackgroundShape
        {
            get
            {
                W.DocumentBackground background = Background(false);
                return background == null || !background.HasChildren ? null : new Drawing.Shape(background.FirstChild, this);
            }
            set
            {
                W.DocumentBackground background = Background(true);
                background.RemoveAllChildren();
                if (value != null)
                {
                    background.AppendChild(value.element.CloneNode(true));
                }
                DropEmptyBackground();
            }
        }

        /// <summary>Saves as .docx.</summary>
        public void Save(string fileName)
        {
            File.WriteAllBytes(fileName, Bytes());
        }

        public void Save(Stream stream, SaveFormat saveFormat)
        {
            Pdf.Write(this, stream);
        }
    }

    public class Range
    {
        readonly Document document;

        internal Range(Document document)
        {
            this.document = document;
        }

        public BookmarkCollection Bookmarks
        {
            get { return new BookmarkCollection(document); }
        }
    }

    public class BookmarkCollection : IEnumerable
    {
        readonly List<Bookmark> list;

        internal BookmarkCollection(Document document)
        {
            List<W.BookmarkEnd> ends = document.element.Descendants<W.BookmarkEnd>().ToList();
            list = document.element.Descendants<W.BookmarkStart>()
                .Select(s => new Bookmark(document, s, ends.FirstOrDefault(e => e.Id.Value == s.Id.Value))).ToList();
        }

        /// <summary>The bookmark of that name; null without one.</summary>
        public Bookmark this[string name]
        {
            get { return list.FirstOrDefault(b => b.Name == name); }
        }

        public IEnumerator GetEnumerator()
        {
            return list.GetEnumerator();
        }
    }

    public class Bookmark
    {
        internal Bookmark(Document document, W.BookmarkStart start, W.BookmarkEnd end)
        {
            Name = start.Name;
            BookmarkStart = (BookmarkStart)Node.Of(start, document);
            BookmarkEnd = (BookmarkEnd)Node.Of(end, document);
        }

        public string Name { get; private set; }

        public BookmarkStart BookmarkStart { get; private set; }

        public BookmarkEnd BookmarkEnd { get; private set; }

        /// <summary>Takes the bookmark out; the text it held stays.</summary>
        public void Remove()
        {
            BookmarkStart.Remove();
            if (BookmarkEnd != null)
            {
                BookmarkEnd.Remove();
            }
        }
    }

    public static class ConvertUtil
    {
        public static double MillimeterToPoint(double millimeters)
        {
            return millimeters / 25.4 * 72;
        }
    }
}
