/*
 * Five question levels in declaration order, from Root (0) to Null (4).
 */
namespace import_questions_c.question
{
    public enum QuestionLevel
    {
        Root,
        One,
        Two,
        Three,
        Null,
    }
}
