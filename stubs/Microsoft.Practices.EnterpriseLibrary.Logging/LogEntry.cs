// Stand-in for Enterprise Library Logging (Microsoft.Practices.EnterpriseLibrary.Logging): the log entry.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Threading;

namespace Microsoft.Practices.EnterpriseLibrary.Logging
{
    /// <summary>One log message with its categories, severity and the context it was written in.</summary>
    public class LogEntry
    {
        public LogEntry()
        {
            Message = string.Empty;
            Title = string.Empty;
            Categories = new List<string>();
            Severity = TraceEventType.Information;
            Priority = -1;
            TimeStamp = DateTime.UtcNow;
            MachineName = Environment.MachineName;
            AppDomainName = AppDomain.CurrentDomain.FriendlyName;
            var process = Process.GetCurrentProcess();
            ProcessId = process.Id.ToString(CultureInfo.InvariantCulture);
            ProcessName = process.ProcessName;
            ManagedThreadName = Thread.CurrentThread.Name;
            // The library sets Win32ThreadId to the operating system's native thread id. This stub
            // uses the managed thread id instead, so the value does not match what the library
            // would log.
            Win32ThreadId = Thread.CurrentThread.ManagedThreadId.ToString(CultureInfo.InvariantCulture);
            ExtendedProperties = new Dictionary<string, object>();
        }

        public string Message { get; set; }
        public string Title { get; set; }
        public ICollection<string> Categories { get; set; }
        public TraceEventType Severity { get; set; }
        public int Priority { get; set; }
        public int EventId { get; set; }
        public DateTime TimeStamp { get; set; }
        public string MachineName { get; set; }
        public string AppDomainName { get; set; }
        public string ProcessId { get; set; }
        public string ProcessName { get; set; }
        public string ManagedThreadName { get; set; }
        public string Win32ThreadId { get; set; }
        public Guid ActivityId { get; set; }
        public IDictionary<string, object> ExtendedProperties { get; set; }

        public string TimeStampString
        {
            get { return TimeStamp.ToString(CultureInfo.CurrentCulture); }
        }

        public override string ToString()
        {
            return new Formatters.TextFormatter().Format(this);
        }
    }
}
