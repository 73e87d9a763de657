/*
 * Locates a question's explanation block and must run after AnswerRange.firstIdentification. It
 * first searches the answer span, cutting the answer back to its last explanation marker; if
 * nothing is found it searches the question span, which the answer step has already shortened.
 */
using System;
using System.Collections.Generic;
using import_questions_c.stamp;
using Word = Microsoft.Office.Interop.Word;

namespace import_questions_c.auto_identification.question
{
    /**
     * 解释范围
     */
    public class ExplanationsRange
    {
        /*
         * 解释 Range 对象
         */
        private RangeVO range;

        /*
         * 题目 Range 对象
         */
        private QuestionRange questionRange;

        public ExplanationsRange(QuestionRange questionRange)
        {
            range = new RangeVO();
            this.questionRange = questionRange;
        }

        /**
         * 第一次识别解释，用于下一级的末尾处判断
         */
        public void firstIdentification()
        {
            // 解释的上一级是答案，解释范围的末位将不确定，先将答案范围内的解释定位出来。
            RangeVO aRange = questionRange.getAnswerRange().getRange();
            // 如果答案范围不是点范围，就将其作为确定范围，缩小解释的搜索范围
            if(aRange.hasRange() && !aRange.isPointRange())
            {
                // 重新构造
                LinkedList<RangeVO> list = AutoIdentification.confirmCuttingPoint(aRange, SearchQuestionSymbol.obtainExplanationsMatchRegex());

                // The answer's RangeVO is cut in place, so the answer stamped later ends where the
                // explanation begins.
                var end = list.Last.Value;
                if(aRange.getStart() != end.getStart())
                {
                    range = end;
                    aRange.setEnd(range.getStart());
                    // 去除末尾的回车键
                    aRange = AutoIdentification.deleteCarriageReturn(aRange);
                }
                else
                {
                    range.setStart(end.getEnd());
                    range.setEnd(end.getEnd());
                }
            }

            // 如果还是没找到解释范围，就直接在题干的范围内继续查找
            if (range.isPointRange())
            {
                // 题目范围
                RangeVO qRange = questionRange.getRange();
                // The initial 0–0 range is also a point, so this search runs whenever the answer
                // span was absent or held no explanation marker.
                LinkedList<RangeVO> list = AutoIdentification.confirmCuttingPoint(qRange, SearchQuestionSymbol.obtainExplanationsMatchRegex());
                var end = list.Last.Value;
                if (qRange.getStart() != end.getStart())
                {
                    range = end;
                    // Here the question span loses its tail, so an explanation placed before the
                    // answer marker is still found.
                    qRange.setEnd(range.getStart());
                    // 去除末尾的回车键
                    qRange = AutoIdentification.deleteCarriageReturn(qRange);
                }
                else
                {
                    range.setStart(end.getEnd());
                    range.setEnd(end.getEnd());
                }
            }
        }

        public RangeVO getRange()
        {
            return range;
        }

        public void setRange(RangeVO range)
        {
            this.range = range;
        }
    }
}
