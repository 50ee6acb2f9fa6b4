/*
 * Describes a virtual machine template as a data-contract entity: default CPU, memory and disk
 * sizes with nullable maximum counterparts, lease and expiry days, cost, approval and workflow
 * links, assigned groups and tracking timestamps. Most members are plain serialized properties,
 * and two setters add logic. Assigning Groups empties the existing list and refills it through
 * AddGroup, which stores derived group objects as plain GroupBase copies. Assigning WorkflowInfo
 * copies its ID into WorkflowID.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Runtime.Serialization;

namespace WellaNor.VMPS.Model
{
    [Serializable]
    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    public class VirtualMachineTemplate : VrmEntityWithDescription, IHasTrackingTime
    {
        public VirtualMachineTemplate() { }

        private WorkflowInfo workflowInfo = new WorkflowInfo();
        private List<GroupBase> groups = new List<GroupBase>();

        /// <summary>
        /// Alias for the base ID with no DataMember attribute, so it is not serialized on its own;
        /// reading or writing it reads or writes ID.
        /// </summary>
        public Guid VirtualMachineTemplateID { get { return ID; } set { ID = value; } }


        [DataMember]
        public string MachinePrefix { get; set; }
        [DataMember]
        public int ExpireDays { get; set; }
        [DataMember]
        public int LeaseDays { get; set; }
        [DataMember]
        public int? LeaseDaysMax { get; set; }
        [DataMember]
        public int CpuCount { get; set; }
        [DataMember]
        public int? CpuCountMax { get; set; }
        [DataMember]
        public long MemoryInMB { get; set; }
        [DataMember]
        public long? MemoryMaxMB { get; set; }
        [DataMember]
        public long DiskSize0InGB { get; set; }
        [DataMember]
        public long? DiskSizeMaxGB { get; set; }
        [DataMember]
        public bool Enabled { get; set; }
        [DataMember]
        public bool RequiresApproval { get; set; }
        [DataMember]
        public byte BlueprintType { get; set; }
        [DataMember]
        public bool IsMaster { get; set; }
        [DataMember]
        public bool IsGlobal { get; set; }
        [DataMember]
        public decimal? Cost { get; set; }
        [DataMember]
        public int? MaxVMsPerUser { get; set; }


        [DataMember]
        public Guid ParentID { get; set; }
        [DataMember]
        public Guid WorkflowID { get; set; }
        [DataMember]
        public Guid ApprovalPolicyId { get; set; }

        [DataMember]
        public List<GroupBase> Groups
        {
            get { return groups; }
            set
            {
                // The field can be null when a serializer builds the object without running field
                // initializers, so it is recreated before Clear is called.
                if (groups == null) { groups = new List<GroupBase>(); }
                groups.Clear();
                foreach (GroupBase g in value)
                {
                    AddGroup(g);
                }
            }
        }
        public void AddGroup(GroupBase group)
        {
            // Same null guard as the Groups setter, because AddGroup can also be called directly;
            // null groups are ignored rather than stored.
            if (groups == null) { groups = new List<GroupBase>(); }
            if (group == null) { return; }

            // Exact type comparison: an instance of a subclass fails it and is wrapped by the
            // GroupBase copy constructor, so the list holds only GroupBase objects.
            if (group.GetType() == typeof(GroupBase))
            {
                groups.Add(group);
            }
            else
            {
                groups.Add(new GroupBase(group));
            }
        }

        [DataMember]
        public WorkflowInfo WorkflowInfo
        {
            get { return this.workflowInfo; }
            set 
            {
                this.workflowInfo = value;
                // A null value clears WorkflowInfo but leaves WorkflowID unchanged; for example,
                // setting info with ID X and then null keeps WorkflowID equal to X.
                if (value != null)
                {
                    WorkflowID = value.ID;
                }
            }
        }

        [DataMember]
        public string Members { get; set; }

        public VirtualMachineTemplate(VirtualMachineTemplate template)
        {
            this.Copy<VirtualMachineTemplate>(template);
        }

        [DataMember]
        public DateTime? CreatedAt
        {
            get;
            set;
        }

        [DataMember]
        public DateTime? UpdatedAt
        {
            get;
            set;
        }

        [DataMember]
        public DateTime? DeletedAt
        {
            get;
            set;
        }

        [DataMember]
        public Guid ReservationPolicyID {get; set; }
        
        [DataMember]
        public byte MachineType { get; set; }

        [DataMember]
        public string InterfaceTypeId { get; set; }
    }
}
