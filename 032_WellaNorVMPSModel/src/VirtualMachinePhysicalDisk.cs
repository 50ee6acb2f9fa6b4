/*
 * Describes one virtual disk of a machine, with its capacity, storage and owner links.
 * VirtualMachineConfig.AddVirtualMachinePhysicalDisk matches incoming disks by ExternalDiskID, or
 * by Name once any held disk has no ExternalDiskID.
 */
using System;
using System.Runtime.Serialization;

namespace WellaNor.VMPS.Model {
    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    [Serializable()]
    public class VirtualMachinePhysicalDisk : VrmEntity {
        [DataMember()]
        public long TotalCapacityInGB { get; set; }

        [DataMember()]
        public long UsedCapacityInGB { get; set; }

        [DataMember()]
        public String ExternalDiskID { get; set; }

        [DataMember()]
        public String DeviceID { get; set; }

        [DataMember()]
        public HostStorage Storage {
            get { return storage; }
            set {
                storage = value;
                // Assigning null keeps the previous StorageID.
                if (value != null) {
                    StorageID = value.ID;
                }
            }
        }
        private HostStorage storage;

        [DataMember()]
        public Guid VirtualMachineID { get; set; }

        [DataMember()]
        public Guid StorageID { get; set; }

        [DataMember()]
        public String DiskName { get; set; }

        [DataMember()]
        public bool IsFixed { get; set; }

        private VirtualMachine vm;

        public VirtualMachine VirtualMachine {
            get { return vm; }
            // VirtualMachineID is read from value, so the value must not be null. The object link
            // carries no DataMember, so only the ID is serialized.
            set { vm = value; VirtualMachineID = value.ID; }
        }
    }
}
