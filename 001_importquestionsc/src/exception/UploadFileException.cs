/*
 * Internal ApplicationException subclass exposing only the message and
 * message-with-inner-exception constructors, with no extra data.
 */
using System;

namespace import_questions_c.exception
{
    /**上传文件到文件服务器失败时的异常 */
    class UploadFileException: ApplicationException
    {
        public UploadFileException(string message)
          : base(message)
        {
        }

        public UploadFileException(string message, Exception inner)
            : base(message, inner)
        {
        }
	
    }

}
