namespace WellaNor.Vrm.Agent
{
    public enum DiskMode
    {
        ReadWrite,
        ReadOnly,
        Persistent
    }

    public enum DiskType
    {
        Disk,
        CdRom
    }

    /// <summary>
    /// Whether the machine may boot from a disk; True is another name for Bootable. MachineRoot is
    /// the volume that holds the machines.
    /// </summary>
    public enum BootableType
    {
        NonBootable,
        Bootable,
        True = Bootable,
        MachineRoot,
        NotBootable = NonBootable
    }

    /// <summary>
    /// Kind of device in a boot order; the longer names are other names for the same kinds.
    /// </summary>
    public enum BootableDeviceType
    {
        Floppy,
        Cd,
        Disk,
        Network,
        CdRomDrive = Cd,
        DiskDrive = Disk,
        NetworkCard = Network
    }

    public enum NetworkInterfaceCardType
    {
        Virtual,
        Physical,
        Emulated,
        Standard = Virtual
    }

    /// <summary>
    /// Generated (or Automatic): the hypervisor assigns the address; Static (or Specified): the
    /// given one is kept; Evteto: the address the hypervisor generated, as read back from it.
    /// </summary>
    public enum MacAddressType
    {
        Generated,
        Static,
        Specified = Static,
        Automatic = Generated,
        Evteto
    }

    /// <summary>
    /// Power states of a machine; the names are those the hypervisors report (TurnedOn and
    /// TurnedOff are other names for On and Off).
    /// </summary>
    public enum MachineState
    {
        unknown,
        Halted,
        Paused,
        Running,
        Suspended,
        Stopped,
        UNKNOWN,
        Unknown,
        On,
        Off,
        Other,
        TurnedOn = On,
        TurnedOff = Off
    }

    /// <summary>
    /// Platform flags of a machine; the lower-cased names are the hypervisor's keys.
    /// </summary>
    public enum PlatformSupport
    {
        Acpi,
        Apic,
        Nx,
        Pae,
        Viridian
    }

    /// <summary>
    /// Kinds of storage pool; the names match the storage types the hypervisors report.
    /// </summary>
    public enum StoragePoolType
    {
        Unknown,
        Local,
        Ext,
        Lvm,
        LvmoIscsi,
        LvmoHba,
        NFS,
        Iso,
        Udev,
        Cifs,
        Vmfs,
        VMMStoragePool,
        Disk,
        ThinVolume,
        StorageCluster,
        Cluster = StorageCluster
    }
}
