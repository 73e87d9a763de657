/*
 * Marks a question stem in a Word document with a pair of clicks. The first left click at a caret
 * inserts a start stamp picture, and the second inserts an end stamp picture. The text between
 * them is reported through StartBadgeActionEvent and EndBadgeActionEvent under the "_题干" label.
 * document_Click alternates actionStatus between StartBadge and EndBadge, and this.range is set on
 * the start click and stretched on the end click. Both clicks are checked against question
 * bookmarks by validQuestionStemStart, and the picture paths depend on whether the stamp type is
 * Global or Single.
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
    /// 题干的起止标记：点击依次插入起始、结束标记图片，事件中的范围标为 "_题干"
    /// </summary>
    public class QuestionStemStamp : StampOperate
    {
        public event StartBadgeActionEventHandler StartBadgeActionEvent;
        public event EndBadgeActionEventHandler EndBadgeActionEvent;

        public QuestionStemStamp(PaperQuestion paperQuestion)
            : base(paperQuestion)
        {
            // A string-keyed sorted list, created empty for each new stamp.
            ranges = new System.Collections.Generic.SortedList<string, Microsoft.Office.Interop.Word.Range>();
        }

        public override void document_Click(object sender, SelectionEventArgs _event)
        {
            // Only a left-button-down that leaves a plain insertion point is handled; selections
            // that span text, and events under any other message, are ignored.
            if (this.eventName != SafeNativeMethods.WindowMessages.WM_LBUTTONDOWN || _event.Selection.Type != WdSelectionType.wdSelectionIP)
            {
                return;
            }
            if (this.actionStatus == BadgeActionStatus.StartBadge)
            {
                Selection selection = this.application.Selection;
                // actionStatus is switched only after validation passes, so a rejected click
                // leaves the stamp waiting for the same step again.
                bool valid = this.validQuestionStemStart(selection.Start);
                if (!valid)
                {
                    MessageBox.Show(this.getValidMessage());
                    return;
                }
                this.actionStatus = BadgeActionStatus.EndBadge;
                String startStampImaePath = this.getStartStampImaePath();
                InlineShape _shape = selection.InlineShapes.AddPicture(startStampImaePath);
                _shape.AlternativeText = Path.GetFileName(startStampImaePath);
                int _s = selection.Start;
                // The range covers the one character before the caret as read after the picture
                // was added; a caret at 10 gives the range 9..10.
                object _rangeStart = _s - 1;
                object _rangeEnd = _s;
                this.range = this.document.Range(ref _rangeStart, ref _rangeEnd);
                if (StartBadgeActionEvent != null)
                {
                    StartBadgeActionEvent("_题干", this.range);
                }
            }
            else if (this.actionStatus == BadgeActionStatus.EndBadge)
            {
                Selection selection = this.application.Selection;
                bool valid = this.validQuestionStemEnd(selection.Start);
                if (!valid)
                {
                    MessageBox.Show("当前插入的位置不正确");
                    return;
                }
                this.actionStatus = BadgeActionStatus.StartBadge;
                String endStampImaePath = this.getEndStampImaePath();
                InlineShape _shape = selection.InlineShapes.AddPicture(endStampImaePath);
                _shape.AlternativeText = Path.GetFileName(endStampImaePath);
                // Keeps the start from the start click and moves the end to the current caret; for
                // example, 9..10 becomes 9..25 for a caret at 25.
                this.range.SetRange(range.Start, selection.Start);
                if (EndBadgeActionEvent != null)
                {
                    EndBadgeActionEvent("_题干", this.range);
                }
            }
            // Reached unless validation failed; clearing eventName makes later selection events be
            // ignored until eventName is WM_LBUTTONDOWN again.
            this.eventName = 0;
        }

        /// <summary>
        /// Raises the start event for a given range without inserting a picture or changing
        /// actionStatus, and does nothing when no handler is attached.
        /// </summary>
        public void NotifyStartBadgeAction(Microsoft.Office.Interop.Word.Range range)
        {
            if (StartBadgeActionEvent != null)
            {
                StartBadgeActionEvent("_题干", range);
            }
        }

        public void NotifyEndBadgeAction(Microsoft.Office.Interop.Word.Range range)
        {
            if (EndBadgeActionEvent != null)
            {
                EndBadgeActionEvent("_题干", range);
            }
        }
        /// <summary>
        /// 全局标记新建本题的子题，单题标记本题：位置都要在父题的题干区域内（父题为根时不在任何区域内），
        /// 且不在其他试题区域内
        /// </summary>
        public bool validQuestionStemStart(int selection)
        {
            Microsoft.Office.Interop.Word.Bookmark bookmark = findOptimalBookmark(selection);
            // A position exactly on the found bookmark's start is rejected while placing a start
            // stamp, and one exactly on its end is rejected while placing an end stamp.
            if (bookmark != null && BadgeActionStatus.StartBadge.Equals(this.actionStatus) && selection == bookmark.Start)
            {
                return false;
            }
            else if (bookmark != null && BadgeActionStatus.EndBadge.Equals(this.actionStatus) && selection == bookmark.End)
            {
                return false;
            }
            // A Global stamp adds a child to paperQuestion, so paperQuestion owns the area. A
            // Single stamp marks paperQuestion itself, so its parent owns the area.
            PaperQuestion owner = StampType.Global.Equals(type) ? paperQuestion : paperQuestion.parent;
            if (owner == null || QuestionLevel.Root.Equals(owner.questionLevel))
            {
                // With no owner or a root owner, the click is valid only when it lies outside
                // every bookmark.
                return bookmark == null;
            }
            // Otherwise the bookmark found must be the owner's own, named "q_" plus its id;
            // questionId 12 requires "q_12".
            return bookmark != null && bookmark.Name.Equals("q_" + owner.questionId);
        }

        public bool validQuestionStemEnd(int selection)
        {
            bool _flag = false;
            _flag = this.validQuestionStemStart(selection);
            // The end must also lie at least one position past the start range's end. With a start
            // range of 9..10, a caret at 10 fails and a caret at 11 passes.
            if (this.range.End + 1 > selection)
            {
                _flag = false;
            }
            return _flag;
        }
        /// <summary>
        /// 全局标记时起止标记都用将要加入的子题的题号（结束标记时才加入）
        /// </summary>
        public String getStartStampImaePath()
        {
            string _stampImaePath = "";
            if (StampType.Global.Equals(this.getStampType()))
            {
                // For Global, this is the index name of the child about to be added; with 2
                // children it is the name for child 3.
                String _index = this.paperQuestion.childIndexName(this.paperQuestion.children.Count + 1);
                _stampImaePath = GenerateImage.getStampImagePath(TargetType.QuestionStem, BadgeActionStatus.StartBadge, _index);
            }
            // When the type is neither Global nor Single, the path stays an empty string.
            if (StampType.Single.Equals(this.getStampType()))
            {
                String _index = this.paperQuestion.fullIndexName;
                _stampImaePath = GenerateImage.getStampImagePath(TargetType.QuestionStem, BadgeActionStatus.StartBadge, _index);
            }
            return _stampImaePath;
        }

        public String getEndStampImaePath()
        {
            string _stampImaePath = "";
            if (StampType.Global.Equals(this.getStampType()))
            {
                // Computed the same way as for the start stamp, so both pictures carry the same
                // child index as long as children.Count hasn't changed between the two clicks.
                String _index = this.paperQuestion.childIndexName(this.paperQuestion.children.Count + 1);
                _stampImaePath = GenerateImage.getStampImagePath(TargetType.QuestionStem, BadgeActionStatus.EndBadge, _index);
            }
            if (StampType.Single.Equals(this.getStampType()))
            {
                String _index = this.paperQuestion.fullIndexName;
                _stampImaePath = GenerateImage.getStampImagePath(TargetType.QuestionStem, BadgeActionStatus.EndBadge, _index);
            }
            return _stampImaePath;
        }
    }
}
