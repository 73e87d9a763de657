/*
 * Public ApplicationException subclass with just the message and inner-exception constructors;
 * being public, it can be caught outside this assembly.
 */
using System;

namespace import_questions_c.exception
{
    /** 试题不存在的异常*/
    public class PaperQuestionNoExistException : ApplicationException
    {
        public PaperQuestionNoExistException(string message)
          : base(message)
        {
        }

        public PaperQuestionNoExistException(string message, Exception inner)
            : base(message, inner)
        {
        }
	
    }
}
