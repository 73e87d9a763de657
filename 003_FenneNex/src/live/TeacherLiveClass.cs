/*
 * Teacher-side classroom. InitPanel marks the user as the room's creator and teacher, builds a
 * second web control for the shared content area, and places it in the parent window. Init loads
 * the role's main page and loads the shared page into that second control. InitWebJs wires
 * whiteboard and slide functions between the two views. Init and InitWebJs both use
 * webMainControl, which InitPanel in this class creates, and each of the three methods hands over
 * to the delegate object at its end.
 */
using FenneNex.live.liveClass;
using EO.WebBrowser;
using EO.WinForm;
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Forms.Integration;

namespace FenneNex.live
{
    public class TeacherLiveClass:CommonLiveClass
    {
       
        protected bool aimAddFlag=false;

        private TeacherDelegateLiveClass delegateClass; 
        
        public TeacherLiveClass(int serviceType)
            : base(serviceType)
        {           
            delegateClass = LiveClassFactory.createTeacherDelegateLiveClass(this, serviceType);
        }

        public override void Init()
        {
            base.Init();

            String dir = System.AppDomain.CurrentDomain.BaseDirectory;
            int currRole = Convert.ToInt32(roleType);   
            
            #region 30×1v1
            if (roleType == RoleType.otoTeacher)
            {
                baseWebControl.WebView.Url = "file://" + dir + "//view//main_1v1Tech.html?servicetype=" + serviceType + "&currentRole=" + currRole;
            }
            #endregion

            #region 20小班课
            if (roleType == RoleType.smallTeacher)
            {
                baseWebControl.WebView.Url = "file://" + dir + "//view//main_smallTech.html?servicetype=" + serviceType + "&currentRole=" + currRole;
                }
            #endregion

            #region 大班课
            // schoolLiveFlag 1 replaces the large-class teacher page with the school-live page;
            // for other roles both branches leave the URL as set above.
            if (schoolLiveFlag == 1)
            {
                if (roleType == RoleType.largeTeacher)
                {
                    baseWebControl.WebView.Url = "file://" + dir + "//view//main_schoolLiveLargeTech.html?servicetype=" + serviceType + "&currentRole=" + currRole;
                }
            }
            else
            {
                if (roleType == RoleType.largeTeacher)
                {
                    baseWebControl.WebView.Url = "file://" + dir + "//view//main_largeTech.html?servicetype=" + serviceType + "&currentRole=" + currRole;
                
                }
            }
            #endregion
            // The shared page is loaded for every teacher role into webMainControl, the control
            // built in InitPanel.
            webMainControl.WebView.Url = "file://" + dir + "//view//main_share.html?servicetype=" + serviceType + "&currentRole=" + currRole;

            delegateClass.Init();

        }

        public override void InitPanel()
        {
            base.InitPanel();

            // Creator and roomTeacherUserId are set after base.InitPanel, so they replace any
            // values the base assigned.
            userType = LiveClass.UserType.Creator;      
            roomTeacherUserId = selfUserId;
            webMainControl = new WebControl();
            webMainControl.Location = new System.Drawing.Point(-1, -3);
            webMainControl.Name = "webBrowser1";
            webMainControl.Size = new System.Drawing.Size(mainGridWidth, mainGridHeight);
            // The control is scaled by the window ratios. For example, a 1280×720 grid with both
            // ratios at 1.25 gives a 1024×576 control, while the container below keeps the
            // unscaled grid size.
            webMainControl.Size = new System.Drawing.Size((int)(mainGridWidth / WidthRatio), (int)(mainGridHeight / HeightRatio));
            webMainControl.WebView = new WebView();
            EOBrowser.InitLiveEvent(webMainControl.WebView,"",BrowserType.CLASSROOM);

            // The WinForms control is wrapped in a WindowsFormsHost because webMainContent is a
            // WPF panel.
            WindowsFormsHost host = new WindowsFormsHost();
            host.Child = webMainControl;

            parentWindow.webMainContent.Width = mainGridWidth;
            parentWindow.webMainContent.Height = mainGridHeight;
            parentWindow.webMainContent.Children.Add(host);
            parentWindow.webMainContent.Visibility = Visibility.Visible;

            // The cast throws if the main window is a different type; a null main window skips the
            // timing reset.
            MainWindow mainWindow=(MainWindow)System.Windows.Application.Current.MainWindow;

            if (mainWindow != null)
            {
                mainWindow.mainService.setTiming("");
            }

            this.delegateClass.afterInitPanel();
        }

        public override void InitWebJs()
        {
            

            this.lessonSummaryService.setLessonSummaryWebView( this.baseWebControl.WebView);
            
            // Unlike the student side, both IM views are always overwritten here, and the second
            // IM view is the IM window's page; both are set before base.InitWebJs.
            this.currentImWebView=this.baseWebControl.WebView;
            this.currentSecondImWebView = imWindow.webViewOuter;

            base.InitWebJs();

            this.baseWebControl.WebView.RegisterJSExtensionFunction("removePpt", delegate(object sender, JSExtInvokeArgs e)
            {
                // The first argument is a remove flag, where 1 restores the main area; the second
                // is the slide's file path.
                int remove=int.Parse(e.Arguments[0].ToString());
         
                if (remove == 1)
                {
                    RestoreMain();
                }

                String currPath = (e.Arguments[1] as string);

                // The stock blankBoard.png added by addBlackBoard is never deleted. Any other path
                // containing blankBoard, such as C:\x\blankBoard_2.png, is removed from disk, and
                // all other paths are kept. A null path throws here.
                if (currPath.Contains("blankBoard.png"))
                {
                    return;
                }
                else if (currPath.Contains("blankBoard"))
                {
                    System.IO.File.Delete(currPath);
                }
            });//删除ppt
          

            this.baseWebControl.WebView.RegisterJSExtensionFunction("addBlackBoard", delegate(object sender, JSExtInvokeArgs e)
            {                  
                // The path is relative to the page, and this is the one board file that removePpt
                // refuses to delete.
                String js = "window.addPptList(\"image//blankBoard.png\");";
                EOBrowser.wrapEvalScript(this.baseWebControl.WebView, js);

            });//添加白板

            this.baseWebControl.WebView.RegisterJSExtensionFunction("updateCanvasControl", delegate(object sender, JSExtInvokeArgs e)
            {
                int pptId = int.Parse(e.Arguments[0].ToString());
                int page = int.Parse(e.Arguments[1].ToString());
                String imgFile = (e.Arguments[2] as string);
                String img = "window.updateCanvasControlInner(" + pptId + "," + page + ",\"" + imgFile + "\");";
              
              // With serviceType 0 the drawing update goes to the main view; otherwise it goes to
              // the shared content view. For example, the arguments 5, 2 and a.png produce
              // window.updateCanvasControlInner(5,2,"a.png");.
              if (serviceType == 0)
                {
                    EOBrowser.wrapEvalScript(this.baseWebControl.WebView, img);
                }
                else
                {
                    EOBrowser.wrapEvalScript(this.webMainControl.WebView, img);
                }
            });//更新画图信息

            // saveCanvas is registered on both views with the same body, so a save from either
            // page updates the board list in the main view.
            this.webMainControl.WebView.RegisterJSExtensionFunction("saveCanvas", delegate(object sender, JSExtInvokeArgs e)
            {
                String imgPath = (e.Arguments[0].ToString());            
                String imgName = (e.Arguments[1].ToString());

                // For example, the name blankBoard_3 gives index 3 and the script
                // window.updateblankBoard("path",3); the index is inserted without quotes.
                String boardIndex= (imgName.Replace("blankBoard_", ""));
                //保存画板
                String img = "window.updateblankBoard(\"" + imgPath + "\"," + boardIndex + ")";  
                EOBrowser.wrapEvalScript(this.baseWebControl.WebView, img);
            });//保存画图

            this.baseWebControl.WebView.RegisterJSExtensionFunction("saveCanvas", delegate(object sender, JSExtInvokeArgs e)
            {
                String imgPath = (e.Arguments[0].ToString());
                String imgName = (e.Arguments[1].ToString());

                String boardIndex = (imgName.Replace("blankBoard_", ""));
                //保存画板
                String img = "window.updateblankBoard(\"" + imgPath + "\"," + boardIndex + ")";
                EOBrowser.wrapEvalScript(this.baseWebControl.WebView, img);
            });//保存画图

            // The delegate's hook runs after every function above has been registered.
            this.delegateClass.afterInitWebJs();
        }
    }
}
