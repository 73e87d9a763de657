/*
 * Tracks the explanation region of one PaperQuestion in the Word document as a VSTO bookmark named
 * "e_" plus the question id, with start and end stamp pictures marking its bounds. A
 * QuestionExplanationsStamp created in the constructor reports finished regions to
 * EndBadgeActionEvent, which bookmarks them either on this question or, in global mode, on a child
 * chosen by the parent's predicate, then raises the static AddQuestionExplanationsEvent. Deleting
 * the bookmark also removes this question's stamp pictures and walks down through every child.
 */
using System;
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
    public partial class QuestionExplanations
    {
        public delegate void AddQuestionExplanationsEventHandler(ActionEventType actionEventType, PaperQuestion paperQuestion);
        public static event AddQuestionExplanationsEventHandler AddQuestionExplanationsEvent;
        /// <summary>
        /// Unlike the answer class, the linked question is marked JsonProperty and is serialized
        /// with the explanation.
        /// </summary>
        [JsonProperty]
        public PaperQuestion paperQuestion;//关联的试题节点
        protected Microsoft.Office.Tools.Word.Document document;//当前正在操作的Word文档
        public Bookmark bookmark;//当前的书签
        public Range temp_range;//临时range
        public QuestionExplanationsStamp currentStamp;//当前的标记操作

        /// <summary>
        /// Computed on serialization: true only when an "e_" bookmark exists and its start differs
        /// from its end.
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
        public int rangeStart;
        [JsonProperty]
        public int rangeEnd;
        [JsonProperty]
        public string docUrl;//当前试题的解析由远端转换而来，此处为远端的文档
        [JsonProperty]
        public string htmlDocUrl;//当前试题的解析由远端转换而来，此处为远端的文档

        public QuestionExplanations(PaperQuestion paperQuestion, Microsoft.Office.Tools.Word.Document document)
        {
            this.paperQuestion = paperQuestion;
            this.document = document;

            // The stamp's type, set elsewhere, decides which branch of EndBadgeActionEvent handles
            // a finished region.
            QuestionExplanationsStamp questionExplanationsStamp = new QuestionExplanationsStamp(this.paperQuestion);

            questionExplanationsStamp.StartBadgeActionEvent += new StampOperate.StartBadgeActionEventHandler(StartBadgeActionEvent);
            questionExplanationsStamp.EndBadgeActionEvent += new StampOperate.EndBadgeActionEventHandler(EndBadgeActionEvent);
            this.currentStamp = questionExplanationsStamp;
        }


        public QuestionExplanationsStamp getCurrentStamp()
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


        public void deleteBookmark()
        {
            // The recursion into children below runs even when this question has no bookmark of
            // its own.
            if (this.bookmarkExists())
            {
                Range currentRange = bookmark.Range;

                this.deleteTags();

                // Checked again after the tags go, so Delete is only called on a bookmark the
                // document still holds.
                if (this.bookmarkExists())
                {
                    this.bookmark.Delete();
                }
                // Nulling the field leaves getBookmark returning null until a new bookmark is set.
                this.bookmark = null;
            }

            foreach (PaperQuestion child in this.paperQuestion.children)
            {
                child.explanations.deleteBookmark();
            }
        }


        public void deleteTags()
        {
            if (this.bookmarkExists())
            {
                Range currentRange = this.bookmark.Range;

                // Iterating over a list copy keeps the deletions from changing the live shapes
                // collection.
                foreach (InlineShape s in currentRange.InlineShapes.Cast<InlineShape>().ToList())
                {
                    // Only pictures whose alternative text carries this question's fullIndexName
                    // are removed; stamps of nested questions stay.
                    if (s.AlternativeText != null && Regex.IsMatch(s.AlternativeText, "explanations_(start|end)_" + this.paperQuestion.fullIndexName + ".png"))
                    {
                        s.Delete();
                    }
                }
            }

        }


        public void refreshExplanationsName()
        {
            if (this.bookmarkExists())
            {
                Microsoft.Office.Tools.Word.Bookmark bookmark = this.getBookmark();

                QuestionExplanationsStamp currentStamp = this.getCurrentStamp();


                // Switching to Single before asking for the image paths makes the paths come from
                // single-mode stamping.
                currentStamp.setStampType(StampType.Single);

                Range range = bookmark.Range;
                string path = currentStamp.getStartStampImaePath();

                // Each picture's file name is stored as its alternative text, which deleteTags and
                // the document's selection check match against.
                InlineShape startStampShape = this.document.Range(range.Start, range.Start).InlineShapes.AddPicture(path);
                startStampShape.AlternativeText = Path.GetFileName(path);

                string endPath = currentStamp.getEndStampImaePath();
                InlineShape endStampShape = this.document.Range(range.End, range.End).InlineShapes.AddPicture(endPath);
                endStampShape.AlternativeText = Path.GetFileName(endPath);

                // Extending the end by one character, the width of the inline picture, pulls the
                // end stamp into the bookmark.
                bookmark.MoveEnd(WdUnits.wdCharacter, 1);
            }
        }

        public bool bookmarkExists()
        {
            // Looked up by name in the document, independent of the bookmark field.
            return this.document.Bookmarks.Exists("e_" + this.paperQuestion.questionId);
        }
        public void hightLight()
        {
            if (this.bookmarkExists())
            {
                this.bookmark.Select();
            }
        }

        public void StartBadgeActionEvent(String stampType, Range range)
        {
            if (StampType.Global.Equals(this.currentStamp.getStampType()))
            {
            }
        }

        /// <summary>
        /// 结束标记：全局标记时解析归第一个还没有解析书签的子题，单题标记时归本题并结束标记
        /// </summary>
        public void EndBadgeActionEvent(String stampType, Range range)
        {
            if (StampType.Global.Equals(this.currentStamp.getStampType()))
            {
                PaperQuestion _pq = this.paperQuestion.children.Find(this.paperQuestion.FindFirstExplanationsNoHasRange);
                // Naming the bookmark after the child's id makes it visible to that child's
                // bookmarkExists and deleteBookmark.
                _pq.explanations.setBookmark(this.document.Controls.AddBookmark(range, "e_" + _pq.questionId));
                if (AddQuestionExplanationsEvent != null)
                {
                    AddQuestionExplanationsEvent(ActionEventType.Global_Explanations_Add, _pq);
                }
            }
            else if (StampType.Single.Equals(this.currentStamp.getStampType()))
            {
                this.setBookmark(this.document.Controls.AddBookmark(range, "e_" + this.paperQuestion.questionId));
                if (AddQuestionExplanationsEvent != null)
                {
                    AddQuestionExplanationsEvent(ActionEventType.Single_Explanations_Add, this.paperQuestion);
                }
                // Marking stops after one region only in single mode; in global mode later end
                // events go to further children.
                this.currentStamp.end();
            }
        }
        /// <summary>
        /// When no bookmark exists the result is true, so hasRange reports false.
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
