/*
 * Shared state and helpers for the click-driven stamping tools. Each stamp is bound to one
 * question node, its Word document and the application. start subscribes the subclass's
 * document_Click to SelectionChange. end unsubscribes it, and if a start stamp was placed without
 * its end, it first removes the stamp pictures inside the pending range. A window-message hook
 * stores the latest mouse message in eventName, which subclasses check before acting on a
 * selection change. findOptimalBookmark finds the innermost stem, answer or explanation bookmark
 * around a position.
 */
using System;
using System.Diagnostics;
using System.Text.RegularExpressions;
using import_questions_c.other;
using import_questions_c.question;
using import_questions_c.window_action;



namespace import_questions_c.stamp
{
    using Microsoft.Office.Interop.Word;
    using Microsoft.Office.Tools.Word;
    using other;
    using question;

    public abstract partial class StampOperate
    {
        protected Microsoft.Office.Interop.Word.Application application;
        protected Microsoft.Office.Tools.Word.Document document;
        /// <summary>
        /// StartBadge while the next click should place a start stamp, EndBadge while waiting for
        /// the matching end.
        /// </summary>
        protected BadgeActionStatus actionStatus;
        protected PaperQuestion paperQuestion;
        /// <summary>
        /// Range begun by the pending start stamp. end uses it to remove an unfinished stamp.
        /// </summary>
        protected Range range;
        protected StampType type;
        protected string startStampImaePath;
        protected string endStampImaePath;

        protected System.Collections.Generic.SortedList<string, Range> ranges;

        /// <summary>
        /// Last mouse message reported by the hook. Subclasses reset it to 0 after handling a
        /// click.
        /// </summary>
        public SafeNativeMethods.WindowMessages eventName;
        /// <summary>
        /// Start between start and end, End after end. This is separate from actionStatus, which
        /// tracks start and end clicks.
        /// </summary>
        protected BadgeOprationStatus status;

        /// <summary>
        /// 标记所在的试题节点、文档和Word；订阅鼠标钩子，记录左键按下
        /// </summary>
        protected StampOperate(PaperQuestion paperQuestion)
        {
            this.paperQuestion = paperQuestion;
            this.document = paperQuestion.document;
            this.application = this.document.Application;
            WindowsHooks_Custom.WindowMessagesEvent += messagesEvent;
        }

        public abstract void document_Click(object sender, SelectionEventArgs e);

        /// <summary>
        /// The status must be set before subscribing, so a click arriving right away sees a running
        /// stamp that expects a start.
        /// </summary>
        public void start()
        {
            this.status = BadgeOprationStatus.Start;
            this.actionStatus = BadgeActionStatus.StartBadge;
            this.addDocumentClick();
        }

        public void end()
        {
            // Only an unfinished pair, meaning a start stamp with no end, is cleaned up. Completed
            // pairs stay in the document.
            if (this.actionStatus.Equals(BadgeActionStatus.EndBadge))
            {
                if (this.range != null)
                {
                    foreach (InlineShape shape in this.range.InlineShapes)
                    {
                        // Matches the names GenerateImage produces, for example
                        // answer_end_2.1.png. Other pictures with unrelated alternative text are
                        // kept.
                        if (shape.AlternativeText != null && Regex.IsMatch(shape.AlternativeText, "(stem|answer|explanations)_(start|end)_(\\d+\\.)+png"))
                        {
                            shape.Delete();
                        }
                    }
                }
            }
            this.actionStatus = BadgeActionStatus.StartBadge;
            this.status = BadgeOprationStatus.End;
            this.removeDocumentClick();
        }

        public string getValidMessage()
        {
            string message = "提示信息：当前插入的位置不正确，错误原因可能是如下情况之一：\n\r" + "  （1）当前标记的试题区域不能在其他试题区域内\n\r" + "  （2）子级试题的区域必须在自己的父级试题区域内\n\r" + "  （3）要标记子级试题的区域必须先标记父级试题区域";
            return message;
        }

        public void setStampType(StampType type)
        {
            this.type = type;
        }

        public StampType getStampType()
        {
            return type;
        }

        public BadgeOprationStatus getStatus()
        {
            return this.status;
        }

        public BadgeActionStatus getActionStatus()
        {
            return this.actionStatus;
        }

        /// <summary>
        /// Resets to StartBadge and adds the handler. Each call adds another subscription, so it
        /// must be paired with removeDocumentClick.
        /// </summary>
        public void addDocumentClick()
        {
            this.actionStatus = BadgeActionStatus.StartBadge;
            this.document.SelectionChange += document_Click;
        }

        public void removeDocumentClick()
        {
            this.document.SelectionChange -= document_Click;
        }

        private void messagesEvent(SafeNativeMethods.WindowMessages eventName)
        {
            this.eventName = eventName;
            Debug.WriteLine("eventName ------------------ {0}", eventName);
        }

        /// <summary>
        /// Only names of a, q or e, an underscore and exactly 32 word characters count. While a
        /// start is expected the bounds are Start &lt;= pos &lt; End; while an end is expected they
        /// are Start &lt; pos &lt;= End. A later candidate replaces the current one only if nested
        /// inside it, so bookmarks 10..90 and 20..50 with pos 30 yield 20..50 in either order. For
        /// overlapping bookmarks that do not nest, the one enumerated first is kept.
        /// </summary>
        protected Microsoft.Office.Interop.Word.Bookmark findOptimalBookmark(int selection)
        {
            Microsoft.Office.Interop.Word.Bookmark _optimalBookmark = null;
            foreach (Microsoft.Office.Interop.Word.Bookmark _bookmark in this.document.Bookmarks)
            {
                if (!Regex.IsMatch(_bookmark.Name, "^(a|q|e)_\\w{32}$"))
                {
                    continue;
                }
                if (this.actionStatus.Equals(BadgeActionStatus.StartBadge))
                {
                    if (selection >= _bookmark.Start && selection < _bookmark.End)
                    {
                        if (_optimalBookmark == null)
                        {
                            _optimalBookmark = _bookmark;
                            continue;
                        }
                        if (_bookmark.Start >= _optimalBookmark.Start && _bookmark.End <= _optimalBookmark.End)
                        {
                            _optimalBookmark = _bookmark;
                            continue;
                        }
                    }
                }
                if (this.actionStatus.Equals(BadgeActionStatus.EndBadge))
                {
                    if (selection > _bookmark.Start && selection <= _bookmark.End)
                    {
                        if (_optimalBookmark == null)
                        {
                            _optimalBookmark = _bookmark;
                        }
                        else if (_bookmark.Start >= _optimalBookmark.Start && _bookmark.End <= _optimalBookmark.End)
                        {
                            _optimalBookmark = _bookmark;
                        }
                    }
                }
            }
            return _optimalBookmark;
        }

        /// <summary>
        /// Gives the same prefixes PaperQuestionVO.generateTree uses for bookmark names. Any other
        /// target type yields an empty string.
        /// </summary>
        protected string getPrefix(TargetType targetType)
        {
            String prefix = "";
            switch (targetType)
            {
                case TargetType.QuestionStem:
                    prefix = "q_";
                    break;
                case TargetType.Answer:
                    prefix = "a_";
                    break;
                case TargetType.Explanations:
                    prefix = "e_";
                    break;
            }
            return prefix;
        }
        /// <summary>
        /// Listeners receive a tag naming the stamped part and the affected Word range.
        /// </summary>
        public delegate void EndBadgeActionEventHandler(string stampType, Microsoft.Office.Interop.Word.Range range);
        public delegate void StartBadgeActionEventHandler(string stampType, Microsoft.Office.Interop.Word.Range range);
    }
}
