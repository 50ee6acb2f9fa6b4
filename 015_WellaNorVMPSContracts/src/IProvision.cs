/*
 * WCF service contract for virtual machine provisioning: requesting and registering machines,
 * handling lease extension and reclamation requests, accepting or rejecting batches of requests,
 * and raising machine or request events on the service. Every operation sets an explicit Action
 * URI, and the server dispatches on those strings, so they must stay identical on client and
 * server. None of the void operations set IsOneWay, so each call still waits for the service's
 * reply and passes faults back to the caller.
 */
namespace WellaNor.VMPS.Contracts {
    using System;
    using System.Collections.Generic;
    using System.ServiceModel;
    using WellaNor.VMPS.Model;

    [ServiceContract(Name = "Provision", Namespace = "http://wellanor.com/VMPS")]
    public interface IProvision {
        /// <summary>
        /// Clients and server match this operation by the wire name RequestVirtualMachine2 and its
        /// Action URI, not by the C# method name. Renaming the method keeps the wire format;
        /// changing either attribute value does not.
        /// </summary>
        [OperationContract(Name = "RequestVirtualMachine2", Action = "http://wellanor.com/VMPS/RequestVirtualMachineRequest")]
        VirtualMachineResponse RequestVirtualMachine(IdentityToken securityToken, Guid virtualMachineTemplateID,
            Guid groupID, List<NameValue> properties, string reasonForRequest);

        /// <summary>
        /// The Action URI names a lease extension request rather than a notification, so the wire
        /// name and the method name differ; keep the string as it stands when renaming the method.
        /// </summary>
        [OperationContract(Action = "http://wellanor.com/VMPS/RequestLeaseExtensionRequest")]
        void NotifyGroupAdminOfLeaseExtensionRequest(IdentityToken securityToken, LeaseExtension request);

        [OperationContract(Action = "http://wellanor.com/VMPS/RegisterExistingVirtualMachine")]
        void RegisterExistingVirtualMachine(IdentityToken securityToken, Guid virtualMachineID,
            Guid hostReservationID, Guid hostStorageReservationID, Guid virtualMachineTemplateID, string owner);

        [OperationContract(Action = "http://wellanor.com/VMPS/AcceptVirtualMachineRequest")]
        void AcceptVirtualMachineRequest(IdentityToken securityToken, List<RequestUpdate> requests);

        [OperationContract(Action = "http://wellanor.com/VMPS/AcceptLeaseExtensionRequest")]
        void AcceptLeaseExtensionRequests(IdentityToken securityToken, List<LeaseUpdate> requests);

        [OperationContract(Action = "http://wellanor.com/VMPS/RejectVirtualMachineRequestRequest")]
        void RejectVirtualMachineRequest(IdentityToken securityToken, List<RequestUpdate> requests);

        [OperationContract(Action = "http://wellanor.com/VMPS/RejectLeaseExtensionRequests")]
        void RejectLeaseExtensionRequests(IdentityToken securityToken, List<LeaseUpdate> requests);

        [OperationContract(Action = "http://wellanor.com/VMPS/TriggerUpdateMachineNotesEvents")]
        void TriggerUpdateMachineNotesEvents(IdentityToken identityToken, Guid machineId);

        [OperationContract(Action = "http://wellanor.com/VMPS/TriggerUpdateMachineOwnerEvents")]
        void TriggerUpdateMachineOwnerEvents(IdentityToken identityToken, Guid machineId);

        [OperationContract(Action = "http://wellanor.com/VMPS/FireVirtualMachineEvent")]
        void FireVirtualMachineEvent(IdentityToken identityToken, Guid virtualMachineID, string eventName, object data);
        
        [OperationContract(Action = "http://wellanor.com/VMPS/FireReclamationRequestEvent")]
        void FireReclamationRequestEvent(IdentityToken identityToken, Guid requestID, string eventName, object data);
        
        [OperationContract(Action = "http://wellanor.com/VMPS/SubmitReclamationRequest")]
        void SubmitReclamationRequest(IdentityToken securityToken, ReclamationRequest request);

        /// <summary>
        /// Unlike RequestVirtualMachine, this takes a PropertyList rather than a list of NameValue
        /// pairs, plus a set of usernames and a per-user count, and returns a bool.
        /// </summary>
        [OperationContract(Action = "http://wellanor.com/VMPS/SubmitVirtualMachineRequests")]
        bool SubmitVirtualMachineRequests(IdentityToken identityToken, Guid templateID, Guid groupID,
            PropertyList properties, string reasonForRequest, List<string> usernames, int vmsPerUser);
    }
}
