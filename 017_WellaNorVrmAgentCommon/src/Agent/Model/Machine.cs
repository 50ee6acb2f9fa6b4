using System;
using System.Collections.Generic;

namespace WellaNor.Vrm.Agent
{
    /// <summary>
    /// A virtual machine (or template) with its processors, memory, devices and state.
    /// </summary>
    public abstract class Machine<TDisk, TNetworkInterfaceCard> : BaseManagementAgentObject
        where TDisk : Disk
        where TNetworkInterfaceCard : NetworkInterfaceCard
    {
        private Guid _biosGuid;

        protected Machine()
        {
            Disks = new List<TDisk>();
            NetworkInterfaceCards = new List<TNetworkInterfaceCard>();
            CdRoms = new List<CdRom>();
            BootOrder = new List<BootableDevice>();
            PlatformSupportDictionary = new Dictionary<PlatformSupport, bool>();
            MachineState = MachineState.unknown;
        }

        protected Machine(string name, string description, uint numberOfProcessors, ulong memoryInBytes)
            : this()
        {
            Name = name;
            Description = description;
            NumberOfProcessors = numberOfProcessors;
            MemoryInBytes = memoryInBytes;
        }

        public uint NumberOfProcessors { get; set; }

        public ulong MemoryInBytes { get; set; }

        public List<TDisk> Disks { get; private set; }

        public List<TNetworkInterfaceCard> NetworkInterfaceCards { get; private set; }

        public List<CdRom> CdRoms { get; private set; }

        public List<BootableDevice> BootOrder { get; private set; }

        public Dictionary<PlatformSupport, bool> PlatformSupportDictionary { get; private set; }

        public ManagementEndpoint ManagementEndpoint { get; set; }

        public MachineState MachineState { get; set; }

        /// <summary>
        /// Address (or name) the machine is reached at on the network.
        /// </summary>
        public string Endpoint { get; set; }

        public string Owner { get; set; }

        /// <summary>
        /// Whether the disks grow on demand; null when not known.
        /// </summary>
        public bool? IsThinProvision { get; set; }

        /// <summary>
        /// Storage pool that holds the machine's own files.
        /// </summary>
        public string VMStoragePath { get; set; }

        public DateTime? CreatedDate { get; set; }

        public DateTime? LastPowerOnDate { get; set; }

        public DateTime? LastPowerOffDate { get; set; }

        /// <summary>The id of the machine's record in the repository.</summary>
        public Guid InternalId { get; set; }

        /// <summary>Cores per socket; 0 leaves it to the hypervisor.</summary>
        public uint NumberOfCores { get; set; }

        public string ResourcePoolName { get; set; }

        public string ResourcePoolUniqueId { get; set; }

        public bool? IsEagerZero { get; set; }

        /// <summary>The guest customization to apply.</summary>
        public string SysprepName { get; set; }

        /// <summary>The machine or template this one is cloned from.</summary>
        public Machine<TDisk, TNetworkInterfaceCard> Template { get; set; }

        public bool IsTemplate { get; set; }

        public string OperatingSystem { get; set; }

        public string OperatingSystemFamily { get; set; }

        public virtual Guid BiosGuid
        {
            get { return _biosGuid; }
            set { _biosGuid = value; }
        }

        /// <summary>
        /// Puts devices in the order the hypervisor numbers them; by default the order they were added.
        /// </summary>
        public virtual IEnumerable<T> Order<T>(IEnumerable<T> disks)
        {
            return disks;
        }
    }
}
