namespace EvteTo.RaldaVik.Management.Commands.LogBundling
{
    /// <summary>
    /// The kinds of bundle the command utilities collect.
    /// </summary>
    public enum LogBundleType
    {
        /// <summary>
        /// Component, install, event and IIS logs for support.
        /// </summary>
        Support,

        /// <summary>
        /// Metrics and history logs.
        /// </summary>
        Telemetry
    }
}
