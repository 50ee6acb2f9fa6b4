using System.Runtime.Serialization;

namespace EvteTo.Cafe.EventBrokerTypes
{
    /// <summary>
    /// Specifies a type of event.
    /// </summary>
    public enum EventTopicType
    {
        /// <summary>
        /// A normal event type that should be delivered to any subscribers.
        /// </summary>
        [EnumMember(Value = "REGULAR")]
        Regular = 0,

        /// <summary>
        /// A system event type that should be delivered to any subscribers that
        /// wish to receive system events.
        /// </summary>
        [EnumMember(Value = "SYSTEM")]
        System = 1,

        /// <summary>
        /// An internal event type that is host management specific and will never
        /// be delivered to any subscribers.
        /// </summary>
        [EnumMember(Value = "INTERNAL")]
        Internal = 2,
    }
}
