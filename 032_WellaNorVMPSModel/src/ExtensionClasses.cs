/*
 * Data contracts for filter specs, the groups that hold them and the schedules that drive those
 * groups. The plain classes link to each other only by Guid IDs. The Ex classes add the resolved
 * objects or child lists next to those IDs. Nothing here keeps an ID in step with its resolved
 * object, so whoever fills an Ex instance must set both.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace WellaNor.VMPS.Model {
    [Serializable()]
    [DataContract(Namespace="http://WellaNor.VMPS.Model")]
    public class FilterSpec : VrmEntity
    {
        [DataMember]
        public string Namespace { get; set; }
        [DataMember]
        public string Path { get; set; }
        [DataMember]
        public string Query { get; set; }
        [DataMember]
        public string Script { get; set; }
        [DataMember]
        public Guid FilterSpecGroupID { get; set; }
        [DataMember]
        public string AgentCapabilityName { get; set; }
    }

    [Serializable()]
    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    public class FilterSpecEx : FilterSpec
    {
        /// <summary>
        /// Setting this object leaves FilterSpecGroupID unchanged, so the two can disagree.
        /// </summary>
        [DataMember] public FilterSpecGroup FilterSpecGroup { get; set; }
    }

    [Serializable()]
    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    public class FilterSpecGroup : VrmEntity
    {
        [DataMember]
        public Guid ScheduleID { get; set; }
        [DataMember]
        public Guid DependsOnFilterSpecGroupID { get; set; }
    }

    [Serializable()]
    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    public class FilterSpecGroupEx : FilterSpecGroup
    {
        [DataMember]
        public List<FilterSpec> FilterSpecs { get; set; }
        [DataMember]
        public Schedule Schedule { get; set; }
    }

    [Serializable()]
    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    public class Schedule : VrmEntity
    {
        [DataMember]
        public string Expression { get; set; }
    }

    [Serializable()]
    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    public class ScheduleEx : Schedule
    {
        /// <summary>
        /// Reverse side of ScheduleID: the groups that point at this schedule.
        /// </summary>
        [DataMember]
        public List<FilterSpecGroup> FilterSpecGroups { get; set; }
    }
}
