namespace EvteTo.RaldaVik.Management.Commands.AddInViews
{
    /// <summary>
    /// Prescribes the available management command error codes.
    /// </summary>
    public enum CommandErrorCode
    {
        /// <summary>
        /// None command error code.
        /// </summary>
        None = 0,

        /// <summary>
        /// General command error code.
        /// </summary>
        General = 1,

        /// <summary>
        /// PowerShell script file not accessible command error code.
        /// </summary>
        PowerShellScriptFileNotAccessible = 2,

        /// <summary>
        /// PowerShell security exception command error code.
        /// </summary>
        PowerShellSecurityException = 3,

        /// <summary>
        /// PowerShell checksum failed command error code.
        /// </summary>
        PowerShellChecksumFailed = 4,

        /// <summary>
        /// Execution exception command error code.
        /// </summary>
        PowerShellExecutionError = 5,

        /// <summary>
        /// Machine needs restart command error code.
        /// </summary>
        MachineNeedsRestart = 6,

        /// <summary>
        /// Machine needs revert command error code.
        /// </summary>
        MachineNeedsRevert = 7,

        /// <summary>
        /// Primary machine needs revert command error code.
        /// </summary>
        PrimaryMachineNeedsRevert = 8,

        /// <summary>
        /// Names the add-in commands use for a general failure; each is the General code.
        /// </summary>
        Error = General,
        GeneralError = General,
        GeneralException = General,
        GenericError = General,
        UnknownError = General,
        UnexpectedError = General,
        UnhandledException = General,
        UnrecoverableCommandException = General,
        ExecutionFailed = General,
        OperationFailed = General,
        CommanCompletedWithErrorsErrorCode = General,

        /// <summary>
        /// Names the add-in commands use for MachineNeedsRestart and PrimaryMachineNeedsRevert.
        /// </summary>
        MachineNeedsReboot = MachineNeedsRestart,
        PrimaryNodeNeedsRevert = PrimaryMachineNeedsRevert
    }
}
