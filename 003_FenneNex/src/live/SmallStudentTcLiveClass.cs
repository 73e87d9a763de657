/*
 * Lays out and binds the video tiles of a small-class live room for the student and assistant
 * roles. All state lives on the shared SmallStudentLiveClass passed to the constructor.
 * preInitPanel sizes the teacher tile, the peer tiles and the whiteboard from the screen work area
 * and stores the sizes on it. afterInitPanel reads those sizes to build panels 1–7, register them
 * in the id/panel dictionaries and place them in the window. Init then passes the panel handles
 * and a matching user-id array to liveService.initVideo. The calls must run in that order, because
 * each step reads fields or panels that the step before it sets.
 */
using ManageILiveSDK.Mode;
using System;
using System.Collections.Generic;

using System.Drawing;
using EO.WebBrowser.DOM;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows;
using System.Windows.Forms;

using System.Runtime.Serialization.Json;
using EO.WebBrowser;
using System.Windows.Threading;

namespace FenneNex.live
{
    /// <summary>
    /// Role-specific layout used by the delegating live class; every override works only through
    /// baseLiveClass.
    /// </summary>
    public class SmallStudentTcLiveClass : SmallStudentDelegateLiveClass {

        /// <summary>
        /// Holds every panel, size, dictionary and service this class reads or writes. The
        /// parameterless constructor leaves it null, so any override called after it dereferences
        /// null.
        /// </summary>
        private SmallStudentLiveClass baseLiveClass;
         
        public SmallStudentTcLiveClass(SmallStudentLiveClass baseLiveClass) { this.baseLiveClass = baseLiveClass; }

        public SmallStudentTcLiveClass() { }

        /// <summary>
        /// Expects vdPanel1–7 to hold the panels built by afterInitPanel. For a student it also
        /// expects userIdList to be already trimmed of selfUserId.
        /// </summary>
        public override void Init()
        {
            // Slot i pairs with handle i in the array passed to initVideo, so both arrays must
            // keep the same order of eight entries.
            string[] userIds = new string[8];
            // Slots 0 and 1 both carry the teacher id, so the teacher stream targets both vdPanel1
            // and vdPanelMain.
            userIds[0] = baseLiveClass.roomTeacherUserId;
            userIds[1] = baseLiveClass.roomTeacherUserId; //教师视频
            // A student's own tile (vdPanel2) gets an empty id, and peers 0–4 go to panels 3–7.
            // This matches pLeft starting at 0 for vdPanel3 in afterInitPanel. For any other role,
            // slots 2–7 stay null.
            if (baseLiveClass.roleType == RoleType.smallStudent)
            {
                userIds[2] = "";
                userIds[3] = baseLiveClass.userIdList[0];
                userIds[4] = baseLiveClass.userIdList[1];
                userIds[5] = baseLiveClass.userIdList[2];
                userIds[6] = baseLiveClass.userIdList[3];
                userIds[7] = baseLiveClass.userIdList[4];
            }
            // An assistant has no local tile, so six peers fill panels 2–7. userIdList needs at
            // least six entries here.
            if (baseLiveClass.roleType == RoleType.smallAssistant)
            {
                userIds[2] = baseLiveClass.userIdList[0];
                userIds[3] = baseLiveClass.userIdList[1];
                userIds[4] = baseLiveClass.userIdList[2];
                userIds[5] = baseLiveClass.userIdList[3];
                userIds[6] = baseLiveClass.userIdList[4];
                userIds[7] = baseLiveClass.userIdList[5];
            }

            baseLiveClass.liveService.initVideo(VideoQuality.Standard, 
                new IntPtr[]{ baseLiveClass.vdPanel1.Handle , //教师视频panel
                    baseLiveClass.vdPanelMain.Handle , //主屏
                    baseLiveClass.vdPanel2.Handle , //2
                    baseLiveClass.vdPanel3.Handle , //3
                    baseLiveClass.vdPanel4.Handle , //4
                    baseLiveClass.vdPanel5.Handle , //5
                    baseLiveClass.vdPanel6.Handle , //6
                    baseLiveClass.vdPanel7.Handle },
                userIds);

        }

        /// <summary>
        /// Fits a 4:3 video plus a 30 px nickname strip into a box 25% of work-area width by 30% of
        /// (height − 50). Example at 1920×1040: box 480×297; (297−30)×4/3 = 356 &lt; 480, so width
        /// shrinks to 356. Grid is 356×297 and the video 356×267.
        /// </summary>
        private void adjustTeacher()
        {
  

            int vdTotalWidth = (int)(SystemParameters.WorkArea.Width * 0.25); //总宽度
            //总高度,留出高度写昵称
            int vdTotalHeight = (int)((SystemParameters.WorkArea.Height - 50) * 0.3);

            double ratio = 1.333333333; //4/3
            int boardWidth = vdTotalWidth;
            int boardHeight = vdTotalHeight;

            // Width is the limit, so height is derived from it. When both sides already fit
            // exactly at 4:3, neither branch runs and the box is kept.
            if ((vdTotalHeight - 30) * ratio > vdTotalWidth)  //宽度偏小
            { 
                boardHeight = (int)((vdTotalWidth / ratio)+30);
            }
            
            if ((vdTotalHeight - 30) * ratio < vdTotalWidth) //高度偏小
            {
                boardWidth = (int)((vdTotalHeight - 30) * ratio);
            }


            baseLiveClass.vdPanelBigGridWidth = boardWidth;
            baseLiveClass.vdPanelBigGridHeight = boardHeight;

            baseLiveClass.vdPanelBigWidth = baseLiveClass.vdPanelBigGridWidth;
            baseLiveClass.vdPanelBigHeight = baseLiveClass.vdPanelBigGridHeight-30;
        }

        /// <summary>
        /// Same 4:3 fit for the peer tiles in a 16% × 22% box. Example at 1920×1040: box 307×217,
        /// width shrinks to 249.
        /// </summary>
        private void adjustNormal()
        {


            int vdTotalWidth = (int)(SystemParameters.WorkArea.Width * 0.16); //总宽度
            //总高度,留出高度写昵称
            int vdTotalHeight = (int)((SystemParameters.WorkArea.Height - 50) * 0.22);

            double ratio = 1.333333333; // 4/3
            int boardWidth = vdTotalWidth;
            int boardHeight = vdTotalHeight;

             
            if ((vdTotalHeight - 30) * ratio > vdTotalWidth)  //宽度偏小
            {
                boardHeight = (int)((vdTotalWidth / ratio)+30);
            }

            if ((vdTotalHeight - 30) * ratio < vdTotalWidth) //高度偏小
            {
                boardWidth = (int)((vdTotalHeight - 30) * ratio);
            }

            //如果视频占用宽度很少，界面拉伸不开。

            int topHeight = (int)((SystemParameters.WorkArea.Height - 50 -
                (boardHeight * 3 + boardHeight)) / 5);

            // Horizontal slack on each side of the tile; example (307 − 249) / 2 = 29.
            int leftWidth = (vdTotalWidth - boardWidth) / 2;



            // When the vertical gap exceeds twice the side slack, the box width is cut by the gap
            // and the tile is refitted. In the example 24 > 58 is false, so the first fit stands.
            if (topHeight > 2 * leftWidth)
            {
                boardWidth = vdTotalWidth - topHeight;
                // Reset so that the refit starts from the full box height again, not from the
                // earlier result.
                boardHeight = vdTotalHeight;
                vdTotalWidth = vdTotalWidth - topHeight;
                if ((vdTotalHeight - 30) * ratio > vdTotalWidth)  //宽度偏小
                {
                    boardHeight = (int)((vdTotalWidth / ratio)+30);
                }

                if ((vdTotalHeight - 30) * ratio < vdTotalWidth) //高度偏小
                {
                    boardWidth = (int)((vdTotalHeight - 30) * ratio);
                }
            }






            // Both values are read later by afterInitPanel and createPictureBox.
            baseLiveClass.vdPanelGridWidth = boardWidth;
            baseLiveClass.vdPanelGridHeight = boardHeight;

            baseLiveClass.vdPanelWidth = baseLiveClass.vdPanelGridWidth;
            baseLiveClass.vdPanelHeight = baseLiveClass.vdPanelGridHeight-30;

        }

        /// <summary>
        /// adjustTeacher and adjustNormal are independent, but afterInitPanel needs the results of
        /// both.
        /// </summary>
        public override void preInitPanel()
        { 
            adjustTeacher();
            adjustNormal();

            // The whiteboard takes 55% of work-area width at 4:3; at 1920 this is 1056×792.
            baseLiveClass.mainGridWidth = (int)(SystemParameters.WorkArea.Width * 0.55);

            baseLiveClass.mainGridHeight = (int)(baseLiveClass.mainGridWidth * 0.75);
        }

        public override void afterInitPanel() {

            if (baseLiveClass.roleType == RoleType.smallStudent)
            {
                // Removing self makes userIdList hold only peers, so index 0 is the first peer
                // shown in vdPanel3.
                baseLiveClass.userIdList.Remove(baseLiveClass.selfUserId);
            }


            // The gap left after one big row and three small rows, split five ways. Example: (990
            // − (297 + 651)) / 5 = 8.
            int topHeight = (int)((SystemParameters.WorkArea.Height - 50 -
     (baseLiveClass.vdPanelGridHeight * 3 + baseLiveClass.vdPanelBigGridHeight)) / 5); //距离顶部、距离左侧

            //初始化vdPanel1
            baseLiveClass.vdPanel1 = baseLiveClass.vdPanelControl.initVdPanel(0);
            // The second assignment divides by the scale ratios. The nearby Chinese comment ties
            // this to the scale value sent when uploading.
            baseLiveClass.vdPanel1.Size = new System.Drawing.Size(baseLiveClass.vdPanelBigWidth, baseLiveClass.vdPanelBigHeight);
            //上传时，vDPScale=100*LiveClass.widthRatio/setPadding.width,不除LiveClass.widthRatio，
            //下课连接时，返回是100*LiveClass.widthRatio/setPadding.width
            baseLiveClass.vdPanel1.Size = new System.Drawing.Size((int)(baseLiveClass.vdPanel1.Size.Width / LiveClass.WidthRatio), (int)(baseLiveClass.vdPanel1.Size.Height / LiveClass.HeightRatio));

            // The id→panel and panel→id maps are filled together. Dictionary.Add throws on a
            // repeated key, so each user id may appear on only one panel, and this method can run
            // only once per room.
            baseLiveClass.panelUserIdDic.Add(baseLiveClass.roomTeacherUserId, baseLiveClass.vdPanel1);
            baseLiveClass.userIdpanelDic.Add(baseLiveClass.vdPanel1, baseLiveClass.roomTeacherUserId);
            VdPanelContainer vdPanelContainer1 = VdPanelContainer.initBigContainerPanel(baseLiveClass,
                                                baseLiveClass.vdPanel1, baseLiveClass.roomTeacherNickName, 0
                                                , "", true);
            baseLiveClass.vdPanelContainerUserIdDic.Add(baseLiveClass.roomTeacherUserId, vdPanelContainer1);

            baseLiveClass.vdPanelControl.addPanelToContont(vdPanelContainer1, baseLiveClass.parentWindow.VdContent1);
             

            baseLiveClass.parentWindow.VdContent1.Width = baseLiveClass.vdPanelBigGridWidth;
            baseLiveClass.parentWindow.VdContent1.Height = baseLiveClass.vdPanelBigGridHeight;

            // The left block is 32% wide, and the teacher tile is centred in it. Example: 614
            // wide, left margin (614 − 356) / 2 = 129.
            int totalBigWidth = (int)(SystemParameters.WorkArea.Width * 0.32);

            int topVdHeight = baseLiveClass.vdPanelBigGridHeight + topHeight;
             

            int topLeft = (totalBigWidth - baseLiveClass.vdPanelBigGridWidth) / 2;
            // Example right margin: 1920 − 614 + 129 = 1435. Bottom: 990 − (297 + 8) = 685.
            baseLiveClass.parentWindow.VdContent1.Margin = new System.Windows.Thickness(topLeft, topHeight,
                SystemParameters.WorkArea.Width - totalBigWidth + topLeft    //表示距右侧距离
                , SystemParameters.WorkArea.Height - 50 - (topVdHeight));  //距下方距离

            //第二部分上传者



            //小班视频左右边距
            int leftTotalWidth = (int)(SystemParameters.WorkArea.Width * 0.16);

            // Half the vertical gap; in the example 8 / 2 = 4.
            int left2Height = topHeight / 2; //距离上方视频间距
            int leftLeft2 = (leftTotalWidth - baseLiveClass.vdPanelGridWidth) / 2; //距离左侧距离

            // Peer rows begin below the teacher tile plus one gap. Example: 305 + 8 = 313.
            int left2Top = topVdHeight + topHeight; //距离顶部、距离左侧
            Double left2AllWidth =
                SystemParameters.WorkArea.Width - leftTotalWidth + left2Height;


            // The vertical step between peer rows; 217 + 8 = 225 in the example. Row n's top
            // margin is left2Top + 225·n.
            int pulseHeight = baseLiveClass.vdPanelGridHeight + topHeight; //四个vd端脉冲高度
            // pLeft indexes userIdList and pTop is the row in the current column. Both advance
            // after each tile.
            int pLeft = 0, pTop = 0;


            VdPanelContainer vdPanelContainer;

            // The student's own tile shows localSmallVideoPlayer instead of a picture box.
            // initVdPanel gets 0 here and 1 for peer tiles.
            if (baseLiveClass.roleType == RoleType.smallStudent)
            {
                baseLiveClass.vdPanel2 = baseLiveClass.vdPanelControl.initVdPanel(0);
               
                baseLiveClass.vdPanel2.Controls.Add(baseLiveClass.localSmallVideoPlayer);
             
                baseLiveClass.panelUserIdDic.Add(baseLiveClass.selfUserId, baseLiveClass.vdPanel2);
                baseLiveClass.userIdpanelDic.Add(baseLiveClass.vdPanel2, baseLiveClass.selfUserId);
                 
                vdPanelContainer = VdPanelContainer.initContainerPanel(baseLiveClass,
                    baseLiveClass.vdPanel2, baseLiveClass.nickNameUserDic[baseLiveClass.selfUserId], 5
                    , baseLiveClass.selfUserId, true);
                baseLiveClass.vdPanelContainerUserIdDic.Add(baseLiveClass.selfUserId, vdPanelContainer);
                baseLiveClass.vdPanelControl.addPanelToContont(vdPanelContainer, baseLiveClass.parentWindow.VdContent2);
                             

                // Left margin 2·leftLeft2 − left2Height; example 58 − 4 = 54.
                baseLiveClass.parentWindow.VdContent2.Margin = new System.Windows.Thickness(
                         leftLeft2 + leftLeft2 - left2Height,
                        left2Top + pulseHeight * pTop, left2AllWidth,
                        left2Top + pulseHeight * (3 - pTop));
                // pLeft stays 0 because self was removed from userIdList.
                pLeft = 0;
                pTop++;
            }
            else if (baseLiveClass.roleType == RoleType.smallAssistant)
            {
                 
                // The assistant's first peer takes row 0 of the left column, so pLeft and pTop
                // both advance.
                pLeft = 0;

                baseLiveClass.vdPanel2 = baseLiveClass.vdPanelControl.initVdPanel(1);
                baseLiveClass.vdPanel2.Controls.Add(createPictureBox(baseLiveClass.userIdList[pLeft]));
                baseLiveClass.panelUserIdDic.Add(baseLiveClass.userIdList[pLeft], baseLiveClass.vdPanel2);
                baseLiveClass.userIdpanelDic.Add(baseLiveClass.vdPanel2, baseLiveClass.userIdList[pLeft]);
                vdPanelContainer = VdPanelContainer.initContainerPanel(baseLiveClass,
                    baseLiveClass.vdPanel2, baseLiveClass.nickNameUserDic[baseLiveClass.userIdList[pLeft]], 0
                    , baseLiveClass.userIdList[pLeft], true);
                baseLiveClass.vdPanelControl.addPanelToContont(vdPanelContainer, baseLiveClass.parentWindow.VdContent2);
                baseLiveClass.vdPanelContainerUserIdDic.Add(baseLiveClass.userIdList[pLeft], vdPanelContainer);

                baseLiveClass.parentWindow.VdContent2.Margin = new System.Windows.Thickness(
                         leftLeft2 + leftLeft2 - left2Height,
                        left2Top + pulseHeight * pTop, left2AllWidth,
                        left2Top + pulseHeight * (3 - pTop));
                pLeft++; pTop++;

            }



            //初始化panel3
             
            baseLiveClass.vdPanel3 = baseLiveClass.vdPanelControl.initVdPanel(1);
            // Left column, row 1 after either branch. If the role is neither, vdPanel2 is not
            // built and this takes row 0.
            baseLiveClass.vdPanel3.Controls.Add(createPictureBox(baseLiveClass.userIdList[pLeft]));
            baseLiveClass.panelUserIdDic.Add(baseLiveClass.userIdList[pLeft], baseLiveClass.vdPanel3);
            baseLiveClass.userIdpanelDic.Add(baseLiveClass.vdPanel3, baseLiveClass.userIdList[pLeft]);
            vdPanelContainer = VdPanelContainer.initContainerPanel(baseLiveClass,
                baseLiveClass.vdPanel3, baseLiveClass.nickNameUserDic[baseLiveClass.userIdList[pLeft]], 0
                , baseLiveClass.userIdList[pLeft], true);
            baseLiveClass.vdPanelContainerUserIdDic.Add(baseLiveClass.userIdList[pLeft], vdPanelContainer);
            baseLiveClass.vdPanelControl.addPanelToContont(vdPanelContainer, baseLiveClass.parentWindow.VdContent3);


            baseLiveClass.parentWindow.VdContent3.Margin = new System.Windows.Thickness(
                leftLeft2 + leftLeft2 - left2Height,
                left2Top + pulseHeight * pTop, left2AllWidth,
                left2Top + pulseHeight * (3 - pTop));


            // Panel 4 takes the last row of the left column.
            pTop++; pLeft++;

            //初始化panel4
            baseLiveClass.vdPanel4 = baseLiveClass.vdPanelControl.initVdPanel(1);
            baseLiveClass.vdPanel4.Controls.Add(createPictureBox(baseLiveClass.userIdList[pLeft]));
            baseLiveClass.panelUserIdDic.Add(baseLiveClass.userIdList[pLeft], baseLiveClass.vdPanel4);
            baseLiveClass.userIdpanelDic.Add(baseLiveClass.vdPanel4, baseLiveClass.userIdList[pLeft]);

            vdPanelContainer = VdPanelContainer.initContainerPanel(baseLiveClass,
              baseLiveClass.vdPanel4, baseLiveClass.nickNameUserDic[baseLiveClass.userIdList[pLeft]], 0
              , baseLiveClass.userIdList[pLeft], true);
            baseLiveClass.vdPanelContainerUserIdDic.Add(baseLiveClass.userIdList[pLeft], vdPanelContainer);

            baseLiveClass.vdPanelControl.addPanelToContont(vdPanelContainer, baseLiveClass.parentWindow.VdContent4);
            baseLiveClass.parentWindow.VdContent4.Margin = new System.Windows.Thickness(
                leftLeft2 + leftLeft2 - left2Height,
                left2Top + pulseHeight * pTop, left2AllWidth,
                left2Top + pulseHeight * (3 - pTop));

            // Panels 5–7 restart at row 0 in a second column.
            pTop = 0;

            // Example: 1920 − 614 + 58 − 4 = 1360.
            Double rightAllWidth =
               SystemParameters.WorkArea.Width - leftTotalWidth * 2 + leftLeft2 * 2 - left2Height;
            // Moves past the peer shown in vdPanel4.
            pLeft++;
            //初始化panel5
            baseLiveClass.vdPanel5 = baseLiveClass.vdPanelControl.initVdPanel(1);
            baseLiveClass.vdPanel5.Controls.Add(createPictureBox(baseLiveClass.userIdList[pLeft]));
            baseLiveClass.panelUserIdDic.Add(baseLiveClass.userIdList[pLeft], baseLiveClass.vdPanel5);
            baseLiveClass.userIdpanelDic.Add(baseLiveClass.vdPanel5, baseLiveClass.userIdList[pLeft]);
            vdPanelContainer = VdPanelContainer.initContainerPanel(baseLiveClass,
                baseLiveClass.vdPanel5, baseLiveClass.nickNameUserDic[baseLiveClass.userIdList[pLeft]], 0
                , baseLiveClass.userIdList[pLeft], true);
            baseLiveClass.vdPanelContainerUserIdDic.Add(baseLiveClass.userIdList[pLeft], vdPanelContainer);

            baseLiveClass.vdPanelControl.addPanelToContont(vdPanelContainer, baseLiveClass.parentWindow.VdContent5);

            // The right column starts one column width plus half a gap from the left; example 307
            // + 4 = 311.
            baseLiveClass.parentWindow.VdContent5.Margin = new System.Windows.Thickness(
                leftTotalWidth + left2Height,
                 left2Top + pulseHeight * pTop,
                rightAllWidth,
                left2Top + pulseHeight * (3 - pTop));


            pTop++; pLeft++;

            //初始化panel6
            baseLiveClass.vdPanel6 = baseLiveClass.vdPanelControl.initVdPanel(1);
            baseLiveClass.vdPanel6.Controls.Add(createPictureBox(baseLiveClass.userIdList[pLeft]));
            baseLiveClass.panelUserIdDic.Add(baseLiveClass.userIdList[pLeft], baseLiveClass.vdPanel6);
            baseLiveClass.userIdpanelDic.Add(baseLiveClass.vdPanel6, baseLiveClass.userIdList[pLeft]);
            vdPanelContainer = VdPanelContainer.initContainerPanel(baseLiveClass,
                baseLiveClass.vdPanel6, baseLiveClass.nickNameUserDic[baseLiveClass.userIdList[pLeft]], 0
              , baseLiveClass.userIdList[pLeft], true);
            baseLiveClass.vdPanelContainerUserIdDic.Add(baseLiveClass.userIdList[pLeft], vdPanelContainer);

            baseLiveClass.vdPanelControl.addPanelToContont(vdPanelContainer, baseLiveClass.parentWindow.VdContent6);

            baseLiveClass.parentWindow.VdContent6.Margin = new System.Windows.Thickness(
                leftTotalWidth + left2Height,
                 left2Top + pulseHeight * pTop,
                rightAllWidth,
                left2Top + pulseHeight * (3 - pTop));

            // vdPanel7 uses the last index: 4 for a student and 5 for an assistant. The list must
            // be at least that long.
            pTop++; pLeft++;
            //初始化panel7
            baseLiveClass.vdPanel7 = baseLiveClass.vdPanelControl.initVdPanel(1);
            baseLiveClass.vdPanel7.Controls.Add(createPictureBox(baseLiveClass.userIdList[pLeft]));
       
            baseLiveClass.panelUserIdDic.Add(baseLiveClass.userIdList[pLeft], baseLiveClass.vdPanel7);
            baseLiveClass.userIdpanelDic.Add(baseLiveClass.vdPanel7, baseLiveClass.userIdList[pLeft]);
            vdPanelContainer = VdPanelContainer.initContainerPanel(baseLiveClass,
                baseLiveClass.vdPanel7, baseLiveClass.nickNameUserDic[baseLiveClass.userIdList[pLeft]], 0
                , baseLiveClass.userIdList[pLeft], true);
            baseLiveClass.vdPanelContainerUserIdDic.Add(baseLiveClass.userIdList[pLeft], vdPanelContainer);

            baseLiveClass.vdPanelControl.addPanelToContont(vdPanelContainer, baseLiveClass.parentWindow.VdContent7);

            baseLiveClass.parentWindow.VdContent7.Margin = new System.Windows.Thickness(
               leftTotalWidth + left2Height,
                left2Top + pulseHeight * pTop,
                rightAllWidth,
               left2Top + pulseHeight * (3 - pTop));





            //第三部分白板
            //白板总宽度
            double resource = SystemParameters.WorkArea.Width - (totalBigWidth + 50
                + SystemParameters.WorkArea.Width * 0.55);
            // Whiteboard left edge is 50 px past the 32% block. It is centred vertically in height
            // − 50. Example margins: 664, 99, 200 (the variable resource), 99, leaving 1056 wide.
            baseLiveClass.parentWindow.vdMainContent.Margin = new System.Windows.Thickness(
                totalBigWidth + 50,
                (SystemParameters.WorkArea.Height - 50 - baseLiveClass.mainGridHeight) / 2,
                resource,
                 (SystemParameters.WorkArea.Height - 50 - baseLiveClass.mainGridHeight) / 2);

            // Starts at the whiteboard's right edge. Example margins: 1720, 99, 150 and 990 − 99 −
            // 50 = 841. This leaves a 50 px square beside the whiteboard's top when the parent is
            // 1920×990.
            baseLiveClass.parentWindow.vdMainContentClose.Margin = new System.Windows.Thickness(
                   (Double)SystemParameters.WorkArea.Width - resource,
                   (Double)(SystemParameters.WorkArea.Height - 50 - baseLiveClass.mainGridHeight) / 2,
                  (Double)resource - 50,
                  (SystemParameters.WorkArea.Height - 50 - (SystemParameters.WorkArea.Height - 50 - baseLiveClass.mainGridHeight) / 2) - 50);
        }

        /// <summary>
        /// Builds the black placeholder tile for a remote peer, sized like the small panel scaled
        /// by the ratios. The tile is registered with smallStudentVdService.addTimer under that
        /// user id before it is returned.
        /// </summary>
        private PictureBox createPictureBox(string userId)
        {
            var pictureBox = new PictureBox();
            pictureBox.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            pictureBox.SizeMode = PictureBoxSizeMode.Zoom;
            pictureBox.BackColor = System.Drawing.Color.FromArgb(0, 0, 0);
            pictureBox.Location = new System.Drawing.Point(0, 0);

            pictureBox.Size = new System.Drawing.Size(baseLiveClass.vdPanelWidth, baseLiveClass.vdPanelHeight);
            pictureBox.Size = new System.Drawing.Size((int)(pictureBox.Size.Width / LiveClass.WidthRatio), (int)(pictureBox.Size.Height / LiveClass.HeightRatio));
            baseLiveClass.smallStudentVdService.addTimer(userId,pictureBox);
            return pictureBox;
        }

        

        /// <summary>
        /// All web script setup is delegated to smallStudentVdService.
        /// </summary>
        public override void InitWebJs()
        {

            baseLiveClass.smallStudentVdService.initWebJs();



        }
    }
}
