namespace EvteTo.RaldaVik.Management.Agent
{
    /// <summary>
    /// Interface of the logging service.
    /// </summary>
    public interface ILoggingService
    {
        /// <summary>
        /// Writes a collection of parameters to the output, using the Information tracing level.
        /// </summary>
        /// <param name="arguments">The collection of parameters to write.</param>
        void WriteInfo(params object[] arguments);

        /// <summary>
        /// Formats the values of the parameters and writes the result to the output, using the Information tracing level.
        /// </summary>
        /// <param name="format">The format to use.</param>
        /// <param name="arguments">The collection of parameters to format and write.</param>
        void WriteInfoFormatted(string format, params object[] arguments);

        /// <summary>
        /// Formats the values of the parameters and writes the result to the output, using the Debug tracing level.
        /// </summary>
        /// <param name="format">The format to use.</param>
        /// <param name="arguments">The collection of parameters to format and write.</param>
        void WriteDebugFormatted(string format, params object[] arguments);

        /// <summary>
        /// Writes a collection of parameters to the output, using the Trace tracing level.
        /// </summary>
        /// <param name="arguments">The collection of parameters to write.</param>
        void WriteTrace(params object[] arguments);

        /// <summary>
        /// Formats the values of the parameters and writes the result to the output, using the Trace tracing level.
        /// </summary>
        /// <param name="format">The format to use.</param>
        /// <param name="arguments">The collection of parameters to format and write.</param>
        void WriteTraceFormatted(string format, params object[] arguments);

        /// <summary>
        /// Writes an exception to the output, using the Critical tracing level.
        /// </summary>
        /// <param name="arguments">The collection of parameters to write.</param>
        void WriteException(params object[] arguments);
    }
}
