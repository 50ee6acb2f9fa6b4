/*
 * Client-side WCF proxy for the Provision contract. Each IProvision method passes its arguments
 * unchanged to ClientBase's Channel, which serializes the call to the configured endpoint and
 * either returns the reply or throws. The proxy owns one channel, so a caller creates it, makes
 * calls, then closes it, and aborts instead of closing once a call has faulted the channel. Some
 * parameter names differ from the interface, but the messages are shaped by the contract
 * interface, so this does not change the wire format.
 */
namespace WellaNor.VMPS.Contracts {
    using System.Collections.Generic;
    using System.ServiceModel;
    using WellaNor.VMPS.Model;

    public class ProvisionProxy : ClientBase<IProvision>, IProvision {
        /// <summary>
        /// Uses the client endpoint in application configuration whose contract is IProvision;
        /// ClientBase throws if there is none or more than one.
        /// </summary>
        public ProvisionProxy() {
        }

        /// <summary>
        /// Selects the client endpoint element with this name from configuration.
        /// </summary>
        public ProvisionProxy(string endpointConfigurationName)
            : base(endpointConfigurationName) {
        }

        /// <summary>
        /// Takes the binding and behaviours from the named endpoint, but sends to remoteAddress
        /// instead of the configured address.
        /// </summary>
        public ProvisionProxy(string endpointConfigurationName, string remoteAddress)
            : base(endpointConfigurationName, remoteAddress) {
        }

        /// <summary>
        /// Returns the service's response as received; transport errors and service faults surface
        /// here as exceptions from the channel, not as a return value.
        /// </summary>
        public VirtualMachineResponse RequestVirtualMachine(IdentityToken identityToken, System.Guid virtualMachineTemplateID,
            System.Guid groupID, List<NameValue> properties, string reasonForRequest) {
            return Channel.RequestVirtualMachine(identityToken, virtualMachineTemplateID, groupID, properties, reasonForRequest);
        }

        public void NotifyGroupAdminOfLeaseExtensionRequest(IdentityToken identityToken, LeaseExtension request) {
            Channel.NotifyGroupAdminOfLeaseExtensionRequest(identityToken, request);
        }

        public void RegisterExistingVirtualMachine(IdentityToken identityToken, System.Guid virtualMachineID,
            System.Guid hostReservationID, System.Guid hostStorageReservationID,
            System.Guid virtualMachineTemplateID, string owner) {
            Channel.RegisterExistingVirtualMachine(identityToken, virtualMachineID, hostReservationID, hostStorageReservationID, virtualMachineTemplateID, owner);
        }

        public void AcceptVirtualMachineRequest(IdentityToken identityToken, List<RequestUpdate> approvedRequests) {
            Channel.AcceptVirtualMachineRequest(identityToken, approvedRequests);
        }

        public void AcceptLeaseExtensionRequests(IdentityToken identityToken, List<LeaseUpdate> requests) {
            Channel.AcceptLeaseExtensionRequests(identityToken, requests);
        }

        public void RejectVirtualMachineRequest(IdentityToken identityToken, List<RequestUpdate> rejectedRequests) {
            Channel.RejectVirtualMachineRequest(identityToken, rejectedRequests);
        }

        public void RejectLeaseExtensionRequests(IdentityToken identityToken, List<LeaseUpdate> requests) {
            Channel.RejectLeaseExtensionRequests(identityToken, requests);
        }

        public void TriggerUpdateMachineNotesEvents(IdentityToken identityToken, System.Guid machineId) {
            Channel.TriggerUpdateMachineNotesEvents(identityToken, machineId);
        }

        public void TriggerUpdateMachineOwnerEvents(IdentityToken identityToken, System.Guid machineId) {
            Channel.TriggerUpdateMachineOwnerEvents(identityToken, machineId);
        }

        public void FireVirtualMachineEvent(IdentityToken identityToken, System.Guid virtualMachineID, string eventName, object data) {
            Channel.FireVirtualMachineEvent(identityToken, virtualMachineID, eventName, data);
        }

        public void FireReclamationRequestEvent(IdentityToken identityToken, System.Guid requestID, string eventName, object data) {
            Channel.FireReclamationRequestEvent(identityToken, requestID, eventName, data);
        }

        public void SubmitReclamationRequest(IdentityToken securityToken, ReclamationRequest request) {
            Channel.SubmitReclamationRequest(securityToken, request);
        }

        /// <summary>
        /// Besides RequestVirtualMachine, the only call on this proxy that returns a value; the
        /// bool comes straight from the service reply.
        /// </summary>
        public bool SubmitVirtualMachineRequests(IdentityToken identityToken, System.Guid templateID, System.Guid groupID,
            PropertyList properties, string reasonForRequest, List<string> usernames, int vmsPerUser) {
            return Channel.SubmitVirtualMachineRequests(identityToken, templateID, groupID, properties, reasonForRequest, usernames, vmsPerUser);
        }
    }
}
