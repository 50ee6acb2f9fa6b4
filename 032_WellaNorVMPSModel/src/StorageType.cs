/*
 * Storage kinds (local disk, NAS or SAN) as a byte-backed enum serializable by data contract.
 */
using System;
using System.Runtime.Serialization;

namespace WellaNor.VMPS.Model
{
    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    [Serializable]
    public enum StorageType : byte
    {
        [EnumMember]
        LocalDisk,
        [EnumMember]
        NAS,
        [EnumMember]
        SAN
    }
}
