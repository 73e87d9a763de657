using System.ComponentModel.Composition;

namespace FenneNex
{
    [Export]
    public class ClassPlayBackService
    {
        [Import]
        private ClassPlayBackModel classRoomModel { get; set; }

        /// <summary>
        /// Throws if courseTimeNm is null. A title shorter than 20 characters gets four trailing
        /// spaces, a longer one gets three.
        /// </summary>
        public void Init(string courseTimeNm)
        {
            // Reset first so repeated calls do not keep appending to the old title.
            classRoomModel.courseTimeNm = "";
            if (courseTimeNm.Length < 20)
            {
                classRoomModel.courseTimeNm += courseTimeNm + "    ";
            }
            else
            {
                classRoomModel.courseTimeNm += courseTimeNm + "   ";
            }
        }

        public void setStatus(string status)
        {
        }
    }
}
