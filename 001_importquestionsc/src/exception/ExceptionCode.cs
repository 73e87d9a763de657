/*
 * Declares an empty internal class that has no members.
 */
namespace import_questions_c.exception
{
    class ExceptionCode
    {
    }
}
