using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace WellaNor.VMPS.Model
{
    /// <summary>
    /// This data transfer object was added to support the presentation requirements of the DataCollectionStatus
    /// grid
    /// </summary>
    [Serializable]
    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    public class DataCollectionStatus : VrmEntityBase
    {
        /// <summary>
        /// ID of the Agent used to perform the referenced collection.
        /// </summary>
        [DataMember]
        public Guid AgentID { get; set; }

        /// <summary>
        /// True when a collection start time has been recorded.
        /// </summary>
        public bool IsRunning
        {
            // Being running depends only on having a start time; the Result and LastCollected
            // values do not count.
            get { return CollectionStartTime.HasValue; }
        }

        /// <summary>
        /// ID of task top execute.
        /// </summary>
        [DataMember]
        public Guid FilterSpecGroupID { get; set; }

        /// <summary>
        /// Name of the Task that performs the referenced collection.
        /// </summary>
        [DataMember]
        public string FilterSpecGroupName { get; set; }

        /// <summary>
        /// ID of subordinate task.
        /// </summary>
        [DataMember]
        public Guid FilterSpecID { get; set; }

        /// <summary>
        /// Name of subordinate task. Can be empty string.
        /// </summary>
        [DataMember]
        public string FilterSpecName { get; set; }

        /// <summary>
        /// IDs of the work items associated with this collection.
        /// </summary>
        [DataMember]
        public List<Guid> WorkItems { get; set; }

        /// <summary>
        /// Display name of an <see cref="EntityType"/> instance that identifies the kind of data collection performed.
        /// </summary>
        [DataMember]
        public string EntityName { get; set; }

        /// <summary>
        /// Id of item that is being collected.
        /// </summary>
        [DataMember]
        public Guid EntityID { get; set; }

        /// <summary>
        /// Timestamp of last time collection ran. Can be <b>null</b>
        /// </summary>
        [DataMember]
        public DateTime? LastCollected { get; set; }

        /// <summary>
        /// Indicates if item being collected was collected successfully. Undetermined if item
        /// has not yet been collected.
        /// </summary>
        [DataMember]
        public bool Result { get; set; }

        /// <summary>
        /// Display name of the <see cref="Agent"/> instance referenced by this instance.
        /// </summary>
        [DataMember]
        public string AgentName { get; set; }

        /// <summary>
        /// Cron expression specifying schedule.
        /// </summary>
        public string ScheduleExpression { get; set; }

        /// <summary>
        /// These members are all serialized, while ScheduleExpression above is not.
        /// </summary>
        [DataMember]
        public bool IsDependsOnComplete { get; set; }

        [DataMember]
        public int FrequencyInMinutes { get; set; }

        [DataMember]
        public DateTime? CollectionStartTime { get; set; }

        [DataMember]
        public bool IsDisabled { get; set; }
    }
}
