/*
 * Default is 0, so an unassigned SubjectType reads as Default.
 */
namespace import_questions_c.stamp
{
    public enum SubjectType
    {
        Default,
        English
    }
}
