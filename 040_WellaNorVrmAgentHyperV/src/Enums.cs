/*
 * Enumerations for BIOS boot devices, computer-system enabled states, and the NIC kind that
 * selects emulated or synthetic Ethernet ports.
 */
namespace WellaNor.Vrm.Agent.HyperV
{
    public enum BiosElementBootOrder
    {
        Floppy = 0,
        CDRom = 1,
        Disk = 2,
        Legacy = 3
    }

    /// <summary>
    /// Marked non-CLS-compliant because ushort, its underlying type, is not a CLS type.
    /// </summary>
    [System.CLSCompliant(false)]
    public enum ComputerSystemEnabledState : ushort
    {
        Unknown = 0,
        Enabled = 2,
        Disabled = 3,
        Paused = 32768,
        Suspended = 32769,
        Starting = 32770,
        Snapshotting = 32771,
        Migrating = 32772,
        Saving = 32773,
        Stopping = 32774,
        Deleted = 32775,
        Pausing = 32776,
    }

    public enum HyperVNetworkInterfaceCardType
    {
        Legacy,
        Synthetic
    }
}
