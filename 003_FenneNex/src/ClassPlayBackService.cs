/*
 * Writes padded course time text into the imported playback model; setStatus has an empty body.
 */
using System.ComponentModel.Composition;

namespace FenneNex
{
    [Export]
    public class ClassPlayBackService
    {
        [Import]
        private ClassPlayBackModel classPlayBackModel { get; set; }

        public void Init(string courseTimeNm)
        {
            classPlayBackModel.courseTimeNm = "";
            // Pads with four spaces below 20 characters and three otherwise, so a 19-character
            // value and a 20-character value both become 23 characters; a null argument throws
            // here.
            if (courseTimeNm.Length < 20)
            {
                classPlayBackModel.courseTimeNm += courseTimeNm + "    ";
            }
            else
            {
                classPlayBackModel.courseTimeNm += courseTimeNm + "   ";
            }
        }

        public void setStatus(string status)
        {
        }
    }
}
