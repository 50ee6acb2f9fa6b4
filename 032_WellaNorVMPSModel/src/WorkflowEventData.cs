using System;
using System.Runtime.Serialization;

namespace WellaNor.VMPS.Model
{
    /// <summary>
    /// Workflow extensions can initiator this event to send custom data to the UI.
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    public class WorkflowEventData
    {
        /// <summary>
        /// User associated with this event.
        /// </summary>
        [DataMember]
        public string User { get; set; }

        /// <summary>
        /// DTO that UI should execute.
        /// </summary>
        [DataMember]
        public object EventData { get; set; }

        /// <summary>
        /// There is no parameterless constructor, so every instance is built through this one.
        /// </summary>
        public WorkflowEventData(string user, object eventData)
        {
            User = user;
            EventData = eventData;
        }
    }
}
