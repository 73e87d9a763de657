/*
 * Starts and stops the add-in. At startup it installs the Windows hooks, starts the UDP receiver,
 * creates the marking pane for the active document, and polls until a UDP reply arrives, then
 * loads the page from the domain that reply names. At shutdown it removes the hooks and stops the
 * UDP receiver.
 */
using System;
using import_questions_c.other;
using import_questions_c.util;
using Word = Microsoft.Office.Interop.Word;

namespace import_questions_c
{
    public partial class ThisAddIn
    {
        private OpertionControl opertionControl;
        private System.Windows.Forms.Timer pageTimer;

        /// <summary>
        /// 鼠标钩子、识别服务（UDP）、试题标记的任务窗格；向导应答后打开任务窗格的页面
        /// </summary>
        private void ThisAddIn_Startup(object sender, System.EventArgs e)
        {
            try
            {
                WindowsHooks_Custom.SetWindowsHooks();
            }
            catch (EntryPointNotFoundException)
            {
                //没有Win32钩子的系统
            }
            UdpClientHelper.initRecv();

            opertionControl = new OpertionControl();
            // Uses the document that is active at startup; GetVstoObject wraps the interop
            // document in the VSTO Document that Init takes.
            opertionControl.Init(this.Application, Globals.Factory.GetVstoObject(this.Application.ActiveDocument));
            this.CustomTaskPanes.Add(opertionControl, "试题标记").Visible = true;

            //向导的应答在UDP线程中收到
            pageTimer = new System.Windows.Forms.Timer();
            pageTimer.Interval = 100;
            // A WinForms timer ticks on the UI thread, so the web view is changed there and not on
            // the UDP thread. The timer stops at the first non-null reply, so the page is loaded
            // once.
            pageTimer.Tick += (source, args) =>
            {
                if (UdpClientHelper.udpInfoVO != null)
                {
                    pageTimer.Stop();
                    opertionControl.webView1.Url = UdpClientHelper.udpInfoVO.tkVstoDomain + "/index.html";
                }
            };
            pageTimer.Start();
        }

        private void ThisAddIn_Shutdown(object sender, System.EventArgs e)
        {
            try
            {
                WindowsHooks_Custom.UnhookWindowsHooks();
            }
            catch (EntryPointNotFoundException)
            {
            }
            UdpClientHelper.distroy();
        }

        #region VSTO 生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要修改
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InternalStartup()
        {
            this.Startup += new System.EventHandler(ThisAddIn_Startup);
            this.Shutdown += new System.EventHandler(ThisAddIn_Shutdown);
        }

        #endregion
    }
}
