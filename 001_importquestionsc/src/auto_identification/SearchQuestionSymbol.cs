/*
 * Holds the regular expressions for question numbers at three nesting levels, for answer and
 * explanation markers and for choice options, and picks the question pattern for a level and
 * subject. Each set is an array so callers can join alternatives into one group.
 */
using System;
using import_questions_c.question;
using import_questions_c.stamp;
namespace import_questions_c.auto_identification
{
    public class SearchQuestionSymbol
    {
        /*
         * 题目匹配关键词
         * Caret\u0020：插入号(半角空格)^(\u0020)
         * Caret\u3000：插入号(全角空格)^(\u3000)
         */
        public static string[] One = { @"^([\u3000\u0020]*)\d{1,3}([\u3000\u0020]*)[\.\uff0e\u3001]" };

        /// <summary>
        /// For English, level one is a fixed three-part heading with one of ten listed code points
        /// in the middle, spaces allowed between parts, instead of a number.
        /// </summary>
        public static string[] OneToEnglish = { @"^([\u3000\u0020]*)\u7b2c([\u3000\u0020]*)[\u4e00\u4e8c\u4e09\u56db\u4e94\u516d\u4e03\u516b\u4e5d\u5341]([\u3000\u0020]*)\u8282" };

        /// <summary>
        /// Level two outside English is a 1–3 digit number enclosed in brackets, each bracket taken
        /// from a two-character set.
        /// </summary>
        public static string[] Two = { @"^[\uff08\(]([\u3000\u0020]*)\d{1,3}([\u3000\u0020]*)[\)\uff09]" };

        /// <summary>
        /// English level two reuses the plain number pattern used for level one elsewhere, such as
        /// "12." with optional spaces.
        /// </summary>
        public static string[] TwoToEnglish = { @"^([\u3000\u0020]*)\d{1,3}([\u3000\u0020]*)[\.\uff0e\u3001]" };

        /// <summary>
        /// Level three is one code point from a fixed list of twenty, after optional half-width or
        /// full-width spaces.
        /// </summary>
        public static string[] Three = { @"^([\u3000\u0020]*)[\u2460\u2461\u2462\u2463\u2464\u2465\u2466\u2467\u2468\u2469\u246a\u246b\u246c\u246d\u246e\u246f\u2470\u2471\u2472\u2473]" };

        public static string[] Answer = { @"^([\u3000\u0020]*)\u3010([\u3000\u0020]*)\u7b54([\u3000\u0020]*)\u6848([\u3000\u0020]*)\u3011" };

        public static string[] Explanations = { @"^([\u3000\u0020]*)\u3010([\u3000\u0020]*)\u89e3([\u3000\u0020]*)\u6790([\u3000\u0020]*)\u3011" };

        // 选择题选项匹配标记分割
        public static string[] Options = { @"[A-L]([\u3000\u0020]*)[\.\uff0e]" };


        /**
         * 获取题目匹配正则
         */
        public static string[] obtainQuestionMatchRegex(QuestionLevel level, SubjectType subjectType= SubjectType.Default)
        {
            // Null and any unlisted level return an empty array, which confirmCuttingPoint turns
            // into a pattern matching every paragraph; QuestionRange.identification returns before
            // requesting it.
            string[] regex = new string[] { };
            switch (level)
            {
                case QuestionLevel.One:
                    if (SubjectType.English.Equals(subjectType)){
                        regex = OneToEnglish;
                    }
                    else
                    {
                        regex = One;
                    }
                    break;
                case QuestionLevel.Two:
                    if (SubjectType.English.Equals(subjectType))
                    {
                        regex = TwoToEnglish;
                    }
                    else
                    {
                        regex = Two;
                    }
                    break;
                case QuestionLevel.Three:
                    regex = Three;
                    break;
                case QuestionLevel.Null:
                    break;
                default:
                    break;
            }

            return regex;
        }

        /**
         * 获取答案匹配正则
         */
        public static string[] obtainAnswerMatchRegex()
        {
            return Answer;
        }

        /**
         * 获取解释匹配正则
         */
        public static string[] obtainExplanationsMatchRegex()
        {
            return Explanations;
        }


        public static string[] multipleChoiceMatchRegex()
        {
            return Options;
        }
    }
}
