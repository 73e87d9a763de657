/*
 * Forwards question events to the task pane web page. Each event is wrapped in an
 * ActionEventResult, serialized to JSON and passed to the page's ActionEventResult script function
 * through the static webView.
 */
using EO.WebBrowser;
using import_questions_c.question;
using import_questions_c.util;
using import_questions_c.window_action;

namespace import_questions_c.stamp
{
    /// <summary>
    /// 把标记的结果发给任务窗格的页面：页面的 ActionEventResult({type, _params})
    /// </summary>
    public class StampBadgeAction
    {
        public static WebView webView;//任务窗格的页面

        static StampBadgeAction()
        {
            // A static constructor runs once, on first use of the class, so the three events share
            // one handler. webView must be assigned before any of these events fires.
            PaperQuestion.AddQuestionEvent += AddQuestionEvent;
            QuestionAnswer.AddQuestionAnswerEvent += AddQuestionEvent;
            QuestionExplanations.AddQuestionExplanationsEvent += AddQuestionEvent;
        }

        public static void ActionEventCallBack(ActionEventResult actionEventResult)
        {
            string newActionEvent = JsonHelper.SerializeObject(actionEventResult);
            webView.EvalScript("ActionEventResult(" + newActionEvent + ");");
        }

        private static void AddQuestionEvent(ActionEventType actionEventType, PaperQuestion paperQuestion)
        {
            ActionEventCallBack(new ActionEventResult(actionEventType, paperQuestion));
        }
    }
}
