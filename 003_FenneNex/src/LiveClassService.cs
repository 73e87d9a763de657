/*
 * Holds a MEF-exported service's imported config, model and browser, two title-bar XAML paths,
 * four numeric ids, and a script callback and web view that Init stores.
 */
using FenneNex.live;
using EO.WebBrowser;
using System.ComponentModel.Composition;

namespace FenneNex
{
    [Export]
    public class LiveClassService
    {

        [Import]
        private AppConfig appConfig { get; set; }

        [Import]
        private LiveClassModel liveClassModel { get; set; }
         
        [Import]
        private EOBrowser eoBrowser { get; set; }

        private static string classList = "../classList/ClassListTitleBar.xaml";
        private static string classRoom = "../classRoom/ClassRoomTitleBar.xaml";


        public delegate void EvalScript(string js);

        public EvalScript evalScript;

        private WebView webView;



        public long teacherId;

        public long courseId;

        public long lessonTimeId;

        public long classId;

        /// <summary>
        /// Until Init runs, webView stays null and evalScript stays null unless assigned directly.
        /// A second call replaces both.
        /// </summary>
        public void Init(EvalScript evalScript, WebView webView)
        {
            this.evalScript = evalScript;
            this.webView = webView;

        }
    }
}
