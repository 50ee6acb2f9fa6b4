using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace WellaNor.VMPS.Model {

    /// <summary>
    /// VirtualMachineConfig encapsulates the attributes of a VM that are configurable
    /// using the EvteTo virtual center.  The configuration of a VM consists of the
    /// number and type of disk and network interface cards that are presented to 
    /// guest operating.  Although the class derives from VirtualMachineEx, the
    /// the hardware attributes are not considered part of the consolidated 
    /// identity of the virtual machine.
    /// </summary>
    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    [Serializable]
    public class VirtualMachineConfig : VirtualMachineEx {
        /// <summary>
        /// Drives represents the collection of logical disks and associated
        /// file systems that are attached to a virtual machine.
        /// </summary>
        [DataMember()]
        public List<VirtualMachineLogicalDisk> Drives {
            get { return _drives; }
            set {
                _drives = value;
            }
        }

        /// <summary>
        /// Disks represents the collection of virtual-disk objects that are 
        /// associated with a virtual machine, each disk is attached to a
        /// virtual machines virtual SCSI adapters.
        /// </summary>
        [DataMember()]
        public List<VirtualMachinePhysicalDisk> Disks {
            get { return _disks; }
            set {
                _disks = value;
            }
        }

        /// <summary>
        /// Represents the collection of network adapters that are configured
        /// on the virtual-machine container.
        /// </summary>
        [DataMember()]
        public List<VirtualMachineNic> NetworkCards {
            get { return _networkCards; }
            set {
                _networkCards = value;
            }
        }

        /// <summary>
        /// Adds a physical network adapter to the collection of network cards
        /// that are configured on this virtual-machine container.
        /// </summary>
        /// <param name="nic">Physical network adapter to be added.</param>
        /// <param name="order">The presentation order.</param>
        public void AddHostNic(HostNic nic, int order) {
            // A host NIC counts as a duplicate only when both the network name and the order
            // match; the same network at another order is added.
            foreach (VirtualMachineNic existingnic in NetworkCards) {
                if (existingnic.Network.NetworkName.Equals(nic.NetworkName) && existingnic.Order == order) {
                    return;         //Ignore duplicates
                }
            }

            // Adds to the backing list directly, so the list must not be replaced by null.
            _networkCards.Add(new VirtualMachineNic(order, nic));
        }

        /// <summary>
        /// Adds a virtual network adapter to the collection of network cards
        /// that are configured on this virtual-machine container.
        /// </summary>
        /// <param name="nic">Virtual network adapter to be added.</param>
        public void AddNetwork(VirtualMachineNic nic) {
            // Configured with separate out bound and in bound network perhaps
            // the managment entry exists
            foreach (VirtualMachineNic existingnic in NetworkCards) {
                // Matches on network name alone; an existing NIC only takes the new order and
                // nothing else from the incoming one.
                if (existingnic.Network.NetworkName.Equals(nic.Network.NetworkName)) {
                    existingnic.Order = nic.Order;
                    return;
                }
            }

            // Sets the machine foreign key before adding.
            nic.VirtualMachineID = ID;          //Make sure FK set when using synchronous server
            _networkCards.Add(nic);
        }

        /// <summary>
        /// Adds a logical volume to the collection of logical disks that are
        /// configured on this virtual-machine container.
        /// </summary>
        /// <param name="drive">Virtual drive to be added.</param> 
        public void AddVirtualMachineLogicalDisk(VirtualMachineLogicalDisk drive) {
            _drives.Add(drive);
            // Links the drive back to this machine, which also copies this machine's ID into the
            // drive.
            drive.VirtualMachine = this;
        }

        /// <summary>
        /// Adds a virtual disk to the collection of hard disks that are 
        /// configured on this virtual-machine container.
        /// </summary>
        /// <param name="disk">Virtual disk to be added.</param> 
        public void AddVirtualMachinePhysicalDisk(VirtualMachinePhysicalDisk disk) {
            // If any disk has no ExternalDiskID, disks are matched by Name; otherwise they are
            // matched by ExternalDiskID.
            var containsFlatFile = _disks.Exists(d => d.ExternalDiskID == null);

            foreach (var existingdisk in _disks) {
                // Equals is called on the existing disk's values, so a null name or ID on an
                // existing disk throws.
                if ((!containsFlatFile && existingdisk.ExternalDiskID.Equals(disk.ExternalDiskID)) ||
                    (containsFlatFile && existingdisk.Name.Equals(disk.Name))) {
                    //Can update the drive size later but for now just set the storage to that of the controller
                    existingdisk.TotalCapacityInGB = disk.TotalCapacityInGB;
                    existingdisk.Storage = disk.Storage;
                    // Only capacity and storage are updated on a match; the incoming disk is not
                    // added or linked.
                    return;
                }
            }

            _disks.Add(disk);
            disk.VirtualMachine = this;
        }

        public StorageReservation StorageReservation {
            get { return storageReservation; }
            set {
                if (value != null) {
                    HostStorageReservationID = value.ID;
                    // Needs value.Storage to be set, or this line throws.
                    StoragePath = value.Storage.StoragePath;
                    storageReservation = value;
                } else {
                    HostStorageReservationID = Guid.Empty;
                    StoragePath = null;
                    storageReservation = null;
                }
            }
        }
        private StorageReservation storageReservation;

        private List<VirtualMachineLogicalDisk> _drives = new List<VirtualMachineLogicalDisk>();
        private List<VirtualMachinePhysicalDisk> _disks = new List<VirtualMachinePhysicalDisk>();
        private List<VirtualMachineNic> _networkCards = new List<VirtualMachineNic>();

    }
}
