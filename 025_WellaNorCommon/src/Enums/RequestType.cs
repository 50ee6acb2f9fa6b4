/*
 * Defines byte-backed request kinds, 0 to 6, exposed as a data contract for service messages.
 */
using System;
using System.Runtime.Serialization;

namespace WellaNor.Common.Enums
{
    /// <summary>
    /// DataContractSerializer writes enum members by name, so renaming one changes the serialized
    /// form even when its number stays the same.
    /// </summary>
    [Serializable]
    [DataContract(Namespace="http://WellaNor.VMPS.Model")]
    public enum RequestType : byte
    {
        [EnumMember]
        CreateVM = 0,  //Create a new Box 
        [EnumMember]
        ExtendLease = 1,  //Extend an existing Box's Lease date
        [EnumMember]
        Reclamation = 2,  //Destroy(Reclaim) a physical box
        [EnumMember]
        PowerOn = 3,		//turn on a Box
        [EnumMember]
        PowerOff = 4,		//shutoff a Box(hard shut down)
        [EnumMember]
        RequestVM = 5,  //Create a new Box for the admin to setup
        [EnumMember]
        ReconfigureAmazonVM = 6  //Change hardware settings on an Amazon box
    }
}
