using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;

namespace WellaNor.Common.Tracking
{
    /// <summary>
    /// Handler delegate for adding log entries in a common location.
    /// </summary>
    /// <param name="eventType">TraceEvent associated with this log.</param>
    /// <param name="category">Category code the associated log.</param>
    /// <param name="message">Message describing the log details.</param>
    [SuppressMessage("Microsoft.Design", "CA1034:NestedTypesShouldNotBeVisible")]
    public delegate void WriteToLogHandler(TraceEventType eventType, string category, string message);
}
