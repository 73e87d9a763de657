/*
 * Gives the largest number of questions allowed at each level.
 */
namespace import_questions_c.question
{
    /// <summary>
    /// 每一级题目最多的题数：一、二级题号为1到3位数字，三级为①到⑳
    /// </summary>
    public class QuestionLevelMark
    {
        public static int getQuestionLevelMarkCount(QuestionLevel questionLevel)
        {
            int count = 0;
            switch (questionLevel)
            {
                case QuestionLevel.One:
                case QuestionLevel.Two:
                    count = 999;
                    break;
                case QuestionLevel.Three:
                    count = 20;
                    break;
                // Root, Null and any other level get 0.
                default:
                    break;
            }
            return count;
        }
    }
}
