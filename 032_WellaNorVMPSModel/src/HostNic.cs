/*
 * A host's physical network adapter, identified by network name, MAC and port. The Ex form adds
 * the resolved Host and the virtual machines on that adapter.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using WellaNor.Common;

namespace WellaNor.VMPS.Model {

    [Serializable()]
    [DataContract(Namespace="http://WellaNor.VMPS.Model")]
    public class HostNic : VrmEntity
    {
        [DataMember]
        public Guid HostID { get; set; }
        [DataMember]
        public string NetworkName { get; set; }
        [DataMember]
        public string MacID { get; set; }
        [DataMember]
        public string PortID { get; set; }
    }

    [Serializable()]
    [DataContract(Namespace="http://WellaNor.VMPS.Model")]
    public class HostNicEx : HostNic
    {
        [DataMember]
        public Host Host {get; set;}
        /// <summary>
        /// Holds full VirtualMachine objects rather than IDs.
        /// </summary>
        [DataMember]
        public List<VirtualMachine> VirtualMachines { get; set; }
    }
}
