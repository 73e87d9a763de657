// Stand-in for Aspose.Pdf (a paid library): the options of saving as HTML, and the writing. Each
// page becomes one div of the body (pages are not split into files), its size and place in em in
// the style sheet in the head, its class names starting with the prefix given; cut to its text and
// images when empty areas on top and bottom are removed. The text is placed in em; the images are
// drawn into a PNG picture that is the page's background. Resources are handed to the custom
// saving strategy, which gives the address to write; without one they are saved beside the file.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

namespace Aspose.Pdf
{
    public enum HtmlDocumentType { Html5 }

    public abstract class SaveOptions
    {
        public class ResourceSavingInfo
        {
            public Stream ContentStream { get; set; }
            public string SupposedFileName { get; set; }
        }
    }

    public class HtmlSaveOptions : SaveOptions
    {
        public delegate string ResourceSavingStrategy(ResourceSavingInfo resourceSavingInfo);

        public enum RasterImagesSavingModes { AsEmbeddedPartsOfPngPageBackground }
        public enum FontSavingModes { AlwaysSaveAsWOFF }
        public enum PartsEmbeddingModes { EmbedCssOnly }
        public enum LettersPositioningMethods { UseEmUnitsAndCompensationOfRoundingErrorsInCss }

        public RasterImagesSavingModes RasterImagesSavingMode { get; set; }
        public FontSavingModes FontSavingMode { get; set; }
        public PartsEmbeddingModes PartsEmbeddingMode { get; set; }
        public LettersPositioningMethods LettersPositioningMethod { get; set; }
        public bool RemoveEmptyAreasOnTopAndBottom { get; set; }
        public string CssClassNamesPrefix { get; set; }
        public bool SplitIntoPages { get; set; }
        public HtmlDocumentType DocumentType { get; set; }
        public ResourceSavingStrategy CustomResourceSavingStrategy { get; set; }
    }

    static class Html
    {
        /// <summary>The page's font size: 1em is 12 points.</summary>
        const double Em = 12;

        static string N(double value)
        {
            return value.ToString("0.###", CultureInfo.InvariantCulture);
        }

        internal static void Write(Document pdf, string fileName, HtmlSaveOptions options)
        {
            string prefix = options.CssClassNamesPrefix ?? "";
            StringBuilder css = new StringBuilder();
            StringBuilder body = new StringBuilder();
            css.Append("." + prefix + "_t{position:absolute;white-space:pre;line-height:1;font-family:'SimSun',serif}\n");
            for (int n = 1; n <= pdf.pages.Count; n++)
            {
                Document.Page page = pdf.pages[n - 1];
                double top = 0, bottom = page.Height;
                if (options.RemoveEmptyAreasOnTopAndBottom && page.Items.Count > 0)
                {
                    top = page.Items.Min(i => i.Top);
                    bottom = page.Items.Max(i => i.Bottom);
                }
                string pageClass = prefix + "_page" + n;
                css.Append("." + pageClass + "{position:relative;overflow:hidden;font-size:" + N(Em) + "pt;width:" + N(page.Width / Em) + "em;height:" + N((bottom - top) / Em) + "em");
                List<Document.Item> images = page.Items.Where(i => i.Jpeg != null).ToList();
                if (images.Count > 0)
                {
                    string url = Resource(options, Background(page, images, top, bottom), pageClass + ".png", fileName);
                    css.Append(";background-image:url(\"" + url + "\");background-size:100% 100%");
                }
                css.Append("}\n");
                body.Append("<div class=\"" + pageClass + "\">\n");
                foreach (Document.Item item in page.Items.Where(i => i.Text != null))
                {
                    body.AppendFormat("<div class=\"{0}_t\" style=\"font-size:{1}em;left:{2}em;top:{3}em\">{4}</div>\n",
                        prefix, N(item.Size / Em), N(item.X / item.Size), N((item.Top - top) / item.Size), WebUtility.HtmlEncode(item.Text));
                }
                body.Append("</div>\n");
            }
            File.WriteAllText(fileName, "<!DOCTYPE html>\n<html>\n<head>\n<meta charset=\"utf-8\">\n<style>\n" + css + "</style>\n</head>\n<body>\n" + body + "</body>\n</html>\n", new UTF8Encoding(false));
        }

        /// <summary>The page's images drawn where they stand, at 96 dots per inch, as PNG.</summary>
        static byte[] Background(Document.Page page, List<Document.Item> images, double top, double bottom)
        {
            double scale = 96 / 72.0;
            using (Bitmap bitmap = new Bitmap(Math.Max(1, (int)Math.Ceiling(page.Width * scale)), Math.Max(1, (int)Math.Ceiling((bottom - top) * scale))))
            {
                using (Graphics g = Graphics.FromImage(bitmap))
                {
                    foreach (Document.Item item in images)
                    {
                        using (Image image = Image.FromStream(new MemoryStream(item.Jpeg)))
                        {
                            g.DrawImage(image, (float)(item.X * scale), (float)((item.Top - top) * scale), (float)(item.Width * scale), (float)((item.Bottom - item.Top) * scale));
                        }
                    }
                }
                MemoryStream png = new MemoryStream();
                bitmap.Save(png, ImageFormat.Png);
                return png.ToArray();
            }
        }

        static string Resource(HtmlSaveOptions options, byte[] bytes, string name, string fileName)
        {
            if (options.CustomResourceSavingStrategy != null)
            {
                return options.CustomResourceSavingStrategy(new SaveOptions.ResourceSavingInfo { ContentStream = new MemoryStream(bytes), SupposedFileName = name });
            }
            File.WriteAllBytes(Path.Combine(Path.GetDirectoryName(Path.GetFullPath(fileName)), name), bytes);
            return name;
        }
    }
}
