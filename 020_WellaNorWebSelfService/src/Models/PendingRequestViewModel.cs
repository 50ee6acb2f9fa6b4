/*
 * Turns either a pending request or a reconfiguration approval item into one row of display
 * values: id, machine name and type, icon, description and request type. Each constructor reads
 * from its own source, and fields whose source is missing stay null or Guid.Empty.
 */
namespace WellaNor.Web.SelfService.Models
{
    using System;
    using System.Globalization;
    using System.Linq;
    using WellaNor.Common.Enums;
    using WellaNor.ManagementModel;
    using WellaNor.Web.Common.Utilities;

    public class PendingRequestViewModel
    {
        public PendingRequestViewModel()
        {
        }

        public PendingRequestViewModel(Request request)
            : this()
        {
            this.Id = request.RequestID.ToString();

            if (request.VirtualMachine != null)
            {
                this.Name = request.VirtualMachine.VirtualMachineName;
                this.MachineType = ((MachineTypeT)request.VirtualMachine.MachineType).ToString();
                // The icon falls back to Guid.Empty when the machine has no template or the
                // template has no icon.
                this.DisplayIconId = request.VirtualMachine.VirtualMachineTemplate != null ? request.VirtualMachine.VirtualMachineTemplate.DisplayIconId.GetValueOrDefault() : Guid.Empty;
            }

            this.Description = request.RequestDescription;

            // A create-VM request whose provisioning group is the owner-approval group is still
            // waiting on the owner.
            var isOwnerApprovalRequest = request.ProvisioningGroup != null && request.RequestTypeID == (short)WellaNor.Common.Enums.RequestType.CreateVM
                && request.ProvisioningGroup.GroupID.Equals(ProvisioningGroup.OwnerApprovalGroupGuid);
            
            // Such requests show the awaiting-owner-approval message; all others show the display
            // text of their request type.
            this.RequestType = isOwnerApprovalRequest ? Resources.Messages.AwaitingOwnerApproval : ((RequestType)request.RequestTypeID).GetDisplayString();  
        }

        /// <summary>
        /// Builds a row for a machine reconfiguration that is waiting on approval, keyed by the
        /// approval item's id.
        /// </summary>
        public PendingRequestViewModel(ApprovalInstanceItem approvalItem)
            : this()
        {
            this.Id = approvalItem.Id.ToString(CultureInfo.CurrentCulture);

            if (approvalItem.ApprovalInstance != null && approvalItem.ApprovalInstance.StateOperation != null)
            {
                var stateOperation = approvalItem.ApprovalInstance.StateOperation;

                if (stateOperation.VirtualMachine != null)
                {
                    var virtualMachine = stateOperation.VirtualMachine;
                    this.Name = virtualMachine.VirtualMachineName;
                    this.MachineType = ((MachineTypeT)virtualMachine.MachineType).ToString();
                    this.DisplayIconId = virtualMachine.VirtualMachineTemplate != null ? virtualMachine.VirtualMachineTemplate.DisplayIconId.GetValueOrDefault() : Guid.Empty;
                }

                // The description is the state operation's RequestReason property, or null when
                // there is none.
                var reasonItem = stateOperation.StateOperationProperties.FirstOrDefault(sop => sop.PropertyName == "RequestReason");

                this.Description = reasonItem == null ? null : reasonItem.PropertyValue;
            }

            // This is set whatever the state operation holds, so every approval row reads as a
            // machine reconfiguration.
            this.RequestType = Resources.Labels.MachineReconfiguration;
        }

        public string Id { get; set; }

        public string Name { get; set; }

        public string MachineType { get; set; }

        public string Description { get; set; }

        public string RequestType { get; set; }
    
        public Guid DisplayIconId {get;set;} 
    }    
}
