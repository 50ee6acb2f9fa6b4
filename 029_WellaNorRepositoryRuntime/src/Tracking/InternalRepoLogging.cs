namespace WellaNor.Repository.Runtime.Tracking
{
    using System;
    using System.Diagnostics;
    using WellaNor.Common.Tracking;

    /// <summary>
    /// The repository's own log: the repository cannot log through its own data service, so its
    /// errors go to the local log.
    /// </summary>
    internal sealed class InternalRepoLogging
    {
        private static readonly InternalRepoLogging instance = new InternalRepoLogging();

        private InternalRepoLogging()
        {
        }

        public static InternalRepoLogging Instance
        {
            get { return instance; }
        }

        public void WriteException(Exception exception, TraceEventType eventType)
        {
            string category = eventType == TraceEventType.Warning ? "Warning" : "Error";
            Logs.WriteToLog(eventType, category, exception == null ? string.Empty : exception.ToString());
        }
    }
}
