// Part of the Word stand-in (Microsoft.Office.Interop.Word): a range as Word's XML, a flat Open XML
// package made through DocumentFormat.OpenXml. It holds the range's paragraphs (a numbered one
// starts with its number as text), its text with tabs and line breaks, its pictures with their
// alternative text and the bookmarks inside it, on an A4 page with Word's default margins.
using System.Drawing;
using System.IO;
using System.Linq;
using System.Text;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Microsoft.Office.Interop.Word
{
    public partial class InlineShape
    {
        /// <summary>The picture's bytes, for a picture read from a .docx file.</summary>
        internal byte[] Data;

        /// <summary>Keeps the bytes of the picture the drawing shows.</summary>
        internal void Read(MainDocumentPart main, OpenXmlElement drawing)
        {
            DocumentFormat.OpenXml.Drawing.Blip blip = drawing.Descendants<DocumentFormat.OpenXml.Drawing.Blip>().FirstOrDefault();
            if (blip != null && blip.Embed != null)
            {
                MemoryStream data = new MemoryStream();
                using (Stream stream = main.GetPartById(blip.Embed).GetStream())
                {
                    stream.CopyTo(data);
                }
                Data = data.ToArray();
            }
        }
    }

    public partial class Range
    {
        /// <summary>
        /// DataOnly is ignored. The result is a flat Open XML package holding only the body, with
        /// no styles, fonts or settings. Word's Range.XML gives the older Word XML format instead,
        /// with formatting unless DataOnly is true.
        /// </summary>
        public string get_XML(bool DataOnly)
        {
            using (WordprocessingDocument package = WordprocessingDocument.Create(new MemoryStream(), WordprocessingDocumentType.Document))
            {
                MainDocumentPart main = package.AddMainDocumentPart();
                W.Body body = new W.Body();
                W.Paragraph paragraph = new W.Paragraph();
                StringBuilder text = new StringBuilder();
                int pictures = 0;
                for (int i = start; ; i++)
                {
                    foreach (Bookmark b in document.bookmarks.Where(b => b.start >= start && b.end <= end && (b.end == i || b.start == i))
                        .OrderBy(b => b.start == i ? (b.end == i ? 2 : 1) : 0))
                    {
                        Flush(paragraph, text);
                        string id = document.bookmarks.IndexOf(b).ToString();
                        if (b.start == i)
                        {
                            paragraph.AppendChild(new W.BookmarkStart { Id = id, Name = b.Name });
                        }
                        if (b.end == i)
                        {
                            paragraph.AppendChild(new W.BookmarkEnd { Id = id });
                        }
                    }
                    if (i >= end)
                    {
                        break;
                    }
                    Document.Character c = document.text[i];
                    if (c.C == '\r')
                    {
                        Flush(paragraph, text);
                        if (c.ListString != "")
                        {
                            // The list number is written as plain text, where Word keeps numbering
                            // properties on the paragraph.
                            paragraph.PrependChild(new W.Run(new W.Text(c.ListString + " ") { Space = SpaceProcessingModeValues.Preserve }));
                        }
                        body.AppendChild(paragraph);
                        paragraph = new W.Paragraph();
                    }
                    else if (c.Shape != null && (c.Shape.Data != null || c.Shape.FileName != null))
                    {
                        Flush(paragraph, text);
                        byte[] data = c.Shape.Data ?? File.ReadAllBytes(c.Shape.FileName);
                        ImagePart part = main.AddImagePart(data[0] == 0x89 ? "image/png" : data[0] == 0xFF ? "image/jpeg" : data[0] == 'G' ? "image/gif" : "image/bmp");
                        part.FeedData(new MemoryStream(data));
                        Size size;
                        using (Image image = Image.FromStream(new MemoryStream(data)))
                        {
                            size = image.Size;
                        }
                        paragraph.AppendChild(Picture(main.GetIdOfPart(part), size.Width * 9525L, size.Height * 9525L, ++pictures, c.Shape.AlternativeText ?? ""));
                    }
                    else if (c.C == '\t' || c.C == '\v')
                    {
                        Flush(paragraph, text);
                        paragraph.AppendChild(new W.Run(c.C == '\t' ? (OpenXmlElement)new W.TabChar() : new W.Break()));
                    }
                    else
                    {
                        text.Append(c.C);
                    }
                }
                Flush(paragraph, text);
                if (paragraph.HasChildren || !body.HasChildren)
                {
                    body.AppendChild(paragraph);
                }
                // The same page size and margins are written whatever the document holds, while
                // Word writes the section properties the document has.
                body.AppendChild(new W.SectionProperties(new W.PageSize { Width = 11906U, Height = 16838U, Code = 9 },
                    new W.PageMargin { Top = 1440, Bottom = 1440, Left = 1800U, Right = 1800U, Header = 851U, Footer = 992U, Gutter = 0U }));
                main.Document = new W.Document(body);
                return package.ToFlatOpcString();
            }
        }

        static void Flush(W.Paragraph paragraph, StringBuilder text)
        {
            if (text.Length > 0)
            {
                paragraph.AppendChild(new W.Run(new W.Text(text.ToString()) { Space = SpaceProcessingModeValues.Preserve }));
                text.Clear();
            }
        }

        /// <summary>A run showing the picture of the relationship, sized in EMU.</summary>
        static W.Run Picture(string relationshipId, long cx, long cy, int id, string alternativeText)
        {
            return new W.Run(new W.Drawing(string.Format(
                "<w:drawing xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\"" +
                " xmlns:wp=\"http://schemas.openxmlformats.org/drawingml/2006/wordprocessingDrawing\"" +
                " xmlns:a=\"http://schemas.openxmlformats.org/drawingml/2006/main\"" +
                " xmlns:pic=\"http://schemas.openxmlformats.org/drawingml/2006/picture\"" +
                " xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\">" +
                "<wp:inline><wp:extent cx=\"{1}\" cy=\"{2}\"/><wp:docPr id=\"{3}\" name=\"Picture {3}\" descr=\"{4}\"/>" +
                "<a:graphic><a:graphicData uri=\"http://schemas.openxmlformats.org/drawingml/2006/picture\"><pic:pic>" +
                "<pic:nvPicPr><pic:cNvPr id=\"0\" name=\"Picture {3}\"/><pic:cNvPicPr/></pic:nvPicPr>" +
                "<pic:blipFill><a:blip r:embed=\"{0}\"/><a:stretch><a:fillRect/></a:stretch></pic:blipFill>" +
                "<pic:spPr><a:xfrm><a:off x=\"0\" y=\"0\"/><a:ext cx=\"{1}\" cy=\"{2}\"/></a:xfrm><a:prstGeom prst=\"rect\"><a:avLst/></a:prstGeom></pic:spPr>" +
                "</pic:pic></a:graphicData></a:graphic></wp:inline></w:drawing>",
                relationshipId, cx, cy, id, System.Security.SecurityElement.Escape(alternativeText))));
        }
    }
}
