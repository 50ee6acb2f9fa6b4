/*
 * A physical location entity; the Ex form lists the hosts placed there.
 */
using System;
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace WellaNor.VMPS.Model {
    
	[Serializable()]
	[DataContractAttribute(Namespace="http://WellaNor.VMPS.Model")]
	public class PhysicalLocation  : VrmEntity
    {
   }

    [Serializable()]
    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    public class PhysicalLocationEx : PhysicalLocation
    {
        [DataMember]
        public List<Host> Hosts { get; set; }
    }
}
