/*
 * Internal ApplicationException subclass that offers only message and message-plus-inner-exception
 * constructors and holds no extra state.
 */
using System;

namespace import_questions_c.exception
{
    /**公式mathml转图片时的异常*/
    class GenerateImageException: ApplicationException
    {
        public GenerateImageException(string message)
          : base(message)
        {
        }

        public GenerateImageException(string message, Exception inner)
            : base(message, inner)
        {
        }
	
    }
}
