/*
 * Lays out an OvoStudentLiveClass it wraps. preInitPanel fits a 4:3 video cell with a 30 px strip,
 * plus a 16:9 main grid, and stores both sizes on the core object. afterInitPanel then builds a
 * browser control from the main grid size, hosts it in vdMainContent, and positions vdMainContent,
 * vdMainContentClose and webMainContent, leaving them hidden. Init reads auxVdWebControl, which
 * afterInitPanel assigns, and for the otoStudent role points it at a local page.
 */
using EO.WinForm;
using System;
using System.Drawing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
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
    public class OvoStudentZjLiveClass : OvoStudentDelegateLiveClass
    {

            /*依赖的核心功能类*/
            private OvoStudentLiveClass baseLiveClass;

        public OvoStudentZjLiveClass(OvoStudentLiveClass baseLiveClass)
        {
            this.baseLiveClass = baseLiveClass;
        }

        public OvoStudentZjLiveClass()
        {
        }

        public override void Init()
        {
            // The page path is built from the program folder.
            string projectpath = AppDomain.CurrentDomain.BaseDirectory;
            // Other roles leave the control's URL as it is.
            if (baseLiveClass.roleType == RoleType.otoStudent)
            {
                //小屏幕显示vd2
                baseLiveClass.auxVdWebControl.WebView.Url = "file://" + projectpath + "//view//main_auxVd.html?currentRole=9&closeButton=0";
            }
        }
        public override void preInitPanel()
        {
            int boardHeight = (int)(SystemParameters.WorkArea.Width * 0.16);
            int boardWidth = (int)((SystemParameters.WorkArea.Height - 50 - 50) * 0.25);
            //4:3
            double auxRate = 4.0 / 3.0;
            int auxVdWidth = boardHeight;
            int auxVdHeight = boardWidth;
            // On 1920x1040 boardHeight is 307 and boardWidth is (int)(940*0.25)=235. Because
            // (235-30)*4/3=273.3 is below 307, only the second branch runs and the cell becomes
            // 273x235.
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
            // The video panel excludes the 30 px strip, giving 273x205 in that example.
            baseLiveClass.vdPanelHeight = baseLiveClass.vdPanelGridHeight - 30;

            // Uses 65% of the width at 16:9, which is 1248x702 on a 1920 wide area.
            baseLiveClass.mainGridWidth = (int)(SystemParameters.WorkArea.Width * 0.65);
            baseLiveClass.mainGridHeight = (int)(baseLiveClass.mainGridWidth * 0.5625);
        }

        public override void afterInitPanel()
        {
            baseLiveClass.auxVdWebControl = new WebControl();
            baseLiveClass.auxVdWebControl.Location = new System.Drawing.Point(-1, -3);
            baseLiveClass.auxVdWebControl.Name = "webBrowser3";
            baseLiveClass.auxVdWebControl.Size = new System.Drawing.Size(baseLiveClass.mainGridWidth, baseLiveClass.mainGridHeight);
            baseLiveClass.auxVdWebControl.WebView = new EO.WebBrowser.WebView();
            EOBrowser.InitLiveEvent(baseLiveClass.auxVdWebControl.WebView, "", BrowserType.CLASSROOM);
            // WindowsFormsHost lets the WinForms WebControl sit inside the WPF panel.
            WindowsFormsHost wfh2 = new WindowsFormsHost();
            wfh2.Child = baseLiveClass.auxVdWebControl;
            // These sizes are replaced by the Width and Height set further down.
            baseLiveClass.parentWindow.vdMainContent.Width = baseLiveClass.mainGridWidth;
            baseLiveClass.parentWindow.vdMainContent.Height = baseLiveClass.mainGridHeight;
            baseLiveClass.parentWindow.vdMainContent.Children.Add(wfh2);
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

            // Places the panel three quarter-slots below a 4% top gap: 39.6+3*237.6=752.4 on a
            // 1040 high area.
            double vdTop = ((SystemParameters.WorkArea.Height - 50) * 0.04 + ((SystemParameters.WorkArea.Height - 50) * 0.96 * 0.25) * 3);

            baseLiveClass.parentWindow.vdMainContent.Width = SystemParameters.WorkArea.Width * 0.16 * 0.95;
            baseLiveClass.parentWindow.vdMainContent.Height = ((SystemParameters.WorkArea.Height - 50) * 0.96 * 0.25) * 0.8 * 0.9;
            //画面上
            baseLiveClass.parentWindow.vdMainContent.Margin = new Thickness(20, vdTop, SystemParameters.WorkArea.Width - (baseLiveClass.parentWindow.vdMainContent.Width + 20), SystemParameters.WorkArea.Height - (vdTop + baseLiveClass.parentWindow.vdMainContent.Height));
            // The close control starts 3 px right of the point twRight+twWidth from the right
            // edge, at 1525 in that example. It is aligned to twTop in a 40 px slot above the 50
            // px strip.
            baseLiveClass.parentWindow.vdMainContentClose.Margin = new Thickness((SystemParameters.WorkArea.Width) - (twRight + twWidth) + 3, twTop, twRight + twWidth - 6, SystemParameters.WorkArea.Height - (50 + (twTop + 40)));
            baseLiveClass.parentWindow.vdMainContent.Visibility = Visibility.Hidden;

            //主屏下
            baseLiveClass.parentWindow.webMainContent.Visibility = Visibility.Hidden; ;
            baseLiveClass.parentWindow.webMainContent.Width = baseLiveClass.mainGridWidth;
            baseLiveClass.parentWindow.webMainContent.Height = baseLiveClass.mainGridHeight;
            // Equal gaps on opposite sides centre the grid.
            baseLiveClass.parentWindow.webMainContent.Margin = new Thickness(twRight, twTop, twRight, twTop);
        }

        public override void InitWebJs()
        {
           
        }
    }
}
