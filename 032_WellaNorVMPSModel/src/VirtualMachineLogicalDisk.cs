using System;
using System.Runtime.Serialization;

namespace WellaNor.VMPS.Model {

    /// <summary>
    /// Represents a logical disk that is attached to a
    /// virtual machine - as per Guest OS configuration.
    /// </summary>
    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    [Serializable()]
    public class VirtualMachineLogicalDisk : VrmEntity {
        /// <summary>
        /// TotalCapacityInGB represents the capacity of the logical volume
        /// as configured within the Guest Operating System.
        /// </summary>
        [DataMember()]
        public long TotalCapacityInGB { get; set; }

        [DataMember()]
        public long UsedCapacityInGB { get; set; }

        [DataMember()]
        public Guid VirtualMachineID { get; set; }

        private VirtualMachine vm;

        /// <summary>
        /// VirtualMachine represents the underlying VM container.
        /// </summary>
        public VirtualMachine VirtualMachine {
            get { return vm; }
            // Dereferences value, so null cannot be assigned; it also keeps VirtualMachineID in
            // step.
            set { vm = value; VirtualMachineID = value.ID; }
        }
    }
}
