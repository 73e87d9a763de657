/*
 * Lays out an OvoTeacherLiveClass it wraps. preInitPanel stores a 4:3 video cell with a 30 px
 * strip and a 4:3 main grid on the core object. afterInitPanel uses those sizes to place
 * vdMainContent, webMainContent and vdMainContentClose, so it must run after preInitPanel. Unlike
 * the student layout, it creates no controls and only hides vdMainContent.
 */
using EO.WinForm;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;
using EO.WebBrowser.DOM;
using EO.WebBrowser;
using System.Windows.Controls.Primitives;
using Newtonsoft.Json;
using System.Windows.Media.Animation;
using Newtonsoft.Json.Linq;
using AForge.Video.DirectShow;
using AForge.Video;
using System.Windows.Forms.Integration;

namespace FenneNex.live
{
    public class OvoTeacherZjLiveClass : OvoTeacherDelegateLiveClass
    {
        /*依赖的核心功能类*/
        private OvoTeacherLiveClass baseLiveClass;

        public OvoTeacherZjLiveClass(OvoTeacherLiveClass baseLiveClass)
        {
            this.baseLiveClass = baseLiveClass;
        }

        public OvoTeacherZjLiveClass()
        {
        }

        public override void Init()
        {

        }
        public override void preInitPanel()
        {
            int boardHeight = (int)(SystemParameters.WorkArea.Width * 0.16);
            int boardWidth = (int)((SystemParameters.WorkArea.Height - 50 - 50) * 0.25);
            //4:3
            double auxRate = 4.0 / 3.0;
            int auxVdWidth = boardHeight;
            int auxVdHeight = boardWidth;
            // Uses the same fitting as the student layout: on 1920x1040 the cell comes out 273x235
            // and the video panel 273x205.
            if ((boardWidth - 30) * auxRate > boardHeight)
            {
                auxVdHeight = (int)(boardHeight / auxRate) + 30;
            }
            if ((boardWidth - 30) * auxRate < boardHeight)
            {
                auxVdWidth = (int)((boardWidth - 30) * auxRate);
            }
            baseLiveClass.vdPanelGridWidth = auxVdWidth;
            baseLiveClass.vdPanelGridHeight = auxVdHeight;
            baseLiveClass.vdPanelWidth = baseLiveClass.vdPanelGridWidth;
            baseLiveClass.vdPanelHeight = baseLiveClass.vdPanelGridHeight - 30;

            // Uses 55% of the width at 4:3, for example 1056x792.
            baseLiveClass.mainGridWidth = (int)(SystemParameters.WorkArea.Width * 0.55);
            baseLiveClass.mainGridHeight = (int)(baseLiveClass.mainGridWidth * 0.75);
        }

        public override void afterInitPanel()
        {
            baseLiveClass.parentWindow.vdMainContent.Visibility = Visibility.Hidden;
            //vd列
            int vdGridPanelGap = (int)((SystemParameters.WorkArea.Height - 50 - baseLiveClass.vdPanelGridHeight * 4) / 5);
            int vdGridTop = baseLiveClass.vdPanelGridHeight + vdGridPanelGap;
            double vdGridLeft = SystemParameters.WorkArea.Width - (baseLiveClass.vdPanelGridWidth + vdGridPanelGap);
            int vdIconRight = vdGridPanelGap;
            int vdIconLeft = vdGridPanelGap;
            //文字列
            int twRight = (int)(SystemParameters.WorkArea.Width / 2 - baseLiveClass.mainGridWidth / 2);
            int twTop = (int)((SystemParameters.WorkArea.Height - 50) / 2 - baseLiveClass.mainGridHeight / 2);
            int twWidth = baseLiveClass.mainGridWidth / 20;
            // Places the panel one quarter-slot below a 4% top gap: 39.6+237.6=277.2 on a 1040
            // high area.
            double vdTop = ((SystemParameters.WorkArea.Height - 50) * 0.04 + ((SystemParameters.WorkArea.Height - 50) * 0.96 * 0.25) );

            baseLiveClass.parentWindow.vdMainContent.Width = SystemParameters.WorkArea.Width * 0.16 * 0.95;
            baseLiveClass.parentWindow.vdMainContent.Height = ((SystemParameters.WorkArea.Height - 50) * 0.96 * 0.25) * 0.8 * 0.9;

            baseLiveClass.parentWindow.vdMainContent.Margin = new Thickness(20, vdTop, SystemParameters.WorkArea.Width - (baseLiveClass.parentWindow.vdMainContent.Width + 20), SystemParameters.WorkArea.Height - (vdTop + baseLiveClass.parentWindow.vdMainContent.Height));
            // Shifts the grid left of centre by twWidth, giving margins of 380 on the left and 484
            // on the right in that example.
            baseLiveClass.parentWindow.webMainContent.Margin = new Thickness((twRight - twWidth), twTop, (twRight + twWidth), twTop);
            // Puts the close control beside that right edge, with left margin 1920-484+3=1439,
            // aligned to twTop in a 40 px slot.
            baseLiveClass.parentWindow.vdMainContentClose.Margin = new Thickness((SystemParameters.WorkArea.Width) - (twRight + twWidth) + 3, twTop, twRight + twWidth - 6, SystemParameters.WorkArea.Height - (50 + (twTop + 40)));

        }
    }
}
