/*
 * Rewrites an HTML file in place so each top-level body div gets an extra head style rule
 * restating its CSS height. Adjust loads the file as UTF-8 and, for each div, asks getCssHeight
 * for the height of the div's class. getCssHeight parses the first head style block with CSSParser
 * and returns the requested properties of the matching class rule. Adjust then appends a new style
 * element per div and saves over the same path.
 */
using HtmlAgilityPack;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace import_questions_c.util
{
    public class HtmlAdjustHelper
    {
        public static void Adjust(string filePath)
        {
            HtmlDocument document = new HtmlDocument();
            document.Load(filePath, Encoding.UTF8);
            // Expects at least one div directly under body and a style element in head;
            // HtmlAgilityPack's SelectNodes returns null when nothing matches.
            HtmlNodeCollection nodes = document.DocumentNode.SelectNodes("//body/div");
            HtmlNode headStyle = document.DocumentNode.SelectSingleNode("//head/style");
            foreach (HtmlNode node in nodes)
            {
                string className = node.Attributes["class"].Value;
                HtmlNodeCollection childenNodes = node.SelectNodes("div");
                Dictionary<string, string> cssHeight = getCssHeight(headStyle.InnerText, className, new List<string>() { "height", "width" });
                string height = cssHeight["height"];
                
                // Drops the last two characters as the unit, so a height of 2.5em becomes 2.5 and
                // is written back as 2.5em in a new rule appended after the existing head content.
                float heightValue = float.Parse(height.Substring(0, height.Length - 2));
                //调整高度
                string heightClass = heightValue + "em";
                string styleString = string.Format("<style>.{0}{{ height:{1};}}</style>",className,heightClass);
                document.DocumentNode.SelectSingleNode("//head").AppendChild(HtmlNode.CreateNode(styleString));
            }
            document.Save(filePath, Encoding.UTF8);
        }

        /// <summary>
        /// 根据html样式的类名找到对应的height大小
        /// </summary>
        /// <param name="cssString"></param>
        /// <param name="className"></param>
        /// <returns></returns>
        private static Dictionary<string,string> getCssHeight(string cssString,string className, List<string> classAttrNames)
        {
            Dictionary<string, string> cssStyle = new Dictionary<string, string>();
            var cssFragments = CSSParser.Parser.ParseCSS(cssString);
            var cssDocument = CSSParser.ExtendedLESSParser.LessCssHierarchicalParser.ParseIntoStructuredData(cssFragments,
            CSSParser.ExtendedLESSParser.LessCssHierarchicalParser.CommentHandlingOptions.Remove);

            
            CSSParser.ExtendedLESSParser.ContentSections.Selector selector = null;
            foreach(var item in cssDocument)
            {
                if (item.GetType().FullName== "CSSParser.ExtendedLESSParser.ContentSections.Selector")
                {
                    var tempSelecter=item as CSSParser.ExtendedLESSParser.ContentSections.Selector;
                    // Compares only the first selector of each rule to .className. If several
                    // rules match, the last one wins; if none does, selector stays null when its
                    // children are read below.
                    if (tempSelecter.Selectors.First().Value=="."+className)
                    {
                        selector = tempSelecter;
                    }
                }
            }
            foreach (var item in selector.ChildFragments)
            {
                if (item.GetType().FullName == "CSSParser.ExtendedLESSParser.ContentSections.StylePropertyValue")
                {
                    var childTemp = item as CSSParser.ExtendedLESSParser.ContentSections.StylePropertyValue;
                    if (classAttrNames.Contains(childTemp.Property.Value))
                    {
                        // Add throws if the rule declares the same listed property twice.
                        cssStyle.Add(childTemp.Property.Value, childTemp.ValueSegments.First().ToString());
                    }
                }
            }
            return cssStyle;
        }
    }
}
