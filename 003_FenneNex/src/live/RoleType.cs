/*
 * Lists ten roles; gotoClassRoom maps type and identity onto five.
 */
namespace FenneNex.live
{
    public enum RoleType
    {
        otoTeacher, otoStudent, smallTeacher, smallStudent, largeTeacher, largeStudent
        , smallAssistant, largeAssistant
        , student, normalTeacher
    }
}
