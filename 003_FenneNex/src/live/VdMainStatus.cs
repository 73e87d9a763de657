/*
 * Lists seven states, webMain first and init last, valued 0–6.
 */
namespace FenneNex.live
{
    public enum VdMainStatus
    {
        webMain, teacherMainVd, studentMainVd, teacherAuxVd, studentAuxVd, auxVd, init
    }
}
