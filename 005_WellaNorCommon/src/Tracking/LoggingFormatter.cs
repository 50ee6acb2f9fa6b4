using System;
using System.Text;

namespace WellaNor.Common.Tracking
{
    /// <summary>
    /// Turns the arguments given to the Logs.Write methods into one message.
    /// </summary>
    public static class LoggingFormatter
    {
        /// <summary>
        /// Joins the non-null arguments with spaces; an exception is written whole (type, message,
        /// stack trace and inner exceptions).
        /// </summary>
        public static string FormatMessage(params object[] arguments)
        {
            if (arguments == null)
            {
                return string.Empty;
            }

            var builder = new StringBuilder();
            foreach (var argument in arguments)
            {
                if (argument == null)
                {
                    continue;
                }

                if (builder.Length > 0)
                {
                    builder.Append(' ');
                }

                builder.Append(argument.ToString());
            }

            return builder.ToString();
        }
    }
}
