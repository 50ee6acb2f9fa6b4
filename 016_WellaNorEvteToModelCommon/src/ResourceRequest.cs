/*
 * Data contract for a resource request on one virtual machine: the requesting user, a reason, CPU
 * and memory amounts, an execution type, an optional schedule, shutdown and retry flags, and lists
 * of adapters and volumes.
 */
using System;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;

namespace WellaNor.EvteToModel.Common
{
    [DataContract]
    public class ResourceRequest
    {
        [DataMember]
        public Guid VirtualMachineId { get; set; }

        [DataMember]
        public int RequestingUser { get; set; }

        [DataMember]
        public string Reason { get; set; }

        [DataMember]
        public int Cpu { get; set; }

        [DataMember]
        public int Memory { get; set; }

        [DataMember]
        public byte ExecutionType { get; set; }

        /// <summary>
        /// Null means no schedule was given.
        /// </summary>
        [DataMember]
        public DateTime? Schedule { get; set; }

        [DataMember]
        public bool ForceShutdown { get; set; }

        [DataMember]
        public bool Retry { get; set; }

        /// <summary>
        /// With no constructor, these lists stay null until assigned or deserialized.
        /// </summary>
        [DataMember]
        public Collection<NetworkAdapter> NetworkAdapters { get; set; }

        [DataMember]
        public Collection<StorageVolume> StorageVolumes { get; set; }
    }
}
