/*
 * Drives answer marking with mouse clicks. Each qualifying left click alternates between inserting
 * a start picture and an end picture; the position is validated first, and the marked range is
 * reported through the two events. In single mode the marks belong to the stamp's own question. In
 * global mode they go to the first child that still lacks an answer bookmark, and the stamp ends
 * once every child has one. The base class holds the state: actionStatus says which picture comes
 * next, and range holds the span since the start picture.
 */
using System;
using System.IO;
using System.Windows.Forms;
using import_questions_c.other;
using import_questions_c.question;
using import_questions_c.util;
using import_questions_c.window_action;
using Microsoft.Office.Interop.Word;
using Microsoft.Office.Tools.Word;
using Document = Microsoft.Office.Tools.Word.Document;

namespace import_questions_c.stamp
{
    /// <summary>
    /// 答案的起止标记：点击依次插入起始、结束标记图片，事件中的范围标为 "_答案"
    /// </summary>
    public class QuestionAnswerStamp : StampOperate
    {
        public event StartBadgeActionEventHandler StartBadgeActionEvent;
        public event EndBadgeActionEventHandler EndBadgeActionEvent;

        public QuestionAnswerStamp(PaperQuestion paperQuestion)
            : base(paperQuestion)
        {
            ranges = new System.Collections.Generic.SortedList<string, Microsoft.Office.Interop.Word.Range>();
        }

        public override void document_Click(object sender, SelectionEventArgs _event)
        {
            // Acts only when eventName equals WM_LBUTTONDOWN and the selection is a bare insertion
            // point; a text selection or any other message is ignored.
            if (this.eventName != SafeNativeMethods.WindowMessages.WM_LBUTTONDOWN || _event.Selection.Type != WdSelectionType.wdSelectionIP)
            {
                return;
            }
            if (StampType.Global.Equals(this.getStampType()))
            {
                // Checked on every click; with no children, TrueForAll is true, so global stamping
                // ends at the first click.
                bool answerAllHasRange = this.paperQuestion.children.TrueForAll(paperQuestion.AnswerAllHasRange);
                if (answerAllHasRange)
                {
                    this.end();
                    return;
                }
            }
            if (this.actionStatus == BadgeActionStatus.StartBadge)
            {
                Selection selection = this.application.Selection;
                // Validation reads actionStatus, so it must run before the status flips below;
                // after an invalid click a message is shown and the stamp keeps waiting for a
                // start.
                bool valid = this.validAnswerStart(selection.Start);
                if (!valid)
                {
                    MessageBox.Show(this.getValidMessage());
                    return;
                }
                // Flipped before the picture goes in, so the next valid click places the end
                // picture.
                this.actionStatus = BadgeActionStatus.EndBadge;
                String startStampImaePath = this.getStartStampImaePath();
                InlineShape _shape = selection.InlineShapes.AddPicture(startStampImaePath);
                _shape.AlternativeText = Path.GetFileName(startStampImaePath);
                int _s = selection.Start;
                // A one-character range from _s - 1 to _s; with _s at 120 it spans 119 to 120.
                object _rangeStart = _s - 1;
                object _rangeEnd = _s;
                this.range = this.document.Range(ref _rangeStart, ref _rangeEnd);
                if (StartBadgeActionEvent != null)
                {
                    StartBadgeActionEvent("_答案", this.range);
                }
            }
            else if (this.actionStatus == BadgeActionStatus.EndBadge)
            {
                Selection selection = this.application.Selection;
                bool valid = this.validAnswerEnd(selection.Start);
                if (!valid)
                {
                    MessageBox.Show("当前插入的位置不正确");
                    return;
                }
                this.actionStatus = BadgeActionStatus.StartBadge;
                String endStampImaePath = this.getEndStampImaePath();
                InlineShape _shape = selection.InlineShapes.AddPicture(endStampImaePath);
                _shape.AlternativeText = Path.GetFileName(endStampImaePath);
                // The range keeps its start and now ends at the click, so it spans from the start
                // picture to the end position.
                this.range.SetRange(range.Start, selection.Start);
                if (EndBadgeActionEvent != null)
                {
                    EndBadgeActionEvent("_答案", this.range);
                }
            }
            // Reset so that a later selection change without a new left click is ignored.
            this.eventName = 0;
        }

        /// <summary>
        /// Raises the same events, with the same label, for a range chosen by the caller; no
        /// picture is inserted and actionStatus does not change.
        /// </summary>
        public void NotifyStartBadgeAction(Microsoft.Office.Interop.Word.Range range)
        {
            if (StartBadgeActionEvent != null)
            {
                StartBadgeActionEvent("_答案", range);
            }
        }

        public void NotifyEndBadgeAction(Microsoft.Office.Interop.Word.Range range)
        {
            if (EndBadgeActionEvent != null)
            {
                EndBadgeActionEvent("_答案", range);
            }
        }

        public bool validAnswerStart(int selection)
        {
            bool _flag = false;
            Microsoft.Office.Interop.Word.Bookmark bookmark = findOptimalBookmark(selection);
            // A click exactly at the start of the found bookmark cannot begin a mark, and one
            // exactly at its end cannot close one.
            if (bookmark != null && BadgeActionStatus.StartBadge.Equals(this.actionStatus) && selection == bookmark.Start)
            {
                _flag = false;
                return _flag;
            }
            else if (bookmark != null && BadgeActionStatus.EndBadge.Equals(this.actionStatus) && selection == bookmark.End)
            {
                _flag = false;
                return _flag;
            }
            // Otherwise the position is valid only for a global stamp on root or a single stamp on
            // a first-level question, and only when findOptimalBookmark returns no bookmark. Every
            // other case is rejected, for example a single stamp on a second-level question.
            QuestionLevel questionLevel = paperQuestion.questionLevel;
            if (StampType.Global.Equals(type))
            {
                if (QuestionLevel.Root.Equals(questionLevel))
                {
                    _flag = bookmark == null;

                }
            }
            if (StampType.Single.Equals(type))
            {
                if (QuestionLevel.One.Equals(questionLevel))
                {
                    _flag = bookmark == null;
                }
            }
            return _flag;
        }

        public bool validAnswerEnd(int selection)
        {
            bool _flag = false;
            _flag = this.validAnswerStart(selection);
            // The end must lie at least one character past the start range: if the start range
            // ends at 120, the click must be at 121 or later.
            if (this.range.End + 1 > selection)
            {
                _flag = false;
            }
            return _flag;
        }

        public String getStartStampImaePath()
        {
            string _stampImaePath = "";
            if (StampType.Global.Equals(this.getStampType()))
            {
                // The first child without an answer bookmark. On the click path, document_Click
                // ends global stamping before this point when every child has one, so Find has a
                // child to return there.
                PaperQuestion _pq = this.paperQuestion.children.Find(this.paperQuestion.FindFirstAnswerNoHasRange);
                String _index = _pq.fullIndexName;
                _stampImaePath = GenerateImage.getStampImagePath(TargetType.Answer, BadgeActionStatus.StartBadge, _index);
            }
            if (StampType.Single.Equals(this.getStampType()))
            {
                String _index = this.paperQuestion.fullIndexName;
                _stampImaePath = GenerateImage.getStampImagePath(TargetType.Answer, BadgeActionStatus.StartBadge, _index);
            }
            // Empty when the stamp type is neither Global nor Single.
            return _stampImaePath;
        }

        public String getEndStampImaePath()
        {
            string _stampImaePath = "";
            if (StampType.Global.Equals(this.getStampType()))
            {
                PaperQuestion _pq = this.paperQuestion.children.Find(this.paperQuestion.FindFirstAnswerNoHasRange);
                String _index = _pq.fullIndexName;
                _stampImaePath = GenerateImage.getStampImagePath(TargetType.Answer, BadgeActionStatus.EndBadge, _index);
            }
            if (StampType.Single.Equals(this.getStampType()))
            {
                String _index = this.paperQuestion.fullIndexName;
                _stampImaePath = GenerateImage.getStampImagePath(TargetType.Answer, BadgeActionStatus.EndBadge, _index);
            }
            return _stampImaePath;
        }
    }
}
