/*
 * Lets the user mark where a question's explanation begins and ends by clicking in the Word
 * document. Each handled left click either inserts a start stamp picture and records a
 * one-character range, or inserts an end stamp picture and stretches that range to the click.
 * actionStatus flips between StartBadge and EndBadge on each accepted click. A click is accepted
 * only outside every q_/a_/e_ bookmark and only when the node's level fits the stamp type: Root
 * for Global, One for Single. Start and end events pass the tag "_解析" and the range to listeners.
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
    public class QuestionExplanationsStamp : StampOperate
    {
        public event StartBadgeActionEventHandler StartBadgeActionEvent;
        public event EndBadgeActionEventHandler EndBadgeActionEvent;

        public QuestionExplanationsStamp(PaperQuestion paperQuestion)
            : base(paperQuestion)
        {
            ranges = new System.Collections.Generic.SortedList<string, Microsoft.Office.Interop.Word.Range>();
        }

        /// <summary>
        /// Acts only when the last hooked mouse message was a left button down and the selection is
        /// a caret. Keyboard moves and drag selections therefore do nothing.
        /// </summary>
        public override void document_Click(object sender, SelectionEventArgs _event)
        {
            if (this.eventName != SafeNativeMethods.WindowMessages.WM_LBUTTONDOWN || _event.Selection.Type != WdSelectionType.wdSelectionIP)
            {
                return;
            }
            if (StampType.Global.Equals(this.getStampType()))
            {
                // In Global mode, once every child already has an explanation range, stamping
                // stops through end. TrueForAll is also true for an empty children list.
                bool explanationsAllHasRange = this.paperQuestion.children.TrueForAll(paperQuestion.ExplanationsAllHasRange);
                if (explanationsAllHasRange)
                {
                    this.end();
                    return;
                }
            }
            if (this.actionStatus == BadgeActionStatus.StartBadge)
            {
                Selection selection = this.application.Selection;
                // On failure the longer message lists the nesting rules, and the status stays
                // StartBadge so the next click is tried again.
                bool valid = this.validExplanationsStart(selection.Start);
                if (!valid)
                {
                    MessageBox.Show(this.getValidMessage());
                    return;
                }
                this.actionStatus = BadgeActionStatus.EndBadge;
                String startStampImaePath = this.getStartStampImaePath();
                // The picture's alternative text is set to its file name, such as
                // explanations_start_3.png, so StampOperate.end can later find it by pattern and
                // delete it.
                InlineShape _shape = selection.InlineShapes.AddPicture(startStampImaePath);
                _shape.AlternativeText = Path.GetFileName(startStampImaePath);
                int _s = selection.Start;
                // The range covers the one character before the caret position read after
                // insertion. For example, Start 101 gives 100..101.
                object _rangeStart = _s - 1;
                object _rangeEnd = _s;
                this.range = this.document.Range(ref _rangeStart, ref _rangeEnd);
                // Listeners get the start range while the stamp is still waiting for its end
                // click.
                if (StartBadgeActionEvent != null)
                {
                    StartBadgeActionEvent("_解析", this.range);
                }
            }
            else if (this.actionStatus == BadgeActionStatus.EndBadge)
            {
                Selection selection = this.application.Selection;
                // Besides the start rules, validExplanationsEnd requires the click to lie past the
                // start range.
                bool valid = this.validExplanationsEnd(selection.Start);
                if (!valid)
                {
                    MessageBox.Show("当前插入的位置不正确");
                    return;
                }
                this.actionStatus = BadgeActionStatus.StartBadge;
                String endStampImaePath = this.getEndStampImaePath();
                InlineShape _shape = selection.InlineShapes.AddPicture(endStampImaePath);
                _shape.AlternativeText = Path.GetFileName(endStampImaePath);
                // Keeps the start of the stored range and moves its end to the caret position read
                // after the end picture was added. The range then spans from the start stamp to
                // that position.
                this.range.SetRange(range.Start, selection.Start);
                if (EndBadgeActionEvent != null)
                {
                    EndBadgeActionEvent("_解析", this.range);
                }
            }
            // Clears the remembered mouse message, so the next selection change is handled only
            // after a fresh left button down is hooked.
            this.eventName = 0;
        }

        /// <summary>
        /// Raises the start event for a range supplied by the caller, without inserting a picture
        /// or changing actionStatus.
        /// </summary>
        public void NotifyStartBadgeAction(Microsoft.Office.Interop.Word.Range range)
        {
            if (StartBadgeActionEvent != null)
            {
                StartBadgeActionEvent("_解析", range);
            }
        }

        /// <summary>
        /// Raises the end event for a caller's range, with no picture and no status change.
        /// </summary>
        public void NotifyEndBadgeAction(Microsoft.Office.Interop.Word.Range range)
        {
            if (EndBadgeActionEvent != null)
            {
                EndBadgeActionEvent("_解析", range);
            }
        }

        /// <summary>
        /// Any q_/a_/e_ bookmark enclosing the click, as found by findOptimalBookmark, makes the
        /// result false; the two edge checks below return early for clicks on a bookmark's start or
        /// end edge. Otherwise the result is true only for Global on a Root node or Single on a One
        /// node. Any other combination, including an unset type, stays false.
        /// </summary>
        public bool validExplanationsStart(int selection)
        {
            bool _flag = false;
            Microsoft.Office.Interop.Word.Bookmark bookmark = findOptimalBookmark(selection);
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

        public bool validExplanationsEnd(int selection)
        {
            bool _flag = false;
            _flag = this.validExplanationsStart(selection);
            // The click must be at least two characters past the start of the start range. For
            // example, a start range of 100..101 rejects positions up to 101 and accepts 102 or
            // later.
            if (this.range.End + 1 > selection)
            {
                _flag = false;
            }
            return _flag;
        }

        /// <summary>
        /// In Global mode the label is the full index name of the first child still lacking an
        /// explanation range, so stamps are numbered in the order children are filled. In Single
        /// mode the label is this node's own full index name. With neither type the path stays
        /// empty.
        /// </summary>
        public String getStartStampImaePath()
        {
            string _stampImaePath = "";
            if (StampType.Global.Equals(this.getStampType()))
            {
                PaperQuestion _pq = this.paperQuestion.children.Find(this.paperQuestion.FindFirstExplanationsNoHasRange);
                String _index = _pq.fullIndexName;
                _stampImaePath = GenerateImage.getStampImagePath(TargetType.Explanations, BadgeActionStatus.StartBadge, _index);
            }
            if (StampType.Single.Equals(this.getStampType()))
            {
                String _index = this.paperQuestion.fullIndexName;
                _stampImaePath = GenerateImage.getStampImagePath(TargetType.Explanations, BadgeActionStatus.StartBadge, _index);
            }
            return _stampImaePath;
        }

        /// <summary>
        /// Uses the same child lookup and labels as getStartStampImaePath, but with the end
        /// background.
        /// </summary>
        public String getEndStampImaePath()
        {
            string _stampImaePath = "";
            if (StampType.Global.Equals(this.getStampType()))
            {
                PaperQuestion _pq = this.paperQuestion.children.Find(this.paperQuestion.FindFirstExplanationsNoHasRange);
                String _index = _pq.fullIndexName;
                _stampImaePath = GenerateImage.getStampImagePath(TargetType.Explanations, BadgeActionStatus.EndBadge, _index);
            }
            if (StampType.Single.Equals(this.getStampType()))
            {
                String _index = this.paperQuestion.fullIndexName;
                _stampImaePath = GenerateImage.getStampImagePath(TargetType.Explanations, BadgeActionStatus.EndBadge, _index);
            }
            return _stampImaePath;
        }
    }
}
