// Stand-in for Aspose.Words (a paid library): the builder that writes into a document at its
// cursor (the document's end, or before a node), and the page setup of the document's section.
using System.Drawing;
using System.IO;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Aspose.Words
{
    public enum PaperSize { A4, Letter, Custom }

    public enum Orientation { Portrait, Landscape }

    public class DocumentBuilder
    {
        readonly Document document;
        Node cursor;

        public DocumentBuilder(Document doc)
        {
            document = doc;
        }

        public PageSetup PageSetup
        {
            get
            {
                document.EnsureMinimum();
                return new PageSetup(((W.Document)document.element).Body.GetFirstChild<W.SectionProperties>());
            }
        }

        public void MoveToDocumentEnd()
        {
            cursor = null;
        }

        public void MoveTo(Node node)
        {
            cursor = node;
        }

        /// <summary>The cursor's place as the element that new content goes before, in its parent.</summary>
        OpenXmlElement Before(bool block)
        {
            OpenXmlElement e = cursor.element;
            while (e.Parent != null && !(block ? e.Parent is W.Body : e.Parent is W.Paragraph))
            {
                e = e.Parent;
            }
            return e;
        }

        /// <summary>Puts the other document's content in at the cursor, with its pictures.</summary>
        public void InsertDocument(Document srcDoc, ImportFormatMode importFormatMode)
        {
            NodeImporter importer = new NodeImporter(srcDoc, document, importFormatMode);
            Body body = document.FirstSection.Body;
            // Only the first section's body is copied in, whereas Aspose.Words inserts every
            // section of the source document.
            foreach (Node node in srcDoc.FirstSection.Body.ChildNodes)
            {
                Node copy = importer.ImportNode(node, true);
                if (cursor == null)
                {
                    body.AppendChild(copy);
                }
                else
                {
                    Before(true).InsertBeforeSelf(copy.element);
                }
            }
        }

        /// <summary>Puts the picture in at the cursor, at its size at 96 dots per inch.</summary>
        public Drawing.Shape InsertImage(byte[] imageBytes)
        {
            int width, height;
            using (Image image = Image.FromStream(new MemoryStream(imageBytes)))
            {
                width = image.Width;
                height = image.Height;
            }
            // The content type is picked from the first byte alone, and any other first byte is
            // stored as image/bmp, whereas Aspose.Words detects the format from the data.
            string type = imageBytes[0] == 0x89 ? "image/png" : imageBytes[0] == 0xFF ? "image/jpeg" : imageBytes[0] == 'G' ? "image/gif" : "image/bmp";
            ImagePart part = document.Main.AddImagePart(type);
            part.FeedData(new MemoryStream(imageBytes));
            W.Run run = Picture(document.Main.GetIdOfPart(part), width * 9525L, height * 9525L);
            if (cursor != null)
            {
                Before(false).InsertBeforeSelf(run);
            }
            else
            {
                W.Body body = ((W.Document)document.element).Body;
                W.Paragraph last = body.Elements<W.Paragraph>().LastOrDefault();
                if (last == null)
                {
                    body.InsertAt(last = new W.Paragraph(), 0);
                }
                last.AppendChild(run);
            }
            return (Drawing.Shape)Node.Of(run.GetFirstChild<W.Drawing>(), document);
        }

        /// <summary>A run showing the picture of the relationship, sized in EMU.</summary>
        internal static W.Run Picture(string relationshipId, long cx, long cy)
        {
            return new W.Run(new W.Drawing(string.Format(
                "<w:drawing xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\"" +
                " xmlns:wp=\"http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing\"" +
                " xmlns:a=\"http://schemas.openxmlformats.org/drawingml/2006/main\"" +
                " xmlns:pic=\"http://schemas.openxmlformats.org/drawingml/2006/picture\"" +
                " xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\">" +
                "<wp:inline><wp:extent cx=\"{1}\" cy=\"{2}\"/><wp:docPr id=\"1\" name=\"{0}\"/>" +
                "<a:graphic><a:graphicData uri=\"http://schemas.openxmlformats.org/drawingml/2006/picture\"><pic:pic>" +
                "<pic:nvPicPr><pic:cNvPr id=\"0\" name=\"{0}\"/><pic:cNvPicPr/></pic:nvPicPr>" +
                "<pic:blipFill><a:blip r:embed=\"{0}\"/><a:stretch><a:fillRect/></a:stretch></pic:blipFill>" +
                "<pic:spPr><a:xfrm><a:off x=\"0\" y=\"0\"/><a:ext cx=\"{1}\" cy=\"{2}\"/></a:xfrm><a:prstGeom prst=\"rect\"><a:avLst/></a:prstGeom></pic:spPr>" +
                "</pic:pic></a:graphicData></a:graphic></wp:inline></w:drawing>", relationshipId, cx, cy)));
        }
    }

    /// <summary>The section's page size, orientation and margins, in points.</summary>
    public class PageSetup
    {
        readonly W.SectionProperties setup;

        internal PageSetup(W.SectionProperties setup)
        {
            this.setup = setup;
        }

        W.PageSize Size
        {
            get { return setup.GetFirstChild<W.PageSize>() ?? setup.PrependChild(new W.PageSize { Width = 12240U, Height = 15840U }); }
        }

        W.PageMargin Margin
        {
            get { return setup.GetFirstChild<W.PageMargin>() ?? Size.InsertAfterSelf(new W.PageMargin { Top = 1440, Bottom = 1440, Left = 1440U, Right = 1440U, Header = 720U, Footer = 720U, Gutter = 0U }); }
        }

        static double Points(long? twips)
        {
            return (twips ?? 0) / 20.0;
        }

        static int Twips(double points)
        {
            return (int)System.Math.Round(points * 20);
        }

        /// <summary>Word's paper code: 9 is A4, 1 is Letter.</summary>
        public PaperSize PaperSize
        {
            get { return Size.Code == null ? PaperSize.Custom : Size.Code.Value == 9 ? PaperSize.A4 : Size.Code.Value == 1 ? PaperSize.Letter : PaperSize.Custom; }
            // Only the paper code is set here, whereas setting PaperSize in Aspose.Words also sets
            // PageWidth and PageHeight to that paper's size.
            set { Size.Code = value == PaperSize.A4 ? (UInt16Value)9 : value == PaperSize.Letter ? (UInt16Value)1 : null; }
        }

        public double PageWidth
        {
            get { return Points(Size.Width == null ? (long?)null : Size.Width.Value); }
            set { Size.Width = (uint)Twips(value); }
        }

        public double PageHeight
        {
            get { return Points(Size.Height == null ? (long?)null : Size.Height.Value); }
            set { Size.Height = (uint)Twips(value); }
        }

        public Orientation Orientation
        {
            get { return Size.Orient != null && Size.Orient.Value == W.PageOrientationValues.Landscape ? Orientation.Landscape : Orientation.Portrait; }
            // Only the orient attribute changes here, whereas in Aspose.Words setting Orientation
            // also swaps PageWidth and PageHeight.
            set { Size.Orient = value == Orientation.Landscape ? new EnumValue<W.PageOrientationValues>(W.PageOrientationValues.Landscape) : null; }
        }

        public double TopMargin
        {
            get { return Points(Margin.Top == null ? (long?)null : Margin.Top.Value); }
            set { Margin.Top = Twips(value); }
        }

        public double BottomMargin
        {
            get { return Points(Margin.Bottom == null ? (long?)null : Margin.Bottom.Value); }
            set { Margin.Bottom = Twips(value); }
        }

        public double LeftMargin
        {
            get { return Points(Margin.Left == null ? (long?)null : Margin.Left.Value); }
            set { Margin.Left = (uint)System.Math.Max(0, Twips(value)); }
        }

        public double RightMargin
        {
            get { return Points(Margin.Right == null ? (long?)null : Margin.Right.Value); }
            set { Margin.Right = (uint)System.Math.Max(0, Twips(value)); }
        }

        public double HeaderDistance
        {
            get { return Points(Margin.Header == null ? (long?)null : Margin.Header.Value); }
            set { Margin.Header = (uint)System.Math.Max(0, Twips(value)); }
        }

        public double FooterDistance
        {
            get { return Points(Margin.Footer == null ? (long?)null : Margin.Footer.Value); }
            set { Margin.Footer = (uint)System.Math.Max(0, Twips(value)); }
        }
    }
}
