namespace EvteTo.RaldaVik.Upgrade.Common
{
    /// <summary>
    /// Upgrade execution error codes
    /// </summary>
    public enum UpgradeErrorCode
    {
        /// <summary>
        /// No error.
        /// </summary>
        None = 0,

        /// <summary>
        /// General error code.
        /// </summary>
        General,

        /// <summary>
        /// Error code pointing that manual restart is needed.
        /// </summary>
        MachineNeedsRestart,

        /// <summary>
        /// The error code which tells 'The machine needs to rollback to its original snapshot'.
        /// </summary>
        MachineNeedsRevert,

        /// <summary>
        /// Primary machine needs revert.
        /// </summary>
        PrimaryMachineNeedsRevert
    }
}
