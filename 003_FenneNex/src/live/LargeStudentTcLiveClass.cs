/*
 * Sizes and places the video areas of a large-class student from the screen work area.
 * preInitPanel computes the side-panel size for a 4:3 picture plus a 30-pixel strip, and a 16:9
 * main grid three quarters of the screen wide. afterInitPanel uses those values to set the margins
 * of the main video, the web area, the close button and VdContent1. Init gives the handles of
 * vdPanel1 and vdPanelMain to liveService.initVideo, so the panels must already exist.
 */
using System;
using System.Windows; 
using System.Windows.Controls; 
using AForge.Controls;
using AForge.Video.DirectShow;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Windows.Interop;
using System.Windows.Threading;
using EO.WebBrowser;

namespace FenneNex.live
{
    class LargeStudentTcLiveClass : LargeStudentDelegateLiveClass
    {
        private LargeStudentLiveClass baseLiveClass;

        public LargeStudentTcLiveClass(LargeStudentLiveClass largeStudentLiveClass) { this.baseLiveClass = largeStudentLiveClass; }

        public override void Init() {
            ValueType[] ptrWindow ={ baseLiveClass.vdPanel1.Handle, baseLiveClass.vdPanelMain.Handle };
            baseLiveClass.liveService.initVideo(1, ptrWindow, new string[0]);
        }


        public override void preInitPanel() {
            //处理上下视频区域
            int vdWidth = (int)(System.Windows.SystemParameters.WorkArea.Width * 0.16);
            // Example with a 1920×1040 work area: vdWidth is 307 and vdHeight is (1040−50)×0.3 =
            // 297.
            int vdHeight = (int)((System.Windows.SystemParameters.WorkArea.Height - 50) * 0.3);

            // 另外 vdwidth-10 是可视区域
            double ratioNum = 4.0 / 3.0;


            int tmpWidth = vdWidth - 10;
            int tmpHeight = vdHeight;
            //说明宽度大，按照高度算
            if ((vdHeight - 30) * ratioNum > vdWidth)
            {
                tmpHeight = (int)(vdWidth / ratioNum) + 30 ;
            }
            //说明高度应该大，按照宽度算 
            if ((vdHeight-30) * ratioNum < vdWidth)
            {
                tmpWidth = (int)((vdHeight-30) * ratioNum);
            } 

            baseLiveClass.vdPanelGridWidth = tmpWidth; 
            baseLiveClass.vdPanelGridHeight = tmpHeight; 

            baseLiveClass.vdPanelWidth = baseLiveClass.vdPanelGridWidth;
            // In the example the grid is 297×260, the video panel 297×230, and the main grid
            // (int)(1920×0.75) = 1440 by (int)(1440×9/16) = 810.
            baseLiveClass.vdPanelHeight = baseLiveClass.vdPanelGridHeight - 30; 

            this.baseLiveClass.mainGridWidth = (int)(System.Windows.SystemParameters.WorkArea.Width * 0.75);
            this.baseLiveClass.mainGridHeight = (int)(this.baseLiveClass.mainGridWidth * (9.0 / 16.0));
        }

        public override void afterInitPanel() {
            //处理上下视频区域
            int vdWidth = (int)(System.Windows.SystemParameters.WorkArea.Width * 0.16);
            int vdHeight = (int)((System.Windows.SystemParameters.WorkArea.Height - 50) * 0.3);


            this.baseLiveClass.parentWindow.vdMainContent.Width = this.baseLiveClass.mainGridWidth;
            this.baseLiveClass.parentWindow.vdMainContent.Height = this.baseLiveClass.mainGridHeight; 
            // Example: titleHeight = (1040−50−810)/2 = 90. leftWidth is half of what the int cast
            // dropped from Width×0.75, so it is 0 for 1920. The margins are then 0, 90, 480, 900.
            double titleHeight = (SystemParameters.WorkArea.Height - 50 - baseLiveClass.mainGridHeight) / 2;
            double leftWidth = (SystemParameters.WorkArea.Width * 0.75 - baseLiveClass.mainGridWidth) / 2;
            this.baseLiveClass.parentWindow.webMainContent.Margin = new Thickness(leftWidth, titleHeight, SystemParameters.WorkArea.Width - (baseLiveClass.mainGridWidth + leftWidth), SystemParameters.WorkArea.Height - 50 - titleHeight);
            this.baseLiveClass.parentWindow.vdMainContent.Margin = new Thickness(leftWidth, titleHeight, SystemParameters.WorkArea.Width - (baseLiveClass.mainGridWidth + leftWidth), SystemParameters.WorkArea.Height - 50 - titleHeight);
            double tmpLdLeft = this.baseLiveClass.parentWindow.vdMainContent.Margin.Left;
            double tmpLdRight = this.baseLiveClass.parentWindow.vdMainContent.Margin.Right;
            double tmpLdTop = this.baseLiveClass.parentWindow.vdMainContent.Margin.Top;
            double tmpLdBottom = this.baseLiveClass.parentWindow.vdMainContent.Margin.Bottom;
            //关闭按钮坐标
            this.baseLiveClass.parentWindow.vdMainContentClose.Margin = new Thickness(SystemParameters.WorkArea.Width - tmpLdRight + 3.0, titleHeight, tmpLdRight - 40.0 - 6.0, SystemParameters.WorkArea.Height - 50 - tmpLdTop - 40.0);

            double vdContentLeft = (SystemParameters.WorkArea.Width - vdWidth);
            int pHeight = (vdHeight - baseLiveClass.vdPanelGridHeight) / 2;
            // VdContent1 hugs the right edge. The example gives pHeight (297−260)/2 = 18 by
            // integer division, a right margin of 10 and a bottom of 18 + 693 = 711.
            this.baseLiveClass.parentWindow.VdContent1.Margin = new Thickness(vdContentLeft, pHeight, vdWidth - baseLiveClass.vdPanelGridWidth, pHeight + (int)((SystemParameters.WorkArea.Height - 50) * 0.7));
        }

    }
}
