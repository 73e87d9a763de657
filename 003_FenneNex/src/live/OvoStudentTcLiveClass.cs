/*
 * Lays out the one-to-one student screen: a left column of four stacked camera slots and a centred
 * main area. Init gives the live service three native handles and passes the web view to the
 * lesson-summary service. preInitPanel stores slot and main-grid sizes on the OvoStudentLiveClass
 * given to the constructor. afterInitPanel builds the two auxiliary-camera panels, registers them
 * under user-id keys and sets margins from those stored sizes, so it must run after preInitPanel,
 * and every method needs the one-argument constructor.
 */
using ManageILiveSdk;
using System;
using System.Collections.Concurrent;
using System.Drawing;
using System.Windows;
using System.Windows.Forms;

/// <summary>
///  OvoStudentTcLiveClass 此处无需修改，老师音视频画面显示服务
/// </summary>
namespace FenneNex.live
{
    public class OvoStudentTcLiveClass : OvoStudentDelegateLiveClass
    {
        private OvoStudentLiveClass baseLiveClass;

        public OvoStudentTcLiveClass(OvoStudentLiveClass baseLiveClass)
        {
            this.baseLiveClass = baseLiveClass;
        }

        public OvoStudentTcLiveClass()
        {
        }

        public override void Init()
        {
            // The handle order is vdPanel2, main, vdPanel1, the reverse of the teacher layout,
            // which passes vdPanel1 first.
            baseLiveClass.liveService.initVideo(1, new IntPtr[] { baseLiveClass.vdPanel2.Handle, baseLiveClass.vdPanelMain.Handle, baseLiveClass.vdPanel1.Handle });
            baseLiveClass.lessonSummaryService.setLessonSummaryWebView(baseLiveClass.baseWebControl.WebView);
        }

        //此处无需修改
        public override void preInitPanel()
        {
            int currentWidth = (int)(SystemParameters.WorkArea.Width * 0.16); //右侧摄像头区域初始宽度
            // This is a quarter of the height below the top bar less 50, one share for each of the
            // four stacked slots.
            int currentHeight = (int)((SystemParameters.WorkArea.Height - LiveClass.TOP_HEIGTH - 50) * 0.25); //右侧摄像头区域初始高度
            double vdRatio = (double)4 / (double)3; //4/3比例计算
            int defindVdWidth = currentWidth;  //4/3比例计算
            int defindVdHeight = currentHeight;  //4/3比例计算
            // Example at 1920 wide: currentWidth is 307; a tall slot clamps to 230 plus the
            // header, then 230×4/3=306.67<307 sets the width to 306. A short slot with a 200-px
            // video area skips this branch and gets width 266.
            if ((defindVdHeight - LiveClass.VD_PANEL_HEAD_HEIGHT) * vdRatio > currentWidth)
            {  //如果按区域高度计算的宽度大于区域的宽度则按比例减小高度直到满足，反之不变
                defindVdHeight = (int)((currentWidth) / vdRatio) + LiveClass.VD_PANEL_HEAD_HEIGHT;
            }
            if ((defindVdHeight - LiveClass.VD_PANEL_HEAD_HEIGHT) * vdRatio < currentWidth)
            {  //如果按区域高度计算的宽度小于区域的宽度则按比例减小宽度
                defindVdWidth = (int)((defindVdHeight - LiveClass.VD_PANEL_HEAD_HEIGHT) * vdRatio);
            }
            baseLiveClass.vdPanelGridWidth = defindVdWidth;
            baseLiveClass.vdPanelGridHeight = defindVdHeight;
            baseLiveClass.vdPanelWidth = baseLiveClass.vdPanelGridWidth;
            baseLiveClass.vdPanelHeight = baseLiveClass.vdPanelGridHeight - LiveClass.VD_PANEL_HEAD_HEIGHT;

            // 1920 wide gives 1056×792 at 4:3.
            baseLiveClass.mainGridWidth = (int)(SystemParameters.WorkArea.Width * 0.55);  //mainGrid显示区域宽为屏幕宽度的55%
            baseLiveClass.mainGridHeight = (int)(baseLiveClass.mainGridWidth * 0.75);
        }
        //此处无需修改
        public override void afterInitPanel()
        {
            //添加是否成功初始化老师辅助小视频
            var vdPanel1 = baseLiveClass.vdPanelControl.initVdPanel(0);
            vdPanel1.Tag = "localSmallVideoPlayer";
            vdPanel1.Controls.Add(baseLiveClass.localSmallVideoPlayer);
            VdPanelContainer panelContainer1 = VdPanelContainer.initContainerPanel(baseLiveClass, vdPanel1, "辅助摄像", 2, "", true, false, false);
            baseLiveClass.vdPanelControl.addPanelToContont(panelContainer1, baseLiveClass.parentWindow.VdContent4);
            #region 初始化接收端辅助小视频
            var vdPanel2 = baseLiveClass.vdPanelControl.initVdPanel(0);
                vdPanel2.Tag = "ovoRemotePictureBox";
                baseLiveClass.ovoRemotePictureBox = new PictureBox();
                // The hover and double-click handlers are attached only for the otoTeacher role;
                // otherwise the box only displays frames.
                if (baseLiveClass.roleType == RoleType.otoTeacher)
                {
                    baseLiveClass.ovoRemotePictureBox.MouseDoubleClick += baseLiveClass.vdSwitchService.ovoRemotePictureBox_MouseDoubleClick;
                    baseLiveClass.ovoRemotePictureBox.MouseEnter += baseLiveClass.vdPanelControl.ovoRemotePictureBox_MouseEnter;
                    baseLiveClass.ovoRemotePictureBox.MouseLeave += baseLiveClass.vdPanelControl.ovoRemotePictureBox_MouseLeave;
                }
                baseLiveClass.ovoRemotePictureBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
                baseLiveClass.ovoRemotePictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
                baseLiveClass.ovoRemotePictureBox.BackColor = System.Drawing.Color.FromArgb(0, 0, 0);
                baseLiveClass.ovoRemotePictureBox.Location = new System.Drawing.Point(0, 0);
                baseLiveClass.ovoRemotePictureBox.Size = new System.Drawing.Size(baseLiveClass.vdPanelWidth, baseLiveClass.vdPanelHeight);
                //PictureBox.SizeMode.Size依然是100%的显示大小，但是会缩放显示大小（Graphics代码）,所过需要重新计算比率
                baseLiveClass.ovoRemotePictureBox.Size = new System.Drawing.Size((int)(baseLiveClass.ovoRemotePictureBox.Size.Width / LiveClass.WidthRatio), (int)(baseLiveClass.ovoRemotePictureBox.Size.Height / LiveClass.HeightRatio));
                vdPanel2.Controls.Add(baseLiveClass.ovoRemotePictureBox);
                VdPanelContainer panelContainer2 = VdPanelContainer.initContainerPanel(baseLiveClass, vdPanel2, "教师辅助摄像头", 4, "", true, false, false);
                baseLiveClass.vdPanelControl.addPanelToContont(panelContainer2, baseLiveClass.parentWindow.VdContent2);
                // Each panel is registered in both directions, so code can go from key to panel
                // and back. On this side the remote box is teacher_auxVd and the local player is
                // student_auxVd, the mirror of the teacher layout.
                baseLiveClass.panelUserIdDic.Add("teacher_auxVd", vdPanel2);
                baseLiveClass.userIdpanelDic.Add(vdPanel2, "teacher_auxVd");
            #endregion
            #region 初始化不是co-Host的视频列表小窗
            baseLiveClass.panelUserIdDic.Add("student_auxVd", vdPanel1);
            baseLiveClass.userIdpanelDic.Add(vdPanel1, "student_auxVd");
            // Containers use the same keys as their panels, so one key finds both the panel and
            // its frame.
            baseLiveClass.vdPanelContainerUserIdDic.Add("teacher_auxVd", panelContainer2);
            baseLiveClass.vdPanelContainerUserIdDic.Add("student_auxVd", panelContainer1);
            #endregion
            #region 在显示控件初始化后设置各子控件位置和大小
            //根据重新计算的区域大小重新调整显示画面控件在各显示区的宽高和外边距
            int minMargin = (int)((SystemParameters.WorkArea.Height - LiveClass.TOP_HEIGTH - baseLiveClass.vdPanelGridHeight * 4) / 5);	//画面距离上下左右的距离
            int currentHeight = baseLiveClass.vdPanelGridHeight + minMargin;	//当前视频区域实际高度
            double currentWidth = SystemParameters.WorkArea.Width - (baseLiveClass.vdPanelGridWidth + minMargin);	//当前视频区域实际宽度
            // The right margin pins each slot to a left column gridWidth wide after a minMargin
            // gap; smallTop, smallLeft and smallBottom all equal minMargin.
            var smallRight = currentWidth;
            var smallTop = minMargin;
            var smallLeft = minMargin;
            var smallBottom = minMargin;
            // Slot i gets a top margin of gap + i×pitch and a bottom margin of (3-i)×pitch + gap;
            // in the example the tops fall at 16, 262, 508 and 754.
            baseLiveClass.parentWindow.VdContent1.Margin = new Thickness(smallLeft, smallBottom, smallRight, currentHeight * 3 + smallTop);
            baseLiveClass.parentWindow.VdContent2.Margin = new Thickness(smallLeft, smallBottom + currentHeight, smallRight, currentHeight * 2 + smallTop);
            baseLiveClass.parentWindow.VdContent3.Margin = new Thickness(smallLeft, smallBottom + currentHeight * 2, smallRight, currentHeight + smallTop);
            baseLiveClass.parentWindow.VdContent4.Margin = new Thickness(smallLeft, smallBottom + currentHeight * 3, smallRight, smallTop);
            // Centres the main grid: 1920 wide gives 960-528=432. Web and video content share
            // these margins and overlap.
            var mainLeft = (int)((SystemParameters.WorkArea.Width / 2) - (baseLiveClass.mainGridWidth / 2));
            var mainTop = (int)(((SystemParameters.WorkArea.Height - LiveClass.TOP_HEIGTH) / 2) - (baseLiveClass.mainGridHeight / 2));
            baseLiveClass.parentWindow.vdMainContent.Margin = new Thickness(mainLeft, mainTop, mainLeft, mainTop);
            baseLiveClass.parentWindow.webMainContent.Margin = new Thickness(mainLeft, mainTop, mainLeft, mainTop);
            // The close button starts at the grid's right edge, work-area width minus mainLeft.
            // Its right and bottom margins leave a 50-px square if the parent spans the area below
            // the top bar.
            baseLiveClass.parentWindow.vdMainContentClose.Margin = new Thickness(SystemParameters.WorkArea.Width - mainLeft, mainTop, mainLeft - 50, SystemParameters.WorkArea.Height - LiveClass.TOP_HEIGTH - mainTop - 50);
            #endregion
        }
        //此处无需修改
        public override void InitWebJs()
        {
            baseLiveClass.ovoAuxSmallVdService.initWebJs();
        }
    }
}
