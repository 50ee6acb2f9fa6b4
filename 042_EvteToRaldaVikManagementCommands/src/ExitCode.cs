namespace EvteTo.RaldaVik.Management.Commands.RaldaVikInstaller
{
    /// <summary>
    /// Exit codes returned by the installer sub-commands.
    /// </summary>
    internal enum ExitCode
    {
        /// <summary>
        /// The command completed successfully.
        /// </summary>
        Success = 0,

        /// <summary>
        /// The command failed.
        /// </summary>
        Failed = 1,
    }
}
