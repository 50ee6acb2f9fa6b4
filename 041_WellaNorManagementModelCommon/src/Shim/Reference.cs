// The data-contract half of the Provision service reference: the types ProvisionClient sends and
// receives. Names, namespaces and members follow the service's contracts (WellaNor.VMPS.Model), so
// that what this side serializes is read back by the service side and the workflows.
using System;
using System.CodeDom.Compiler;
using System.Runtime.Serialization;

namespace WellaNor.ManagementModel.Common.Shim
{
    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name = "BaseEntityOfguid", Namespace = "http://schemas.datacontract.org/2004/07/WellaNor.VMPS.Model")]
    [KnownType(typeof(VrmEntityBase))]
    [Serializable]
    public partial class BaseEntityOfguid
    {
        [DataMember]
        public Guid ID { get; set; }
    }

    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name = "BaseEntityOfstring", Namespace = "http://schemas.datacontract.org/2004/07/WellaNor.VMPS.Model")]
    [KnownType(typeof(WorkflowState))]
    [Serializable]
    public partial class BaseEntityOfstring
    {
        [DataMember]
        public string ID { get; set; }
    }

    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name = "VrmEntityBase", Namespace = "http://WellaNor.Common.BaseModel")]
    [KnownType(typeof(VrmEntityWithDescription))]
    [Serializable]
    public partial class VrmEntityBase : BaseEntityOfguid
    {
        [DataMember]
        public string Name { get; set; }
    }

    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name = "VrmEntityWithDescription", Namespace = "http://WellaNor.Common.BaseModel")]
    [KnownType(typeof(Request))]
    [KnownType(typeof(RequestAudit))]
    [Serializable]
    public partial class VrmEntityWithDescription : VrmEntityBase
    {
        [DataMember]
        public string Description { get; set; }
    }

    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name = "IdentityToken", Namespace = "http://WellaNor.VMPS.Model")]
    [Serializable]
    public partial class IdentityToken
    {
        [DataMember]
        public string ImpersonatingUser { get; set; }

        [DataMember]
        public string User { get; set; }
    }

    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name = "NameValue", Namespace = "http://WellaNor.VMPS.Model")]
    [Serializable]
    public partial class NameValue
    {
        [DataMember]
        public bool IsEncrypted { get; set; }

        [DataMember]
        public bool IsHidden { get; set; }

        [DataMember]
        public bool IsRuntime { get; set; }

        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public string Value { get; set; }
    }

    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name = "RequestUpdate", Namespace = "http://WellaNor.VMPS.Model")]
    [Serializable]
    public partial class RequestUpdate
    {
        [DataMember]
        public string Information { get; set; }

        [DataMember]
        public Guid RequestID { get; set; }
    }

    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name = "LeaseUpdate", Namespace = "http://WellaNor.VMPS.Model")]
    [Serializable]
    public partial class LeaseUpdate
    {
        [DataMember]
        public string Information { get; set; }

        [DataMember]
        public DateTime? RequestDate { get; set; }

        [DataMember]
        public Guid RequestID { get; set; }
    }

    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name = "VirtualMachineResponse", Namespace = "http://WellaNor.VMPS.Model")]
    [Serializable]
    public partial class VirtualMachineResponse
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public Guid VirtualMachineID { get; set; }
    }

    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name = "WorkflowEvent", Namespace = "http://WellaNor.VMPS.Model")]
    [Serializable]
    public partial class WorkflowEvent
    {
        [DataMember]
        public string Name { get; set; }

        [DataMember]
        public bool UserEvent { get; set; }
    }

    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name = "WorkflowState", Namespace = "http://WellaNor.VMPS.Model")]
    [Serializable]
    public partial class WorkflowState : BaseEntityOfstring
    {
        [DataMember]
        public WorkflowEvent[] Events { get; set; }
    }

    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name = "RequestApprover", Namespace = "http://WellaNor.VMPS.Model")]
    [Serializable]
    public partial class RequestApprover
    {
        [DataMember]
        public RequestAuditType ApprovalState { get; set; }

        [DataMember]
        public long Flags { get; set; }

        [DataMember]
        public int Priority { get; set; }

        [DataMember]
        public string User { get; set; }
    }

    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name = "RequestAudit", Namespace = "http://WellaNor.VMPS.Model")]
    [Serializable]
    public partial class RequestAudit : VrmEntityWithDescription
    {
        [DataMember]
        public RequestAuditType AuditType { get; set; }

        [DataMember]
        public DateTime? EventDate { get; set; }

        [DataMember]
        public Guid RequestID { get; set; }

        [DataMember]
        public WorkflowState State { get; set; }

        [DataMember]
        public string User { get; set; }
    }

    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name = "Request", Namespace = "http://WellaNor.VMPS.Model")]
    [KnownType(typeof(LeaseExtension))]
    [KnownType(typeof(RequestWithAudit))]
    [Serializable]
    public partial class Request : VrmEntityWithDescription
    {
        [DataMember]
        public RequestApprover[] Approvers { get; set; }

        [DataMember]
        public DateTime? CompletionDate { get; set; }

        [DataMember]
        public decimal? Cost { get; set; }

        [DataMember]
        public Guid GroupID { get; set; }

        [DataMember]
        public string GroupName { get; set; }

        [DataMember]
        public Guid HostID { get; set; }

        [DataMember]
        public string HostName { get; set; }

        [DataMember]
        public DateTime? LastActionDate { get; set; }

        [DataMember]
        public string LastActionState { get; set; }

        [DataMember]
        public RequestAuditType LastActionType { get; set; }

        [DataMember]
        public string LastActionUser { get; set; }

        [DataMember]
        public NameValue[] Properties { get; set; }

        [DataMember]
        public string Reason { get; set; }

        [DataMember]
        public string ReasonFilter { get; set; }

        [DataMember]
        public ulong ReasonFlags { get; set; }

        [DataMember]
        public DateTime? RequestDate { get; set; }

        [DataMember]
        public WorkflowState State { get; set; }

        [DataMember]
        public RequestType Type { get; set; }

        [DataMember]
        public string User { get; set; }

        [DataMember]
        public Guid VirtualMachineID { get; set; }

        [DataMember]
        public string VirtualMachineName { get; set; }

        [DataMember]
        public WorkflowState VirtualMachineState { get; set; }

        [DataMember]
        public Guid VirtualMachineTemplateID { get; set; }

        [DataMember]
        public Guid WorkflowID { get; set; }

        [DataMember]
        public string WorkflowName { get; set; }
    }

    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name = "LeaseExtension", Namespace = "http://WellaNor.VMPS.Model")]
    [Serializable]
    public partial class LeaseExtension : Request
    {
    }

    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name = "RequestWithAudit", Namespace = "http://WellaNor.VMPS.Model")]
    [KnownType(typeof(WellaNor.ManagementModel.Common.ReclamationRequest))]
    [Serializable]
    public partial class RequestWithAudit : Request
    {
        [DataMember]
        public RequestAudit[] AuditEntries { get; set; }
    }
}

namespace WellaNor.ManagementModel.Common
{
    using WellaNor.ManagementModel.Common.Shim;

    /// <summary>
    /// The reclamation request of the Provision service reference. ProvisionClient and the
    /// management model's shim operations name it in this namespace.
    /// </summary>
    [GeneratedCode("System.Runtime.Serialization", "4.0.0.0")]
    [DataContract(Name = "ReclamationRequest", Namespace = "http://WellaNor.VMPS.Model")]
    [Serializable]
    public partial class ReclamationRequest : RequestWithAudit
    {
    }
}
