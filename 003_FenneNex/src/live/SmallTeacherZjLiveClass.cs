/*
 * Lays out a SmallTeacherLiveClass it wraps. preInitPanel stores a 4:3 main grid at 55% of the
 * width. afterInitPanel reads that size along with vdPanelGridWidth and vdPanelGridHeight, which
 * must already hold values on the core object. It uses them to place VdContent7 at the right edge
 * and to give vdMainContent and webMainContent one shared margin next to the close control.
 */
using EO.WinForm;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using EO.WebBrowser.DOM;
using EO.WebBrowser;
using System.Windows.Controls.Primitives;
using System.Windows.Forms;
using Newtonsoft.Json;
using AForge.Video.DirectShow;
using AForge.Video;

namespace FenneNex.live
{
    public class SmallTeacherZjLiveClass : SmallTeacherDelegateLiveClass
    {
        /*依赖的核心功能类*/
        private SmallTeacherLiveClass baseLiveClass;

        public SmallTeacherZjLiveClass(SmallTeacherLiveClass baseLiveClass)
        {
            this.baseLiveClass = baseLiveClass;
        }

        public SmallTeacherZjLiveClass()
        {
        }

        public override void Init()
        {

        }
        public override void preInitPanel()
        {
            int boardHeight = (int)(SystemParameters.WorkArea.Width * 0.16);
            int boardWidth = (int)((SystemParameters.WorkArea.Height - 50) * 0.16) - 6;
            
            baseLiveClass.mainGridWidth = (int)(SystemParameters.WorkArea.Width * 0.55);
            // Gives 1056x792 on a 1920 wide area.
            baseLiveClass.mainGridHeight = (int)(baseLiveClass.mainGridWidth * 0.75);
            //vd列
            int vdGridPanelGap = (int)((SystemParameters.WorkArea.Height - 50 - baseLiveClass.vdPanelGridHeight * 6) / 7);
            int vdGridTop = baseLiveClass.vdPanelGridHeight + vdGridPanelGap;
        }

        public override void afterInitPanel()
        {
            int boardHeight = (int)(SystemParameters.WorkArea.Width * 0.16);
            int boardWidth = (int)((SystemParameters.WorkArea.Height - 50) * 0.16) - 6;
            //vd列
            int vdGridPanelGap = (int)((SystemParameters.WorkArea.Height - 50 - baseLiveClass.vdPanelGridHeight * 6) / 7);
            int vdIconRight = vdGridPanelGap;
            int vdIconLeft = vdGridPanelGap;
            double vdGridLeft = SystemParameters.WorkArea.Width - (baseLiveClass.vdPanelGridWidth + vdIconRight);
            // VdContent7 sits in a band boardHeight wide at the right edge, centred vertically in
            // a strip boardWidth tall. On 1920x1040 that puts it at left 1613, with boardWidth
            // (int)(990*0.16)-6=152.
            double vd7Left = SystemParameters.WorkArea.Width - boardHeight;
            double vd7Top = (boardWidth - baseLiveClass.vdPanelGridHeight) / 2;
            // The bottom margin adds 70% of the height minus 50 to the top offset.
            baseLiveClass.parentWindow.VdContent7.Margin = new Thickness(vd7Left, vd7Top, boardHeight - baseLiveClass.vdPanelGridWidth, vd7Top + ((int)((SystemParameters.WorkArea.Height - 50) * 0.7)));

            //文字列
            int twRight = (int)(SystemParameters.WorkArea.Width / 2 - baseLiveClass.mainGridWidth / 2);
            int twTop = (int)((SystemParameters.WorkArea.Height - 50) / 2 - baseLiveClass.mainGridHeight / 2);
            // twWidth here is 5% of the width rather than a twentieth of the grid. A 1920x1040
            // area gives gaps of 432 and 99 and a twWidth of 96.
            int twWidth = (int)(SystemParameters.WorkArea.Width * 0.05);

            // Both panels share one margin shifted left by twWidth, 336 on the left and 528 on the
            // right in that example, so they overlap exactly.
            baseLiveClass.parentWindow.vdMainContent.Margin = new Thickness(twRight - twWidth, twTop, twRight + twWidth, twTop);
            baseLiveClass.parentWindow.webMainContent.Margin = new Thickness(twRight - twWidth , twTop, twRight + twWidth, twTop);
            baseLiveClass.parentWindow.vdMainContentClose.Margin = new Thickness((SystemParameters.WorkArea.Width) - (twRight + twWidth) + 3, twTop, twRight + twWidth - 6, SystemParameters.WorkArea.Height - (50 + (twTop + 40)));

        }

        public override void afterInitWebJs()
        {
        }
    }
}
