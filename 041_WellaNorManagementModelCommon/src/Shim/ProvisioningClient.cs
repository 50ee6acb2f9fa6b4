namespace WellaNor.ManagementModel.Common.Shim {
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://wellanor.com/VMPS", ConfigurationName="Provision")]
    public interface Provision {
        
        [System.ServiceModel.OperationContractAttribute(Action="http://wellanor.com/VMPS/RequestVirtualMachineRequest", ReplyAction="http://wellanor.com/VMPS/Provision/RequestVirtualMachine2Response")]
        VirtualMachineResponse RequestVirtualMachine2(IdentityToken securityToken, System.Guid virtualMachineTemplateID, System.Guid groupID, NameValue[] properties, string reasonForRequest);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://wellanor.com/VMPS/RequestLeaseExtensionRequest", ReplyAction="http://wellanor.com/VMPS/Provision/NotifyGroupAdminOfLeaseExtensionRequestRespon" +
            "se")]
        void NotifyGroupAdminOfLeaseExtensionRequest(IdentityToken securityToken, LeaseExtension request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://wellanor.com/VMPS/RegisterExistingVirtualMachine", ReplyAction="http://wellanor.com/VMPS/Provision/RegisterExistingVirtualMachineResponse" +
            "")]
        void RegisterExistingVirtualMachine(IdentityToken securityToken, System.Guid virtualMachineID, System.Guid hostReservationID, System.Guid hostStorageReservationID, System.Guid virtualMachineTemplateID, string owner);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://wellanor.com/VMPS/AcceptVirtualMachineRequest", ReplyAction="http://wellanor.com/VMPS/Provision/AcceptVirtualMachineRequestResponse")]
        void AcceptVirtualMachineRequest(IdentityToken securityToken, RequestUpdate[] requests);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://wellanor.com/VMPS/AcceptLeaseExtensionRequest", ReplyAction="http://wellanor.com/VMPS/Provision/AcceptLeaseExtensionRequestsResponse")]
        void AcceptLeaseExtensionRequests(IdentityToken securityToken, LeaseUpdate[] requests);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://wellanor.com/VMPS/RejectVirtualMachineRequestRequest", ReplyAction="http://wellanor.com/VMPS/Provision/RejectVirtualMachineRequestResponse")]
        void RejectVirtualMachineRequest(IdentityToken securityToken, RequestUpdate[] requests);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://wellanor.com/VMPS/RejectLeaseExtensionRequests", ReplyAction="http://wellanor.com/VMPS/Provision/RejectLeaseExtensionRequestsResponse")]
        void RejectLeaseExtensionRequests(IdentityToken securityToken, LeaseUpdate[] requests);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://wellanor.com/VMPS/TriggerUpdateMachineNotesEvents", ReplyAction="http://wellanor.com/VMPS/Provision/TriggerUpdateMachineNotesEventsResponse" +
            "")]
        void TriggerUpdateMachineNotesEvents(IdentityToken identityToken, System.Guid machineId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://wellanor.com/VMPS/TriggerUpdateMachineOwnerEvents", ReplyAction="http://wellanor.com/VMPS/Provision/TriggerUpdateMachineOwnerEventsResponse" +
            "")]
        void TriggerUpdateMachineOwnerEvents(IdentityToken identityToken, System.Guid machineId);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://wellanor.com/VMPS/FireVirtualMachineEvent", ReplyAction="http://wellanor.com/VMPS/Provision/FireVirtualMachineEventResponse")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(IdentityToken))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(WorkflowState))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(WorkflowEvent[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(WorkflowEvent))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestUpdate[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestUpdate))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LeaseUpdate[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LeaseUpdate))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReclamationRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestWithAudit))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestAudit[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestAudit))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VrmEntityWithDescription))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VrmEntityBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseEntityOfguid))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseEntityOfstring))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(string[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(NameValue[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(NameValue))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VirtualMachineResponse))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LeaseExtension))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Request))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestApprover[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestAuditType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestApprover))]
        void FireVirtualMachineEvent(IdentityToken identityToken, System.Guid virtualMachineID, string eventName, object data);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://wellanor.com/VMPS/FireReclamationRequestEvent", ReplyAction="http://wellanor.com/VMPS/Provision/FireReclamationRequestEventResponse" +
            "")]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(string[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(NameValue[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(NameValue))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VirtualMachineResponse))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LeaseExtension))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(Request))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestApprover[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseEntityOfstring))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestAuditType))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(WorkflowState))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(WorkflowEvent[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(WorkflowEvent))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestUpdate[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestUpdate))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LeaseUpdate[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(LeaseUpdate))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(ReclamationRequest))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestWithAudit))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestAudit[]))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestAudit))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VrmEntityWithDescription))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(VrmEntityBase))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(RequestApprover))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(IdentityToken))]
        [System.ServiceModel.ServiceKnownTypeAttribute(typeof(BaseEntityOfguid))]
        void FireReclamationRequestEvent(IdentityToken identityToken, System.Guid requestID, string eventName, object data);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://wellanor.com/VMPS/SubmitReclamationRequest", ReplyAction="http://wellanor.com/VMPS/Provision/SubmitReclamationRequestResponse")]
        void SubmitReclamationRequest(IdentityToken securityToken, ReclamationRequest request);
        
        [System.ServiceModel.OperationContractAttribute(Action="http://wellanor.com/VMPS/SubmitVirtualMachineRequests", ReplyAction="http://wellanor.com/VMPS/Provision/SubmitVirtualMachineRequestsResponse")]
        bool SubmitVirtualMachineRequests(IdentityToken identityToken, System.Guid templateID, System.Guid groupID, NameValue[] properties, string reasonForRequest, string[] usernames, int vmsPerUser);
    }
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="RequestAuditType", Namespace="http://WellaNor.VMPS.Model")]
    public enum RequestAuditType : byte {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Created = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Resubmitted = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Assigned = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        UserNotified = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Approved = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Rejected = 5,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Expired = 6,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Edited = 7,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        StateChanged = 8,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Completed = 80,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Deleted = 90,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Closed = 91,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Create = 100,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Resubmit = 101,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Assign = 102,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        UserNotify = 103,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Approve = 104,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Reject = 105,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Expire = 106,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Edit = 108,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Complete = 180,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Delete = 190,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Close = 191,
    }

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Runtime.Serialization", "4.0.0.0")]
    [System.Runtime.Serialization.DataContractAttribute(Name="RequestType", Namespace="http://WellaNor.VMPS.Model")]
    public enum RequestType : byte {
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        CreateVM = 0,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ExtendLease = 1,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        Reclamation = 2,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        PowerOn = 3,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        PowerOff = 4,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        RequestVM = 5,
        
        [System.Runtime.Serialization.EnumMemberAttribute()]
        ReconfigureAmazonVM = 6,
    }
}
