/*
 * Tracks where a question's answer lies. firstIdentification, run for level-one questions, cuts
 * the question span at its last answer marker and keeps the tail as the answer; identification
 * later splits that block by next-level numbers and gives each piece to the child with the same
 * number text.
 */
using import_questions_c.question;
using import_questions_c.stamp;
using System;
using System.Collections.Generic;
using Word = Microsoft.Office.Interop.Word;

namespace import_questions_c.auto_identification.question
{
    /**
     * 答案范围
     */
    public class AnswerRange
    {
        /*
         * 答案 Range 对象
         */
        private RangeVO range;
        /*
         * 题目 Range 对象
         */
        private QuestionRange questionRange;

        /// <summary>
        /// Starts as the point 0–0, so no answer distribution happens until a span with extent is
        /// set.
        /// </summary>
        public AnswerRange(QuestionRange questionRange){
            range = new RangeVO();
            this.questionRange = questionRange;
        }

        /**
         * 全局标注时识别答案范围
         */
        public void identification(SubjectType subjectType) {
            /*
             * 获取下一级题目类型
             * 题干（一级）->答案（二级） 
             * 二级题目（二级）->答案（三级）
             */
            QuestionLevel questionLevel = questionRange.nextQuestionLevel();
            RangeVO answerRangeVO = getRange();
            /*
             * 获取标记点
             * 在题干（一级）范围内，答案（二级）的范围
             */
            LinkedList<RangeVO> cutList = AutoIdentification.confirmCuttingPoint(answerRangeVO, SearchQuestionSymbol.obtainQuestionMatchRegex(questionLevel, subjectType));
            // The first interval precedes any next-level number and belongs to no child.
            cutList.RemoveFirst();


            LinkedList<QuestionRange> children = questionRange.getChildren();
            foreach(RangeVO cutRange in cutList) {
                foreach(QuestionRange qRange in children)
                {
                    /*
                     * 答案归属于哪个题目
                     */
                    RangeVO rangeVO = qRange.getRange();
                    // Matching is by exact marker text: the child opened by "(2)" receives the
                    // piece starting with "(2)"; if several pieces share a text, the last one
                    // wins.
                    if (cutRange.getMatchText().Equals(rangeVO.getMatchText()))
                    {
                        qRange.getAnswerRange().setRange(cutRange);
                    }
                }
            }
        }

        /**
         * 第一次识别答案，用于下一级的末尾处判断
         */
        public void firstIdentification()
        {
            /*
             * 答案范围
             * 全局标注, 【答案】必须存在
             */
            RangeVO questionRangeVO = questionRange.getRange();
            // 重新构造
            LinkedList<RangeVO> list = AutoIdentification.confirmCuttingPoint(questionRangeVO, SearchQuestionSymbol.obtainAnswerMatchRegex());

            var end = list.Last.Value;
            // An equal start means no marker was found. Otherwise the question's own RangeVO is
            // cut back in place; e.g. question 100–300 with a marker at 250 becomes 100–250, or
            // 100–249 after a paragraph mark, and the answer is 250–300.
            if (questionRangeVO.getStart() != end.getStart())
            {
                range = end;
                questionRangeVO.setEnd(range.getStart());
                // 去除末尾的回车键
                questionRangeVO = AutoIdentification.deleteCarriageReturn(questionRangeVO);

            }
            else
            {
                // No marker: the answer collapses to a point at the question's end.
                range.setStart(end.getEnd());
                range.setEnd(end.getEnd());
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
