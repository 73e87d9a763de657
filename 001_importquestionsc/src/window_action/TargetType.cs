/*
 * Three target kinds: QuestionStem (0), Answer (1) and Explanations (2).
 */
namespace import_questions_c.window_action
{
    public enum TargetType
    {
        QuestionStem,
        Answer,
        Explanations
    }
}
