/*
 * Sizes and places the main web area for a SmallStudentLiveClass it wraps. Only preInitPanel does
 * work: it stores a 16:9 grid size on the core object, then sets webMainContent's margin and size
 * and hides it.
 */
using EO.WebBrowser;
using EO.WebBrowser.DOM;
using EO.WinForm;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Forms.Integration;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using Newtonsoft.Json.Linq;

namespace FenneNex.live
{
    public class SmallStudentZjLiveClass : SmallStudentDelegateLiveClass
    {
        /*依赖的核心功能类*/
        private SmallStudentLiveClass baseLiveClass;

        public SmallStudentZjLiveClass(SmallStudentLiveClass baseLiveClass)
        {
            this.baseLiveClass = baseLiveClass;
        }

        public SmallStudentZjLiveClass()
        {
        }

        public override void Init()
        {

        }
        public override void preInitPanel()
        {
            baseLiveClass.mainGridWidth = (int)(SystemParameters.WorkArea.Width * 0.65);
            baseLiveClass.mainGridHeight = (int)(baseLiveClass.mainGridWidth * 0.5625);
            int auxI = (int)(SystemParameters.WorkArea.Width * 0.23);
            // Left margin is 23% of the width plus 50 and right is a fixed 200, while top and
            // bottom centre the grid in the height minus 50. A 1920x1040 area gives a 1248x702
            // grid at left 491 and top 144.
            baseLiveClass.parentWindow.webMainContent.Margin = new Thickness(auxI + 50, (SystemParameters.WorkArea.Height - 50 - baseLiveClass.mainGridHeight) / 2, 200, (SystemParameters.WorkArea.Height - 50 - baseLiveClass.mainGridHeight) / 2);
            baseLiveClass.parentWindow.webMainContent.Visibility = Visibility.Hidden;
            baseLiveClass.parentWindow.webMainContent.Width = baseLiveClass.mainGridWidth;
            baseLiveClass.parentWindow.webMainContent.Height = baseLiveClass.mainGridHeight;
        }

        public override void afterInitPanel()
        {
        }

        public override void InitWebJs()
        {
        }
    }
}
