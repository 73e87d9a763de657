// Stand-in for the CSSParser library (a CSS/LESS parser that no registry serves here). ParseCSS
// splits a style sheet into its pieces (the text between braces and semicolons, the braces and
// semicolons themselves, each comment apart); ParseIntoStructuredData builds the rules from them:
// a Selector holds its selectors and the fragments inside its braces (nested rules as well), a
// StylePropertyValue holds a property name and its value split at white space. Callers tell the
// fragments apart by their type names.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using CSSParser.ExtendedLESSParser.ContentSections;

namespace CSSParser
{
    public static class Parser
    {
        public static IEnumerable<string> ParseCSS(string css)
        {
            List<string> pieces = new List<string>();
            StringBuilder piece = new StringBuilder();
            char quote = '\0';
            for (int i = 0; i < css.Length; i++)
            {
                char c = css[i];
                if (quote != '\0' || c == '"' || c == '\'')
                {
                    quote = quote == '\0' ? c : c == quote ? '\0' : quote;
                    piece.Append(c);
                }
                else if (c == '/' && i + 1 < css.Length && css[i + 1] == '*')
                {
                    Flush(pieces, piece);
                    int end = css.IndexOf("*/", i + 2);
                    end = end < 0 ? css.Length : end + 2;
                    pieces.Add(css.Substring(i, end - i));
                    i = end - 1;
                }
                else if (c == '{' || c == '}' || c == ';')
                {
                    Flush(pieces, piece);
                    pieces.Add(c.ToString());
                }
                else
                {
                    piece.Append(c);
                }
            }
            Flush(pieces, piece);
            return pieces;
        }

        static void Flush(List<string> pieces, StringBuilder piece)
        {
            if (piece.ToString().Trim().Length > 0)
            {
                pieces.Add(piece.ToString().Trim());
            }
            piece.Clear();
        }
    }
}

namespace CSSParser.ExtendedLESSParser
{
    public static class LessCssHierarchicalParser
    {
        public enum CommentHandlingOptions
        {
            Remove
        }

        public static IEnumerable<ICSSFragment> ParseIntoStructuredData(IEnumerable<string> pieces, CommentHandlingOptions commentHandling)
        {
            List<string> list = pieces.Where(p => !p.StartsWith("/*")).ToList();
            int at = 0;
            return Fragments(list, ref at);
        }

        /// <summary>The rules and declarations from at up to the brace that closes the block.</summary>
        static List<ICSSFragment> Fragments(List<string> pieces, ref int at)
        {
            List<ICSSFragment> fragments = new List<ICSSFragment>();
            for (; at < pieces.Count && pieces[at] != "}"; at++)
            {
                if (pieces[at] == ";" || pieces[at] == "{")
                {
                    continue;
                }
                if (at + 1 < pieces.Count && pieces[at + 1] == "{")
                {
                    string selectors = pieces[at];
                    at += 2;
                    fragments.Add(new Selector(selectors, Fragments(pieces, ref at)));
                }
                else
                {
                    int colon = pieces[at].IndexOf(':');
                    fragments.Add(colon < 0 ? new StylePropertyValue(pieces[at], "")
                        : new StylePropertyValue(pieces[at].Substring(0, colon), pieces[at].Substring(colon + 1)));
                }
            }
            return fragments;
        }
    }
}

namespace CSSParser.ExtendedLESSParser.ContentSections
{
    public interface ICSSFragment
    {
    }

    /// <summary>A name with its white space trimmed and runs of it made one space.</summary>
    public class CssText
    {
        internal CssText(string value)
        {
            Value = string.Join(" ", value.Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries));
        }

        public string Value { get; private set; }
    }

    public class Selector : ICSSFragment
    {
        internal Selector(string selectors, IEnumerable<ICSSFragment> childFragments)
        {
            Selectors = selectors.Split(',').Select(s => new CssText(s)).ToList();
            ChildFragments = childFragments;
        }

        public IEnumerable<CssText> Selectors { get; private set; }

        public IEnumerable<ICSSFragment> ChildFragments { get; private set; }
    }

    public class StylePropertyValue : ICSSFragment
    {
        internal StylePropertyValue(string property, string value)
        {
            Property = new CssText(property);
            ValueSegments = value.Split(new[] { ' ', '\t', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries).ToList();
        }

        public CssText Property { get; private set; }

        public IEnumerable<string> ValueSegments { get; private set; }
    }
}
