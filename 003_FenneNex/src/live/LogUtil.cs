/*
 * Writes log lines to the console and appends them, prefixed with the current time, to
 * csharpLog.txt. The file is opened on the first call and kept in static fields for later ones.
 * The overloads with a format only run String.Format and pass the result to the core LogOut.
 */
using System;
using System.IO;
using System.Windows;

namespace FenneNex.live
{
    public static class LogUtil
    {
        /// <summary>
        /// Opened on the first LogOut; sw wraps it, and both are reused by every later call.
        /// </summary>
        static FileStream fs = null;

        static StreamWriter sw = null;

        public static void LogOut(String content)
        {
            // Every failure inside this try is swallowed. If the file cannot be opened, fs stays
            // null and the next call tries again.
            try
            {
                Console.WriteLine(content);
                if (fs == null)
                {
                    // A relative name, resolved against the process's current directory.
                    // OpenOrCreate does not truncate, so earlier log text is kept and the seek
                    // below appends.
                    fs = new FileStream("csharpLog.txt", FileMode.OpenOrCreate, FileAccess.Write);
                    sw = new StreamWriter(fs);
                }
                sw.BaseStream.Seek(0, SeekOrigin.End);
                // The format's own \n plus WriteLine's line end leave a blank line after each
                // entry.
                sw.WriteLine("{0}:{1}\n", DateTime.Now, content);
                // Flushed on every call, so each entry is in the file as soon as LogOut returns.
                sw.Flush();
            }
            catch (Exception)
            {

            }


        }
        /// <summary>
        /// String.Format runs outside the core method's try, so a bad format string throws to the
        /// caller.
        /// </summary>
        public static void LogOut(String format, Object arg0, Object arg1)
        {
            LogUtil.LogOut(String.Format(format, arg0, arg1));
        }
        public static void LogOut(String format, Object arg0)
        {
            LogUtil.LogOut(String.Format(format, arg0));
        }

        public static void LogOut(String format, Object arg0, Object arg1, Object arg2)
        {
            LogUtil.LogOut(String.Format(format, arg0, arg1, arg2));
        }

        public static void LogOut(String format, Object arg0, Object arg1, Object arg2, Object arg3, Object arg4)
        {
            LogUtil.LogOut(String.Format(format, arg0, arg1, arg2, arg3, arg4));
        }

        public static void LogOut(String format, Object arg0, Object arg1, Object arg2, Object arg3)
        {
            LogUtil.LogOut(String.Format(format, arg0, arg1, arg2, arg3));
        }
    }
}
