/*
 * Internal ApplicationException subclass, unrelated to System.ArgumentException, so catch blocks
 * for that type do not catch it.
 */
using System;

namespace import_questions_c.exception
{
    /** 参数不合法的异常*/
    class IllegalArgumentException : ApplicationException
    {
        public IllegalArgumentException(string message)
          : base(message)
        {
        }

        public IllegalArgumentException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
