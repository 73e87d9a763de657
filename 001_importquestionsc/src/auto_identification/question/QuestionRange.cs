/*
 * Models one node of the detected question tree: its span, level, answer and explanation spans and
 * child nodes. identification builds the tree top-down, cutting each span at the next level's
 * numbering, finding answer and explanation blocks for level-one questions and handing sub-answers
 * to children. draw then turns each node into stamps on the matching PaperQuestion and follows
 * newly added questions through two static PaperQuestion events. generateTags finally walks the
 * PaperQuestion tree, keeping bookmarks with extent and deleting collapsed ones.
 */
using import_questions_c.question;
using import_questions_c.stamp;
using Microsoft.Office.Interop.Word;
using Microsoft.Office.Tools.Word;
using import_questions_c.window_action;
using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Word = Microsoft.Office.Interop.Word;

namespace import_questions_c.auto_identification.question
{
    public class QuestionRange
    {
        /*
         * 答案范围
         */
        private AnswerRange answerRange;

        /*
         * 解释范围
         */
        private ExplanationsRange explanationsRange;

        /*
         * 子题目列表 
         */
        private LinkedList<QuestionRange> children;

        /*
         * 题目等级
         */
        private QuestionLevel level;
        /*
         * 当前题目的范围
         */
        private RangeVO range;

        /*
         * 选择题选项
         * 可能存在的选项：[A,B,C,D,E,F]
         */
        private LinkedList<string> options;

        /*
         * 指向父题目范围的指针
         */
        private QuestionRange parent;

        // 当前正在操作的题目,对应数据库保存的
        private PaperQuestion currentQuestion;

        /// <summary>
        /// The answer and explanation helpers receive this instance, so they read and change this
        /// node's span directly.
        /// </summary>
        public QuestionRange()
        {
            range = new RangeVO();
            children = new LinkedList<QuestionRange>();
            answerRange = new AnswerRange(this);
            explanationsRange = new ExplanationsRange(this);
            options = new LinkedList<string>();

            // Subscribes to static events on every construction; draw unsubscribes the range and
            // its children once they are drawn.
            PaperQuestion.AddQuestionEvent += AddQuestionEvent;
            PaperQuestion.AddQuestionBeforeEvent += AddQuestionBeforeEvent;
        }

        public QuestionRange(QuestionRange parent, QuestionLevel level, int start,int end):this()
        {
            range.setStart(start);
            range.setEnd(end);
            this.level = level;
            this.parent = parent;
        }

        /*
         * 识别
         */
        public void identification(SubjectType subjectType)
        {
            // Level Three has no next level, so leaves stop here.
            QuestionLevel nextLevel = nextQuestionLevel();
            if (QuestionLevel.Null.Equals(nextLevel)){
                return;
            }
            /*
             * 定义标点符合
             */
            LinkedList <RangeVO> cutList =  AutoIdentification.confirmCuttingPoint(getRange(), SearchQuestionSymbol.obtainQuestionMatchRegex(nextLevel, subjectType));
            // The interval before the first number is not a question; each remaining interval
            // becomes a child that keeps its number text for later answer matching.
            cutList.RemoveFirst();
            foreach(RangeVO rangeVO in cutList)
            {
                QuestionRange questionRange = new QuestionRange(this, nextLevel,rangeVO.getStart(),rangeVO.getEnd());
                questionRange.getRange().setMatchText(rangeVO.getMatchText());
                
                AnswerRange childAnswerRange = questionRange.getAnswerRange();
                ExplanationsRange childExplanationsRange = questionRange.getExplanationsRange();
                
                // 识别题干下的答案和解释的范围
                if (QuestionLevel.Root.Equals(level))
                {
                    // Only the root's children get their own answer and explanation blocks. The
                    // answer search runs first because the explanation search narrows itself with
                    // the answer span, and both cut the child's span in place before it is added.
                    childAnswerRange.firstIdentification();
                    childExplanationsRange.firstIdentification();
                }
                
                children.AddLast(questionRange);
            }
            AnswerRange answerRange = getAnswerRange();
            // 由于第一级题干的题目没有叠加在其他题目的范围内，所以无需识别答案
            if (!QuestionLevel.Root.Equals(level) && answerRange.getRange().hasRange() && !answerRange.getRange().isPointRange())
            {
                // A lower node whose answer block was set, by firstIdentification or by its
                // parent's split, distributes pieces of it to the children just created; this
                // happens before they recurse, so each child already holds its piece.
                answerRange.identification(subjectType);
            }
            
            if (children.Count > 0)
            {
                LinkedList<QuestionRange> list = getChildren();
                foreach (QuestionRange child in list)
                {
                    child.identification(subjectType);
                }
            }
        }

        /**
         * 全局标注
         */
        public void draw(PaperQuestion parentQuestion, Microsoft.Office.Tools.Word.Document document)
        {
            StampBadgeAction.ActionEventCallBack(new ActionEventResult(ActionEventType.Auto_Identification_Start ,parentQuestion));
            LinkedList<QuestionRange> children = getChildren();
            foreach (QuestionRange questionRange in children)
            {
                /*
                 * 针对父节点中没有的子节点，自动忽略
                 */
                if(parentQuestion.children.Count >= QuestionLevelMark.getQuestionLevelMarkCount(parentQuestion.nextQuestionLevel()))
                {
                    // Stops once the parent has as many children as marks exist for the next
                    // level, so later detected questions are not stamped.
                    break;
                }
                // 位置信息
                RangeVO rangeVO = questionRange.getRange();

                // 当前的题干CURR
                QuestionStemStamp stamp = parentQuestion.getCurrentStamp();
                // 父题目
                stamp.setStampType(StampType.Global);

                // 设置标签
                Word.Range subRange = document.Range(rangeVO.getStart(), rangeVO.getEnd());
                // Start and end notifications on the same range stamp the whole child span through
                // the parent's current stem stamp.
                stamp.NotifyStartBadgeAction(subRange);
                stamp.NotifyEndBadgeAction(subRange);

                // 答案
                rangeVO = questionRange.getAnswerRange().getRange();

                // hasRange is also true for points, including the default 0–0, so this runs for
                // every child; bookmarks that end up as points are deleted later by generateTags.
                if (rangeVO.hasRange())
                {
                    QuestionAnswerStamp answerStamp = parentQuestion.answer.getCurrentStamp();

                    answerStamp.setStampType(StampType.Global);

                    // subRange is reused and moved, so the stem notifications above must run
                    // first.
                    subRange.SetRange(rangeVO.getStart(), rangeVO.getEnd());

                    answerStamp.NotifyStartBadgeAction(subRange);
                    answerStamp.NotifyEndBadgeAction(subRange);
                }
                // 解释
                rangeVO = questionRange.getExplanationsRange().getRange();
                if (rangeVO.hasRange())
                {
                    QuestionExplanationsStamp explanationsStamp = parentQuestion.explanations.getCurrentStamp();

                    explanationsStamp.setStampType(StampType.Global);

                    subRange.SetRange(rangeVO.getStart(), rangeVO.getEnd());

                    explanationsStamp.NotifyStartBadgeAction(subRange);
                    explanationsStamp.NotifyEndBadgeAction(subRange);
                }
                // 递归
                LinkedList<QuestionRange> subChildren = questionRange.getChildren();
                if (subChildren.Count > 0)
                {
                    // currentQuestion is whatever question the static events last reported, so
                    // sub-ranges are drawn beneath the most recently added question rather than
                    // beneath parentQuestion.
                    questionRange.draw(currentQuestion, document);
                }
            }
            // Removes the handlers of this node and of every direct child, including children
            // skipped by the break; deeper nodes are unsubscribed when draw recurses into them.
            PaperQuestion.AddQuestionEvent -= AddQuestionEvent;
            PaperQuestion.AddQuestionBeforeEvent -= AddQuestionBeforeEvent;
            foreach (QuestionRange questionRange in children)
            {
                PaperQuestion.AddQuestionEvent -= questionRange.AddQuestionEvent;
                PaperQuestion.AddQuestionBeforeEvent -= questionRange.AddQuestionBeforeEvent;
            }
        }

        /**
         * 生成标签
         */
        public void generateTags(PaperQuestion parentQuestion, Microsoft.Office.Tools.Word.Document document)
        {
            // Walks the PaperQuestion tree rather than this range tree, so it is called once with
            // the top question.
            List<PaperQuestion> children = parentQuestion.children;

            foreach (PaperQuestion paperQuestion in children)
            {
                var bookmark = paperQuestion.getBookmark();
                if(bookmark != null)
                {
                    Word.Range range = bookmark.Range;
                    // A bookmark with extent gets its tags; one collapsed to a point marks nothing
                    // and is deleted. Answer and explanation bookmarks follow the same rule below,
                    // refreshing their names instead.
                    if (!isPointRange(range))
                    {
                        paperQuestion.generateTags();
                    }
                    else
                    {
                        bookmark.Delete();
                    }
                }

                var answerBookmark = paperQuestion.answer.getBookmark();
                if (answerBookmark != null)
                {
                    Word.Range answerRange = answerBookmark.Range;
                    if (!isPointRange(answerRange))
                    {
                        paperQuestion.answer.refreshAnswerName();
                    }
                    else
                    {
                        answerBookmark.Delete();
                        answerBookmark = null;
                    }
                }

                var explanationsBookmark = paperQuestion.explanations.getBookmark();
                if (explanationsBookmark != null)
                {
                    Word.Range explanationsRange = explanationsBookmark.Range;
                    if (!isPointRange(explanationsRange))
                    {
                        paperQuestion.explanations.refreshExplanationsName();
                    }
                    else
                    {
                        explanationsBookmark.Delete();
                        explanationsBookmark = null;
                    }
                }
                
                if (paperQuestion.children.Count > 0)
                {
                    generateTags(paperQuestion, document);
                }

            }
        }

        /**
         * 获取下一级题目类型
         */
        public QuestionLevel nextQuestionLevel()
        {
            // Root gives One, One gives Two, Two gives Three; Three and any other level give Null.
            QuestionLevel questionLevel = QuestionLevel.Null;
            switch (level)
            {
                case QuestionLevel.Root:
                    questionLevel = QuestionLevel.One;
                    break;
                case QuestionLevel.One:
                    questionLevel = QuestionLevel.Two;
                    break;
                case QuestionLevel.Two:
                    questionLevel = QuestionLevel.Three;
                    break;
                case QuestionLevel.Three:
                    questionLevel = QuestionLevel.Null;
                    break;
                default:
                    break;
            }
            return questionLevel;
        }

        /*
         * 交流事件
         */
        private void AddQuestionEvent(ActionEventType actionEventType, PaperQuestion paperQuestion)
        {
            // Every subscribed QuestionRange receives these static events, so all of them store
            // the same latest question.
            currentQuestion = paperQuestion;
        }

        private void AddQuestionBeforeEvent(PaperQuestion paperQuestion)
        {
            currentQuestion = paperQuestion;
        }

        /*
         * getter,setter方法
         */
        public QuestionRange getParent() {
            return parent;
        }

        public AnswerRange getAnswerRange() {
            return answerRange;
        }

        public void setAnswerRange(AnswerRange answerRange) {
            this.answerRange = answerRange;
        }

        public ExplanationsRange getExplanationsRange()
        {
            return explanationsRange;
        }

        public void setExplanationsRange(ExplanationsRange explanationsRange)
        {
            this.explanationsRange = explanationsRange;
        }

        public RangeVO getRange() {
            return range;
        }

        public void setRange(RangeVO range) {
            this.range = range;
        }

        public QuestionLevel getLevel() {
            return level;
        }

        public LinkedList<QuestionRange> getChildren() {
            return children;
        }

        /// <summary>
        /// Returns a copy with dot characters removed, so "A." becomes "A"; spaces between the
        /// letter and the dot are kept.
        /// </summary>
        public List<string> getOptions() {
            // 删除'.'
            List<string> opList = new List<string>();
            foreach(string op in options)
            {
                opList.Add(Regex.Replace(op, @"[\.\uff0e]", ""));
            }
            return opList;
        }


        public void setOptions(LinkedList<string> options) {
            this.options = options;
        }

        /*
         * 是否一个点
         */
        public Boolean isPointRange(Microsoft.Office.Interop.Word.Range range) {
            return range.Start == range.End;
        }
    }
}
