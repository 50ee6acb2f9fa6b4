/*
 * A resource pool on one host, sized by memory and CPU count. The Ex form adds the pool's host
 * reservations and a list of queried pools.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace WellaNor.VMPS.Model {
[Serializable()]
[DataContractAttribute(Namespace="http://WellaNor.VMPS.Model")]
public class ResourcePool : VrmEntity
    {
        [DataMember]
        public Guid HostID { get; set; }
        [DataMember]
        public int MemoryInMB { get; set; }
        [DataMember]
        public int NumOfCPUs { get; set; }
    }

    [Serializable()]
    [DataContractAttribute(Namespace = "http://WellaNor.VMPS.Model")]
    public class ResourcePoolEx : ResourcePool
    {
        /// <summary>
        /// No DataMember, so the host is not serialized, while both lists below are.
        /// </summary>
        public Host Host { get; set; } // Host reservations belong to
        [DataMember] public List<HostReservation> Reservations { get; set; } // reservations for the Resource Pool

        [DataMember] public List<ResourcePool> ResourcePools { get; set; } // queried resource pools
    }
}
