/*
 * Lays out the one-to-one teacher screen with the same four-slot left column as the student
 * layout, but with the auxiliary panels swapped and the main area nudged left. Init passes the
 * live service vdPanel1, the main panel and vdPanel2, in that order. preInitPanel stores slot and
 * main-grid sizes on the OvoTeacherLiveClass given to the constructor. afterInitPanel reads those
 * sizes to fit the remote picture box and set every margin, so it must run second.
 */
using ManageILiveSdk;
using System;
using System.Collections.Concurrent;
using System.Drawing;
using System.Windows;
using System.Windows.Forms;

/// <summary>
/// OvoTeacherTcLiveClass 此处无需修改，老师音视频画面显示服务
/// </summary>
namespace FenneNex.live
{
    public class OvoTeacherTcLiveClass : OvoTeacherDelegateLiveClass
    {
        private OvoTeacherLiveClass baseLiveClass;

        public OvoTeacherTcLiveClass(OvoTeacherLiveClass baseLiveClass)
        {
            this.baseLiveClass = baseLiveClass;
        }

        public OvoTeacherTcLiveClass()
        {
        }

        public override void Init()
        {
            //初始化摄像头 设置显示画面句柄信息
            baseLiveClass.liveService.initVideo(0, new IntPtr[] { baseLiveClass.vdPanel1.Handle, baseLiveClass.vdPanelMain.Handle, baseLiveClass.vdPanel2.Handle });
        }

        //此处无需修改
        public override void preInitPanel()
        {
            int currentWidth = (int)(SystemParameters.WorkArea.Width * 0.16); //右侧摄像头区域初始宽度
            // Each of the four stacked slots gets a quarter of the height below the top bar, after
            // a further 50 px.
            int currentHeight = (int)((SystemParameters.WorkArea.Height - LiveClass.TOP_HEIGTH - 50) * 0.25); //右侧摄像头区域初始高度
            double vdRatio = (double)4 / (double)3; //4/3比例计算
            int defindVdWidth = currentWidth;  //4/3比例计算
            int defindVdHeight = currentHeight;  //4/3比例计算
            // This is the same clamp as the student layout: at 1920 wide a tall slot becomes 306
            // wide and 230 plus the header high, while a 150-px video area keeps its height and
            // gets width 200.
            if ((defindVdHeight - LiveClass.VD_PANEL_HEAD_HEIGHT) * vdRatio > currentWidth)
            {  //如果按区域高度计算的宽度大于区域的宽度则按比例减小高度直到满足，反之不变
                defindVdHeight = (int)((currentWidth) / vdRatio) + LiveClass.VD_PANEL_HEAD_HEIGHT;
            }
            if ((defindVdHeight - LiveClass.VD_PANEL_HEAD_HEIGHT) * vdRatio < currentWidth)
            {  //如果按区域高度计算的宽度小于区域的宽度则按比例减小宽度
                defindVdWidth = (int)((defindVdHeight - LiveClass.VD_PANEL_HEAD_HEIGHT) * vdRatio);
            }

            //重写该方法设置大窗口宽高，基类中是以sidePanel的宽显计算的
            baseLiveClass.vdPanelGridWidth = defindVdWidth;
            baseLiveClass.vdPanelGridHeight = defindVdHeight;
            baseLiveClass.vdPanelWidth = baseLiveClass.vdPanelGridWidth;
            baseLiveClass.vdPanelHeight = baseLiveClass.vdPanelGridHeight - LiveClass.VD_PANEL_HEAD_HEIGHT;

            // 1920 wide gives 1056×792.
            baseLiveClass.mainGridWidth = (int)(SystemParameters.WorkArea.Width * 0.55);  //mainGrid显示区域宽为屏幕宽度的55%
            baseLiveClass.mainGridHeight = (int)(baseLiveClass.mainGridWidth * 0.75);
        }
        //此处无需修改
        public override void afterInitPanel()
        {
            //添加是否成功初始化老师辅助小视频
            var vdPanel1 = baseLiveClass.vdPanelControl.initVdPanel(1);
            vdPanel1.Tag = "localSmallVideoPlayer";
            vdPanel1.Controls.Add(baseLiveClass.localSmallVideoPlayer);
            VdPanelContainer panelContainer1 = VdPanelContainer.initContainerPanel(baseLiveClass, vdPanel1, "教师辅助", 2, "", true, false, false);
            baseLiveClass.vdPanelControl.addPanelToContont(panelContainer1, baseLiveClass.parentWindow.VdContent2);
            #region 初始化接收端辅助小视频
            //教室学生辅助视频控件初始化
            baseLiveClass.ovoRemotePictureBox = new System.Windows.Forms.PictureBox();
            if (baseLiveClass.roleType == RoleType.otoTeacher)
            {
                //辅助摄像双击切换
                baseLiveClass.ovoRemotePictureBox.MouseDoubleClick += baseLiveClass.vdSwitchService.ovoRemotePictureBox_MouseDoubleClick;
                //鼠标悬停大窗
                baseLiveClass.ovoRemotePictureBox.MouseEnter += baseLiveClass.vdPanelControl.ovoRemotePictureBox_MouseEnter;
                //鼠标离开，恢复
                baseLiveClass.ovoRemotePictureBox.MouseLeave += baseLiveClass.vdPanelControl.ovoRemotePictureBox_MouseLeave;
            }
            baseLiveClass.ovoRemotePictureBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            baseLiveClass.ovoRemotePictureBox.SizeMode = System.Windows.Forms.PictureBoxSizeMode.Zoom;
            baseLiveClass.ovoRemotePictureBox.BackColor = System.Drawing.Color.FromArgb(0, 0, 0);
            baseLiveClass.ovoRemotePictureBox.Location = new System.Drawing.Point(0, 0);
            baseLiveClass.ovoRemotePictureBox.Size = new System.Drawing.Size(baseLiveClass.vdPanelWidth, baseLiveClass.vdPanelHeight);
            // The box is sized to the panel's video area and then divided by the width and height
            // ratios; a 306×230 panel with ratios of 1.5 gives 204×153.
            baseLiveClass.ovoRemotePictureBox.Size = new System.Drawing.Size((int)(baseLiveClass.ovoRemotePictureBox.Size.Width / LiveClass.WidthRatio), (int)(baseLiveClass.ovoRemotePictureBox.Size.Height / LiveClass.HeightRatio));
            var vdPanel2 = baseLiveClass.vdPanelControl.initVdPanel(1);
            vdPanel2.Tag = "ovoRemotePictureBox";
            vdPanel2.Controls.Add(baseLiveClass.ovoRemotePictureBox);
            VdPanelContainer panelContainer2 = VdPanelContainer.initContainerPanel(baseLiveClass, vdPanel2, "学生辅助", 4, "", true, false, false);
            baseLiveClass.vdPanelControl.addPanelToContont(panelContainer2, baseLiveClass.parentWindow.VdContent4);
            #endregion
            #region 初始化不是co-Host的视频列表小窗
            // The keys mirror the student layout: here teacher_auxVd is the local player and
            // student_auxVd is the remote box, each registered both ways and with its container.
            baseLiveClass.panelUserIdDic.Add("teacher_auxVd", vdPanel1);
            baseLiveClass.userIdpanelDic.Add(vdPanel1, "teacher_auxVd");
            baseLiveClass.panelUserIdDic.Add("student_auxVd", vdPanel2);
            baseLiveClass.userIdpanelDic.Add(vdPanel2, "student_auxVd");
            baseLiveClass.vdPanelContainerUserIdDic.Add("teacher_auxVd", panelContainer1);
            baseLiveClass.vdPanelContainerUserIdDic.Add("student_auxVd", panelContainer2);
            #endregion
            #region 在显示控件初始化后设置各子控件位置和大小
            //根据重新计算的区域大小重新调整显示画面控件在各显示区的宽高和外边距
            int minMargin = (int)((SystemParameters.WorkArea.Height - LiveClass.TOP_HEIGTH - baseLiveClass.vdPanelGridHeight * 4) / 5);	//画面距离上下左右的距离
            int currentHeight = baseLiveClass.vdPanelGridHeight + minMargin;	//当前视频区域实际高度
            double currentWidth = SystemParameters.WorkArea.Width - (baseLiveClass.vdPanelGridWidth + minMargin);	//当前视频区域实际宽度
            var smallRight = currentWidth;
            var smallTop = minMargin;
            var smallLeft = minMargin;
            var smallBottom = minMargin;
            // Slot tops fall at gap + i×pitch, which is 16, 262, 508 and 754 in that example, and
            // the right margin keeps the column gridWidth wide.
            baseLiveClass.parentWindow.VdContent1.Margin = new Thickness(smallLeft, smallBottom, smallRight, currentHeight * 3 + smallTop);
            baseLiveClass.parentWindow.VdContent2.Margin = new Thickness(smallLeft, smallBottom + currentHeight, smallRight, currentHeight * 2 + smallTop);
            baseLiveClass.parentWindow.VdContent3.Margin = new Thickness(smallLeft, smallBottom + currentHeight * 2, smallRight, currentHeight + smallTop);
            baseLiveClass.parentWindow.VdContent4.Margin = new Thickness(smallLeft, smallBottom + currentHeight * 3, smallRight, smallTop);
            var mainLeft = (int)((SystemParameters.WorkArea.Width / 2) - (baseLiveClass.mainGridWidth / 2));
            var mainTop = (int)(((SystemParameters.WorkArea.Height - LiveClass.TOP_HEIGTH) / 2) - (baseLiveClass.mainGridHeight / 2));
            // The shift is one twentieth of the main width: 1056 gives 52, so the margins become
            // 380 left and 484 right, keeping the width and moving the area left.
            int left = baseLiveClass.mainGridWidth / 20;
            baseLiveClass.parentWindow.vdMainContent.Margin = new Thickness(mainLeft - left, mainTop, mainLeft + left, mainTop);
            baseLiveClass.parentWindow.webMainContent.Margin = new Thickness(mainLeft - left, mainTop, mainLeft + left, mainTop);
            // The close button sits 3 px to the right of the shifted grid's right edge and is
            // aligned with its top.
            baseLiveClass.parentWindow.vdMainContentClose.Margin = new Thickness(SystemParameters.WorkArea.Width - (mainLeft + left) + 3, mainTop, (mainLeft + left) - 6, SystemParameters.WorkArea.Height - LiveClass.TOP_HEIGTH - (mainTop + 40));
            #endregion
        }
    }
}
