/*
 * Host operating system kinds, byte-backed and numbered by declaration order: ESX 0, Xen 1, HyperV
 * 2.
 */
using System;
using System.Runtime.Serialization;

namespace WellaNor.VMPS.Model
{
    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    [Serializable]
    public enum HostOsType : byte
    {
        [EnumMember]
        ESX,
        [EnumMember]
        Xen,
        [EnumMember]
        HyperV
    }
}
