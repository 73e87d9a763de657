// Part of the Word stand-in (Microsoft.Office.Interop.Word): reads a .docx file into a Document
// through DocumentFormat.OpenXml: the text with tabs and line breaks, inline pictures with their
// alternative text and bytes, bookmarks, which paragraphs stand in tables, and the list strings of
// numbered paragraphs.
using System.Collections.Generic;
using System.Linq;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using Wp = DocumentFormat.OpenXml.Drawing.Wordprocessing;
using W = DocumentFormat.OpenXml.Wordprocessing;

namespace Microsoft.Office.Interop.Word
{
    static class Docx
    {
        internal static void Load(Document document, string fileName)
        {
            document.text.Clear();
            using (WordprocessingDocument package = WordprocessingDocument.Open(fileName, false))
            {
                MainDocumentPart main = package.MainDocumentPart;
                Reader reader = new Reader { document = document, numbering = main.NumberingDefinitionsPart, main = main };
                reader.Walk(main.Document.Body);
            }
            if (document.text.Count == 0)
            {
                document.text.Add(new Document.Character { C = '\r' });
            }
        }

        class Reader
        {
            public Document document;
            public MainDocumentPart main;
            public NumberingDefinitionsPart numbering;
            readonly Dictionary<string, KeyValuePair<string, int>> open = new Dictionary<string, KeyValuePair<string, int>>();
            readonly Dictionary<int, int[]> counters = new Dictionary<int, int[]>();

            void Add(char c, InlineShape shape = null)
            {
                document.text.Add(new Document.Character { C = c, Shape = shape });
            }

            public void Walk(OpenXmlElement parent)
            {
                foreach (OpenXmlElement e in parent.ChildElements)
                {
                    if (e is W.Text)
                    {
                        foreach (char c in e.InnerText)
                        {
                            Add(c);
                        }
                    }
                    else if (e is W.TabChar)
                    {
                        Add('\t');
                    }
                    else if (e is W.Break)
                    {
                        // Every break becomes '\v' here, page and column breaks included. Word's
                        // Range.Text gives '\v' only for a line break and a form feed for a page
                        // break.
                        Add('\v');
                    }
                    else if (e is W.Drawing)
                    {
                        Wp.DocProperties properties = e.Descendants<Wp.DocProperties>().FirstOrDefault();
                        InlineShape shape = new InlineShape(document, null);
                        shape.AlternativeText = properties == null || properties.Description == null ? "" : properties.Description.Value;
                        shape.Read(main, e);
                        Add('/', shape);
                    }
                    else if (e is W.BookmarkStart)
                    {
                        W.BookmarkStart b = (W.BookmarkStart)e;
                        open[b.Id] = new KeyValuePair<string, int>(b.Name, document.text.Count);
                    }
                    else if (e is W.BookmarkEnd)
                    {
                        KeyValuePair<string, int> b;
                        // Only the "_GoBack" bookmark is skipped, so other hidden bookmarks whose
                        // names begin with an underscore, such as table-of-contents marks, are
                        // listed. Word's Bookmarks collection leaves out all hidden bookmarks
                        // unless ShowHidden is set.
                        if (open.TryGetValue(((W.BookmarkEnd)e).Id, out b) && b.Key != "_GoBack")
                        {
                            document.bookmarks.Add(new Bookmark(document, b.Key, b.Value, document.text.Count));
                        }
                    }
                    else
                    {
                        Walk(e);
                        if (e is W.Paragraph)
                        {
                            document.text.Add(new Document.Character
                            {
                                C = '\r',
                                InTable = e.Ancestors<W.TableCell>().Any(),
                                ListString = ListString((W.Paragraph)e)
                            });
                        }
                    }
                }
            }

            /// <summary>The number Word shows before a numbered paragraph, such as "1." or "①".</summary>
            string ListString(W.Paragraph paragraph)
            {
                W.NumberingProperties properties = paragraph.ParagraphProperties == null ? null : paragraph.ParagraphProperties.NumberingProperties;
                if (numbering == null || properties == null || properties.NumberingId == null || properties.NumberingId.Val == 0)
                {
                    return "";
                }
                int numId = properties.NumberingId.Val;
                int level = properties.NumberingLevelReference == null ? 0 : (int)properties.NumberingLevelReference.Val.Value;
                W.Numbering root = numbering.Numbering;
                W.NumberingInstance instance = root.Elements<W.NumberingInstance>().FirstOrDefault(n => n.NumberID == numId);
                if (instance == null)
                {
                    return "";
                }
                int abstractId = instance.AbstractNumId.Val;
                W.AbstractNum definition = root.Elements<W.AbstractNum>().First(a => a.AbstractNumberId == abstractId);
                W.Level[] levels = definition.Elements<W.Level>().ToArray();
                int[] count;
                if (!counters.TryGetValue(numId, out count))
                {
                    counters[numId] = count = new int[9];
                }
                count[level] = count[level] == 0 && levels[level].StartNumberingValue != null ? levels[level].StartNumberingValue.Val.Value : count[level] + 1;
                for (int i = level + 1; i < count.Length; i++)
                {
                    count[i] = 0;
                }
                string text = levels[level].LevelText.Val;
                for (int i = 0; i <= level; i++)
                {
                    string format = levels[i].NumberingFormat == null ? "decimal" : levels[i].NumberingFormat.Val.InnerText;
                    int n = System.Math.Max(count[i], 1);
                    // Only these three formats are drawn. Any other, such as roman numerals, comes
                    // out as a decimal number here, where Word shows i, ii and so on.
                    string number = format == "decimalEnclosedCircle" ? ((char)(0x2460 + n - 1)).ToString()
                        : format == "upperLetter" ? ((char)('A' + n - 1)).ToString()
                        : format == "lowerLetter" ? ((char)('a' + n - 1)).ToString()
                        : n.ToString();
                    text = text.Replace("%" + (i + 1), number);
                }
                return text;
            }
        }
    }
}
