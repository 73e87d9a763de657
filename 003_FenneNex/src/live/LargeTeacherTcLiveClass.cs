/*
 * Lays out the large-class teacher screen: one camera slot in a right-hand strip, a main area for
 * video or web content, and a floating microphone window. All sizes and controls live on the
 * LargeTeacherLiveClass given to the constructor. preInitPanel writes slot and main-grid sizes
 * into its fields, afterInitPanel reads them to set margins on the parent window's controls, and
 * Init hands the slot's window handle to the live service. So preInitPanel must run before
 * afterInitPanel, and every override needs the one-argument constructor, because the parameterless
 * one leaves baseLiveClass null.
 */
using ManageILiveSdk;
using System;
using System.Collections.Concurrent;
using System.Windows;
using System.Windows.Forms;

namespace FenneNex.live
{
    /// <summary>
    ///   LargeTeacherTcLiveClass 此处无需修改，老师音视频画面显示服务
    /// </summary>
    public class LargeTeacherTcLiveClass : LargeTeacherDelegateLiveClass
    {
        private LargeTeacherLiveClass baseLiveClass;
        public LargeTeacherTcLiveClass(LargeTeacherLiveClass baseLiveClass)
        {
            this.baseLiveClass = baseLiveClass;
        }

        public LargeTeacherTcLiveClass()
        {
        }

        public override void Init()
        {
            //初始化摄像头 设置显示画面句柄信息
            baseLiveClass.liveService.initVideo(0, new IntPtr[] { baseLiveClass.vdPanel1.Handle });
        }

        //此处无需修改
        public override void preInitPanel()
        {
            int currentWidth = (int)(SystemParameters.WorkArea.Width * 0.16); //右侧摄像头区域初始宽度
            int currentHeight = (int)((SystemParameters.WorkArea.Height - LiveClass.TOP_HEIGTH) * 0.3); //右侧摄像头区域初始高度
            double vdRatio = (double)4 / (double)3; //4/3比例计算
            int defindVdWidth = currentWidth - LiveClass.VD_PANEL_SPACE;  //4/3比例计算
            int defindVdHeight = currentHeight;  //4/3比例计算
            // Example with a 1920-wide work area: currentWidth is 307, and if the video part of
            // the height times 4/3 exceeds 307, the height drops to 230 plus the header
            // (307/(4/3)=230.25, truncated).
            if ((defindVdHeight - LiveClass.VD_PANEL_HEAD_HEIGHT) * vdRatio > currentWidth)
            {  //如果按区域高度计算的宽度大于区域的宽度则按比例减小高度直到满足，反之不变
                defindVdHeight = (int)((currentWidth) / vdRatio) + LiveClass.VD_PANEL_HEAD_HEIGHT;
            }
            // This test runs after the first branch, so both can fire: in the example
            // 230×4/3=306.67<307, so the width becomes 306 and the VD_PANEL_SPACE subtraction
            // above is discarded; that subtraction survives only when this test is false.
            if ((defindVdHeight - LiveClass.VD_PANEL_HEAD_HEIGHT) * vdRatio < currentWidth)
            {  //如果按区域高度计算的宽度小于区域的宽度则按比例减小宽度
                defindVdWidth = (int)((defindVdHeight - LiveClass.VD_PANEL_HEAD_HEIGHT) * vdRatio);
            }

            // Grid sizes include the header strip, panel sizes are the video area below it, and
            // the big panel gets the same size as the small one.
            baseLiveClass.vdPanelGridWidth = defindVdWidth;
            baseLiveClass.vdPanelGridHeight = defindVdHeight;
            baseLiveClass.vdPanelWidth = baseLiveClass.vdPanelGridWidth;
            baseLiveClass.vdPanelHeight = baseLiveClass.vdPanelGridHeight - LiveClass.VD_PANEL_HEAD_HEIGHT;
            baseLiveClass.vdPanelBigWidth = baseLiveClass.vdPanelWidth;
            baseLiveClass.vdPanelBigHeight = baseLiveClass.vdPanelHeight;

            // The height is 0.75 of the width, a 4:3 area; 1920 wide gives 1152×864.
            baseLiveClass.mainGridWidth = (int)(SystemParameters.WorkArea.Width * 0.6);  //mainGrid显示区域宽为屏幕宽度的60%
            baseLiveClass.mainGridHeight = (int)(baseLiveClass.mainGridWidth * 0.75);
        }

        //此处无需修改
        public override void afterInitPanel()
        {
            //在显示控件初始化后设置各子控件位置和大小
            int sideWidth = (int)(SystemParameters.WorkArea.Width * 0.16);
            int sideOfderWidth = (int)((SystemParameters.WorkArea.Height - LiveClass.TOP_HEIGTH) * 0.3);

            baseLiveClass.mikeWindow = new MikeWindow();
            baseLiveClass.mikeWindow.WindowStartupLocation = WindowStartupLocation.Manual;
            // Showing at -10000,-10000 and hiding at once creates the window without it appearing
            // on the desktop; the real position is set only afterwards.
            baseLiveClass.mikeWindow.Left = -10000;
            baseLiveClass.mikeWindow.Top = -10000;
            baseLiveClass.mikeWindow.Show();
            baseLiveClass.mikeWindow.Hide();
            // These are work-area coordinates: 1920×1040 gives left 1296 and top 1040-580-52=408.
            baseLiveClass.mikeWindow.Left = (SystemParameters.WorkArea.Width) * 0.8 - 240;
            baseLiveClass.mikeWindow.Top = (SystemParameters.WorkArea.Height) - 580 - ((SystemParameters.WorkArea.Height) * 0.05);
            // Offsetting by the bounds of the screen that holds the main window opens the mike
            // window on that monitor; App.Current.MainWindow must already be set.
            var primaryScreen = System.Windows.Forms.Screen.FromHandle(new System.Windows.Interop.WindowInteropHelper(App.Current.MainWindow).Handle);//获取主窗体的屏幕
            baseLiveClass.mikeWindow.Left = baseLiveClass.mikeWindow.Left + primaryScreen.Bounds.Left;
            baseLiveClass.mikeWindow.Top = baseLiveClass.mikeWindow.Top + primaryScreen.Bounds.Top;
            baseLiveClass.mikeWindow.Topmost = true;

            //根据重新计算的区域大小重新调整显示画面控件在各显示区的宽高和外边距
            double defaultX = (SystemParameters.WorkArea.Height - LiveClass.TOP_HEIGTH - baseLiveClass.mainGridHeight) / 2;
            double leftX = defaultX;
            //如果左侧间距超过中间视频区左侧间距，则换左侧间距位中间视频区左侧间距
            if (defaultX + baseLiveClass.mainGridWidth > (int)(SystemParameters.WorkArea.Width * 0.63))
            {
                leftX = SystemParameters.WorkArea.Width * 0.63 - baseLiveClass.mainGridWidth;
            }
            // Web and video content get identical margins, so they cover the same rectangle.
            baseLiveClass.parentWindow.webMainContent.Margin = new Thickness(leftX, defaultX, SystemParameters.WorkArea.Width - (baseLiveClass.mainGridWidth + leftX), SystemParameters.WorkArea.Height - LiveClass.TOP_HEIGTH - defaultX);
            baseLiveClass.parentWindow.vdMainContent.Margin = new Thickness(leftX, defaultX, SystemParameters.WorkArea.Width - (baseLiveClass.mainGridWidth + leftX), SystemParameters.WorkArea.Height - LiveClass.TOP_HEIGTH - defaultX);
            var mainLeft = baseLiveClass.parentWindow.vdMainContent.Margin.Left;
            var mainRight = baseLiveClass.parentWindow.vdMainContent.Margin.Right;
            var mainTop = baseLiveClass.parentWindow.vdMainContent.Margin.Top;
            var mainBottom = baseLiveClass.parentWindow.vdMainContent.Margin.Bottom;
            // The close button starts 3 px to the right of the main grid's right edge and is level
            // with its top.
            baseLiveClass.parentWindow.vdMainContentClose.Margin = new Thickness(SystemParameters.WorkArea.Width - (mainRight) + 3, defaultX, (mainRight) - 40 - 6, SystemParameters.WorkArea.Height - LiveClass.TOP_HEIGTH - (mainTop + 40));
            var smallLeft = SystemParameters.WorkArea.Width - sideWidth;
            // Centres the slot's grid height inside the top 30% band of the strip, the band
            // preInitPanel sized from; the bottom margin adds the remaining 70%.
            var smallTop = (sideOfderWidth - baseLiveClass.vdPanelGridHeight) / 2;
            baseLiveClass.parentWindow.VdContent1.Margin = new Thickness(smallLeft, smallTop, sideWidth - baseLiveClass.vdPanelGridWidth, smallTop + (int)((SystemParameters.WorkArea.Height - LiveClass.TOP_HEIGTH) * (double)0.7));
            #region 初始化是co-host中小窗显示
            //小窗显示本地视频
            baseLiveClass.largeSmallVdPanel = baseLiveClass.vdPanelControl.initVdPanel(1);
            baseLiveClass.largeSmallVdPanel.Name = "largeSmallVdPanel";
            baseLiveClass.largeSmallVdPanel.Size = new System.Drawing.Size(baseLiveClass.vdPanelBigWidth, baseLiveClass.vdPanelBigHeight);
            baseLiveClass.largeSmallVdPanel.Controls.Add(baseLiveClass.localSmallVideoPlayer);
            #endregion
        }
    }
}
