/*
 * Converts strings to and from Base64 text. It uses UTF-8 unless an encoding is passed in.
 * Failures inside each method's try block return the input unchanged.
 */
using System;
using System.Text;

namespace import_questions_c.util
{
    class Base64Helper
    {
        /**
           * 将字符串转换成Base64字符串
           *
           * @param source
           *            待编码的字符串
           * @return 转换后的字符串
           */
        public static String Base64Encode(string source)
        {
            return Base64Encode(Encoding.UTF8, source);
        }
        /**
          * 将字符串转换成Base64字符串
          *
          * @param encodeType
          *            字符串的编码
          * @param source
          *            待编码的字符串
          * @return 转换后的字符串
          */
        public static String Base64Encode(Encoding encodeType, string source)
        {
            String base64Str = string.Empty;
            // GetBytes runs outside the try, so a null source throws instead of falling back to
            // the input.
            byte[] b = encodeType.GetBytes(source);
            try
            {
                base64Str = Convert.ToBase64String(b);
            }
            catch
            {
                // Fallback: the original text is returned as if it were encoded.
                base64Str = source;
            }
            return base64Str;
        }

        /**
          * 将Base64字符串转换成普通字符串
          *
          * @param result
          *            待解码的字符串
          * @return 解码后的字符串
          */
        public static string Base64Decode(string result)
        {
            return Base64Decode(Encoding.UTF8, result);
        }
        /**
        * 将Base64字符串转换成普通字符串
        *
        * @param encodeType
        *            字符串的编码
        * @param result
        *            待解码的字符串
        * @return 解码后的字符串
        */
        public static string Base64Decode(Encoding encodeType, string result)
        {
            String source = string.Empty;
            // Malformed Base64 throws FormatException here, before the try. Only a failure turning
            // the decoded bytes into text falls back to returning the input.
            byte[] b = Convert.FromBase64String(result);
            try
            {
                source = encodeType.GetString(b);
            }
            catch
            {
                source = result;
            }
            return source;
        }
    }
}
