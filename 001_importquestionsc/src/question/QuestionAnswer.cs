/*
 * Tracks the answer region of one PaperQuestion in the Word document as a VSTO bookmark named "a_"
 * plus the question id, with start and end stamp pictures at its bounds. The constructor creates a
 * QuestionAnswerStamp for the question and subscribes to its start and end events. When a marking
 * ends, EndBadgeActionEvent puts the bookmark either on this question (single stamping) or on a
 * child picked by the parent's predicate (global stamping), then raises the static
 * AddQuestionAnswerEvent. Existence is always checked by name in the document, and deletion
 * recurses through the child questions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Office.Interop.Word;
using Microsoft.Office.Tools.Word;
using import_questions_c.stamp;
using import_questions_c.window_action;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Range = Microsoft.Office.Interop.Word.Range;
using Bookmark = Microsoft.Office.Tools.Word.Bookmark;
using Task = System.Threading.Tasks.Task;
using System.Text.RegularExpressions;
using System.IO;
using Aspose.Words;
using Document = Microsoft.Office.Interop.Word.Document;
using Paragraph = Microsoft.Office.Interop.Word.Paragraph;
using System.Windows.Forms;
using import_questions_c.util;

namespace import_questions_c.question
{
    [JsonObject(MemberSerialization.OptIn)]
    public partial class QuestionAnswer
    {
        public delegate void AddQuestionAnswerEventHandler(ActionEventType actionEventType, PaperQuestion paperQuestion);
        public static event AddQuestionAnswerEventHandler AddQuestionAnswerEvent;
        /// <summary>
        /// Not marked JsonProperty, so it is left out of the serialized answer.
        /// </summary>
        public PaperQuestion paperQuestion;//关联的试题节点
        protected Microsoft.Office.Tools.Word.Document document;//当前正在操作的Word文档
        public Bookmark bookmark;//当前的书签
        public Range temp_range;//临时range
        public QuestionAnswerStamp currentStamp;//当前的标记操作
        /// <summary>
        /// Serialized as a computed value: false both when no bookmark exists and when the bookmark
        /// is collapsed to a point.
        /// </summary>
        [JsonProperty]
        public Boolean hasRange
        {
            get
            {
                return !this.isPointRange();
            }
        }//当前试题答案是否包含Bookmark

        [JsonProperty]
        public List<string> options;//当前试题的选项，仅选择题才有
        [JsonProperty]
        public int rangeStart;
        [JsonProperty]
        public int rangeEnd;
        [JsonProperty]
        public string docUrl;//当前试题的答案由远端转换而来，此处为远端的文档
        [JsonProperty]
        public string htmlDocUrl;//当前试题的答案由远端转换而来，此处为远端的文档

        public QuestionAnswer(PaperQuestion paperQuestion, Microsoft.Office.Tools.Word.Document document)
        {
            this.paperQuestion = paperQuestion;
            this.document = document;

            // Each answer owns its own stamp; the handlers below read its stamp type to decide
            // where a finished region goes.
            QuestionAnswerStamp questionAnswerStamp = new QuestionAnswerStamp(this.paperQuestion);

            questionAnswerStamp.StartBadgeActionEvent += new StampOperate.StartBadgeActionEventHandler(StartBadgeActionEvent);
            questionAnswerStamp.EndBadgeActionEvent += new StampOperate.EndBadgeActionEventHandler(EndBadgeActionEvent);

            this.currentStamp = questionAnswerStamp;
        }

        public QuestionAnswerStamp getCurrentStamp()
        {
            return this.currentStamp;
        }

        public virtual  Bookmark getBookmark()
        {
            return this.bookmark;
        }
        public void setBookmark(Bookmark bookmark)
        {
            this.bookmark = bookmark;
        }

        public void setOptions(List<string> options)
        {
            this.options = options;
        }

        //删除答案的bookmark
        //会删除对应的起始结束标记,如果之前没有包含答案选项，则直接删除bookmark
        //会执行的标记
        //isPoint为true或者之前不存在bookmark和Range 直接删除bookmark即可
        //isPoint为false  拉伸状态且仅包含选项，需要删除bookmark的内容和bookmark   
        //isPoint为false 且包含子节点  拉伸状态可能仅包含选项、也有可能包含选项和子节点，都只需要删除bookmark即可
        public void deleteBookmark()
        {
            // Nothing is deleted here when the bookmark is absent, but the loop over children
            // below still runs.
            if (this.bookmarkExists())
            {
                Range currentRange = bookmark.Range;

                this.deleteTags();

                // Existence is checked again after the pictures are removed, so Delete is only
                // called on a bookmark the document still holds.
                if (this.bookmarkExists())
                {
                    this.bookmark.Delete();
                }

                // Clearing the field makes later getBookmark calls return null.
                this.bookmark = null;
            }

            // Recursion clears the whole subtree; a question with no children ends it.
            foreach (PaperQuestion child in this.paperQuestion.children)
            {
                child.answer.deleteBookmark();
            }

        }

        public void deleteTags()
        {
            if (this.bookmarkExists())
            {
                Range currentRange = this.bookmark.Range;

                // The shapes are copied to a list first so deleting them does not change the COM
                // collection being walked.
                foreach (InlineShape s in currentRange.InlineShapes.Cast<InlineShape>().ToList())
                {
                    // The pattern includes this question's fullIndexName, so stamps of other
                    // questions inside the same range are left alone.
                    if (s.AlternativeText != null && Regex.IsMatch(s.AlternativeText, "answer_(start|end)_" + this.paperQuestion.fullIndexName + ".png"))
                    {
                        s.Delete();
                    }
                }
            }
        }

        public void refreshAnswerName()
        {
            if (this.bookmarkExists())
            {
                Microsoft.Office.Tools.Word.Bookmark bookmark = this.getBookmark();
                QuestionAnswerStamp currentStamp = this.getCurrentStamp();

                // Stamp type is forced to Single before the image paths are read.
                currentStamp.setStampType(StampType.Single);

                Range range = bookmark.Range;
                string path = currentStamp.getStartStampImaePath();

                InlineShape answerStartStampShape = this.document.Range(range.Start, range.Start).InlineShapes.AddPicture(path);
                answerStartStampShape.AlternativeText = Path.GetFileName(path);

                string endPath = currentStamp.getEndStampImaePath();
                InlineShape answerEndStampShape = this.document.Range(range.End, range.End).InlineShapes.AddPicture(endPath);
                answerEndStampShape.AlternativeText = Path.GetFileName(endPath);

                // An inline picture occupies one character, so extending the end by one brings the
                // end stamp, inserted at the old end, inside the bookmark.
                bookmark.MoveEnd(WdUnits.wdCharacter, 1);
            }
        }


        public void hightLight()
        {
            if (this.bookmarkExists())
            {
                this.bookmark.Select();
            }
        }


        public bool bookmarkExists()
        {
            // Lookup is by name in the document, not through the bookmark field.
            return this.document.Bookmarks.Exists("a_" + this.paperQuestion.questionId);
        }


        public void StartBadgeActionEvent(String stampType, Range range)
        {
            if (StampType.Global.Equals(this.currentStamp.getStampType()))
            {
            }
        }

        /// <summary>
        /// 结束标记：全局标记时答案归第一个还没有答案书签的子题，单题标记时归本题并结束标记
        /// </summary>
        public void EndBadgeActionEvent(String stampType, Range range)
        {
            if (StampType.Global.Equals(this.currentStamp.getStampType()))
            {
                // The bookmark is named after the chosen child's id, so that child's
                // bookmarkExists finds it afterwards.
                PaperQuestion _pq = this.paperQuestion.children.Find(this.paperQuestion.FindFirstAnswerNoHasRange);
                _pq.answer.setBookmark(this.document.Controls.AddBookmark(range, "a_" + _pq.questionId));
                if (AddQuestionAnswerEvent != null)
                {
                    AddQuestionAnswerEvent(ActionEventType.Global_Answer_Add, _pq);
                }
            }
            else if (StampType.Single.Equals(this.currentStamp.getStampType()))
            {
                // In single mode the region always belongs to this question.
                this.setBookmark(this.document.Controls.AddBookmark(range, "a_" + this.paperQuestion.questionId));
                if (AddQuestionAnswerEvent != null)
                {
                    AddQuestionAnswerEvent(ActionEventType.Single_Answer_Add, this.paperQuestion);
                }
                // Only single mode ends the stamp after one region; in global mode marking
                // continues, and each later end event goes to the next child the predicate picks.
                this.currentStamp.end();
            }
        }

        /// <summary>
        /// A missing bookmark counts as a point; a bookmark spanning 120 to 120 is a point, while
        /// 120 to 180 is not.
        /// </summary>
        public Boolean isPointRange()
        {
            if (this.bookmarkExists())
            {
                return this.bookmark.Start == this.bookmark.End;
            }

            return true;

        }

    }
}
