/*
 * Backs a confirmation step for approving or rejecting a machine reconfiguration request. It takes
 * one approval item and an approve flag, then walks the item's approval instance and state
 * operation to supply an item id, the machine name and a formatted instruction text. Wherever a
 * link in that chain is null, it falls back to 0 or to empty text.
 */
namespace WellaNor.Web.SelfService.Models
{
    using System.Globalization;
    using WellaNor.ManagementModel;
    using WellaNor.Web.Common.Models;
    using WellaNor.Web.Common.Utilities;

    public class ConfirmReconfigureApprovalModel
    {
        public ApprovalInstanceItem ApprovalInstanceItem { get; set; }

        public bool IsApprove { get; set; }

        public int ApprovalItemId
        {
            get
            {
                // 0 stands for no item.
                if (this.ApprovalInstanceItem == null)
                {
                    return 0;
                }

                return this.ApprovalInstanceItem.Id;
            }
        }

        public string MachineName
        {
            get
            {
                // Each link from the item to the virtual machine is checked, so a partial chain
                // yields an empty name instead of a null reference.
                if (this.ApprovalInstanceItem == null || this.ApprovalInstanceItem.ApprovalInstance == null
                    || this.ApprovalInstanceItem.ApprovalInstance.StateOperation == null
                    || this.ApprovalInstanceItem.ApprovalInstance.StateOperation.VirtualMachine == null)
                {
                    return string.Empty;
                }

                return this.ApprovalInstanceItem.ApprovalInstance.StateOperation.VirtualMachine.VirtualMachineName;
            }
        }

        public string Instructions
        {
            get
            {
                // The message resource is chosen by IsApprove; the machine name, and for an approval
                // the user who asked and when, fill its placeholders.
                var instance = this.ApprovalInstanceItem == null ? null : this.ApprovalInstanceItem.ApprovalInstance;
                // For an approval, a missing user gives an empty name, and a missing state
                // operation passes null, which string.Format writes as empty text.
                return this.IsApprove
                    ? string.Format(
                                CultureInfo.CurrentCulture, Resources.Messages.ReconfigureRequestApprove, this.MachineName,
                                instance == null || instance.TriggeringUser == null ? string.Empty : instance.TriggeringUser.UserName,
                                instance == null || instance.StateOperation == null ? null : instance.StateOperation.CreatedDatetime)
                    : string.Format(
                                CultureInfo.CurrentCulture, Resources.Messages.ReconfigureRequestReject, this.MachineName);
            }
        }
    }
}
