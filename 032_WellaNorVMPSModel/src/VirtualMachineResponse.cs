/*
 * Carries the name and ID of a virtual machine as a data-contract reply, with no behaviour of its
 * own.
 */
using System;
using System.Runtime.Serialization;

namespace WellaNor.VMPS.Model {
    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    [Serializable()]
    public class VirtualMachineResponse {
        [DataMember()]
        public String Name { get; set; }
        [DataMember()]
        public Guid VirtualMachineID { get; set; }
    }
}
