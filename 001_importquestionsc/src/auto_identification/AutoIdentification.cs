/*
 * Drives automatic marking of a Word document: it builds a QuestionRange tree over the whole
 * content or over one question's bookmark, lets the tree find question, answer and explanation
 * spans, stamps them onto PaperQuestion objects and then finalises the tags. The static helpers do
 * the text scanning for the tree classes. confirmCuttingPoint splits a span at each paragraph that
 * opens with a matching marker, and convertPointToRange turns those points into consecutive
 * intervals. Every static helper reads the static document field, so an instance must be
 * constructed before any of them is called.
 */
using import_questions_c.window_action;
using import_questions_c.question;
using import_questions_c.stamp;
using Microsoft.Office.Interop.Word;
using Microsoft.Office.Tools.Word;
using NLog;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using import_questions_c.auto_identification.question;
using Word = Microsoft.Office.Interop.Word;

namespace import_questions_c.auto_identification
{
    /**
     * 自动识别
     */
    public class AutoIdentification
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /*work 上下文对象*/
        private OpertionControl opertionControl;

        /*word操作对象*/
        private Word.Application application;

        /*文档对象*/
        private static Microsoft.Office.Tools.Word.Document document;

        /*题目范围*/
        private QuestionRange rootRange;

        /*根元素*/
        private PaperQuestion rootQuestion;


        /// <summary>
        /// Also overwrites the static document used by every static helper, so the most recently
        /// constructed instance decides which document they scan.
        /// </summary>
        public AutoIdentification(OpertionControl opertionControl) {
            this.opertionControl = opertionControl;
            application = opertionControl.application;
            document = opertionControl.document;
            rootQuestion = this.opertionControl.root;
        }

        /**
         * 识别全局题目
         */
        public void identification() {
            // 获取文档范围
            Word.Range range = document.Content;
            // The root range spans the entire content and takes the root question's level;
            // QuestionRange only searches for answer and explanation markers beneath a Root-level
            // range.
            rootRange = new QuestionRange(null, rootQuestion.questionLevel, range.Start, range.End);

            SubjectType subjectType = opertionControl.PARAMS.subjectType;
            
            rootRange.getChildren().Clear();
            
            // identification must finish before draw, because draw reads the child, answer and
            // explanation spans it computed; generateTags then walks the PaperQuestion tree that
            // drawing filled.
            rootRange.identification(subjectType);

            rootRange.draw(rootQuestion, document);

            rootRange.generateTags(rootQuestion, document);
        }

        /**
         * 在选择范围内识别
         */
        public void identificationSpecifiedRange(PaperQuestion question)
        {
            logger.Info("identificationSpecifiedRange start");
            // 获取文档范围
            Word.Range range = question.getBookmark().Range;
            // The span keeps the question's own level, so for a non-root question only nested
            // numbering is cut; its answer range stays at the default point, so no answer blocks
            // are searched or distributed.
            QuestionRange specifiedRange = new QuestionRange(null, question.questionLevel, range.Start, range.End);

            SubjectType subjectType = opertionControl.PARAMS.subjectType;

            specifiedRange.identification(subjectType);

            specifiedRange.draw(question, document);

            specifiedRange.generateTags(question, document);

            logger.Info("identificationSpecifiedRange end");
        }

        /**
         * 根据范围，正则表达式，匹配范围
         */
        public static LinkedList<string> multipleChoiceMatch(RangeVO rangeVO, string[] searchPattern)
        {
            LinkedList<string> matchs = new LinkedList<string>();
            rangeVO = validateRange(rangeVO);

            Word.Range range = document.Range(rangeVO.getStart(), rangeVO.getEnd());

            foreach (Paragraph paragraph in range.Paragraphs)
            {
                /*
             * 获取一行
             */
                Word.Range blockRange = paragraph.Range;

                // 获取文本
                string lineText = blockRange.Text;


                // 生成标签
                string pattern = string.Format(@"({0})", string.Join("|", searchPattern));

                // All patterns form one alternation group; with Multiline, ^ also anchors after
                // line breaks inside the text, and every match is appended in order, so "A. x B.
                // y" yields "A." and "B.".
                MatchCollection matches = Regex.Matches(lineText, pattern, RegexOptions.Multiline);
                if (matches.Count > 0)
                {
                    foreach (Match match in matches)
                    {
                        matchs.AddLast(match.Value);
                    }
                }

            }

            return matchs;
        }

        /**
         * 寻找交叉点位置
         */
        public static LinkedList<RangeVO> confirmCuttingPoint(RangeVO rangeVO, string[] searchPattern)
        {
            // RangeVO does not override equality, so each new instance is a distinct key even at
            // the same position; the value is the matched marker, empty for the two boundary
            // points.
            Dictionary<RangeVO, string> matchList = new Dictionary<RangeVO, string>();
            rangeVO = validateRange(rangeVO);
            Word.Range range = document.Range(rangeVO.getStart(), rangeVO.getEnd());

            RangeVO startMark = new RangeVO(range.Start, 0);
            matchList.Add(startMark, "");
            foreach (Paragraph paragraph in range.Paragraphs)
            {
                // 获取段落范围
                Word.Range blockRange = paragraph.Range;

                /**
                 * 如果当前片段有表格样式，则忽略
                 */
                if (blockRange.get_Information(WdInformation.wdWithInTable))
                {
                    continue;
                }
                // 获取文本
                string lineText = blockRange.Text;
                // 获取列表编号(包括了文本文本）,如果有编号，则取代文本文本用于匹配
                // 1. 作文
                string listFormatString = blockRange.ListFormat.ListString;

                // When Word reports list numbering for the paragraph, that string alone is tested
                // instead of the text, so an automatically numbered "3." can still match the
                // level-one pattern.
                if (!"".Equals(listFormatString))
                {
                    lineText = listFormatString;
                }

                // 生成标签
                string pattern = string.Format(@"({0})", string.Join("|", searchPattern));

                // Without Multiline, ^ anchors only at the start of the tested string, so a marker
                // counts only when it opens the paragraph. An empty pattern array produces "()",
                // which matches every paragraph.
                Match match = Regex.Match(lineText, pattern);
                if (match.Success)
                {
                    /**
                     * 避免有多个匹配重复
                     */
                    RangeVO matchPoint = new RangeVO(blockRange.Start, 0);
                    matchList.Add(matchPoint, match.Value);
                }
            }

            // 如果有图片并且在文档的末尾，则限制结束范围在表格内，这个问题是由word文档特性决定的，会生成一个不可见的整行匹配内容
            // ^([\u3000\u0020]*)(\d{1,3})([\.\uff0e\u3001]*?)([^0-9\u3000\u0020]) 这句话会匹配到结束附近的图片答案,生成新的题号      
            bool needConfigEnd = false;
            foreach (InlineShape img in range.InlineShapes)
            {
                if (img.AlternativeText != null)
                {
                    string alternativeText = img.AlternativeText;
                    if (Regex.IsMatch(alternativeText, @"(stem|answer|explanations)_end_(\d+\.)+png")) {
                        needConfigEnd = true;
                    }
                }
            }

            RangeVO endMark = new RangeVO(range.End, 0);
            if (needConfigEnd)
            {
                endMark = new RangeVO(range.End-1, 0);
            }
            matchList.Add(endMark, "");
            // Example: span 0–100 with matching paragraphs at 10 ("1.") and 40 ("2.") gives
            // intervals 0–10 (""), 10–40 ("1.") and 40–100 ("2."), each trimmed of a trailing
            // paragraph mark; callers drop the first one.
            return convertPointToRange(matchList);
        }
        /**
         * 将位置点转成区间
         */
        private static LinkedList<RangeVO> convertPointToRange(Dictionary<RangeVO, string> points)
        {

            // Pairs each point with the next one in enumeration order, giving one interval fewer
            // than there are points; each interval carries the text of the point that opens it.
            // confirmCuttingPoint always supplies start and end points, so at least one interval
            // results.
            LinkedList<RangeVO> list = new LinkedList<RangeVO>();

            // 切题操作会影响前后位置，无法提供一个可靠,是一个难点，单独判断会导致数据空缺，以为是切题后的换行符会添加后会位置+1,末尾符号影响位置
            var enumerator = points.GetEnumerator();
            // 第一个元素
            enumerator.MoveNext();
            KeyValuePair<RangeVO, string> prev = enumerator.Current;
            while (enumerator.MoveNext())
            {

                KeyValuePair<RangeVO, string> next = enumerator.Current;
                RangeVO range = new RangeVO(prev.Key.getStart(), next.Key.getStart());
                range.setMatchText(prev.Value);

                // 删除结束区域的回车符
                range = deleteCarriageReturn(range);

                list.AddLast(range);

                prev = next;
            }
            return list;
        }

        /**
         * 删除题目范围末尾的回车符
         * 1、答案范围，解释范围应被删除
         * 2、小题应被删除
         */
        public static RangeVO deleteCarriageReturn(RangeVO rangeVO)
        {
            Word.Range range = document.Range(rangeVO.getStart(), rangeVO.getEnd());

            string lastChar = range.Words.Last.Text;
            if (lastChar.Equals("\r"))
            {
                // The RangeVO is changed in place and also returned, so every holder of the same
                // object sees the shorter end.
                rangeVO.setEnd(rangeVO.getEnd() - 1);
            }
            return rangeVO;
        }

        /**
         * 判断当前位置是否在文档范围内
         */
        private static RangeVO validateRange(RangeVO rangeVO)
        {
            Word.Range range = document.Content;
            // Clamps both ends to the document content in place; a span already inside is left
            // unchanged.
            if (range.Start > rangeVO.getStart())
            {
                rangeVO.setStart(range.Start);
            }
            if (range.End < rangeVO.getEnd())
            {
                rangeVO.setEnd(range.End);
            }
            return rangeVO;
        }
    }
}
