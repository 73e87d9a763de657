// Stand-in for Aspose.Words (a paid library): saving a document as PDF. The text is laid out in
// lines on the section's pages (a Chinese character one em wide, others half an em, the font size
// of the run or 10.5 points; a line as high as its tallest text or picture), and written with the
// non-embedded font STSong-Light in UCS-2 (UniGB-UCS2-H); pictures go in as JPEG images.
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using DocumentFormat.OpenXml;
using A = DocumentFormat.OpenXml.Drawing;
using Wp = DocumentFormat.OpenXml.Drawing.Wordprocessing;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Aspose.Words
{
    static class Pdf
    {
        const double DefaultSize = 10.5;

        /// <summary>Text or a picture placed on a page; Y is the baseline, from the page's top.</summary>
        class Item
        {
            public string Text;
            public double Size, X, Y, Width, Height;
            public byte[] Jpeg;
            public int Pixels, Lines;
        }

        internal static void Write(Document document, Stream output)
        {
            PageSetup setup = new DocumentBuilder(document).PageSetup;
            double left = setup.LeftMargin, right = setup.PageWidth - setup.RightMargin;
            List<List<Item>> pages = new List<List<Item>> { new List<Item>() };
            double y = setup.TopMargin;
            // Paragraphs are taken from anywhere in the main part, table cells included, and laid
            // out one under another with no table grid, indents, alignment or spacing. Headers and
            // footers are not drawn, whereas Aspose.Words renders all of these.
            foreach (W.Paragraph paragraph in document.element.Descendants<W.Paragraph>())
            {
                List<Item> line = new List<Item>();
                double x = left;
                foreach (Item item in Pieces(document, paragraph))
                {
                    if (item.Text == "\t")
                    {
                        // Tabs go to the next multiple of 36 points from the left margin, so 50
                        // points in gives 72. The paragraph's own tab stops are not used, as they
                        // would be in Aspose.Words.
                        x += 36 - (x - left) % 36;
                        continue;
                    }
                    // A line breaks before whichever character overflows, even inside a word,
                    // whereas Aspose.Words wraps Latin text at spaces.
                    if (item.Text == "\n" || (x + item.Width > right && line.Count > 0))
                    {
                        y = Place(pages, line, y, setup);
                        line = new List<Item>();
                        x = left;
                        if (item.Text == "\n")
                        {
                            continue;
                        }
                    }
                    Item last = line.LastOrDefault();
                    if (item.Jpeg == null && last != null && last.Jpeg == null && last.Size == item.Size && last.X + last.Width == x)
                    {
                        last.Text += item.Text;
                        last.Width += item.Width;
                    }
                    else
                    {
                        item.X = x;
                        line.Add(item);
                    }
                    x += item.Width;
                }
                y = Place(pages, line, y, setup);
            }
            Save(pages, setup.PageWidth, setup.PageHeight, output);
        }

        /// <summary>The paragraph's characters, tabs, line breaks and pictures, in order.</summary>
        static IEnumerable<Item> Pieces(Document document, W.Paragraph paragraph)
        {
            foreach (OpenXmlElement e in paragraph.Descendants())
            {
                W.Run run = e.Ancestors<W.Run>().FirstOrDefault();
                W.FontSize size = run == null || run.RunProperties == null ? null : run.RunProperties.FontSize;
                // Only the run's own size is read here, so sizes from styles or document defaults,
                // which Aspose.Words applies, give 10.5 instead.
                double points = size == null ? DefaultSize : double.Parse(size.Val.Value, CultureInfo.InvariantCulture) / 2;
                if (e is W.Text)
                {
                    foreach (char c in e.InnerText)
                    {
                        yield return new Item { Text = c.ToString(), Size = points, Width = (c >= 0x2E80 ? 1 : 0.5) * points };
                    }
                }
                else if (e is W.TabChar)
                {
                    yield return new Item { Text = "\t" };
                }
                else if (e is W.Break || e is W.CarriageReturn)
                {
                    // A page break is treated as a line break too, whereas Aspose.Words starts a
                    // new page.
                    yield return new Item { Text = "\n" };
                }
                else if (e is W.Drawing)
                {
                    Item picture = Picture(document, (W.Drawing)e);
                    if (picture != null)
                    {
                        yield return picture;
                    }
                }
            }
        }

        static Item Picture(Document document, W.Drawing drawing)
        {
            A.Blip blip = drawing.Descendants<A.Blip>().FirstOrDefault();
            Wp.Extent extent = drawing.Descendants<Wp.Extent>().FirstOrDefault();
            if (blip == null || blip.Embed == null || extent == null)
            {
                return null;
            }
            using (Stream stream = document.Main.GetPartById(blip.Embed).GetStream())
            using (Image image = Image.FromStream(stream))
            using (Bitmap bitmap = new Bitmap(image.Width, image.Height))
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    g.Clear(Color.White);
                    g.DrawImage(image, 0, 0, image.Width, image.Height);
                }
                MemoryStream jpeg = new MemoryStream();
                bitmap.Save(jpeg, ImageFormat.Jpeg);
                return new Item { Jpeg = jpeg.ToArray(), Pixels = image.Width, Lines = image.Height, Width = extent.Cx / 12700.0, Height = extent.Cy / 12700.0 };
            }
        }

        /// <summary>Puts the line below y, on a new page when it does not fit; gives the next line's top.</summary>
        static double Place(List<List<Item>> pages, List<Item> line, double y, PageSetup setup)
        {
            double size = line.Where(i => i.Jpeg == null).Select(i => i.Size).DefaultIfEmpty(DefaultSize).Max();
            double descent = 0.2 * size;
            double height = System.Math.Max(1.2 * size, line.Select(i => i.Height + descent).DefaultIfEmpty(0).Max());
            if (y + height > setup.PageHeight - setup.BottomMargin && pages[pages.Count - 1].Count > 0)
            {
                pages.Add(new List<Item>());
                y = setup.TopMargin;
            }
            foreach (Item item in line)
            {
                item.Y = y + height - descent;
            }
            pages[pages.Count - 1].AddRange(line);
            return y + height;
        }

        static string N(double value)
        {
            return value.ToString("0.###", CultureInfo.InvariantCulture);
        }

        static void Save(List<List<Item>> pages, double width, double height, Stream output)
        {
            // Objects 1 and 2 (catalog, page tree) are written last, once the pages are known.
            List<byte[]> objects = new List<byte[]> { null, null };
            // This one font is named whatever font the runs ask for, whereas Aspose.Words uses the
            // document's fonts and embeds subsets of them by default.
            int font = Add(objects, "<< /Type /Font /Subtype /Type0 /BaseFont /STSong-Light /Encoding /UniGB-UCS2-H /DescendantFonts [4 0 R] >>", null);
            Add(objects, "<< /Type /Font /Subtype /CIDFontType0 /BaseFont /STSong-Light /CIDSystemInfo << /Registry (Adobe) /Ordering (GB1) /Supplement 2 >>"
                + " /FontDescriptor 5 0 R /DW 1000 /W [1 95 500] >>", null);
            Add(objects, "<< /Type /FontDescriptor /FontName /STSong-Light /Flags 6 /FontBBox [-25 -254 1000 880] /ItalicAngle 0 /Ascent 880 /Descent -120 /CapHeight 880 /StemV 93 >>", null);
            List<int> kids = new List<int>();
            foreach (List<Item> page in pages)
            {
                StringBuilder content = new StringBuilder();
                StringBuilder images = new StringBuilder();
                foreach (Item item in page)
                {
                    if (item.Jpeg != null)
                    {
                        int image = Add(objects, string.Format("<< /Type /XObject /Subtype /Image /Width {0} /Height {1} /ColorSpace /DeviceRGB /BitsPerComponent 8 /Filter /DCTDecode",
                            item.Pixels, item.Lines), item.Jpeg);
                        images.Append(" /Im" + image + " " + image + " 0 R");
                        content.AppendFormat("q {0} 0 0 {1} {2} {3} cm /Im{4} Do Q\n", N(item.Width), N(item.Height), N(item.X), N(height - item.Y), image);
                    }
                    else
                    {
                        string hex = string.Concat(item.Text.Select(c => ((int)c).ToString("X4")));
                        content.AppendFormat("BT /F1 {0} Tf 1 0 0 1 {1} {2} Tm <{3}> Tj ET\n", N(item.Size), N(item.X), N(height - item.Y), hex);
                    }
                }
                int stream = Add(objects, "<<", Encoding.ASCII.GetBytes(content.ToString()));
                kids.Add(Add(objects, string.Format("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 {0} {1}] /Resources << /Font << /F1 {2} 0 R >> /XObject <<{3} >> >> /Contents {4} 0 R >>",
                    N(width), N(height), font, images, stream), null));
            }
            objects[0] = Encoding.ASCII.GetBytes("<< /Type /Catalog /Pages 2 0 R >>");
            objects[1] = Encoding.ASCII.GetBytes("<< /Type /Pages /Kids [" + string.Join(" ", kids.Select(k => k + " 0 R")) + "] /Count " + kids.Count + " >>");

            MemoryStream pdf = new MemoryStream();
            Write(pdf, "%PDF-1.4\n");
            List<long> offsets = new List<long>();
            for (int i = 0; i < objects.Count; i++)
            {
                offsets.Add(pdf.Position);
                Write(pdf, (i + 1) + " 0 obj\n");
                pdf.Write(objects[i], 0, objects[i].Length);
                Write(pdf, "\nendobj\n");
            }
            long xref = pdf.Position;
            Write(pdf, "xref\n0 " + (objects.Count + 1) + "\n0000000000 65535 f \n" + string.Concat(offsets.Select(o => o.ToString("D10") + " 00000 n \n")));
            Write(pdf, "trailer\n<< /Size " + (objects.Count + 1) + " /Root 1 0 R >>\nstartxref\n" + xref + "\n%%EOF\n");
            pdf.WriteTo(output);
        }

        /// <summary>Adds an object (a dictionary, or a stream when data is given, its dictionary unclosed); gives its number.</summary>
        static int Add(List<byte[]> objects, string dictionary, byte[] data)
        {
            MemoryStream o = new MemoryStream();
            if (data == null)
            {
                Write(o, dictionary);
            }
            else
            {
                Write(o, dictionary + " /Length " + data.Length + " >>\nstream\n");
                o.Write(data, 0, data.Length);
                Write(o, "\nendstream");
            }
            objects.Add(o.ToArray());
            return objects.Count;
        }

        static void Write(Stream stream, string text)
        {
            byte[] bytes = Encoding.ASCII.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}
