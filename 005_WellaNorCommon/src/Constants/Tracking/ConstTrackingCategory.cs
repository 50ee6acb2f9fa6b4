using System;
using System.Diagnostics;

namespace WellaNor.Common.Constants.Tracking
{
    /// <summary>
    /// The log categories written by Logs, and the severity each one stands for.
    /// </summary>
    public static class ConstTrackingCategory
    {
        public const string Error = "Error";

        public const string Warning = "Warning";

        public const string Debug = "Debug";

        public const string Trace = "Trace";

        public const string Info = "Info";

        /// <summary>
        /// Gives the severity of a category name (ignoring case): Error, Warning, Debug and Trace
        /// (Verbose), and Information for Info or any other name.
        /// </summary>
        public static TraceEventType GetEventType(string category)
        {
            if (string.Equals(category, Error, StringComparison.OrdinalIgnoreCase))
            {
                return TraceEventType.Error;
            }

            if (string.Equals(category, Warning, StringComparison.OrdinalIgnoreCase))
            {
                return TraceEventType.Warning;
            }

            if (string.Equals(category, Debug, StringComparison.OrdinalIgnoreCase) ||
                string.Equals(category, Trace, StringComparison.OrdinalIgnoreCase))
            {
                return TraceEventType.Verbose;
            }

            return TraceEventType.Information;
        }
    }
}
