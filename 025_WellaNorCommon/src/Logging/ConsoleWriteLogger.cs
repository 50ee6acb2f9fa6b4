/*
 * Writes log lines to the console, one line per call, each with a prefix built by FormatMessage
 * from the local time and a level tag.
 */
using System;
using System.Text;

namespace WellaNor.Common.Logging
{
    public class ConsoleWriteLogger : ILogger
    {
        public void LogInfo(params Object[] objects)
        {
            var msg = FormatMessage("INFO", objects);
            Console.WriteLine(msg);
        }

        public void LogError(params Object[] objects)
        {
            string msg = FormatMessage("ERROR", objects);
            Console.WriteLine(msg);
        }

        public void LogTrace(params Object[] objects)
        {
            string msg = FormatMessage("TRACE", objects);
            Console.WriteLine(msg);
        }

        public void LogDebug(params Object[] objects)
        {
            string msg = FormatMessage("DEBUG", objects);
            Console.WriteLine(msg);
        }

        /// <summary>
        /// Joins the objects with no separator after a "[time] [LEVEL]: " prefix and writes NULL
        /// for null items: LogInfo("a", null, 3) yields "[&lt;time&gt;] [INFO]: aNULL3".
        /// </summary>
        private string FormatMessage(String type, params Object[] objects)
        {
            StringBuilder msg = new StringBuilder();
            msg.Append(string.Format("[{0}] [{1}]: ", DateTime.Now.ToLocalTime(), type));
            for (int i = 0; i < objects.Length; i++)
            {
                if (objects[i] != null)
                {
                    msg.Append(objects[i].ToString());
                }
                else
                {
                    msg.Append("NULL");
                }

            }
            return (msg.ToString());
        }
    }
}
