/*
 * Internal ApplicationException that every catch block in the cutting, conversion and upload code
 * throws after logging the error.
 */
using System;

namespace import_questions_c.exception
{
    class ConvertDocxToHtmlException : ApplicationException
    {
        public ConvertDocxToHtmlException(string message)
          : base(message)
        {
        }

        public ConvertDocxToHtmlException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
