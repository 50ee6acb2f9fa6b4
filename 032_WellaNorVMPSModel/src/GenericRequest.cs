/*
 * Builds one read-only request shape from either a machine creation request or a lease extension,
 * so callers can list both kinds together. RequestType holds one of the two constants to tell them
 * apart. The setters are private, so only the constructors or a deserializer fill the values.
 */
using System;
using System.Runtime.Serialization;
using WellaNor.VMPS.Model;


namespace WellaNor.VMPS.Model
{
    [Serializable()]
    [DataContract(Namespace = "http://WellaNor.VMPS.Model")]
    public class GenericRequest
    {
        /// <summary>
        /// These literal values are what RequestType carries, so changing them changes what
        /// consumers compare against.
        /// </summary>
        public const string MachineCreationRequestType = "Machine Creation";
        public const string LeaseExtensionRequestType = "Lease Extension";

        /// <summary>
        /// createRequest must not be null because it is dereferenced at once. A missing Group gives
        /// a null AdministratorEmail instead of throwing, and the approver comment comes from a
        /// hidden property of the request.
        /// </summary>
        public GenericRequest(VirtualMachineRequest createRequest)
        {
            this.ID = createRequest.ID;
            this.GroupID = createRequest.GroupID;
            this.ApproverComments = createRequest.Properties[VirtualMachineEx.HiddenProperty_ApprovalReason];
            this.RequestDate = createRequest.RequestDate;
            this.RequestType = GenericRequest.MachineCreationRequestType;
            this.Name = createRequest.Name;
            this.Description = createRequest.Description;
            this.AdministratorEmail = createRequest.Group == null ? null : createRequest.Group.AdministratorEmail;
        }

        /// <summary>
        /// The group is passed separately and may be null, giving Guid.Empty and a null email. Name
        /// takes VirtualMachineName, which on Request is the same value as Name, and Description
        /// takes the lease Reason.
        /// </summary>
        public GenericRequest(LeaseExtension extensionRequest, GroupBase group)
        {
            this.ID = extensionRequest.ID;
            this.GroupID = group == null ? Guid.Empty : group.GroupID;
            this.ApproverComments = extensionRequest.Properties[VirtualMachineEx.HiddenProperty_ApprovalReason];
            this.RequestDate = extensionRequest.RequestDate;
            this.RequestType = GenericRequest.LeaseExtensionRequestType;
            this.Name = extensionRequest.VirtualMachineName;
            this.Description = extensionRequest.Reason;
            this.AdministratorEmail = group == null ? null : group.AdministratorEmail;
        }


        [DataMember] public Guid ID { get; private set; }
        [DataMember] public Guid GroupID { get; private set; }
        [DataMember] public string ApproverComments { get; private set; }
        [DataMember] public DateTime? RequestDate { get; private set; }
        [DataMember] public string RequestType { get; private set; }
        [DataMember] public string Name { get; private set; }
        [DataMember] public string Description { get; private set; }
        [DataMember] public string AdministratorEmail { get; private set; }
    }
}
