namespace EvteTo.RaldaVik.Management.Agent
{
    extern alias WellaNorCommon;


    using WellaNor = WellaNorCommon::WellaNor.Common;

    /// <summary>
    /// Defines a service to log messages to the TCA log files.
    /// </summary>
    public class LoggingService : ILoggingService
    {
        #region Methods
        #region ILoggingService Implementation
        /// <summary>
        /// Writes a message to info log.
        /// </summary>
        /// <param name="arguments">The message or exception to write to the log.</param>
        public void WriteInfo(params object[] arguments)
        {
            WellaNor.Tracking.Logs.WriteInfo(arguments);
        }

        /// <summary>
        /// Writes a message to info log.
        /// </summary>
        /// <param name="format">The format of the message to write to the log.</param>
        /// <param name="arguments">The message or exception to write to the log.</param>
        public void WriteInfoFormatted(string format, params object[] arguments)
        {
            // Format and arguments are passed separately so the library, not the caller, builds
            // the final string.
            WellaNor.Tracking.Logs.WriteInfoFormatted(format, arguments);
        }

        /// <summary>
        /// Writes a message to exception log.
        /// </summary>
        /// <param name="arguments">The message or exception to write to the log.</param>
        public void WriteException(params object[] arguments)
        {
            WellaNor.Tracking.Logs.WriteException(arguments);
        }

        /// <summary>
        /// Writes a message to debug log.
        /// </summary>
        /// <param name="format">The format of the message to write to the log.</param>
        /// <param name="arguments">The message or exception to write to the log.</param>
        public void WriteDebugFormatted(string format, params object[] arguments)
        {
            WellaNor.Tracking.Logs.WriteDebugFormatted(format, arguments);
        }

        /// <summary>
        /// Writes a message to trace log.
        /// </summary>
        /// <param name="arguments">The message or exception to write to the log.</param>
        public void WriteTrace(params object[] arguments)
        {
            WellaNor.Tracking.Logs.WriteTrace(arguments);
        }

        /// <summary>
        /// Writes a message to trace log.
        /// </summary>
        /// <param name="format">The format of the message to write to the log.</param>
        /// <param name="arguments">The message or exception to write to the log.</param>
        public void WriteTraceFormatted(string format, params object[] arguments)
        {
            WellaNor.Tracking.Logs.WriteTraceFormatted(format, arguments);
        }
        #endregion
        #endregion
    }
}
