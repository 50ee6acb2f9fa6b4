using System.Diagnostics;

namespace WellaNor.Common
{
    /// <summary>
    /// Callback method for outputting logs to a preferred format.
    /// </summary>
    /// <param name="severity">The type of the logged message</param>
    /// <param name="message">The logged message</param>
    public delegate void LogOutputFunc(TraceEventType severity, string message);
}
