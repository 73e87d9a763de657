/*
 * Models one node of the question tree and ties it to a Word bookmark on its stem. Each node owns
 * a stem stamp whose start and end events come back to this node, plus its answer and explanations
 * parts. The questionId names the bookmark, so existence checks ask the document by that name
 * instead of relying on the bookmark field. A global stem stamp creates a child on the start mark
 * and adds it, with its bookmark, on the end mark, while a single stamp bookmarks the node itself.
 * The JSON attributes choose which fields the page receives.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Office.Interop.Word;
using import_questions_c.stamp;
using import_questions_c.window_action;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using Range = Microsoft.Office.Interop.Word.Range;
using Bookmark = Microsoft.Office.Tools.Word.Bookmark;

namespace import_questions_c.question
{
    /// <summary>
    /// 试题节点：根节点之下为一级题目，一级之下为二级，二级之下为三级。
    /// 题干的书签为 "q_" + questionId，答案、解析的书签在 answer、explanations 中。
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
    public partial class PaperQuestion
    {
        public delegate void AddQuestionEventHandler(ActionEventType actionEventType, PaperQuestion paperQuestion);
        public delegate void AddQuestionBeforeEventHandler(PaperQuestion paperQuestion);
        /// <summary>
        /// Static, so one subscriber hears about additions from every question in every tree.
        /// </summary>
        public static event AddQuestionEventHandler AddQuestionEvent;
        public static event AddQuestionBeforeEventHandler AddQuestionBeforeEvent;

        public PaperQuestion parent;//父节点，根节点为null
        public Microsoft.Office.Tools.Word.Document document;//当前正在操作的Word文档
        public Bookmark bookmark;//题干的书签
        public QuestionStemStamp currentStamp;//当前的标记操作
        /// <summary>
        /// Held between the two marks; a repeated start before an end simply replaces it.
        /// </summary>
        private PaperQuestion newQuestion;//全局标记时，起始标记新建、结束标记才加入的子题

        [JsonProperty]
        public string questionId;
        [JsonProperty]
        public string fullIndexName;//题号，如 1、1.2、1.2.3
        [JsonProperty]
        [JsonConverter(typeof(StringEnumConverter))]
        public QuestionLevel questionLevel;
        [JsonProperty]
        public List<PaperQuestion> children = new List<PaperQuestion>();
        [JsonProperty]
        public QuestionAnswer answer;
        [JsonProperty]
        public QuestionExplanations explanations;
        [JsonProperty]
        public Boolean hasRange
        {
            get
            {
                // False when the named bookmark is gone or its range is empty.
                return this.bookmarkExists() && this.bookmark.Start != this.bookmark.End;
            }
        }//当前试题题干是否包含Bookmark
        [JsonProperty]
        public int rangeStart;
        [JsonProperty]
        public int rangeEnd;
        [JsonProperty]
        public string docUrl;//题干的远端文档
        [JsonProperty]
        public string htmlDocUrl;//题干的远端html文档
        [JsonProperty]
        public string wholeDocUrl;//整道题的远端文档

        public PaperQuestion(QuestionLevel questionLevel, Microsoft.Office.Tools.Word.Document document)
        {
            this.questionLevel = questionLevel;
            this.document = document;
            // Gives 32 hex digits without hyphens, so the bookmark name q_ plus the id starts with
            // a letter and stays within Word's 40-character limit.
            this.questionId = Guid.NewGuid().ToString("N");
            this.fullIndexName = "";

            QuestionStemStamp questionStemStamp = new QuestionStemStamp(this);

            // Both events are wired to this instance, so the stamp reports back to the node that
            // created it.
            questionStemStamp.StartBadgeActionEvent += new StampOperate.StartBadgeActionEventHandler(StartBadgeActionEvent);
            questionStemStamp.EndBadgeActionEvent += new StampOperate.EndBadgeActionEventHandler(EndBadgeActionEvent);

            this.currentStamp = questionStemStamp;

            this.answer = new QuestionAnswer(this, document);
            this.explanations = new QuestionExplanations(this, document);
        }

        public QuestionStemStamp getCurrentStamp()
        {
            return this.currentStamp;
        }

        public Bookmark getBookmark()
        {
            // Returns null when the document no longer has the named bookmark, even if the field
            // still holds one.
            return this.bookmarkExists() ? this.bookmark : null;
        }

        public void setBookmark(Bookmark bookmark)
        {
            this.bookmark = bookmark;
        }

        public bool bookmarkExists()
        {
            return this.document.Bookmarks.Exists("q_" + this.questionId);
        }

        /// <summary>
        /// 临时文件名
        /// </summary>
        public string getName()
        {
            return this.questionId;
        }

        public QuestionLevel nextQuestionLevel()
        {
            QuestionLevel questionLevel = QuestionLevel.Null;
            switch (this.questionLevel)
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
                // Three and any other level map to Null, so children of a third-level question get
                // level Null.
                default:
                    break;
            }
            return questionLevel;
        }

        /// <summary>
        /// 第index个子题的题号，如根节点下为 "2"，1.2 下为 "1.2.2"
        /// </summary>
        public string childIndexName(int index)
        {
            // Children of root get the bare index; otherwise, for example, fullIndexName 3 and
            // index 4 give 3.4.
            return QuestionLevel.Root.Equals(this.questionLevel) ? index.ToString() : this.fullIndexName + "." + index;
        }

        /// <summary>
        /// 新建下一级的子题，题号排在子题末尾，还不加入子题
        /// </summary>
        private PaperQuestion newChild()
        {
            PaperQuestion child = new PaperQuestion(this.nextQuestionLevel(), this.document);
            child.parent = this;
            // Numbered from the current count: with two children, the new one gets 3. Because it
            // is not added here, two calls before an add give the same number.
            child.fullIndexName = this.childIndexName(this.children.Count + 1);
            return child;
        }

        /// <summary>
        /// 新建下一级的子题，放在子题末尾
        /// </summary>
        public PaperQuestion addChild()
        {
            PaperQuestion child = this.newChild();
            this.children.Add(child);
            return child;
        }

        /// <summary>
        /// 本题或子孙中 questionId 为 id 的题，没有则为null
        /// </summary>
        public PaperQuestion isCurrentQuestion(string id)
        {
            // Preorder search that checks this node first, then each child subtree in list order;
            // the first match wins.
            if (this.questionId.Equals(id))
            {
                return this;
            }
            foreach (PaperQuestion child in this.children)
            {
                PaperQuestion question = child.isCurrentQuestion(id);
                if (question != null)
                {
                    return question;
                }
            }
            return null;
        }

        //删除题干的bookmark及起止标记，子题的也一并删除
        public void deleteBookmark()
        {
            if (this.bookmarkExists())
            {
                // The tags are removed first, while the bookmark's range still locates them.
                this.deleteTags();

                // Checked again after the tags are gone, so Delete runs only on a bookmark still
                // in the document; the field is cleared either way.
                if (this.bookmarkExists())
                {
                    this.bookmark.Delete();
                }

                this.bookmark = null;
            }

            // Recurses into the descendants' stems only; answer and explanations bookmarks are
            // handled by their own objects.
            foreach (PaperQuestion child in this.children)
            {
                child.deleteBookmark();
            }
        }

        public void deleteTags()
        {
            if (this.bookmarkExists())
            {
                Range currentRange = this.bookmark.Range;

                // Copied to a list before deleting, so removing shapes does not disturb the
                // collection being iterated.
                foreach (InlineShape s in currentRange.InlineShapes.Cast<InlineShape>().ToList())
                {
                    // Matches on alt text, which generateTags sets to the image file name; only
                    // pictures inside the bookmark's range are checked.
                    if (s.AlternativeText != null && Regex.IsMatch(s.AlternativeText, "stem_(start|end)_" + this.fullIndexName + ".png"))
                    {
                        s.Delete();
                    }
                }
            }
        }

        /// <summary>
        /// 在题干书签的首尾插入起止标记图片，结束标记插在书签外，再把书签延长一个字符
        /// </summary>
        public void generateTags()
        {
            if (this.bookmarkExists())
            {
                QuestionStemStamp currentStamp = this.getCurrentStamp();

                // Forced to Single so the image paths are built from this question's own number.
                currentStamp.setStampType(StampType.Single);

                Range range = this.bookmark.Range;
                string path = currentStamp.getStartStampImaePath();

                InlineShape stemStartStampShape = this.document.Range(range.Start, range.Start).InlineShapes.AddPicture(path);
                stemStartStampShape.AlternativeText = Path.GetFileName(path);

                string endPath = currentStamp.getEndStampImaePath();
                // range.End is read after the start picture has been inserted, so it reflects any
                // shift that insertion caused.
                InlineShape stemEndStampShape = this.document.Range(range.End, range.End).InlineShapes.AddPicture(endPath);
                stemEndStampShape.AlternativeText = Path.GetFileName(endPath);

                // An inline picture counts as one character, so this extends the bookmark over the
                // end picture.
                this.bookmark.MoveEnd(WdUnits.wdCharacter, 1);
            }
        }

        public void hightLight()
        {
            if (this.bookmarkExists())
            {
                this.bookmark.Select();
            }
        }

        /// <summary>
        /// 全局标记：起始标记新建一个子题（放弃的起始标记不留下试题）；单题标记：标记的是本题
        /// </summary>
        public void StartBadgeActionEvent(String stampType, Range range)
        {
            // The parameters are not used; only the stamp type decides what happens.
            if (StampType.Global.Equals(this.currentStamp.getStampType()))
            {
                // The child is not yet in children, so an abandoned start leaves no question
                // behind and the next start gets the same number.
                this.newQuestion = this.newChild();
                if (AddQuestionBeforeEvent != null)
                {
                    AddQuestionBeforeEvent(this.newQuestion);
                }
            }
        }

        public void EndBadgeActionEvent(String stampType, Range range)
        {
            if (StampType.Global.Equals(this.currentStamp.getStampType()))
            {
                // The child joins the tree only now, with its bookmark over the range the stamp
                // reported; global stamping stays open for the next question.
                this.children.Add(this.newQuestion);
                this.newQuestion.setBookmark(this.document.Controls.AddBookmark(range, "q_" + this.newQuestion.questionId));
                if (AddQuestionEvent != null)
                {
                    AddQuestionEvent(ActionEventType.Global_Question_Stem_Add, this.newQuestion);
                }
            }
            else if (StampType.Single.Equals(this.currentStamp.getStampType()))
            {
                this.setBookmark(this.document.Controls.AddBookmark(range, "q_" + this.questionId));
                if (AddQuestionEvent != null)
                {
                    AddQuestionEvent(ActionEventType.Single_Question_Stem_Add, this);
                }
                // A single stamp marks exactly one stem, so it ends itself once the bookmark is
                // set.
                this.currentStamp.end();
            }
        }

        /*
         * 全局标记答案、解析时，依次找第一个还没有书签的子题
         */
        public bool AnswerAllHasRange(PaperQuestion paperQuestion)
        {
            // These four are predicates for List.TrueForAll and Find in the stamps; they ignore
            // this and test only the argument. TrueForAll is true for an empty list, so a root
            // with no children counts as fully answered.
            return paperQuestion.answer.bookmarkExists();
        }

        public bool FindFirstAnswerNoHasRange(PaperQuestion paperQuestion)
        {
            return !paperQuestion.answer.bookmarkExists();
        }

        public bool ExplanationsAllHasRange(PaperQuestion paperQuestion)
        {
            return paperQuestion.explanations.bookmarkExists();
        }

        public bool FindFirstExplanationsNoHasRange(PaperQuestion paperQuestion)
        {
            return !paperQuestion.explanations.bookmarkExists();
        }
    }
}
