/*
 * Student delegate for the live class whose every hook is empty, so students get no extra
 * initialisation, panel layout or page functions from it.
 */
using Newtonsoft.Json;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms;
using System.Windows.Media;
using Image = System.Drawing.Image;
using Size = System.Drawing.Size;
using FenneNex.live.liveClassBean;
using Newtonsoft.Json.Linq;

namespace FenneNex.live
{
    public class StudentZjLiveClass : StudentDelegateLiveClass
    {
        /// <summary>
        /// Stored by the constructor but read by none of the hooks.
        /// </summary>
        private StudentLiveClass baseLiveClass;

        public StudentZjLiveClass(StudentLiveClass baseLiveClass)
        {
            this.baseLiveClass = baseLiveClass;
        }

        public StudentZjLiveClass()
        {
        }

        public override void Init()
        {
        }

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
