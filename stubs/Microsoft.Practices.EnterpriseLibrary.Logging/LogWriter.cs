// Stand-in for Enterprise Library Logging (Microsoft.Practices.EnterpriseLibrary.Logging): the log writer
// that routes each entry to the trace sources of its categories and so to their listeners.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;

namespace Microsoft.Practices.EnterpriseLibrary.Logging
{
    /// <summary>A named trace source: a level switch and the listeners it feeds.</summary>
    public class LogSource : IDisposable
    {
        public LogSource(string name, IEnumerable<TraceListener> listeners, SourceLevels level)
            : this(name, listeners, level, true)
        {
        }

        public LogSource(string name, IEnumerable<TraceListener> listeners, SourceLevels level, bool autoFlush)
        {
            Name = name;
            Listeners = new List<TraceListener>(listeners ?? Enumerable.Empty<TraceListener>());
            Level = level;
            AutoFlush = autoFlush;
        }

        public string Name { get; private set; }
        public IList<TraceListener> Listeners { get; private set; }
        public SourceLevels Level { get; private set; }
        public bool AutoFlush { get; set; }

        /// <summary>Hands the entry to each listener whose filter lets it through, when the source's level allows its severity.</summary>
        public void TraceData(TraceEventType eventType, int id, LogEntry logEntry)
        {
            if (((int)Level & (int)eventType) == 0)
            {
                return;
            }

            var cache = new TraceEventCache();
            foreach (var listener in Listeners)
            {
                if (listener.Filter != null && !listener.Filter.ShouldTrace(cache, Name, eventType, id, null, null, logEntry, null))
                {
                    continue;
                }

                // This stub locks every listener, even one whose IsThreadSafe is true. The
                // library's LogSource, like TraceSource, takes the lock only for listeners that
                // are not thread-safe.
                lock (listener)
                {
                    listener.TraceData(cache, Name, eventType, id, logEntry);
                    if (AutoFlush)
                    {
                        listener.Flush();
                    }
                }
            }
        }

        public void Dispose()
        {
            foreach (var listener in Listeners)
            {
                listener.Dispose();
            }
        }
    }

    /// <summary>Writes log entries to the sources of their categories.</summary>
    public class LogWriter : IDisposable
    {
        private readonly Dictionary<string, LogSource> traceSources;

        /// <summary>
        /// The library's LogWriter also takes log filters and drops entries they reject. This stub
        /// has no filters, so Write passes every entry on to the sources.
        /// </summary>
        public LogWriter(IEnumerable<LogSource> traceSources, LogSource allEventsTraceSource, LogSource notProcessedTraceSource,
            LogSource errorsTraceSource, string defaultCategory, bool tracingEnabled, bool logWarningsWhenNoCategoriesMatch)
        {
            this.traceSources = traceSources.ToDictionary(s => s.Name, StringComparer.OrdinalIgnoreCase);
            AllEventsTraceSource = allEventsTraceSource;
            NotProcessedTraceSource = notProcessedTraceSource;
            ErrorsTraceSource = errorsTraceSource;
            DefaultCategory = defaultCategory;
            TracingEnabled = tracingEnabled;
            LogWarningsWhenNoCategoriesMatch = logWarningsWhenNoCategoriesMatch;
        }

        public IDictionary<string, LogSource> TraceSources { get { return traceSources; } }
        public LogSource AllEventsTraceSource { get; private set; }
        public LogSource NotProcessedTraceSource { get; private set; }
        public LogSource ErrorsTraceSource { get; private set; }
        public string DefaultCategory { get; private set; }
        public bool TracingEnabled { get; private set; }
        public bool LogWarningsWhenNoCategoriesMatch { get; private set; }

        /// <summary>
        /// Sends the entry to every source named by its categories (an entry without categories goes to
        /// the default category), to the all-events source, and, when no category has a source, to the
        /// not-processed source. A listener failure is reported to the errors source.
        /// </summary>
        public void Write(LogEntry log)
        {
            try
            {
                var categories = log.Categories == null || log.Categories.Count == 0
                    ? new[] { DefaultCategory }
                    : log.Categories.ToArray();
                var matched = new List<LogSource>();
                var missing = new List<string>();
                foreach (var category in categories)
                {
                    LogSource source;
                    if (category != null && traceSources.TryGetValue(category, out source))
                    {
                        matched.Add(source);
                    }
                    else
                    {
                        missing.Add(category);
                    }
                }

                foreach (var source in matched)
                {
                    source.TraceData(log.Severity, log.EventId, log);
                }

                if (AllEventsTraceSource != null)
                {
                    AllEventsTraceSource.TraceData(log.Severity, log.EventId, log);
                }

                if (matched.Count == 0 && NotProcessedTraceSource != null)
                {
                    NotProcessedTraceSource.TraceData(log.Severity, log.EventId, log);
                }

                if (missing.Count > 0 && LogWarningsWhenNoCategoriesMatch)
                {
                    ReportError(TraceEventType.Warning, string.Format(CultureInfo.InvariantCulture,
                        "The following categories have no trace source: {0}. Entry: {1}", string.Join(", ", missing), log.Message));
                }
            }
            catch (Exception ex)
            {
                ReportError(TraceEventType.Error, string.Format(CultureInfo.InvariantCulture,
                    "Writing the log entry failed: {0}. Entry: {1}", ex, log.Message));
            }
        }

        public void Write(object message, string category)
        {
            var entry = new LogEntry { Message = message == null ? string.Empty : message.ToString() };
            entry.Categories.Add(category);
            Write(entry);
        }

        public void Dispose()
        {
            foreach (var source in traceSources.Values.Concat(new[] { AllEventsTraceSource, NotProcessedTraceSource, ErrorsTraceSource }))
            {
                if (source != null)
                {
                    source.Dispose();
                }
            }
        }

        private void ReportError(TraceEventType severity, string message)
        {
            if (ErrorsTraceSource == null)
            {
                return;
            }

            var entry = new LogEntry { Message = message, Severity = severity, Title = "Logging error" };
            try
            {
                ErrorsTraceSource.TraceData(severity, 0, entry);
            }
            catch (Exception)
            {
                // The errors source is the last place a failure can be told; nothing remains to tell it to.
            }
        }
    }

    /// <summary>Builds the LogWriter from a configuration source.</summary>
    public class LogWriterFactory : IDisposable
    {
        private readonly IConfigurationSource configurationSource;

        public LogWriterFactory() : this(new SystemConfigurationSource()) { }

        public LogWriterFactory(IConfigurationSource configurationSource)
        {
            this.configurationSource = configurationSource;
        }

        public LogWriter Create()
        {
            return EnterpriseLibraryContainer.CreateDefaultContainer(configurationSource).GetInstance<LogWriter>();
        }

        public void Dispose()
        {
        }
    }
}
