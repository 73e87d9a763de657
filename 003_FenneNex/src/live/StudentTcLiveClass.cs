/*
 * Student hooks of the live class that do nothing: Init, preInitPanel, afterInitPanel and
 * afterInitWebJs are all left empty, so a student of this kind relies on the shared class logic.
 */
using System.Windows;
using System.Windows.Controls;
using AForge.Controls;
using AForge.Video.DirectShow;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.Windows.Interop;
using System.Windows.Threading;
using EO.WebBrowser;

namespace FenneNex.live
{
    public class StudentTcLiveClass : StudentDelegateLiveClass
    {
        private StudentLiveClass baseLiveClass;

        public StudentTcLiveClass(StudentLiveClass baseLiveClass) { this.baseLiveClass = baseLiveClass; }
        public StudentTcLiveClass() { }

        public override void Init() {
        }

        //上课界面加载之前，需要做的事情
        public override void preInitPanel()
        {
        }

        public override void afterInitPanel()
        {  
        }

        public override void afterInitWebJs()
        { 
        }


    }


}
