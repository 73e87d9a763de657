/*
 * Hosts the question-marking task pane. A web page in webView1 calls three registered functions,
 * and each handler turns the call into work on the question tree under root and on the Word
 * document. ActionEvent parses the action name into ActionEventType and dispatches it: starting a
 * stamp, clearing bookmarks, removing a question, auto identification, the multi-setting window,
 * or cutting the finished document. Results and errors go back to the page through
 * ActionEventCallBack. Init must run before any page call, because the handlers use root, document
 * and autoIdentification. ActionEvent and HightLightEvent share PARAMS, which findQuestion reads.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using EO.WebBrowser;
using import_questions_c.auto_identification;
using import_questions_c.cutting;
using import_questions_c.exception;
using import_questions_c.multi_setting_window;
using import_questions_c.question;
using import_questions_c.question.Vo;
using import_questions_c.stamp;
using import_questions_c.window_action;
using Microsoft.Office.Tools.Word;
using NLog;

namespace import_questions_c
{
    /// <summary>
    /// 试题标记的任务窗格：页面（tkVstoDomain）调用 ActionEvent（action 为 ActionEventType 的名称）、
    /// DrawTreeEvent 和 HightLightEvent，结果回传给页面的 ActionEventResult
    /// </summary>
    public partial class OpertionControl : UserControl
    {
        /// <summary>
        /// Shared by every instance; caught exceptions are logged at Info level before being
        /// reported to the page.
        /// </summary>
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// startStamp ends this stamp before it starts another.
        /// </summary>
        private StampOperate currentStamp;//正在进行的标记

        private void StaticInit()
        {
            // StampBadgeAction.webView is static, so the control that last ran this owns the view
            // that callbacks go to.
            StampBadgeAction.webView = this.webView1;

            // These are the names the page calls; each handler receives the call's arguments as
            // JSExtInvokeArgs.
            this.webView1.RegisterJSExtensionFunction("ActionEvent", new JSExtInvokeHandler(ActionEvent));
            this.webView1.RegisterJSExtensionFunction("DrawTreeEvent", new JSExtInvokeHandler(DrawTreeEvent));
            this.webView1.RegisterJSExtensionFunction("HightLightEvent", new JSExtInvokeHandler(HightLightEvent));
        }

        /// <summary>
        /// 接上Word：文档、试题根节点、自动识别、多题设置窗口，文档的关闭和选区事件
        /// </summary>
        public void Init(Microsoft.Office.Interop.Word.Application application, Document document)
        {
            this.application = application;
            this.document = document;
            // Each Init creates a fresh root, and its children are the first-level questions.
            this.root = new PaperQuestion(QuestionLevel.Root, document);
            this.autoIdentification = new AutoIdentification(this);

            this.multiSettingWindowForm = new MultiSettingWindowForm();
            this.multiSettingWindowForm.vstoWebView = this.webView1;

            // The handlers are attached on every Init, so calling Init twice on the same document
            // attaches them twice.
            this.document.BeforeClose += new CancelEventHandler(ThisDocument_BeforeClose);
            this.document.SelectionChange += new SelectionEventHandler(ThisDocument_SelectionChange);
        }

        private void ActionEvent(object sender, JSExtInvokeArgs _event)
        {
            try
            {
                // Stored in a field because findQuestion reads questionId from it, so it must be
                // set before any branch below calls findQuestion.
                this.PARAMS = (ActionEventVO)_event;
                // Enum.Parse matches the name exactly and throws for an unknown action, which the
                // catch below reports to the page; a known name without a case here reaches the
                // default branch.
                ActionEventType actionEventType = (ActionEventType)Enum.Parse(typeof(ActionEventType), this.PARAMS.action);
                PaperQuestion question;
                switch (actionEventType)
                {
                    // Global stamps start on a part of root: its stem, answer or explanations. The
                    // stamp itself then creates or fills child questions as the user clicks.
                    case ActionEventType.Global_Question_Stem_Add:
                        this.startStamp(this.root.getCurrentStamp(), StampType.Global);
                        break;
                    case ActionEventType.Global_Answer_Add:
                        this.startStamp(this.root.answer.getCurrentStamp(), StampType.Global);
                        break;
                    case ActionEventType.Global_Explanations_Add:
                        this.startStamp(this.root.explanations.getCurrentStamp(), StampType.Global);
                        break;
                    // Single stamps mark one part of an existing question; findQuestion throws if
                    // questionId is not in the tree.
                    case ActionEventType.Single_Question_Stem_Add:
                        this.startStamp(this.findQuestion().getCurrentStamp(), StampType.Single);
                        break;
                    case ActionEventType.Single_Answer_Add:
                        this.startStamp(this.findQuestion().answer.getCurrentStamp(), StampType.Single);
                        break;
                    case ActionEventType.Single_Explanations_Add:
                        this.startStamp(this.findQuestion().explanations.getCurrentStamp(), StampType.Single);
                        break;
                    case ActionEventType.Custom_Question_Add:
                        //在选中的试题（没有则为根节点）下新建一道题，单题标记它的题干
                        question = (this.root.isCurrentQuestion(this.PARAMS.questionId) ?? this.root).addChild();
                        // addChild has already put the question in the tree, before any mark is
                        // placed; a global stem stamp adds its question only on the end mark.
                        this.startStamp(question.getCurrentStamp(), StampType.Single);
                        this.ActionEventCallBack(actionEventType, question);
                        break;
                    // The clean branches remove only bookmarks and tags, and the question stays in
                    // the tree. Cleaning the stem also clears the stems of every descendant,
                    // because PaperQuestion.deleteBookmark recurses.
                    case ActionEventType.Single_Question_Stem_Clean:
                        question = this.findQuestion();
                        question.deleteBookmark();
                        this.ActionEventCallBack(actionEventType, question);
                        break;
                    case ActionEventType.Single_Answer_Clean:
                        question = this.findQuestion();
                        question.answer.deleteBookmark();
                        this.ActionEventCallBack(actionEventType, question);
                        break;
                    case ActionEventType.Single_Explanations_Clean:
                        question = this.findQuestion();
                        question.explanations.deleteBookmark();
                        this.ActionEventCallBack(actionEventType, question);
                        break;
                    case ActionEventType.Single_Question_Remove:
                        // The bookmarks go first, while the question is still reachable. It then
                        // leaves parent.children, so later lookups by its id fail.
                        question = this.findQuestion();
                        question.deleteBookmark();
                        question.answer.deleteBookmark();
                        question.explanations.deleteBookmark();
                        question.parent.children.Remove(question);
                        this.ActionEventCallBack(actionEventType, question);
                        break;
                    case ActionEventType.Auto_Identification_Start:
                        //指定了试题则在该题范围内识别，否则识别全文
                        question = this.root.isCurrentQuestion(this.PARAMS.questionId);
                        // An id equal to root's also means the whole document.
                        if (question == null || question == this.root)
                        {
                            this.autoIdentification.identification();
                        }
                        else
                        {
                            this.autoIdentification.identificationSpecifiedRange(question);
                        }
                        // After either path, the page gets Auto_Identification_Finish with the
                        // whole tree, not only the identified range.
                        this.ActionEventCallBack(ActionEventType.Auto_Identification_Finish, this.root);
                        break;
                    case ActionEventType.Delete_Auto_Identification_Reulst:
                        // Clears root's own marks and the stems of every descendant, then drops
                        // the descendants; root itself stays with its questionId.
                        this.root.deleteBookmark();
                        this.root.answer.deleteBookmark();
                        this.root.explanations.deleteBookmark();
                        this.root.children.Clear();
                        this.ActionEventCallBack(actionEventType, this.root);
                        break;
                    case ActionEventType.Obtain_Questions_Parmas:
                        this.ActionEventCallBack(actionEventType, this.root);
                        break;
                    case ActionEventType.Obtain_Multi_Setting_Data:
                        //多题设置窗口的页面取到的是本次调用的参数
                        this.multiSettingWindowForm.MultiSettingData = (string)_event.Arguments[0];
                        this.multiSettingWindowForm.ShowMe();
                        break;
                    case ActionEventType.Cutting_Word_Finish:
                        //切分、转html、上传，结果（各部分的地址）回传给页面
                        CuttingWordDocument cuttingWordDocument = new CuttingWordDocument();
                        // Cutting reads the bookmarks, so it runs before deleteWordBookmark.
                        // Conversion and upload then work from root, and the callback sends that
                        // same root to the page.
                        cuttingWordDocument.cuttingWord(this.root, this.document);
                        cuttingWordDocument.deleteWordBookmark();
                        cuttingWordDocument.convertToHtml(this.root);
                        cuttingWordDocument.uploadFile(this.root);
                        this.isFinish = true;
                        this.ActionEventCallBack(actionEventType, this.root);
                        break;
                    default:
                        throw new IllegalArgumentException("不支持的操作：" + this.PARAMS.action);
                }
            }
            catch (Exception ex)
            {
                // Every failure ends up here, including a bad action name or a missing question,
                // and the page gets Exception_Event_Notify with only the message.
                logger.Info(ex);
                this.ActionEventCallBack(ActionEventType.Exception_Event_Notify, ex.Message);
            }
        }

        /// <summary>
        /// 按页面传来的试题树重新生成书签和标记
        /// </summary>
        private void DrawTreeEvent(object sender, JSExtInvokeArgs _event)
        {
            try
            {
                PaperQuestionVO paperQuestionVO = (PaperQuestionVO)_event;
                // drawTree rebuilds the marks from the page's tree; nothing is sent back on
                // success, only on error.
                paperQuestionVO.drawTree(this.root, this.document);
            }
            catch (Exception ex)
            {
                logger.Info(ex);
                this.ActionEventCallBack(ActionEventType.Exception_Event_Notify, ex.Message);
            }
        }

        /// <summary>
        /// 选中试题的题干、答案或解析（targetType）；选区含起止标记，由代码选中的不提示
        /// </summary>
        private void HightLightEvent(object sender, JSExtInvokeArgs _event)
        {
            try
            {
                this.PARAMS = (ActionEventVO)_event;
                PaperQuestion question = this.findQuestion();
                // Set before selecting, so it is already true when the selection change caused by
                // this call is raised.
                this.selectionByEvent = true;
                // Any target other than Answer or Explanations selects the stem.
                switch (this.PARAMS.targetType)
                {
                    case TargetType.Answer:
                        question.answer.hightLight();
                        break;
                    case TargetType.Explanations:
                        question.explanations.hightLight();
                        break;
                    default:
                        question.hightLight();
                        break;
                }
            }
            catch (Exception ex)
            {
                logger.Info(ex);
                this.ActionEventCallBack(ActionEventType.Exception_Event_Notify, ex.Message);
            }
        }

        /// <summary>
        /// 结束正在进行的标记，再开始新的标记
        /// </summary>
        private void startStamp(StampOperate stamp, StampType stampType)
        {
            if (this.currentStamp != null)
            {
                // The previous stamp is ended even when it is the same object as stamp, which then
                // starts again.
                this.currentStamp.end();
            }
            stamp.setStampType(stampType);
            stamp.start();
            // If start throws, currentStamp still points at the stamp that was just ended.
            this.currentStamp = stamp;
        }

        private PaperQuestion findQuestion()
        {
            // Searches root and all descendants depth-first; the exception thrown below sends the
            // caller to its catch, which reports the missing id.
            PaperQuestion question = this.root.isCurrentQuestion(this.PARAMS.questionId);
            if (question == null)
            {
                throw new PaperQuestionNoExistException("试题不存在：" + this.PARAMS.questionId);
            }
            return question;
        }

        private void ActionEventCallBack(ActionEventType actionEventType, object _params)
        {
            // The result goes to StampBadgeAction's static callback, which uses the web view set
            // in StaticInit.
            StampBadgeAction.ActionEventCallBack(new ActionEventResult(actionEventType, _params));
        }
    }
}
