using System;
using System.Runtime.Serialization;

namespace WellaNor.VMPS.Model
{
    /// <summary>
    /// Event Types. Based on the ActivityType that relates to a Job. Each ActivityType has multiple stages,
    /// completed events are at the ActivityType level. Events happened in the various activities
    /// create events with different Types.
    /// </summary>
    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    [Serializable]
    public enum EventType : byte
    {
        [EnumMember]
        CreateVM,
        [EnumMember]
        ExtendLease,
        [EnumMember]
        PowerOn,
        [EnumMember]
        PowerOff
    }

}
