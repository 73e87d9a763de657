/*
 * Works out the layout for a LargeTeacherLiveClass it wraps. preInitPanel stores a 4:3 main grid
 * size on that core object, and afterInitPanel reads that size back, so it must run after
 * preInitPanel. afterInitPanel also creates the core object's mikeWindow and gives webMainContent
 * and vdMainContent the same margins, so they cover one spot.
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
    public class LargeTeacherZjLiveClass : LargeTeacherDelegateLiveClass
    {
        /*依赖的核心功能类*/
        private LargeTeacherLiveClass baseLiveClass;

        public LargeTeacherZjLiveClass(LargeTeacherLiveClass baseLiveClass)
        {
            this.baseLiveClass = baseLiveClass;
        }

        public LargeTeacherZjLiveClass()
        {
        }

        public override void Init()
        {

        }
        public override void preInitPanel()
        {
            //4:3,以高度为准
            int auxBoardWidth = (int)(SystemParameters.WorkArea.Width * 0.16);
            int auxBoardHeight = (int)((SystemParameters.WorkArea.Height - 50) * 0.3);
            //4:3
            double auxRate = 4.0 / 3.0;
            int auxVdWidth = auxBoardWidth - 10;
            int auxVdHeight =auxBoardHeight;
            // Fits a 4:3 picture in the board with 30 px of height kept aside. On 1920x1040 the
            // board is 307x297; (297-30)*4/3=356 exceeds 307, so height becomes
            // (int)(307/1.333)+30=260 and width stays 297.
            if ((auxBoardHeight - 30) * auxRate > auxBoardWidth)
            {
                auxVdHeight = (int) (auxBoardWidth / auxRate) + 30;
            }
            if ((auxBoardHeight - 30) * auxRate < auxBoardWidth)
            {
                auxVdWidth = (int) ((auxBoardHeight - 30) * auxRate);
            }

            // Uses 60% of the work area width at 4:3, for example 1152x864 on a 1920 wide area.
            baseLiveClass.mainGridWidth = (int)(SystemParameters.WorkArea.Width * 0.6);
            baseLiveClass.mainGridHeight = (int)(baseLiveClass.mainGridWidth * 0.75);           
        }

        public override void afterInitPanel()
        {
            //麦克图标
            int auxBoardWidth = (int)(SystemParameters.WorkArea.Width * 0.16);
            int auxBoardHeight = (int)((SystemParameters.WorkArea.Height - 50) * 0.3);
            baseLiveClass.mikeWindow = new MikeWindow();
            baseLiveClass.mikeWindow.WindowStartupLocation = WindowStartupLocation.Manual;
            // Showing and then hiding the window at an off-screen spot creates it once without it
            // appearing, before it gets its real place.
            baseLiveClass.mikeWindow.Left = -10000;
            baseLiveClass.mikeWindow.Top = -10000;
            baseLiveClass.mikeWindow.Show();
            baseLiveClass.mikeWindow.Hide();
            // Places it 240 px left of the 80% width mark, and 580 px plus 5% of the height above
            // the work area bottom.
            baseLiveClass.mikeWindow.Left = SystemParameters.WorkArea.Width * 0.8 - 240;
            baseLiveClass.mikeWindow.Top = SystemParameters.WorkArea.Height - 580 - SystemParameters.WorkArea.Height * 0.05;
            baseLiveClass.mikeWindow.Topmost = true;

            Screen screen = Screen.FromHandle(new System.Windows.Interop.WindowInteropHelper(System.Windows.Application.Current.MainWindow).Handle);
            //多屏幕的话要把原屏幕的left/top加上
            baseLiveClass.mikeWindow.Left += screen.Bounds.Left;
            baseLiveClass.mikeWindow.Top += screen.Bounds.Top;

            // Left starts equal to top so both gaps match, but the right edge may not pass 63% of
            // the width. On 1920x1040 top is 63 and 63+1152=1215 exceeds 1209, so left becomes
            // 1209.6-1152=57.6.
            double top = (SystemParameters.WorkArea.Height - 50 - baseLiveClass.mainGridHeight) / 2;
            double left = top;

            if (top + baseLiveClass.mainGridWidth > (int)(SystemParameters.WorkArea.Width * 0.63))
            {
                left = SystemParameters.WorkArea.Width * 0.63 - baseLiveClass.mainGridWidth;
            }
            baseLiveClass.parentWindow.webMainContent.Margin = new Thickness(left, top, SystemParameters.WorkArea.Width - (baseLiveClass.mainGridWidth + left), SystemParameters.WorkArea.Height - 50 - top);

            baseLiveClass.parentWindow.vdMainContent.Margin = new Thickness(left, top, SystemParameters.WorkArea.Width - (baseLiveClass.mainGridWidth + left), SystemParameters.WorkArea.Height - 50 - top);
        }
    }
}
