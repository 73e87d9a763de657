/*
 * Sizes and places the main web area for a LargeStudentLiveClass it wraps. Only preInitPanel does
 * work: it writes a 16:9 grid size back onto that core object, then sizes, positions and hides
 * webMainContent.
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
    public class LargeStudentZjLiveClass : LargeStudentDelegateLiveClass
    {
        /*依赖的核心功能类*/
        private LargeStudentLiveClass baseLiveClass;

        public LargeStudentZjLiveClass(LargeStudentLiveClass baseLiveClass)
        {
            this.baseLiveClass = baseLiveClass;
        }

        public LargeStudentZjLiveClass()
        {
        }

        public override void Init()
        {

        }
        public override void preInitPanel()
        {
            // Width is 70% of the work area and height follows at 0.5625 (16:9), so a 1920x1040
            // work area gives 1344x756.
            baseLiveClass.mainGridWidth = (int)(SystemParameters.WorkArea.Width * 0.7);
            baseLiveClass.mainGridHeight = (int)(baseLiveClass.mainGridWidth * 0.5625);

            // A 50 px strip is held back from the height. If the grid is taller than what remains,
            // height is capped and width recomputed to keep 16:9; a 1920x800 area gives height 750
            // and width (int)(750/0.5625)=1333.
            if (baseLiveClass.mainGridHeight > SystemParameters.WorkArea.Height - 50)
            {

                baseLiveClass.mainGridHeight = (int)(SystemParameters.WorkArea.Height - 50);
                baseLiveClass.mainGridWidth = (int)(baseLiveClass.mainGridHeight / 0.5625);
            }

            //4:3,以高度为准
            int auxBoardWidth = (int)(SystemParameters.WorkArea.Width * 0.16);
            int auxBoardHeight = (int)((SystemParameters.WorkArea.Height - 50) * 0.3);

            baseLiveClass.parentWindow.webMainContent.Width = baseLiveClass.mainGridWidth;
            baseLiveClass.parentWindow.webMainContent.Height = baseLiveClass.mainGridHeight;

            // Centres the grid vertically in the height minus 50 and horizontally in the left 80%
            // of the width; 1920x1040 gives top 117 and left 96.
            double top = (SystemParameters.WorkArea.Height - 50 - baseLiveClass.mainGridHeight) / 2;
            double left = (SystemParameters.WorkArea.Width * 0.8 - baseLiveClass.mainGridWidth) / 2;
            baseLiveClass.parentWindow.webMainContent.Margin = new Thickness(left, top, SystemParameters.WorkArea.Width - (baseLiveClass.mainGridWidth + left), SystemParameters.WorkArea.Height - 50 - top);
            baseLiveClass.parentWindow.webMainContent.Visibility = Visibility.Hidden;

        }

        public override void afterInitPanel()
        {
        }
    }
}
