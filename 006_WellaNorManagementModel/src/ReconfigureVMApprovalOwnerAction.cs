/*
 * Runs a one-step owner approval for a VM reconfigure request, and does one step per call. Each
 * call loads the approval instance with its related data. It then acts on the state of the first
 * item. An Undetermined item is marked Pending and saved, then the request mail goes out. An
 * Approved or Rejected item becomes the instance's final result, with a completion time. Only a
 * Pending instance is processed. Any exception inside the try marks the instance Rejected and is
 * rethrown.
 */
namespace WellaNor.ManagementModel
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using WellaNor.Core.Common;
    using WellaNor.Repository.Core;
    using WellaNor.Repository.Tracking;

    #region Reconfigure VM Owner Approval Action
    public static class ReconfigureVMApprovalOwnerAction
    {
        public static void Execute(ManagementModelEntities dataContext, int instanceId)
        {
            // The Expand calls fetch the related entities in the same query, so later dereferences
            // such as TriggeringUser.UserName and the provisioning group name need no extra loads;
            // an unknown id gives null, which the try block logs before returning.
            var instance = dataContext.ApprovalInstances
                .Expand(a => a.ApprovalDefinition)
                .Expand(a => a.ApprovalInstanceItems)
                .Expand(a => a.TriggeringUser)
                .Expand(a => a.StateOperation.StateOperationDefinition)
                .Expand(a => a.StateOperation.StateOperationProperties)
                .Expand(a => a.StateOperation.VirtualMachine.HostReservation.ProvisioningGroup)
                .Where(a => a.Id == instanceId).FirstOrDefault();

            try
            {

                if (instance == null)
                {
                    Logs.WriteDebug("Reconfigure VM Standard approval instance not found.  Id: {0}", instanceId);
                    return;
                }

                // A call made after completion only logs and returns, so a finished result is
                // never overwritten.
                if (instance.ApprovalResult != Constants.BpmApprovalResults.Pending)
                {
                    Logs.WriteDebugFormatted("Warning: Approval Workflow executed on completed approval: {0}, Instance Id: {1}", instance.ApprovalDefinition.Name, instance.Id);
                    return;
                }

                // There should only ever be one owner approval
                var item = instance.ApprovalInstanceItems[0];

                // Item states drive a two-call cycle: the first call moves Undetermined to Pending
                // and sends mail, and after a response sets Approved or Rejected the next call
                // finalizes the instance. An empty item list makes the index above throw, which
                // sends control to the catch block.
                switch (item.ApprovalState)
                {

                    case Constants.BpmApprovalItemState.Undetermined:

                        Logs.WriteDebugFormatted("Reconfigure VM Owner Approval process '{0}' started. Instance Id: {1}", instance.ApprovalDefinition.Name, instance.Id);

                        // Send owner approval email
                        item.ApprovalState = Constants.BpmApprovalItemState.Pending;
                        // The Pending state is saved before the mail is sent, so a send failure
                        // leaves the item Pending while the catch block rejects the instance.
                        dataContext.UpdateObject(item);
                        dataContext.SaveChanges();

                        // The triggering user's UserName is used as the mail address, and the same
                        // value is sent as RequestedBy.
                        var emailAddress = instance.TriggeringUser.UserName;

                        var emailArgs = new Dictionary<string, object>();
                        emailArgs.Add("GroupName", instance.StateOperation.VirtualMachine.HostReservation.ProvisioningGroup.GroupName);
                        emailArgs.Add("VirtualMachineName", instance.StateOperation.VirtualMachine.VirtualMachineName);
                        emailArgs.Add("SummaryText", instance.SummaryText);
                        emailArgs.Add("WebsiteURI", GlobalPropertyHelper.GetValue("Installation.DcacWebsiteURI"));
                        emailArgs.Add("ProductName", GlobalPropertyHelper.GetValue("Installation.ProductName"));
                        emailArgs.Add("RequestedBy", instance.TriggeringUser.UserName);
                        // An operation without a RequestReason property sends an empty string.
                        emailArgs.Add("RequestReason",
                            instance.StateOperation.GetPropertyValue("RequestReason", String.Empty));

                        // The definition's request code selects the mail that is built from these
                        // arguments.
                        var uniqueCode = instance.ApprovalDefinition.AprovalRequestEmailUniqueCode;

                        // Send the e-mail
                        ReconfigureVMHelper.SendReconfigureEmail(emailAddress, uniqueCode, emailArgs);

                        break;

                    case Constants.BpmApprovalItemState.Approved:
                    case Constants.BpmApprovalItemState.Rejected:

                        // The item's final state maps one-to-one onto the instance result.
                        instance.ApprovalResult = item.ApprovalState == Constants.BpmApprovalItemState.Approved
                            ? Constants.BpmApprovalResults.Approved
                            : Constants.BpmApprovalResults.Rejected;
                        instance.CompletedDatetime = DateTime.UtcNow;

                        dataContext.UpdateObject(instance);
                        dataContext.SaveChanges();

                        break;

                    default:

                        Logs.WriteDebugFormatted(
                            "Warning: Approval Workflow executed on pending approval: {0}, Instance Id: {1}",
                            instance.ApprovalDefinition.Name, instance.Id);
                        break;
                }

            }
            catch (Exception)
            {
                // When any step above fails, the instance is completed as Rejected. The nested
                // catch keeps a failed save from replacing the original exception, and the
                // original is rethrown.
                try
                {
                    // Don't log the error as it will be logged by the caller
                    instance.ApprovalResult = Constants.BpmApprovalResults.Rejected;
                    instance.CompletedDatetime = DateTime.UtcNow;

                    dataContext.UpdateObject(instance);
                    dataContext.SaveChanges();
                }
                catch (Exception ex)
                {
                    Logs.WriteDebug("Reconfigure VM Standard approval workflow failed and then failed to complete approval.", ex);
                }

                throw;
            }

        }

    }
    #endregion
}
