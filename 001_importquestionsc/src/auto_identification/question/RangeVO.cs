/*
 * Holds a mutable pair of character positions and the marker text that opened the span. Instances
 * are shared by reference between question, answer and explanation helpers, so a setter changes
 * the span for every holder.
 */
using System;

namespace import_questions_c.auto_identification.question
{
    /**
     * 题目位置
     */
    public class RangeVO
    {
        /*
         * 开始位置
         */
        private int start;
        /*
         * 结束位置
         */
        private int end;
        /*
         * 匹配的字符串
         */
        private string matchText;

        public RangeVO()
        {

        }

        public RangeVO(int start, int end):this()
        {
            this.start = start;
            this.end = end;
        }

        /**
         * 判断是否有范围
         */
        public Boolean hasRange()
        {
            // True for points as well, including a default 0–0; only a span whose end precedes its
            // start gives false.
            return getEnd() >= getStart();
        }

        /** 判断是否为点范围

        */
        public Boolean isPointRange()
        {
            return getStart() == getEnd();
        }

        public int getStart() {
            return start;
        }

        public void setStart(int start) {
            this.start = start;
        }

        public int getEnd() {
            return end;
        }

        public void setEnd(int end) {
            this.end = end;
        }

        public string getMatchText() {
            return matchText;
        }

        public void setMatchText(string matchText) {
            this.matchText = matchText;
        }
    }
}
