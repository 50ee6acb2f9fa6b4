using System;
using System.Collections.Generic;
using WellaNor.Vrm.Agent.Common.Model;
using WellaNor.Vrm.Agent.vSphere;


namespace WellaNor.Vrm.Agent.vSphere
{
    /// <summary>
    /// EvteTo Virtual Machine
    /// </summary>
    public class VSphereVirtualMachine : Machine<VSphereDisk, VSphereNetworkInterfaceCard>
    {
        /// <summary>
        /// Virtual machine's first IPV4 address
        /// </summary>
        internal string IPAddress { get; set; }

        /// <summary>
        /// EvteTo operating system type
        /// </summary>
        internal string OperatingSystemType { get; set; }

        /// <summary>
        /// Virtual Machine's folder location in VirtualCenter
        /// </summary>
        public string VirtualCenterFolder { get; set; }

        /// <summary>
        /// Datastore cluster's name in VirtualCenter
        /// </summary>
        public string DatastoreClusterName { get; set; }

        /// <summary>
        /// Datastore cluster's external reference id
        /// </summary>
        public string DatastoreClusterExternalReferenceId { get; set; }

        /// <summary>
        /// Datastore cluster's Storage DRS enabled state for the machine
        /// </summary>
        public bool DatastoreClusterAutomationLevel { get; set; }
        
        /// <summary>
        /// Datastore cluster's Storage DRS behavior for the machine
        /// </summary>
        public string DatastoreClusterAutomationBehavior { get; set; }

        /// <summary>
        /// VM Hardware Version. The format is vmx-nn, where nn is the hardware revision number. Example: "vmx-07"
        /// </summary>
        internal string HardwareVersion { get; set; }

        /// <summary>
        /// Gets/sets disk bus adapter type
        /// </summary>
        internal VirtualDiskAdapterType VirtualDiskAdapterType { get; set; }

        /// <summary>
        /// SCSI bus sharing state
        /// </summary>
        internal VirtualScsiSharing ScsiSharing { get; set; }

        /// <summary>
        /// Network Adapter type for the machine
        /// </summary>
        internal EvteToNetworkAdapterType NetworkAdapterType { get; set; }

        /// <summary>
        /// Has NetworkAdapterType been explicitly specified by the user previously - used to check if NIC type needs to be updated on clone/reconfigure
        /// </summary>
        internal bool NetworkAdapterTypeUserSet { get; set; }

        /// <summary>
        /// Amount of memory, in bytes, to reserve on the host when the virtual machine is powered on. 
        /// The service console reservation is added to this value.
        /// The value returned is aligned down to a megabyte boundary.
        /// </summary>
        public ulong MemoryReservationBytes { get; set; }

        /// <summary>
        /// Reverses the byte order of the first three GUID groups and keeps the last two; for
        /// example 00112233-4455-6677-8899-aabbccddeeff becomes
        /// 33221100-5544-7766-8899-aabbccddeeff.
        /// </summary>
        private Guid SwizzleBiosGuid()
        {
            var biosUuid = base.BiosGuid.ToString();

            var vmdkUuid = string.Empty + biosUuid[6] + biosUuid[7] +
                           biosUuid[4] + biosUuid[5] +
                           biosUuid[2] + biosUuid[3] +
                           biosUuid[0] + biosUuid[1] + "-" +
                           biosUuid[11] + biosUuid[12] +
                           biosUuid[9] + biosUuid[10] + "-" +
                           biosUuid[16] + biosUuid[17] +
                           biosUuid[14] + biosUuid[15] + "-" +
                           biosUuid[19] + biosUuid[20] +
                           biosUuid[21] + biosUuid[22] + "-" +
                           biosUuid[24] + biosUuid[25] +
                           biosUuid[26] + biosUuid[27] +
                           biosUuid[28] + biosUuid[29] +
                           biosUuid[30] + biosUuid[31] +
                           biosUuid[32] + biosUuid[33] +
                           biosUuid[34] + biosUuid[35];

            return new Guid(vmdkUuid);
        }

        /// <summary>
        /// Gets/sets the BIOS Id (GUID) string.
        /// ***Note, this vSphere implementation always swizzles the 
        /// BIOS GUIDs in the spirit of making them conform to the 
        /// OTA specification.
        /// </summary>
        public override Guid BiosGuid
        {
            // Each read swizzles the stored value, so reading and writing back the same value
            // swizzles it again.
            get
            {
                return SwizzleBiosGuid();
            }
            set
            {
                base.BiosGuid = value;
            }
        }

        /// <summary>
        /// Total combined disk capacity of all disks attached to the virtual machine
        /// </summary>
        public UInt64 TotalDiskSizeBytes
        {
            get
            {
                UInt64 totalDiskSizeBytes = 0;
                // Unsigned addition wraps silently on overflow unless checked arithmetic is
                // enabled.
                foreach (VSphereDisk disk in Disks)
                {
                    totalDiskSizeBytes += disk.SizeInBytes;
                }

                return totalDiskSizeBytes;
            }
        }

        /// <summary>
        /// Name of the datastore where vm files were placed
        /// </summary>
        public string DefaultDataStoreName
        {
            get
            {
                // The machine storage path wins, then the first disk's pool; with no path and no
                // disks the result is null.
                if (!String.IsNullOrEmpty(VMStoragePath))
                    return VMStoragePath;
                return Disks.Count < 1 ? null : Disks[0].StoragePoolName;
            }
        }

        /// <summary>
        /// Gets the custom properties collection for the virtual machine
        /// </summary>
        public Dictionary<string, string> CustomProperties
        {
            get
            {
                return _customProperties;
            }
        }

        /// <summary>
        /// Guest tools parsed network adapters, ipaddresses and net masks
        /// </summary>
        public List<GuestNic> GuestNics { get; set; }

        /// <summary>
        /// Override the host selected on VCenter
        /// </summary>
        public string ForceHost { get; set; }

        public VSphereHostSelectionPolicy HostSelectionPolicy { get; set; }

        public int ResourceLeaseDurationSec { get; set; }

        //initialize the most common defaults that may be overridden by derived classes
        private void Initialize()
        {
            VirtualCenterFolder = "VRM";
            VirtualDiskAdapterType = VirtualDiskAdapterType.lsiLogic;
            ScsiSharing = VirtualScsiSharing.noSharing;
            NetworkAdapterType = EvteToNetworkAdapterType.Vlance;
            MemoryReservationBytes = 0;
        }

        /// <summary>
        /// End users may wish to store custom information to be used with their custom workflows/scripts
        /// </summary>
        private readonly Dictionary<string, string> _customProperties = new Dictionary<string, string>();

        /// <summary>
        /// Constructs a EvteTo Virtual Machine with defaults
        /// </summary>
        public VSphereVirtualMachine()
        {
            Initialize();
        }

        /// <summary>
        /// Constructs a EvteTo Virtual Machine
        /// </summary>
        /// <param name="name">Virtual machine name</param>
        /// <param name="description">Virtual machine description</param>
        /// <param name="cpu">Number of processors</param>
        /// <param name="memory">Amount of Ram in megabytes</param>
        public VSphereVirtualMachine(string name, string description, uint cpu, ulong memory)
            : base(name, description, cpu, memory)
        {
            Initialize();
        }
    }
}
