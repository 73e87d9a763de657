// Stand-in for Aspose.Pdf (a paid library): a PDF document read from a stream. It reads PDFs
// written without compressed objects or cross-reference streams, such as the Aspose.Words
// stand-in writes: the page tree, each page's size, and from its content the text shown (strings
// of a Type0 font read as UCS-2, of other fonts as Latin-1) with its place and size, and the JPEG
// images drawn. Save writes it as HTML (Html.cs).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace Aspose.Pdf
{
    public class Document
    {
        /// <summary>Text or an image on a page; Top and Bottom are measured from the page's top.</summary>
        internal class Item
        {
            public string Text;
            public double X, Top, Bottom, Size, Width;
            public byte[] Jpeg;
        }

        internal class Page
        {
            public double Width, Height;
            public List<Item> Items = new List<Item>();
        }

        internal readonly List<Page> pages = new List<Page>();
        readonly Dictionary<int, object> objects = new Dictionary<int, object>();
        readonly Dictionary<int, byte[]> streams = new Dictionary<int, byte[]>();

        public Document(Stream input)
        {
            MemoryStream copy = new MemoryStream();
            input.CopyTo(copy);
            byte[] pdf = copy.ToArray();
            string text = Encoding.GetEncoding(28591).GetString(pdf);
            // Objects are found by scanning the whole file for "n g obj" headers rather than by
            // reading the cross-reference table as Aspose.Pdf does; the generation number is
            // ignored, and when an object number appears twice, the later one in the file wins.
            foreach (Match m in Regex.Matches(text, @"(?<![0-9])(\d+)\s+\d+\s+obj\b"))
            {
                Lexer lexer = new Lexer(text, m.Index + m.Length);
                object value = lexer.Next();
                objects[int.Parse(m.Groups[1].Value)] = value;
                Lexer.Op keyword = lexer.Next() as Lexer.Op;
                Dictionary<string, object> dictionary = value as Dictionary<string, object>;
                if (keyword != null && keyword.Name == "stream" && dictionary != null)
                {
                    int start = lexer.At + (text[lexer.At] == '\r' ? 2 : 1);
                    int length = (int)Number(Resolve(dictionary["/Length"]));
                    byte[] data = new byte[length];
                    Array.Copy(pdf, start, data, 0, length);
                    streams[int.Parse(m.Groups[1].Value)] = data;
                }
            }
            Dictionary<string, object> catalog = objects.Values.OfType<Dictionary<string, object>>().First(d => Name(d, "/Type") == "/Catalog");
            AddPages((Dictionary<string, object>)Resolve(catalog["/Pages"]), null);
        }

        static double Number(object value)
        {
            return (double)value;
        }

        static string Name(Dictionary<string, object> dictionary, string key)
        {
            object value;
            return dictionary.TryGetValue(key, out value) ? value as string : null;
        }

        object Resolve(object value)
        {
            Lexer.Ref reference = value as Lexer.Ref;
            return reference == null ? value : objects[reference.Number];
        }

        void AddPages(Dictionary<string, object> node, List<object> mediaBox)
        {
            object box;
            if (node.TryGetValue("/MediaBox", out box))
            {
                mediaBox = (List<object>)Resolve(box);
            }
            if (Name(node, "/Type") == "/Pages")
            {
                foreach (object kid in (List<object>)Resolve(node["/Kids"]))
                {
                    AddPages((Dictionary<string, object>)Resolve(kid), mediaBox);
                }
                return;
            }
            Page page = new Page { Width = Number(mediaBox[2]) - Number(mediaBox[0]), Height = Number(mediaBox[3]) - Number(mediaBox[1]) };
            pages.Add(page);
            object contents;
            if (!node.TryGetValue("/Contents", out contents))
            {
                return;
            }
            List<object> parts = Resolve(contents) as List<object> ?? new List<object> { contents };
            // Stream bytes are used exactly as stored, with no filter applied, so a
            // Flate-compressed content stream reaches Draw as raw bytes, unlike Aspose.Pdf, which
            // decodes a stream's filters before reading it.
            string content = string.Concat(parts.Select(p => Encoding.GetEncoding(28591).GetString(streams[((Lexer.Ref)p).Number])));
            Draw(page, content, (Dictionary<string, object>)Resolve(node["/Resources"]));
        }

        /// <summary>Runs the page's content: the graphics and text matrices, the fonts, text and images.</summary>
        void Draw(Page page, string content, Dictionary<string, object> resources)
        {
            Stack<double[]> saved = new Stack<double[]>();
            double[] ctm = { 1, 0, 0, 1, 0, 0 };
            double[] tm = ctm, tlm = ctm;
            double size = 0;
            bool unicode = false;
            List<object> operands = new List<object>();
            Lexer lexer = new Lexer(content, 0);
            for (object token = lexer.Next(); token != null; token = lexer.Next())
            {
                Lexer.Op op = token as Lexer.Op;
                if (op == null)
                {
                    operands.Add(token);
                    continue;
                }
                double[] n = operands.OfType<double>().ToArray();
                switch (op.Name)
                {
                    case "q": saved.Push(ctm); break;
                    case "Q": ctm = saved.Count > 0 ? saved.Pop() : ctm; break;
                    case "cm": ctm = Multiply(n, ctm); break;
                    case "BT": tm = tlm = new double[] { 1, 0, 0, 1, 0, 0 }; break;
                    case "Tm": tm = tlm = n; break;
                    case "Td": tm = tlm = Multiply(new[] { 1, 0, 0, 1, n[0], n[1] }, tlm); break;
                    case "Tf":
                        size = n[0];
                        Dictionary<string, object> fonts = (Dictionary<string, object>)Resolve(resources["/Font"]);
                        unicode = Name((Dictionary<string, object>)Resolve(fonts[(string)operands[0]]), "/Subtype") == "/Type0";
                        break;
                    case "Tj":
                    case "TJ":
                    case "'":
                        byte[] shown = operands.OfType<byte[]>().Concat(operands.OfType<List<object>>().SelectMany(a => a.OfType<byte[]>())).SelectMany(b => b).ToArray();
                        double[] m = Multiply(tm, ctm);
                        double scale = Math.Sqrt(Math.Abs(m[0] * m[3] - m[1] * m[2]));
                        string text = unicode ? Encoding.BigEndianUnicode.GetString(shown) : Encoding.GetEncoding(28591).GetString(shown);
                        page.Items.Add(new Item { Text = text, X = m[4], Top = page.Height - m[5] - 0.8 * size * scale, Bottom = page.Height - m[5] + 0.2 * size * scale, Size = size * scale });
                        break;
                    case "Do":
                        Dictionary<string, object> images = (Dictionary<string, object>)Resolve(resources["/XObject"]);
                        Lexer.Ref reference = (Lexer.Ref)images[(string)operands[0]];
                        Dictionary<string, object> image = (Dictionary<string, object>)objects[reference.Number];
                        if (Name(image, "/Subtype") == "/Image" && Name(image, "/Filter") == "/DCTDecode")
                        {
                            page.Items.Add(new Item { Jpeg = streams[reference.Number], X = ctm[4], Width = ctm[0], Top = page.Height - ctm[5] - ctm[3], Bottom = page.Height - ctm[5] });
                        }
                        break;
                }
                operands.Clear();
            }
        }

        /// <summary>The matrix product a × b of PDF's [a b c d e f] matrices.</summary>
        static double[] Multiply(double[] a, double[] b)
        {
            return new[]
            {
                a[0] * b[0] + a[1] * b[2], a[0] * b[1] + a[1] * b[3],
                a[2] * b[0] + a[3] * b[2], a[2] * b[1] + a[3] * b[3],
                a[4] * b[0] + a[5] * b[2] + b[4], a[4] * b[1] + a[5] * b[3] + b[5]
            };
        }

        /// <summary>
        /// Only HTML is written here: options of any other SaveOptions type fail the cast with
        /// InvalidCastException, whereas Aspose.Pdf chooses the output format from the type of the
        /// options passed.
        /// </summary>
        public void Save(string outputFileName, SaveOptions options)
        {
            Html.Write(this, outputFileName, (HtmlSaveOptions)options);
        }
    }

    /// <summary>Reads PDF objects: numbers, names ("/Name"), strings (bytes), arrays, dictionaries, references and keywords.</summary>
    class Lexer
    {
        internal class Op { public string Name; }
        internal class Ref { public int Number; }

        readonly string s;
        internal int At;

        internal Lexer(string s, int at)
        {
            this.s = s;
            At = at;
        }

        void Skip()
        {
            while (At < s.Length && (char.IsWhiteSpace(s[At]) || s[At] == '\0' || s[At] == '%'))
            {
                if (s[At] == '%')
                {
                    while (At < s.Length && s[At] != '\n' && s[At] != '\r') At++;
                }
                else
                {
                    At++;
                }
            }
        }

        static bool Delimiter(char c)
        {
            return char.IsWhiteSpace(c) || "()<>[]{}/%".IndexOf(c) >= 0;
        }

        /// <summary>The next object; null at the end, or at "]" and "&gt;&gt;" closing an array or dictionary.</summary>
        internal object Next()
        {
            Skip();
            if (At >= s.Length)
            {
                return null;
            }
            char c = s[At];
            if (string.CompareOrdinal(s, At, "<<", 0, 2) == 0)
            {
                At += 2;
                Dictionary<string, object> dictionary = new Dictionary<string, object>();
                for (object key = Next(); key != null; key = Next())
                {
                    dictionary[(string)key] = Next();
                }
                return dictionary;
            }
            if (string.CompareOrdinal(s, At, ">>", 0, 2) == 0 || c == ']')
            {
                At += c == ']' ? 1 : 2;
                return null;
            }
            if (c == '[')
            {
                At++;
                List<object> array = new List<object>();
                for (object item = Next(); item != null; item = Next())
                {
                    array.Add(item);
                }
                return array;
            }
            if (c == '<')
            {
                int end = s.IndexOf('>', At);
                string hex = Regex.Replace(s.Substring(At + 1, end - At - 1), @"\s", "");
                At = end + 1;
                hex += hex.Length % 2 == 1 ? "0" : "";
                return Enumerable.Range(0, hex.Length / 2).Select(i => Convert.ToByte(hex.Substring(i * 2, 2), 16)).ToArray();
            }
            if (c == '(')
            {
                List<byte> bytes = new List<byte>();
                int depth = 0;
                for (At++; At < s.Length && (s[At] != ')' || depth > 0); At++)
                {
                    char d = s[At];
                    if (d == '\\')
                    {
                        char e = s[++At];
                        int octal = 0, digits = 0;
                        while (digits < 3 && At < s.Length && s[At] >= '0' && s[At] <= '7')
                        {
                            octal = octal * 8 + s[At++] - '0';
                            digits++;
                        }
                        if (digits > 0)
                        {
                            At--;
                            bytes.Add((byte)octal);
                            continue;
                        }
                        int known = "nrtbf".IndexOf(e);
                        if (known >= 0) bytes.Add((byte)"\n\r\t\b\f"[known]);
                        else if (e != '\r' && e != '\n') bytes.Add((byte)e);
                        continue;
                    }
                    depth += d == '(' ? 1 : d == ')' ? -1 : 0;
                    bytes.Add((byte)d);
                }
                At++;
                return bytes.ToArray();
            }
            int start = At;
            if (c == '/')
            {
                At++;
            }
            while (At < s.Length && !Delimiter(s[At]))
            {
                At++;
            }
            string word = s.Substring(start, At - start);
            double number;
            if (c != '/' && double.TryParse(word, NumberStyles.Float, CultureInfo.InvariantCulture, out number))
            {
                // "n g R" is a reference to object n.
                Match reference = Regex.Match(s.Substring(At, Math.Min(20, s.Length - At)), @"^\s+\d+\s+R(?=[\s/<>\[\]()]|$)");
                if (reference.Success && word.IndexOf('.') < 0)
                {
                    At += reference.Length;
                    return new Ref { Number = (int)number };
                }
                return number;
            }
            return c == '/' ? (object)word : new Op { Name = word };
        }
    }
}
