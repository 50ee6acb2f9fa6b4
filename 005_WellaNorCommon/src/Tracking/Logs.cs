using System;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using WellaNor.Common.Constants.Tracking;
using WellaNor.Common.Tracking.DistributedTracing;
using Microsoft.Practices.EnterpriseLibrary.Common.Configuration;
using Microsoft.Practices.EnterpriseLibrary.Logging;

namespace WellaNor.Common.Tracking
{
    using System;
    using System.Configuration;
    using System.Diagnostics;
    using System.Globalization;

    /// <summary>
    /// Static entry point for logging. Every Write method ends in WriteToLog, so setting
    /// WriteToLogHandler redirects all of them at once.
    /// </summary>
    public static class Logs
    {
        // WriteToLogHandler is used to override the default
        // logging functionality used by EntLib so that the
        // messages appear in the same format regardless of
        // whether they were written by EntLib or this method.
        public static WriteToLogHandler WriteToLogHandler { get; set; }

        public static void WriteException(params object[] arguments)
        {
            // Uses the same severity and category as WriteError, so exceptions and errors cannot
            // be told apart by category.
            WriteToLog(TraceEventType.Error, "Error", LoggingFormatter.FormatMessage(arguments));
        }

        public static void WriteWarning(params object[] arguments)
        {
            WriteToLog(TraceEventType.Warning, "Warning", LoggingFormatter.FormatMessage(arguments));
        }

        public static void WriteError(params object[] arguments)
        {
            WriteToLog(TraceEventType.Error, "Error", LoggingFormatter.FormatMessage(arguments));
        }

        public static void WriteDebug(params object[] arguments)
        {
            // Debug and Trace both map to Verbose and differ only by category, so any filtering
            // between them has to be done by category.
            WriteToLog(TraceEventType.Verbose, "Debug", LoggingFormatter.FormatMessage(arguments));
        }

        public static void WriteTrace(params object[] arguments)
        {
            WriteToLog(TraceEventType.Verbose, "Trace", LoggingFormatter.FormatMessage(arguments));
        }

        public static void WriteInfo(params object[] arguments)
        {
            WriteToLog(TraceEventType.Information, "Info", LoggingFormatter.FormatMessage(arguments));
        }

        /// <summary>
        /// Write a log entry to the disk based on the overridden category.
        /// The level dictates the severity of the log.  
        /// </summary>
        /// <param name="category">"Error" | "Warning" | "Debug" | "Trace" | "Info"</param>
        /// <param name="arguments"></param>
        public static void WriteCustom(string category, params object[] arguments)
        {
            // The severity comes from the category name, and the category string itself is passed
            // on unchanged.
            TraceEventType eventType = ConstTrackingCategory.GetEventType(category);
            WriteToLog(eventType, category, LoggingFormatter.FormatMessage(arguments));
        }

        /// <summary>
        /// Write a log entry to the disk based on the overridden category.
        /// The level dictates the severity of the log.  
        /// </summary>
        /// <param name="category">"Error" | "Warning" | "Debug" | "Trace" | "Info"</param>
        /// <param name="arguments"></param>
        public static void WriteCustom(TraceEventType eventType, string category, params object[] arguments)
        {
            WriteToLog(eventType, category, LoggingFormatter.FormatMessage(arguments));
        }

        public static void WriteDebugFormatted(string format, params object[] args)
        {
            // Formatting uses the invariant culture, so numbers look the same on any server
            // locale. A format with more placeholders than args throws FormatException here,
            // before WriteToLog, so the event-log fallback does not cover it.
            WriteDebug(string.Format(CultureInfo.InvariantCulture, format, args));
        }

        public static void WriteTraceFormatted(string format, params object[] args)
        {
            WriteTrace(string.Format(CultureInfo.InvariantCulture, format, args));
        }

        public static void WriteInfoFormatted(string format, params object[] args)
        {
            WriteInfo(string.Format(CultureInfo.InvariantCulture, format, args));
        }

        public static void WriteWarningFormatted(string format, params object[] args)
        {
            WriteWarning(string.Format(CultureInfo.InvariantCulture, format, args));
        }

        public static void WriteErrorFormatted(string format, params object[] args)
        {
            WriteError(string.Format(CultureInfo.InvariantCulture, format, args));
        }

        public static void WriteFormatted(TraceEventType trackingSeverity, string category, string format, params object[] args)
        {
            WriteToLog(trackingSeverity, category, string.Format(CultureInfo.InvariantCulture, format, args));
        }

        public static void WriteToLog(TraceEventType eventType, string category, string message)
        {
            // When no handler has been set, entries go to Enterprise Library.
            if (WriteToLogHandler == null)
            {
                // Default to the default logging stuff
                WriteToLogWriter(eventType, category, message);
            }
            else
            {
                // Exceptions from a custom handler reach the caller, because the event-log
                // fallback only wraps WriteToLogWriter.
                WriteToLogHandler(eventType, category, message);
            }
        }

        /// <summary>
        /// This is the method that actually calls in to EntLib.
        /// 
        /// You shouldn't call this directly -- you should use
        /// Logs.WriteToLogHandler -- this method is used to provide
        /// support for EntLib by default, but it can be easily overridden.
        /// </summary>
        [SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters",
           MessageId = "System.Diagnostics.EventLog.WriteEntry(System.String,System.String,System.Diagnostics.EventLogEntryType)")]
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public static void WriteToLogWriter(TraceEventType eventType, string category, string message)
        {
            LogWriterFactory factory = null;
            try
            {
                // The writer is resolved from the current container on every call, so a
                // configuration error surfaces here and is caught below.
                LogWriter logWriter = EnterpriseLibraryContainer.Current.GetInstance<LogWriter>();

                // The entry text carries the managed thread id, the root trace id, the current
                // trace id and then the message, laid out by
                // CommonStrings.MessageWithThreadAndContextId.
                LogEntry logEntry = new LogEntry
                {
                    Message = string.Format(CultureInfo.InvariantCulture, CommonStrings.MessageWithThreadAndContextId, Thread.CurrentThread.ManagedThreadId, TraceContextProvider.RootTraceId(), TraceContextProvider.CurrentTraceId(), message),
                    Severity = eventType
                };

                // The category decides which configured listeners receive the entry.
                logEntry.Categories.Add(category);
                logWriter.Write(logEntry);
            }
            catch (Exception ex)
            {
                // Just in case Write() then doesn't work, or LogMessage fails, get it written to an event log somehow
                string fallbackMessage = string.Format(CultureInfo.CurrentCulture, "ERROR WRITING TO LOG: {0} EXCEPTION: {1}", message, ex.Message);
                string eventLogSource = GetEventLogSource();
                try
                {
                    // Writing to the event log can itself fail. The inner catch swallows that, so
                    // a failed log write does not throw into the caller.
                    EventLog.WriteEntry(eventLogSource, fallbackMessage, EventLogEntryType.Error);
                }
                catch (Exception)
                {
                    // We're just trying to write, the message is already out there...
                }
            }
            finally
            {
                if (factory != null)
                {
                    factory.Dispose();
                }
            }
        }

        /// <summary>
        /// Gives the event log source from the EventLogSource app setting, falling back to
        /// "EvteTo" when the setting is missing, empty or whitespace.
        /// </summary>
        private static string GetEventLogSource()
        {
            string eventLogSource = ConfigurationManager.AppSettings.Get("EventLogSource");
            // Trimming makes a whitespace-only value count as empty.
            eventLogSource = eventLogSource == null ? null : eventLogSource.Trim();

            return string.IsNullOrEmpty(eventLogSource) ? "EvteTo" : eventLogSource;
        }
    }
}
