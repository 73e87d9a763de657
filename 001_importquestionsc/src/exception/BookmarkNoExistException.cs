/*
 * ApplicationException subclass with only message and message-plus-inner-exception constructors,
 * adding no members of its own.
 */
using System;

namespace import_questions_c.exception
{
    /** 书签不存在的异常*/
    public class BookmarkNoExistException : ApplicationException
    {
        public BookmarkNoExistException(string message)
          : base(message)
        {
        }

        public BookmarkNoExistException(string message, Exception inner)
            : base(message, inner)
        {
        }
    }
}
