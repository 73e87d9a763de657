/*
 * Keeps a private table of the capital letters A to Z as multiple-choice option labels.
 */
using import_questions_c.question;
using Word = Microsoft.Office.Interop.Word;
namespace import_questions_c.auto_identification.question
{
    class MultipleChoiceMark
    {
        /**
         * 选择题选项
         */
        private static string[] OptionsMark = { "A", "B", "C", "D", "E", "F", "G", "H", "I", "J", "K", "L", "M", "N", "O", "P", "Q", "R", "S", "T", "U", "V", "W", "X", "Y", "Z" };

    }
}
