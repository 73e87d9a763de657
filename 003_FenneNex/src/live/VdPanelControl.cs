/*
 * Builds and hosts the WinForms panels used for video inside a WPF layout, all sized from a
 * LiveClass instance, and sets the cursor of its parent window as the mouse moves over video
 * controls. addPanelToContont wraps a WinForms control in a WindowsFormsHost, sizes the target
 * Grid from the LiveClass grid dimensions and adds the host. initVdPanel creates a grey panel
 * sized from the LiveClass panel dimensions divided by the class-wide ratios. For type 0 and three
 * roles it wires double-click to the switch service and attaches the enter and leave handlers.
 * Enter handlers show an arrow over a control wider than both vdPanelBigWidth and vdPanelWidth and
 * a hand otherwise; leave handlers set the arrow in both branches.
 */
using System;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Forms.Integration;
using System.Drawing;

namespace FenneNex.live
{
    public class VdPanelControl
    {
        /// <summary>
        /// Supplies the sizes, ratios' owner, role, switch service and parent window that every
        /// method here reads; set once in the constructor.
        /// </summary>
        private LiveClass liveClass;

        public VdPanelControl(LiveClass _liveClassWindow)
        {
            this.liveClass = _liveClassWindow;
        }


        /// <summary>
        /// Each call resizes the grid and adds a new host beside any children it already has, so
        /// two calls on one grid leave two hosts in it.
        /// </summary>
        public void addPanelToContont(System.Windows.Forms.Control control, Grid grid)
        {
            WindowsFormsHost host = new WindowsFormsHost();
            host.Child = control;

            grid.Width = liveClass.vdPanelGridWidth;
            grid.Height = liveClass.vdPanelGridHeight;

            grid.Children.Add(host);
        }

        public System.Windows.Forms.Panel initVdPanel(int type = 0)
        {
            System.Windows.Forms.Panel vdPanel = new System.Windows.Forms.Panel();
            vdPanel.BorderStyle = System.Windows.Forms.BorderStyle.None;
            vdPanel.BackColor = System.Drawing.Color.FromArgb(204, 204, 204);
            vdPanel.Location = new System.Drawing.Point(0, 0);
            // Panel size is the LiveClass size divided by the static ratio and truncated by the
            // int cast; e.g. vdPanelWidth 320 with WidthRatio 1.25 gives 256.
            vdPanel.Size = new System.Drawing.Size((int)(liveClass.vdPanelWidth / LiveClass.WidthRatio), (int)(liveClass.vdPanelHeight / LiveClass.HeightRatio));

            // Any type other than 0, or any other role, gets a bare panel with no mouse handlers.
            if (type == 0 && (liveClass.roleType == RoleType.largeTeacher || liveClass.roleType == RoleType.student || liveClass.roleType == RoleType.smallTeacher))
            {
                vdPanel.MouseDoubleClick += liveClass.vdSwitchService.vdPanel_MouseDoubleClick;
                vdPanel.MouseEnter += new System.EventHandler(vdPanel_MouseEnter);
                vdPanel.MouseLeave += new System.EventHandler(vdPanel_MouseLeave);
            }
            return vdPanel;
        }


        public void localSmallVideoPlayer_MouseEnter(Object sender, EventArgs e)
        {
            // A sender of any other type makes this cast throw InvalidCastException, so the null
            // test below catches only a null sender.
            AForge.Controls.VideoSourcePlayer localSmallVideoPlayer = (AForge.Controls.VideoSourcePlayer)sender;
            // The player width is compared with the LiveClass widths as is, with no ratio, unlike
            // the vdPanel handlers.
            if (localSmallVideoPlayer != null && (localSmallVideoPlayer.Size.Width > liveClass.vdPanelBigWidth && localSmallVideoPlayer.Size.Width > liveClass.vdPanelWidth))
            {//当前窗口比较大
                liveClass.parentWindow.Cursor = Cursors.Arrow;
            }
            else
                liveClass.parentWindow.Cursor = Cursors.Hand;
        }

        public void localSmallVideoPlayer_MouseLeave(Object sender, EventArgs e)
        {
            AForge.Controls.VideoSourcePlayer localSmallVideoPlayer = (AForge.Controls.VideoSourcePlayer)sender;
            // Both branches set Arrow, so leaving always restores the arrow whatever the width.
            if (localSmallVideoPlayer != null && (localSmallVideoPlayer.Size.Width > liveClass.vdPanelBigWidth && localSmallVideoPlayer.Size.Width > liveClass.vdPanelWidth))
            {//当前窗口比较大
                liveClass.parentWindow.Cursor = Cursors.Arrow;
            }
            else
                liveClass.parentWindow.Cursor = Cursors.Arrow;
        }


        public void ovoRemotePictureBox_MouseEnter(Object sender, EventArgs e)
        {
            System.Windows.Forms.PictureBox ovoRemotePictureBox = (System.Windows.Forms.PictureBox)sender;
            // Same width rule as the video player handler, applied to a PictureBox sender: an
            // arrow when wider than both widths, otherwise a hand.
            if (ovoRemotePictureBox != null && (ovoRemotePictureBox.Size.Width > liveClass.vdPanelBigWidth && ovoRemotePictureBox.Size.Width > liveClass.vdPanelWidth))
            {//当前窗口比较大
                liveClass.parentWindow.Cursor = Cursors.Arrow;
            }
            else
                liveClass.parentWindow.Cursor = Cursors.Hand;
        }

        public void ovoRemotePictureBox_MouseLeave(Object sender, EventArgs e)
        {
            System.Windows.Forms.PictureBox ovoRemotePictureBox = (System.Windows.Forms.PictureBox)sender;
            // Arrow in both branches; leaving the picture box always restores it.
            if (ovoRemotePictureBox != null && (ovoRemotePictureBox.Size.Width > liveClass.vdPanelBigWidth && ovoRemotePictureBox.Size.Width > liveClass.vdPanelWidth))
            {//当前窗口比较大
                liveClass.parentWindow.Cursor = Cursors.Arrow;
            }
            else
                liveClass.parentWindow.Cursor = Cursors.Arrow;
        }

        public void vdPanel_MouseEnter(Object sender, EventArgs e)
        {
            System.Windows.Forms.Panel vdPanel = (System.Windows.Forms.Panel)sender;
            // Panel width is in the divided units from initVdPanel, so it is multiplied back by
            // WidthRatio before comparing. E.g. 256 × 1.25 = 320 is not greater than a
            // vdPanelWidth of 320, so the hand cursor shows.
            if (vdPanel != null && ((int)(vdPanel.Size.Width * LiveClass.WidthRatio) > liveClass.vdPanelBigWidth && (int)(vdPanel.Size.Width * LiveClass.WidthRatio) > liveClass.vdPanelWidth))
            {//当前窗口比较大
                liveClass.parentWindow.Cursor = Cursors.Arrow;
            }
            else
                liveClass.parentWindow.Cursor = Cursors.Hand;
        }

        public void vdPanel_MouseLeave(Object sender, EventArgs e)
        {
            System.Windows.Forms.Panel vdPanel = (System.Windows.Forms.Panel)sender;
            // Leaving a panel sets the arrow in either branch.
            if (vdPanel != null && ((int)(vdPanel.Size.Width * LiveClass.WidthRatio) > liveClass.vdPanelBigWidth && (int)(vdPanel.Size.Width * LiveClass.WidthRatio) > liveClass.vdPanelWidth))
            {//当前窗口比较大
                liveClass.parentWindow.Cursor = Cursors.Arrow;
            }
            else
                liveClass.parentWindow.Cursor = Cursors.Arrow;
        }


    }
}
