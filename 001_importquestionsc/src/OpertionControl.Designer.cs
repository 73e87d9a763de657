using System;
using System.Linq;
using EO.WebBrowser.WinForm;
using Microsoft.CSharp;
using Microsoft.Office.Interop.Word;
using Microsoft.Office.Tools.Word;
using import_questions_c.auto_identification;
using import_questions_c.multi_setting_window;
using import_questions_c.question;
using import_questions_c.stamp;
using import_questions_c.util;
using import_questions_c.window_action;
using Newtonsoft.Json.Linq;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Word = Microsoft.Office.Interop.Word;
using System.Text;
using Aspose.Words;
using Aspose.Pdf;
using EO.WebBrowser;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;

namespace import_questions_c
{
    partial class OpertionControl
    {
        public Microsoft.Office.Interop.Word.Application application;
        public Microsoft.Office.Tools.Word.Document document;
        public MultiSettingWindowForm multiSettingWindowForm;
        public PaperQuestion root;
        public ActionEventVO PARAMS;
        public bool isFinish;
        public AutoIdentification autoIdentification;

        public bool selectionByEvent = false;

        public EO.WebBrowser.WinForm.WebControl webControl1;
        public EO.WebBrowser.WebView webView1;

        /// <summary> 
        /// 设计器所需的变量
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public OpertionControl()
        {
            License();
            AsposeLicense();

            InitializeComponent();
            StaticInit();
        }

        private void OpertionControl_Load(object sender, EventArgs e)
        {

        }

        private void ThisDocument_BeforeClose(object sender, System.ComponentModel.CancelEventArgs _event)
        {

            if (this.isFinish)
            {
              
                this.root.deleteBookmark();
                this.root.answer.deleteBookmark();
                this.root.explanations.deleteBookmark();
                this.document.Close(WdSaveOptions.wdPromptToSaveChanges, Missing.Value, Missing.Value);
                if (this.application.Documents.Count==0)//如果当前进程没有任何打开的Word文档，则关闭Word进程
                {
                    this.multiSettingWindowForm.Close();
                    this.application.Quit();
                }

                //关闭识别服务
                UdpClientHelper.distroy();
            }
            else
            {
             
                _event.Cancel = false;

                string title = "消息提示";

                string content = "您正在标记试题，是否关闭Word，确定后，将失去标记的结果";

                var messageBoxButton = MessageBoxButtons.OKCancel;
                var messageBoxIcon = MessageBoxIcon.Exclamation;
                var messageBoxDefaultButton = MessageBoxDefaultButton.Button2;

                var result = MessageBox.Show(content, title, messageBoxButton, messageBoxIcon, messageBoxDefaultButton);

                if (result == DialogResult.OK)
                {
                    _event.Cancel = false;
                    this.root.deleteBookmark();
                    this.root.answer.deleteBookmark();
                    this.root.explanations.deleteBookmark();

                    foreach (InlineShape s in this.document.Content.InlineShapes.Cast<InlineShape>().ToList())
                    {
                        if(s.AlternativeText!=null && Regex.IsMatch(s.AlternativeText,"(stem|answer|explanations)_(start|end)_(\\d+\\.)+png"))
                        {
                            s.Delete();
                        }
                    }

                    this.document.Close(WdSaveOptions.wdPromptToSaveChanges, Missing.Value, Missing.Value);

                    if (this.application.Documents.Count == 0)//如果当前进程没有任何打开的Word文档，则关闭Word进程
                    {
                        this.multiSettingWindowForm.Close();
                        this.application.Quit();
                    }

                    //关闭识别服务
                    UdpClientHelper.distroy();
                }
                else
                {
                    _event.Cancel = true;
                }

            }
           
        }



        private void ThisDocument_SelectionChange(object sender, SelectionEventArgs _event)
        {
            if (selectionByEvent)//防止由代码修改选区触发的选区事件
            {
                selectionByEvent = false;
            }
            else
            {
                bool containsMark = false;
                Selection selection = _event.Selection;

                foreach (InlineShape s in selection.InlineShapes)
                {
                    if (s.AlternativeText != null && Regex.IsMatch(s.AlternativeText, "(stem|answer|explanations)_(start|end)_(\\d+\\.)+png"))
                    {
                        containsMark = true;
                        break;
                    }
                }

                if (containsMark)
                {
                    MessageBox.Show("选中区域包含特殊标记");
                    selection.Collapse(Missing.Value);
                }




            }

        }

        private static void AsposeLicense()
        {
            //Words授权
            string license_xml = "<License>ASPOSE_LICENSE_PLACEHOLDER</License>";

            byte[] byteArray = System.Text.Encoding.Default.GetBytes(license_xml);

            MemoryStream stream = new MemoryStream(byteArray);

            Aspose.Pdf.License license = new Aspose.Pdf.License();
            license.SetLicense(stream);

            stream.Close();

            MemoryStream stream2 = new MemoryStream(byteArray);
            Aspose.Words.License license2 = new Aspose.Words.License();
            license2.SetLicense(stream2);
            stream2.Close();
        }

        private static void License()
        {
            EO.WebBrowser.Runtime.AddLicense("EO_WEBBROWSER_LICENSE_KEY_PLACEHOLDER");
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region VSTO 设计器生成的代码

        /// <summary> 
        /// 设计器支持所需的方法 - 不要修改
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
          
            this.webControl1 = new EO.WebBrowser.WinForm.WebControl();
            this.webView1 = new EO.WebBrowser.WebView();
            this.SuspendLayout();
            // 
            // webControl1
            // 
            this.webControl1.BackColor = System.Drawing.Color.White;
            this.webControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.webControl1.Location = new System.Drawing.Point(0, 0);
            this.webControl1.Name = "webControl1";
            this.webControl1.Size = new System.Drawing.Size(971, 502);
            this.webControl1.TabIndex = 0;
            this.webControl1.Text = "webControl1";
            this.webControl1.WebView = this.webView1;
            // 
            // OpertionControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.webControl1);
            this.Name = "OpertionControl";
            this.Size = new System.Drawing.Size(971, 502);
            this.Load += new System.EventHandler(this.OpertionControl_Load);
            this.ResumeLayout(false);

        }

        #endregion
    }
}
