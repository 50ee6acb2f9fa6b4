using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Security;
using WellaNor.ManagementModel.Common.AllocationPolicyService;
using WellaNor.Repository;

namespace WellaNor.ManagementModel.Common.Shim
{
    /// <summary>
    /// Implements a client for Internal_Provision_Service.  This class is being added manually
    /// to avoid coupling the code with VM_Repository.  It is being mececently ported from Client
    /// and may become more suited to being moved to a different assembly.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCode("System.ServiceModel", "4.0.0.0")]
    [System.Diagnostics.DebuggerStepThrough]
    public class ProvisionClient : ClientBase<Provision>, Provision
    {
        #region Constructors

        //
        // Summary:
        //     Initializes a new instance of the Overload:System.ServiceModel.ClientBase`1 class
        //     using the first endpoint configuration section named SystemProvision in a
        //     configuration file as its configuration.
        public ProvisionClient()
        {
            SetCertificateAuth();
        }
        //
        // Summary:
        //     Initializes a new instance of the Overload:System.ServiceModel.ClientBase`1 class
        //     using the specified endpoint configuration section to identify the endpoint
        //     configuration.
        //
        // Parameters:
        //   endpointConfigurationName:
        //     The name of the configuration used to isolate endpoint information from the
        //     configuration file.
        //
        public ProvisionClient(string endpointConfigurationName) : base(endpointConfigurationName)
        {
            SetCertificateAuth();
        }

        //
        // Summary:
        //     Initializes a new instance of the Overload:System.ServiceModel.ClientBase`1 class
        //     using the specified endpoint configuration name and endpoint address.
        //
        // Parameters:
        //   endpointConfigurationName:
        //     The name of the configuration used to isolate endpoint information from the
        //     configuration file.
        //
        //   remoteAddress:
        //     The address of the service endpoint to which the client connects.
        public ProvisionClient(string endpointConfigurationName, string remoteAddress) : base(endpointConfigurationName, remoteAddress)
        {
            SetCertificateAuth();
        }

        //
        // Summary:
        //     Initializes a new instance of the Overload:System.ServiceModel.ClientBase`1 class
        //     using the specified endpoint configuration name and remote address.
        //
        // Parameters:
        //   endpointConfigurationName:
        //     The name of the endpoint configuration to load from the configuration file.
        //
        //   remoteAddress:
        //     The System.ServiceModel.EndpointAddress of the service endpoint to which the
        //     client connects.
        public ProvisionClient(string endpointConfigurationName, EndpointAddress remoteAddress)
            : base(endpointConfigurationName, remoteAddress)
        {
            SetCertificateAuth();
        }
        //
        // Summary:
        //     Initializes a new instance of the Overload:System.ServiceModel.ClientBase`1 class
        //     using the specified endpoint binding and remote address.
        //
        // Parameters:
        //   binding:
        //     The binding with which to call the service.
        //
        //   remoteAddress:
        //     The System.ServiceModel.EndpointAddress of the service endpoint to which the
        //     client connects.
        public ProvisionClient(Binding binding, EndpointAddress remoteAddress)
            : base(binding, remoteAddress)
        {
            SetCertificateAuth();
        }

        #endregion

        private void SetCertificateAuth()
        {
            // This only applied to the BasicHttpBinding used for Remote connections to an ivs via basic http
            // The SslBinding used for local connections to the ivs doesn't need to be specified since security is set via the ICE server certificate config.
            BasicHttpBinding vIvsBinding = Endpoint != null && Endpoint.Binding != null ? // Programmatically created endpoints might have null bindings
                Endpoint.Binding as BasicHttpBinding :
                null;
            if (vIvsBinding != null)
            {
                vIvsBinding.Security.Mode = BasicHttpSecurityMode.TransportWithMessageCredential;
                vIvsBinding.Security.Message.ClientCredentialType = BasicHttpMessageCredentialType.Certificate;

                // Configure the allowed authentication modes. The server certificate is validated by building a chain
                // to a trusted root certification authority.
                if (ChannelFactory.Credentials.ServiceCertificate.SslCertificateAuthentication != null)
                {
                    ChannelFactory.Credentials.ServiceCertificate.SslCertificateAuthentication.CertificateValidationMode = X509CertificateValidationMode.ChainTrust;
                }
                else
                {
                    ChannelFactory.Credentials.ServiceCertificate.SslCertificateAuthentication = new X509ServiceCertificateAuthentication
                    {
                        CertificateValidationMode = X509CertificateValidationMode.ChainTrust
                    };
                }

                ChannelFactory.Credentials.ClientCertificate.Certificate = CafeClientAbstractFactory.DefaultUserCertificate;
            }
        }
        //
        // Summary:
        //     Issues a request for a VM from the specified template.
        //
        // Parameters:
        //   securityToken:
        //     Authentication token
        //
        //   virtualMachineTemplateID:
        //     ID of virtual machine template to instantiate.
        //
        //   groupID:
        //     Group to charge for VM
        //
        //   properties:
        //     VM customization properties
        //
        //   reasonForRequest:
        //     Reason for request
        //
        public VirtualMachineResponse RequestVirtualMachine2(
            IdentityToken securityToken,
            System.Guid virtualMachineTemplateID,
            System.Guid groupID,
            NameValue[] properties,
            string reasonForRequest)
        {
            return Channel.RequestVirtualMachine2(securityToken, virtualMachineTemplateID, groupID, properties, reasonForRequest);
        }
        //
        // Summary:
        //     Notifies the group admin of a request from a user to extend the lease on one
        //     or more VM's.
        //
        // Parameters:
        //   securityToken:
        //     Authentication token
        //
        //   request:
        //     Request object
        //
        //Used by Provision.asmx.cs: do not delete!
        public void NotifyGroupAdminOfLeaseExtensionRequest(
            IdentityToken securityToken,
            LeaseExtension request)
        {
            Channel.NotifyGroupAdminOfLeaseExtensionRequest(securityToken, request);
        }
        //
        // Summary:
        //     Creates a VM request and registers an existing VM (one that's previously been
        //     provisioned on a host) with ICE.
        //
        // Parameters:
        //   securityToken:
        //     Authentication token
        //
        //   virtualMachineID:
        //     ID of the virtual machine to register.
        //
        //   hostReservationID:
        //     ID of reservation for the host which owns the VM.
        //
        //   hostStorageReservationID:
        //     ID of the storage location for the VM.
        //
        //   virtualMachineTemplateID:
        //     ID of the template which most closely models the VM
        //
        //   owner:
        //     Username of person to be assigned ownership of the VM
        //
        //Used by Provision.asmx.cs: do not delete!
        public void RegisterExistingVirtualMachine(
            IdentityToken securityToken,
            System.Guid virtualMachineID,
            System.Guid hostReservationID,
            System.Guid hostStorageReservationID,
            System.Guid virtualMachineTemplateID,
            string owner)
        {
            Channel.RegisterExistingVirtualMachine(securityToken, virtualMachineID, hostReservationID, hostStorageReservationID, virtualMachineTemplateID, owner);
        }
        //
        // Summary:
        //     Approve a request for a VM
        //
        // Parameters:
        //   securityToken:
        //     Authentication token
        //
        //   requests:
        //     Specifies which requests to update
        //
        public void AcceptVirtualMachineRequest(
            IdentityToken securityToken,
            RequestUpdate[] requests)
        {
            Channel.AcceptVirtualMachineRequest(securityToken, requests);
        }
        //
        // Summary:
        //     Approve a request to extend the lease on one or more VM's.
        //
        // Parameters:
        //   securityToken:
        //     Authentication token
        //
        //   requests:
        //     Specifies which requests to update
        //
        public void AcceptLeaseExtensionRequests(
            IdentityToken securityToken,
            LeaseUpdate[] requests)
        {
            Channel.AcceptLeaseExtensionRequests(securityToken, requests);

        }
        //
        // Summary:
        //     Reject a request for a VM
        //
        // Parameters:
        //   securityToken:
        //     Authentication token
        //
        //   requests:
        //     Specifies which requests to update
        //
        public void RejectVirtualMachineRequest(
            IdentityToken securityToken,
            RequestUpdate[] requests)
        {
            Channel.RejectVirtualMachineRequest(securityToken, requests);
        }
        //
        // Summary:
        //     Reject a request to extend the lease on one or more VM's.
        //
        // Parameters:
        //   securityToken:
        //     Authentication token
        //
        //   requests:
        //     Specifies which requests to update
        //
        public void RejectLeaseExtensionRequests(IdentityToken securityToken, LeaseUpdate[] requests)
        {
            Channel.RejectLeaseExtensionRequests(securityToken, requests);
        }
        //
        // Summary:
        //     Schedules the update notes event to fire for a specified machine.
        //
        // Parameters:
        //   identityToken:
        //     The identity token.
        //
        //   machineId:
        //     The machine unique identifier.
        //
        public void TriggerUpdateMachineNotesEvents(IdentityToken identityToken, System.Guid machineId)
        {
            Channel.TriggerUpdateMachineNotesEvents(identityToken, machineId);
        }
        //
        // Summary:
        //     Schedules the update owner event to fire for a specified machine.
        //
        // Parameters:
        //   identityToken:
        //     The identity token.
        //
        //   machineId:
        //     The machine unique identifier.
        public void TriggerUpdateMachineOwnerEvents(IdentityToken identityToken, System.Guid machineId)
        {
            Channel.TriggerUpdateMachineOwnerEvents(identityToken, machineId);
        }
        //
        // Summary:
        //     Fires the virtual machine event.
        //
        // Parameters:
        //   identityToken:
        //     The identity token.
        //
        //   virtualMachineID:
        //     The virtual machine unique identifier.
        //
        //   eventName:
        //     Name of the event to fire.
        //
        //   data:
        //     The data to send along with the event.
        public void FireVirtualMachineEvent(IdentityToken identityToken, System.Guid virtualMachineID, string eventName, object data)
        {
            Channel.FireVirtualMachineEvent(identityToken, virtualMachineID, eventName, data);
        }
        //
        // Summary:
        //     Fires the reclamation request event.
        //
        // Parameters:
        //   identityToken:
        //     The identity token.
        //
        //   requestID:
        //     The request unique identifier.
        //
        //   eventName:
        //     Name of the event to fire.
        //
        //   data:
        //     The data to send along with the event.
        public void FireReclamationRequestEvent(IdentityToken identityToken, System.Guid requestID, string eventName, object data)
        {
            Channel.FireReclamationRequestEvent(identityToken, requestID, eventName, data);
        }
        //
        // Summary:
        //     Submits a request for an ObjectType to be reclaimed
        //
        // Parameters:
        //   securityToken:
        //     Authentication token
        //
        //   request:
        //     Object Type/Id of object to reclaim
        //
        public void SubmitReclamationRequest(
            IdentityToken securityToken,
            WellaNor.ManagementModel.Common.ReclamationRequest request)
        {
            Channel.SubmitReclamationRequest(securityToken, request);
        }
        //
        // Summary:
        //     Submits the virtual machine requests.
        //
        // Parameters:
        //   identityToken:
        //     The identity token.
        //
        //   templateID:
        //     The template unique identifier.
        //
        //   groupID:
        //     The group unique identifier.
        //
        //   properties:
        //     The properties.
        //
        //   reasonForRequest:
        //     The reason for request.
        //
        //   usernames:
        //     The usernames.
        //
        //   vmsPerUser:
        //     The vms per user.
        public bool SubmitVirtualMachineRequests(IdentityToken identityToken, System.Guid templateID, System.Guid groupID, NameValue[] properties, string reasonForRequest, string[] usernames, int vmsPerUser)
        {
            return Channel.SubmitVirtualMachineRequests(identityToken, templateID, groupID, properties, reasonForRequest, usernames, vmsPerUser);
        }
    }
}
