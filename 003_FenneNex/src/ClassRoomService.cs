/*
 * Builds title-bar state for a class session by writing formatted text and "Visible"/"Hidden"
 * strings into an imported ClassRoomModel. The text Init(string, …) assembles is what setTiming
 * later extends. Init saves the base time period, and setTiming appends the elapsed timing to it,
 * so Init must run first. Otherwise setTiming starts from an empty base.
 */
using System;

namespace FenneNex
{
    [System.ComponentModel.Composition.Export]
    public class ClassRoomService
    {
        [System.ComponentModel.Composition.Import]
        private ClassRoomModel classRoomModel { get; set; }
        /// <summary>
        /// Base time-period text saved by Init so each setTiming call rebuilds from it instead of
        /// appending to an earlier result.
        /// </summary>
        private String timeperiodContent = "";

        public void Init(int schoolId, int classtime, int type, int identity, long startTime, long endTime)
        {


        }
        public void Init(string courseTimeNm, string courseName, string subjectName, string timeperiod, string status, live.RoleType role)
        {
            // The header is rebuilt from scratch on every call, so repeated Init calls do not
            // accumulate text.
            classRoomModel.courseTimeNm = "";
            // Shorter names get four spaces of padding and longer ones three. For example, "Math"
            // gives "Math    ", followed by the course name and then the subject.
            if (courseTimeNm.Length < 20)
            {
                classRoomModel.courseTimeNm += courseTimeNm + "    ";
            }
            else
            {
                classRoomModel.courseTimeNm += courseTimeNm + "   ";
            }


            if (courseName.Length < 40)
            {
                classRoomModel.courseTimeNm += courseName + "    ";
            }
            else
            {
                classRoomModel.courseTimeNm += courseName + "   ";
            }
            classRoomModel.courseTimeNm += subjectName;

            classRoomModel.timeperiod = timeperiod;
            this.timeperiodContent = timeperiod;

            // Whatever the role, both class buttons start hidden here. setClassStatus or the title
            // bar's start handler reveals them later.
            if (role == live.RoleType.smallTeacher ||
                role == live.RoleType.largeTeacher ||
                role == live.RoleType.otoTeacher)
            {
                classRoomModel.startClassVisib = "Hidden";
                classRoomModel.endClassVisib = "Hidden";
            }
            else
            {
                classRoomModel.startClassVisib = "Hidden";
                classRoomModel.endClassVisib = "Hidden";

            }

            // Only small-class students begin with the enable-mic control shown; every other role
            // starts with both mic controls hidden.
            if (role == live.RoleType.smallStudent)
            {
                classRoomModel.micEnVisibility = "Visible";
                classRoomModel.micDisVisibility = "Hidden";
            }

            else
            {
                classRoomModel.micEnVisibility = "Hidden";
                classRoomModel.micDisVisibility = "Hidden";
            }
        }

        public void setStatus(String status)
        {

        }

        //1为允许上台发言
        public void setMicStatus(int type)
        {
            // Any value other than 1 shows the disabled-mic control instead, so exactly one of the
            // two is visible after this call.
            if (type == 1)
            {
                classRoomModel.micEnVisibility = "Visible";
                classRoomModel.micDisVisibility = "Hidden";
            }
            else
            {
                classRoomModel.micEnVisibility = "Hidden";
                classRoomModel.micDisVisibility = "Visible";
            }


        }

        /// <summary>
        /// 上断课是否上课状态  1上课 2下课
        /// </summary>
        /// <param name="type"></param>
        public void setClassStatus(int type)
        {
            // 2 hides both buttons, 0 offers "start", and every other value, including 1, offers
            // "end".
            if (type == 2)
            {
                classRoomModel.endClassVisib = "Hidden";
                classRoomModel.startClassVisib = "Hidden";
            }
            else if (type == 0)
            {
                classRoomModel.endClassVisib = "Hidden";
                classRoomModel.startClassVisib = "Visible";
            }
            else
            {
                classRoomModel.startClassVisib = "Hidden";
                classRoomModel.endClassVisib = "Visible";
            }
        }

        public void setTiming(String timing)
        {
            // Two spaces separate the saved period from the timing. For example, "08:00-08:45"
            // with "05:12" becomes "08:00-08:45  05:12".
            this.classRoomModel.timeperiod = this.timeperiodContent + "  " + timing;
        }
    }
}
