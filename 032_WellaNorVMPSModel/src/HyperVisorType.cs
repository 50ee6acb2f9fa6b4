/*
 * Hypervisor kinds as a byte-backed, data-contract-serializable enum, numbered from VirtualCenter
 * 0 through HyperV 3.
 */
using System;
using System.Runtime.Serialization;

namespace WellaNor.VMPS.Model
{
    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    [Serializable]
    public enum HyperVisorType : byte
    {
        [EnumMember] VirtualCenter,
        [EnumMember] ESX,
        [EnumMember] Xen,
        [EnumMember] HyperV
    }
}
