/*
 * Lays out and wires the small-teacher classroom screen. preInitPanel sizes a teacher tile, six
 * student tiles and the main area from the desktop work area at a 4:3 aspect. afterInitPanel
 * creates the seven video panels, registers them in the user-id lookups and positions their
 * containers. Init hands the panel handles with matching user ids to the live service, and
 * afterInitWebJs exposes page functions that mute or unmute every student. Order matters: sizes
 * must exist before panels are built, and panels and dictionaries must exist before Init and the
 * page callbacks use them.
 */
using System;
using System.Windows.Forms;

namespace FenneNex.live
{
    public class SmallTeacherTcLiveClass : SmallTeacherDelegateLiveClass
    {
        /// <summary>
        /// Shared class state holding the panels, sizes and lookups; it is null when the
        /// parameterless constructor is used.
        /// </summary>
        private SmallTeacherLiveClass baseLiveClass;

        public SmallTeacherTcLiveClass(SmallTeacherLiveClass baseLiveClass)
        {
            this.baseLiveClass = baseLiveClass;
        }

        public SmallTeacherTcLiveClass()
        {
        }

        public override void Init()
        {
            // The two arrays are paired by position. vdPanel7 and vdPanelMain both show the room
            // teacher, and vdPanel1–vdPanel6 show userIdList[0]–[5]. So userIdList needs at least
            // six entries, and the panels must already exist from afterInitPanel.
            var handles = new System.ValueType[] { baseLiveClass.vdPanel7.Handle, baseLiveClass.vdPanelMain.Handle, baseLiveClass.vdPanel1.Handle, baseLiveClass.vdPanel2.Handle, baseLiveClass.vdPanel3.Handle, baseLiveClass.vdPanel4.Handle, baseLiveClass.vdPanel5.Handle, baseLiveClass.vdPanel6.Handle };
            var userIds = new string[] { baseLiveClass.roomTeacherUserId, baseLiveClass.roomTeacherUserId, baseLiveClass.userIdList[0], baseLiveClass.userIdList[1], baseLiveClass.userIdList[2], baseLiveClass.userIdList[3], baseLiveClass.userIdList[4], baseLiveClass.userIdList[5] };
            baseLiveClass.liveService.initVideo(0, handles, userIds);
        }

        /// <summary>
        /// Sizes the teacher tile to fit a cell 16% of the work-area width by 30% of its height
        /// (less 50), keeping 640:480 after reserving 30 pixels of height for a strip. Example on a
        /// 1920×1040 work area: the cell is 307×297, and (297−30)×4/3 = 356 exceeds 307. So height
        /// = (int)(307/1.333)+30 = 260, width stays 307−10 = 297, and the video panel is 297×230.
        /// </summary>
        void adjustTeacher()
        {
            int grapWidth = (int)(System.Windows.SystemParameters.WorkArea.Width * 0.16);
            int grapHeight = (int)((System.Windows.SystemParameters.WorkArea.Height - 50) * 0.3);

            double scale = (double)640 / (double)480;
            int width = grapWidth - 10;
            int height = grapHeight;
            // If the 4:3 width for the usable height would overflow the cell, the height is
            // reduced instead; otherwise the next check narrows the width.
            if (((grapHeight - 30) * scale) > grapWidth)
            {
                height = (int)(grapWidth / scale) + 30;
            }
            if ((grapHeight - 30) * scale < grapWidth)
            {
                width = (int)((grapHeight - 30) * scale);
            }

            baseLiveClass.vdPanelBigGridWidth = width;
            baseLiveClass.vdPanelBigGridHeight = height;
            baseLiveClass.vdPanelBigWidth = baseLiveClass.vdPanelBigGridWidth;
            baseLiveClass.vdPanelBigHeight = baseLiveClass.vdPanelBigGridHeight - 30;
        }

        /// <summary>
        /// Sizes each student tile to the largest 4:3 box inside a cell 16% of the work-area width
        /// by 16% of its height less 70, with no strip reserved. Example on 1920×1040: the cell is
        /// 307×155, and 155×4/3 = 206 is under 307, so the tile is 206×155.
        /// </summary>
        void adjustNormal()
        {
            int grapWidth = (int)(System.Windows.SystemParameters.WorkArea.Width * 0.16);
            int grapHeight = (int)((System.Windows.SystemParameters.WorkArea.Height - 50 - 20) * 0.16);
            double scale = (double)640 / (double)480;
            int width = grapWidth;
            int height = grapHeight;
            if ((grapHeight) * scale > grapWidth)
            {
                height = (int)(grapWidth / scale);
            }
            if ((grapHeight) * scale < grapWidth)
            {
                width = (int)((grapHeight) * scale);
            }
            baseLiveClass.vdPanelGridWidth = width;
            baseLiveClass.vdPanelGridHeight = height;
            baseLiveClass.vdPanelWidth = baseLiveClass.vdPanelGridWidth;
            baseLiveClass.vdPanelHeight = baseLiveClass.vdPanelGridHeight;
        }

        public override void preInitPanel()
        {
            int grapWidth = (int)(System.Windows.SystemParameters.WorkArea.Width * 0.16);
            int grapHeight = (int)((System.Windows.SystemParameters.WorkArea.Height - 50) * 0.16) - 6;

            // The main area is 55% of the work-area width at 4:3; 1920 wide gives 1056×792. The
            // tile sizes computed next are read later by afterInitPanel and createPictureBox, so
            // they must be set here.
            baseLiveClass.mainGridWidth = (int)(System.Windows.SystemParameters.WorkArea.Width * 0.55);
            baseLiveClass.mainGridHeight = (int)(baseLiveClass.mainGridWidth * 0.75);
            adjustTeacher();
            adjustNormal();
        }

        public override void afterInitPanel()
        {
            int grapWidth = (int)(System.Windows.SystemParameters.WorkArea.Width * 0.16);
            int grapHeight = (int)((System.Windows.SystemParameters.WorkArea.Height - 50) * 0.16) - 6; ;
            // Spreads six student tiles down the work area (height less 50) with seven equal gaps.
            // With 990 available and 155-high tiles, the gap is (990−930)/7 → 8, and each tile
            // starts 163 below the previous one.
            int margin = (int)((System.Windows.SystemParameters.WorkArea.Height - 50 - (baseLiveClass.vdPanelGridHeight * 6)) / 7);
            int distance = baseLiveClass.vdPanelGridHeight + margin;

            int leftMargin = margin;
            int topMargin = margin;
            // The right margin pins the student column to the left edge, leaving exactly the tile
            // width plus the left gap.
            double rightMargin = System.Windows.SystemParameters.WorkArea.Width - (baseLiveClass.vdPanelGridWidth + leftMargin);

            //要计算每个window的位置，因为window默认一出来是作为confez的一部分，所以要retain转换到相应的位置

            int index = 0;
            // Each student block builds a panel, puts a picture box in it, and records the panel
            // in both direction lookups. It then wraps the panel in a floating container titled
            // with the nickname and places it in its VdContent slot. The Dictionary.Add calls
            // throw if a user id or panel is already present, so userIdList must hold distinct
            // ids, each with an entry in nickNameUserDic.
            baseLiveClass.vdPanel1 = baseLiveClass.vdPanelControl.initVdPanel(0);
            baseLiveClass.vdPanel1.Controls.Add(createPictureBox(baseLiveClass.userIdList[index]));
            baseLiveClass.panelUserIdDic.Add(baseLiveClass.userIdList[index], baseLiveClass.vdPanel1);
            baseLiveClass.userIdpanelDic.Add(baseLiveClass.vdPanel1, baseLiveClass.userIdList[index]);
            VdPanelContainer vdPanelContainer1 = VdPanelContainer.initFloatContainerPanel(baseLiveClass, baseLiveClass.vdPanel1, baseLiveClass.nickNameUserDic[baseLiveClass.userIdList[index]], 3, baseLiveClass.userIdList[index]);
            baseLiveClass.vdPanelContainerUserIdDic.Add(baseLiveClass.userIdList[index], vdPanelContainer1);
            baseLiveClass.vdPanelControl.addPanelToContont(vdPanelContainer1, baseLiveClass.parentWindow.VdContent1);//必须放在这个index前面，因为下面算位置只是算个差值。。
            // The top and bottom margins together leave one tile height: for index 0 they are 8
            // and 163×5+8 = 823, and for index 5 they are 823 and 8.
            baseLiveClass.parentWindow.VdContent1.Margin = new System.Windows.Thickness(leftMargin, topMargin + distance * index, rightMargin, distance * (5 - index) + topMargin);
            index++;

            baseLiveClass.vdPanel2 = baseLiveClass.vdPanelControl.initVdPanel(0);
            baseLiveClass.vdPanel2.Controls.Add(createPictureBox(baseLiveClass.userIdList[index]));
            baseLiveClass.panelUserIdDic.Add(baseLiveClass.userIdList[index], baseLiveClass.vdPanel2);
            baseLiveClass.userIdpanelDic.Add(baseLiveClass.vdPanel2, baseLiveClass.userIdList[index]);
            VdPanelContainer vdPanelContainer2 = VdPanelContainer.initFloatContainerPanel(baseLiveClass, baseLiveClass.vdPanel2, baseLiveClass.nickNameUserDic[baseLiveClass.userIdList[index]], 3, baseLiveClass.userIdList[index]);
            baseLiveClass.vdPanelContainerUserIdDic.Add(baseLiveClass.userIdList[index], vdPanelContainer2);
            baseLiveClass.vdPanelControl.addPanelToContont(vdPanelContainer2, baseLiveClass.parentWindow.VdContent2);//必须放在这个index前面，因为下面算位置只是算个差值。。
            baseLiveClass.parentWindow.VdContent2.Margin = new System.Windows.Thickness(leftMargin, topMargin + distance * index, rightMargin, distance * (5 - index) + topMargin);
            index++;

            baseLiveClass.vdPanel3 = baseLiveClass.vdPanelControl.initVdPanel(0);
            baseLiveClass.vdPanel3.Controls.Add(createPictureBox(baseLiveClass.userIdList[index]));
            baseLiveClass.panelUserIdDic.Add(baseLiveClass.userIdList[index], baseLiveClass.vdPanel3);
            baseLiveClass.userIdpanelDic.Add(baseLiveClass.vdPanel3, baseLiveClass.userIdList[index]);
            VdPanelContainer vdPanelContainer3 = VdPanelContainer.initFloatContainerPanel(baseLiveClass, baseLiveClass.vdPanel3, baseLiveClass.nickNameUserDic[baseLiveClass.userIdList[index]], 3, baseLiveClass.userIdList[index]);
            baseLiveClass.vdPanelContainerUserIdDic.Add(baseLiveClass.userIdList[index], vdPanelContainer3);
            baseLiveClass.vdPanelControl.addPanelToContont(vdPanelContainer3, baseLiveClass.parentWindow.VdContent3);//必须放在这个index前面，因为下面算位置只是算个差值。。
            baseLiveClass.parentWindow.VdContent3.Margin = new System.Windows.Thickness(leftMargin, topMargin + distance * index, rightMargin, distance * (5 - index) + topMargin);
            index++;

            baseLiveClass.vdPanel4 = baseLiveClass.vdPanelControl.initVdPanel(0);
            baseLiveClass.vdPanel4.Controls.Add(createPictureBox(baseLiveClass.userIdList[index]));
            baseLiveClass.panelUserIdDic.Add(baseLiveClass.userIdList[index], baseLiveClass.vdPanel4);
            baseLiveClass.userIdpanelDic.Add(baseLiveClass.vdPanel4, baseLiveClass.userIdList[index]);
            VdPanelContainer vdPanelContainer4 = VdPanelContainer.initFloatContainerPanel(baseLiveClass, baseLiveClass.vdPanel4, baseLiveClass.nickNameUserDic[baseLiveClass.userIdList[index]], 3, baseLiveClass.userIdList[index]);
            baseLiveClass.vdPanelContainerUserIdDic.Add(baseLiveClass.userIdList[index], vdPanelContainer4);
            baseLiveClass.vdPanelControl.addPanelToContont(vdPanelContainer4, baseLiveClass.parentWindow.VdContent4);//必须放在这个index前面，因为下面算位置只是算个差值。。
            baseLiveClass.parentWindow.VdContent4.Margin = new System.Windows.Thickness(leftMargin, topMargin + distance * index, rightMargin, distance * (5 - index) + topMargin);
            index++;

            baseLiveClass.vdPanel5 = baseLiveClass.vdPanelControl.initVdPanel(0);
            baseLiveClass.vdPanel5.Controls.Add(createPictureBox(baseLiveClass.userIdList[index]));
            baseLiveClass.panelUserIdDic.Add(baseLiveClass.userIdList[index], baseLiveClass.vdPanel5);
            baseLiveClass.userIdpanelDic.Add(baseLiveClass.vdPanel5, baseLiveClass.userIdList[index]);
            VdPanelContainer vdPanelContainer5 = VdPanelContainer.initFloatContainerPanel(baseLiveClass, baseLiveClass.vdPanel5, baseLiveClass.nickNameUserDic[baseLiveClass.userIdList[index]], 3, baseLiveClass.userIdList[index]);
            baseLiveClass.vdPanelContainerUserIdDic.Add(baseLiveClass.userIdList[index], vdPanelContainer5);
            baseLiveClass.vdPanelControl.addPanelToContont(vdPanelContainer5, baseLiveClass.parentWindow.VdContent5);//必须放在这个index前面，因为下面算位置只是算个差值。。
            baseLiveClass.parentWindow.VdContent5.Margin = new System.Windows.Thickness(leftMargin, topMargin + distance * index, rightMargin, distance * (5 - index) + topMargin);
            index++;


            baseLiveClass.vdPanel6 = baseLiveClass.vdPanelControl.initVdPanel(0);
            baseLiveClass.vdPanel6.Controls.Add(createPictureBox(baseLiveClass.userIdList[index]));
            baseLiveClass.panelUserIdDic.Add(baseLiveClass.userIdList[index], baseLiveClass.vdPanel6);
            baseLiveClass.userIdpanelDic.Add(baseLiveClass.vdPanel6, baseLiveClass.userIdList[index]);
            VdPanelContainer vdPanelContainer6 = VdPanelContainer.initFloatContainerPanel(baseLiveClass, baseLiveClass.vdPanel6, baseLiveClass.nickNameUserDic[baseLiveClass.userIdList[index]], 3, baseLiveClass.userIdList[index]);
            baseLiveClass.vdPanelContainerUserIdDic.Add(baseLiveClass.userIdList[index], vdPanelContainer6);
            baseLiveClass.vdPanelControl.addPanelToContont(vdPanelContainer6, baseLiveClass.parentWindow.VdContent6);//必须放在这个index前面，因为下面算位置只是算个差值。。
            // index is left at 5 here; the teacher panel below is keyed by roomTeacherUserId
            // instead.
            baseLiveClass.parentWindow.VdContent6.Margin = new System.Windows.Thickness(leftMargin, topMargin + distance * index, rightMargin, distance * (5 - index) + topMargin);

            baseLiveClass.vdPanel7 = baseLiveClass.vdPanelControl.initVdPanel(0);
            baseLiveClass.vdPanel7.Size = new System.Drawing.Size(baseLiveClass.vdPanelBigWidth, baseLiveClass.vdPanelBigHeight);
            // The teacher panel is first set to the big tile size, then divided by the LiveClass
            // width and height ratios, as createPictureBox does for student tiles.
            baseLiveClass.vdPanel7.Size = new System.Drawing.Size((int)(baseLiveClass.vdPanel7.Size.Width / LiveClass.WidthRatio), (int)(baseLiveClass.vdPanel7.Size.Height / LiveClass.HeightRatio));
            baseLiveClass.panelUserIdDic.Add(baseLiveClass.roomTeacherUserId, baseLiveClass.vdPanel7);
            baseLiveClass.userIdpanelDic.Add(baseLiveClass.vdPanel7, baseLiveClass.roomTeacherUserId);
            // The teacher gets a container from initContainerPanel rather than the floating one
            // used for students.
            var vdParentPanel7 = VdPanelContainer.initContainerPanel(baseLiveClass, baseLiveClass.vdPanel7, baseLiveClass.roomTeacherNickName, 1, baseLiveClass.roomTeacherUserId, false, true, false);
            baseLiveClass.vdPanelContainerUserIdDic.Add(baseLiveClass.roomTeacherUserId, vdParentPanel7);
            baseLiveClass.vdPanelControl.addPanelToContont(vdParentPanel7, baseLiveClass.parentWindow.VdContent7);
            baseLiveClass.parentWindow.VdContent7.Width = baseLiveClass.vdPanelBigGridWidth;
            baseLiveClass.parentWindow.VdContent7.Height = baseLiveClass.vdPanelBigGridHeight;
            // The teacher slot is pinned to the right edge: its left margin leaves one cell width
            // (16% of the work area), and its right margin is that cell width minus the student
            // tile width, so the horizontal margins leave a span of the student tile width.
            double leftRightMargin = System.Windows.SystemParameters.WorkArea.Width - (grapWidth);
            double topBottomMargin = (grapHeight - baseLiveClass.vdPanelGridHeight) / 2;
            // The bottom margin adds 70% of the usable height, confining the slot to the top part
            // of the screen.
            baseLiveClass.parentWindow.VdContent7.Margin = new System.Windows.Thickness(leftRightMargin, topBottomMargin, grapWidth - baseLiveClass.vdPanelGridWidth, topBottomMargin + (int)((System.Windows.SystemParameters.WorkArea.Height - 50) * 0.7));


            // Centres the main area and then shifts it left by dis, 5% of the width. On 1920×1040
            // with a 1056×792 area, left 432 and top 99 become margins of 336 on the left and 528
            // on the right.
            int mainLeftMargin = (int)(System.Windows.SystemParameters.WorkArea.Width / 2 - baseLiveClass.mainGridWidth / 2);
            int mainTopMargin = (int)((System.Windows.SystemParameters.WorkArea.Height - 50) / 2 - (baseLiveClass.mainGridHeight) / 2);
            int dis = (int)(System.Windows.SystemParameters.WorkArea.Width * 0.05);
            baseLiveClass.parentWindow.vdMainContent.Margin = new System.Windows.Thickness(mainLeftMargin - dis, mainTopMargin, mainLeftMargin + dis, mainTopMargin);
            baseLiveClass.parentWindow.webMainContent.Margin = new System.Windows.Thickness(mainLeftMargin - dis, mainTopMargin, mainLeftMargin + dis, mainTopMargin);
            // The close button's slot begins 3 pixels past the main area's right edge and is 40
            // pixels tall from the main area's top.
            baseLiveClass.parentWindow.vdMainContentClose.Margin = new System.Windows.Thickness(System.Windows.SystemParameters.WorkArea.Width - (mainLeftMargin + dis) + 3, mainTopMargin, mainLeftMargin + dis - 6, System.Windows.SystemParameters.WorkArea.Height - 50 - (mainTopMargin + 40));

            //创建大小Boader的承载层
            baseLiveClass.largeSmallVdPanel = baseLiveClass.vdPanelControl.initVdPanel(1);
            // The large/small holder is sized to the big video size without the ratio division
            // applied to vdPanel7, and it carries the local small video player.
            baseLiveClass.largeSmallVdPanel.Name = "largeSmallVdPanel";
            baseLiveClass.largeSmallVdPanel.Size = new System.Drawing.Size(baseLiveClass.vdPanelBigWidth, baseLiveClass.vdPanelBigHeight);

            baseLiveClass.largeSmallVdPanel.Controls.Add(baseLiveClass.localSmallVideoPlayer);
        }

        /// <summary>
        /// Builds a black zoom-mode picture box at the student tile size divided by the LiveClass
        /// ratios, and registers it with smallStudentVdService.addTimer under the given user id.
        /// </summary>
        PictureBox createPictureBox(string userId)
        {
            PictureBox pictureBox = new PictureBox();
            pictureBox.BorderStyle = BorderStyle.FixedSingle;
            pictureBox.SizeMode = PictureBoxSizeMode.Zoom;
            pictureBox.BackColor = System.Drawing.Color.FromArgb(0, 0, 0);
            pictureBox.Location = new System.Drawing.Point(0, 0);
            pictureBox.Size = new System.Drawing.Size(baseLiveClass.vdPanelWidth, baseLiveClass.vdPanelHeight);
            pictureBox.Size = new System.Drawing.Size((int)(pictureBox.Size.Width / LiveClass.WidthRatio), (int)(pictureBox.Size.Height / LiveClass.HeightRatio));
            baseLiveClass.smallStudentVdService.addTimer(userId, pictureBox);
            return pictureBox;
        }

        /// <summary>
        /// The page can call closeAllMic and openAllMic, which run each student container's
        /// closeMicBtn_Click or openMicBtn_Click for everyone in userIdList. Both look containers
        /// up by user id, so they rely on afterInitPanel having filled vdPanelContainerUserIdDic;
        /// otherwise the lookup throws KeyNotFoundException.
        /// </summary>
        public override void afterInitWebJs()
        {
            baseLiveClass.smallStudentVdService.initWebJs();
            baseLiveClass.baseWebControl.WebView.RegisterJSExtensionFunction("closeAllMic", new EO.WebBrowser.JSExtInvokeHandler(delegate (object sender, EO.WebBrowser.JSExtInvokeArgs e)
            {
                for (int i = 0; i < baseLiveClass.userIdList.Count; i++)
                {
                    VdPanelContainer vdPanelContainer = baseLiveClass.vdPanelContainerUserIdDic[baseLiveClass.userIdList[i]];
                    vdPanelContainer.closeMicBtn_Click();
                }

            }));

            baseLiveClass.baseWebControl.WebView.RegisterJSExtensionFunction("openAllMic", new EO.WebBrowser.JSExtInvokeHandler(delegate (object sender, EO.WebBrowser.JSExtInvokeArgs e)
            {
                for (int i = 0; i < baseLiveClass.userIdList.Count; i++)
                {
                    VdPanelContainer vdPanelContainer = baseLiveClass.vdPanelContainerUserIdDic[baseLiveClass.userIdList[i]];
                    vdPanelContainer.openMicBtn_Click();
                }

            }));
        }
    }
}
