/*
 * Records a virtual-center event against a machine, with its type, status, timing and target.
 * EventID has no DataMember attribute, so it is left out of data-contract serialization, while the
 * whole VirtualMachine object is included.
 */
using System;
using System.Runtime.Serialization;

namespace WellaNor.VMPS.Model {
    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    [Serializable()]
    public class VirtualMachineVCEvent : VrmEntity {
        public Guid EventID { get; set; }

        [DataMember()]
        public String Type { get; set; }
        
        [DataMember()]
        public String Status { get; set; }
        
        [DataMember()]
        public DateTime RecordedTime { get; set; }
        
        [DataMember()]
        public DateTime StartTime { get; set; }
        
        [DataMember()]
        public DateTime CompletedTime { get; set; }
        
        [DataMember()]
        public String Target { get; set; }

        [DataMember()]
        public VirtualMachine VirtualMachine { get; set; }

        [DataMember()]
        public bool UserEvent { get; set; }
    }
}
