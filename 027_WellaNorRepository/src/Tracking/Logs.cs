/*
 * Static front for logging in which every method passes its arguments unchanged to the single
 * RepoLoggingSingleton instance. All callers in the process therefore share one logger state,
 * including the tracking source id set by Initialize and the switch for writing to the repository.
 * No method here checks its arguments or catches anything, so behaviour on null or empty input,
 * and any exception, comes from the singleton.
 */
using System;
using System.Diagnostics;

namespace WellaNor.Repository.Tracking
{
    /// <summary>
    /// Writes to the local log and, where configured, to the repository tracking log
    /// (see <see cref="RepoLoggingSingleton"/>). Initialize must be called at startup.
    /// </summary>
    public static class Logs
    {
        public static void Initialize(short trackingSourceId)
        {
            // The id is kept by the shared instance, so a second call from anywhere in the process
            // replaces it for all callers.
            RepoLoggingSingleton.Instance.Initialize(trackingSourceId);
        }

        public static void SetWriteToRepository(bool writeToRepository)
        {
            // Sets a property on the shared instance, so switching repository writes on or off
            // affects every caller at once, not only the current one.
            RepoLoggingSingleton.Instance.WriteToRepository = writeToRepository;
        }

        /// <returns>The id of the tracking log item written, or -1.</returns>
        public static int WriteException(Exception ex)
        {
            return RepoLoggingSingleton.Instance.WriteException(ex);
        }

        /// <returns>The id of the tracking log item written, or -1.</returns>
        public static int WriteException(string message, Exception ex)
        {
            return RepoLoggingSingleton.Instance.WriteException(message, ex);
        }

        public static void WriteError(params object[] objects)
        {
            // The objects arrive as one array; how they are joined into a message is decided by
            // RepoLoggingSingleton, not here.
            RepoLoggingSingleton.Instance.WriteError(objects);
        }

        public static void WriteWarning(params object[] objects)
        {
            RepoLoggingSingleton.Instance.WriteWarning(objects);
        }

        public static void WriteInfo(params object[] objects)
        {
            RepoLoggingSingleton.Instance.WriteInfo(objects);
        }

        public static void WriteDebug(params object[] objects)
        {
            RepoLoggingSingleton.Instance.WriteDebug(objects);
        }

        public static void WriteTrace(params object[] objects)
        {
            RepoLoggingSingleton.Instance.WriteTrace(objects);
        }

        public static void WriteCustom(TraceEventType severity, string categoryName, params object[] args)
        {
            // Severity is a System.Diagnostics.TraceEventType; categoryName and args go to the
            // singleton together with it.
            RepoLoggingSingleton.Instance.WriteCustom(severity, categoryName, args);
        }

        public static void WriteErrorFormatted(string format, params object[] args)
        {
            // The format string and its arguments are passed separately, so any formatting, and
            // any failure from a mismatched format, happens in the singleton.
            RepoLoggingSingleton.Instance.WriteErrorFormatted(format, args);
        }

        public static void WriteWarningFormatted(string format, params object[] args)
        {
            RepoLoggingSingleton.Instance.WriteWarningFormatted(format, args);
        }

        public static void WriteInfoFormatted(string format, params object[] args)
        {
            RepoLoggingSingleton.Instance.WriteInfoFormatted(format, args);
        }

        public static void WriteDebugFormatted(string format, params object[] args)
        {
            RepoLoggingSingleton.Instance.WriteDebugFormatted(format, args);
        }

        public static void WriteTraceFormatted(string format, params object[] args)
        {
            RepoLoggingSingleton.Instance.WriteTraceFormatted(format, args);
        }
    }
}
