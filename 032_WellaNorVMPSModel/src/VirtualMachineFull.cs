using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace WellaNor.VMPS.Model {
    /// <summary>
    /// VirtualMachineFull extends the VirtualMachineConfig to provide additional
    /// information that is useful and relevant once the Virtual Machine has
    /// been deployed.  The Requests list provides the list of request
    /// transactions that have been made on the Virtual Machine.
    /// </summary>
    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    [Serializable()]
    public class VirtualMachineFull : VirtualMachineConfig {
        /// <summary>
        /// Requests list provides the list of request transactions that have been
        /// made on the Virtual Machine.
        /// </summary>
        [DataMember()]
        public List<Request> Requests { get; set; }
    }

}
