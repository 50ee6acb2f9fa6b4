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
        PrimaryMachineNeedsRevert,

        /// <summary>
        /// The upgrade failed and can be retried after the failing action is fixed.
        /// </summary>
        UpgradeWithReinstallAction,

        /// <summary>
        /// The upgrade failed and the machine has to be rolled back.
        /// </summary>
        UpgradeWithRollback,

        /// <summary>
        /// The upgrade failed and the components have to be reinstalled from the source.
        /// </summary>
        UpgradeWithReinstallSource
    }
}
