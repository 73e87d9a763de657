using System;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Windows.Forms;
using EO.WebBrowser;
using import_questions_c;
using import_questions_c.other;
using import_questions_c.question;
using import_questions_c.util;
using import_questions_c.window_action;
using Newtonsoft.Json.Linq;
using Microsoft.Office.Tools.Word;
using Word = Microsoft.Office.Interop.Word;

namespace Tests.addin
{
    /// <summary>
    /// A paper typed into the Word stand-in, with the add-in's task pane obtained behind its licence:
    /// without its constructor, then its page functions registered and joined to Word as at the start.
    /// </summary>
    class Paper
    {
        public const string Typed = "数学测试卷\r1. 计算 1+1=？\r【答案】2\r【解析】一加一等于二\r" +
            "2. 阅读材料，回答问题。\r（1）第一问\r（2）第二问\r【答案】\r（1）甲\r（2）乙\r【解析】略\r" +
            "3. 写出三个偶数。\r【答案】2，4，6\r";

        public readonly Word.Application application = new Word.Application();
        public readonly Document document;
        public readonly OpertionControl pane;

        public Paper()
        {
            // What the launcher sends: the folder that holds the stamp backgrounds, the page address.
            UdpClientHelper.udpInfoVO = new UdpInfoVO { currentDirectory = AppDomain.CurrentDomain.BaseDirectory, tkVstoDomain = "http://127.0.0.1:8080" };
            // No Win32 hooks here: the hook procedure is made, then installing it fails.
            try { WindowsHooks_Custom.SetWindowsHooks(); } catch (EntryPointNotFoundException) { }
            application.Documents.Add().Content.Text = Typed;
            document = new ApplicationFactory().GetVstoObject(application.ActiveDocument);
            pane = (OpertionControl)FormatterServices.GetUninitializedObject(typeof(OpertionControl));
            pane.webView1 = new WebView();
            typeof(OpertionControl).GetMethod("StaticInit", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(pane, null);
            pane.Init(application, document);
            pane.PARAMS = new ActionEventVO();
        }

        public PaperQuestion root
        {
            get { return pane.root; }
        }

        /// <summary>The page calls the pane's ActionEvent with an ActionEventVO.</summary>
        public void Page(string action, string questionId = null)
        {
            pane.webView1.CallPageFunction("ActionEvent", Newtonsoft.Json.JsonConvert.SerializeObject(new { action, questionId }));
        }

        public int At(string text)
        {
            return document.Content.Text.IndexOf(text);
        }

        /// <summary>A left click at the position: the mouse hook sees the button, then Word moves the caret.</summary>
        public void Click(int position)
        {
            var p = System.Runtime.InteropServices.Marshal.AllocHGlobal(64);
            try { WindowsHooks_Custom._mouseProc(0, (IntPtr)SafeNativeMethods.WindowMessages.WM_LBUTTONDOWN, p); }
            catch (EntryPointNotFoundException) { } // the hook chain's next hook is Win32's
            finally { System.Runtime.InteropServices.Marshal.FreeHGlobal(p); }
            document.Range(position, position).Select();
        }

        /// <summary>The text a bookmark covers, stamp pictures left out; null without the bookmark.</summary>
        public string Marked(string prefix, PaperQuestion question)
        {
            return document.Bookmarks.Exists(prefix + question.questionId)
                ? document.Bookmarks.Cast<Word.Bookmark>().Single(b => b.Name == prefix + question.questionId).Range.Text.Replace("/", "")
                : null;
        }

        public string[] Pictures()
        {
            return document.Content.InlineShapes.Cast<Word.InlineShape>().Select(s => s.AlternativeText).ToArray();
        }

        /// <summary>What the add-in sent to its page, as ActionEventResult({type, _params}) calls.</summary>
        public JObject[] Results()
        {
            return pane.webView1.EvaluatedScripts.Where(s => s.StartsWith("ActionEventResult("))
                .Select(s => JObject.Parse(s.Substring(18, s.Length - 20))).ToArray();
        }

        /// <summary>Runs the action, answering every message box it shows; gives the last message.</summary>
        public static string Answering(DialogResult answer, Action action)
        {
            string message = null;
            var timer = new Timer { Interval = 50 };
            timer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f.GetType().Name == "MessageBoxForm").ToArray())
                {
                    message = (string)f.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(f);
                    f.DialogResult = answer;
                }
            };
            timer.Start();
            try { action(); }
            finally { timer.Dispose(); }
            return message;
        }
    }
}
