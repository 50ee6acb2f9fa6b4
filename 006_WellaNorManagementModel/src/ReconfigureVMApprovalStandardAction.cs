/*
 * Runs a multi-step standard approval for a VM reconfigure request, and moves forward at most one
 * step per call. Execute loads the instance. If it was given an item that already has a response,
 * it writes that response to the user logs. It then walks the items by ascending Priority and
 * skips Approved ones. The first Pending, Undetermined or Rejected item decides what happens:
 * wait, start that item, or reject the whole request. If none applies, the request is approved.
 * ExecuteApprovalItem either approves an item automatically or marks it Pending and mails the
 * group administrator. CompleteApproval saves the result, writes user logs and mails the
 * requester.
 */
namespace WellaNor.ManagementModel
{
    using System;
    using System.Collections.Generic;
    using System.Data.Services.Client;
    using System.Globalization;
    using System.Linq;

    using WellaNor.Core.Common;
    using WellaNor.Repository.Core;
    using WellaNor.Repository.Tracking;

    #region Reconfigure VM Standard Approval Action
    public static class ReconfigureVMApprovalStandardAction
    {
        public static void Execute(ManagementModelEntities dataContext, int instanceId, int instanceItemId)
        {
            // Besides the data the owner action loads, this query also loads VirtualMachine.Owner,
            // which WriteToUserLog needs for the owner's log entry.
            var instance = dataContext.ApprovalInstances
                .Expand(a => a.ApprovalDefinition)
                .Expand(a => a.ApprovalInstanceItems)
                .Expand(a => a.TriggeringUser)
                .Expand(a => a.StateOperation.StateOperationDefinition)
                .Expand(a => a.StateOperation.StateOperationProperties)
                .Expand(a => a.StateOperation.VirtualMachine.HostReservation.ProvisioningGroup)
                .Expand(a => a.StateOperation.VirtualMachine.Owner)
                .Where(a => a.Id == instanceId).FirstOrDefault();

            try
            {

                if (instance == null)
                {
                    Logs.WriteDebug("Reconfigure VM Standard approval instance not found.  Id: {0}", instanceId);
                    return;
                }

                // Only a Pending instance moves forward; later calls only log and return.
                if (instance.ApprovalResult != Constants.BpmApprovalResults.Pending)
                {
                    Logs.WriteDebugFormatted("Approval Workflow executed on completed approval: {0}, Instance Id: {1}", instance.ApprovalDefinition.Name, instance.Id);
                    return;
                }

                // The sort runs lazily, when the loop below enumerates it. Example: items with
                // priorities 1 Approved, 2 Undetermined and 3 Undetermined make this call start
                // item 2 only, and item 3 waits for a later call.
                var instanceItems = instance.ApprovalInstanceItems.OrderBy(i => i.Priority);


                // if this call has an approval instance item then process it
                if (instanceItemId > 0)
                {
                    // The item is looked up only within this instance, so an id that is zero,
                    // negative or from another instance skips the log entry.
                    var item = instance.ApprovalInstanceItems.Where(i => i.Id == instanceItemId).FirstOrDefault();
                    if (item != null)
                    {
                        // ProvisioningGroup is not part of the query above, so it is loaded here
                        // before its name is read.
                        dataContext.LoadProperty(item, i => i.ProvisioningGroup);

                        // Only items that have a response are logged; Pending or Undetermined
                        // items named by the caller add no entry.
                        if (item.ApprovalState == Constants.BpmApprovalItemState.Approved || item.ApprovalState == Constants.BpmApprovalItemState.Rejected)
                        {
                            var responseBy = string.Empty;
                            // Each optional part stays an empty string when its source is missing,
                            // so the message format simply leaves out that part.
                            if (!string.IsNullOrEmpty(item.RespondedBy))
                            {
                                responseBy = string.Format(CultureInfo.InvariantCulture, ManagementStrings.ReconfigureApprovalStandardByUser, item.RespondedBy);
                            }

                            var groupName = string.Empty;
                            if (item.ProvisioningGroup != null)
                            {
                                groupName = string.Format(CultureInfo.InvariantCulture, ManagementStrings.ReconfigureApprovalStandardForGroup, item.ProvisioningGroup.GroupName);
                            }

                            var comments = string.Empty;
                            if (!string.IsNullOrEmpty(item.ResponseComments))
                            {
                                comments = string.Format(CultureInfo.InvariantCulture, ManagementStrings.ReconfigureApprovalStandardWithComments, item.ResponseComments);
                            }

                            // Arguments fill the format in this order: VM name, approved or
                            // rejected word, responder part, group part, comments part.
                            var userLogMessage = string.Format(CultureInfo.InvariantCulture, ManagementStrings.ReconfigureApprovalStandardItemUserLogMessage,
                                instance.StateOperation.VirtualMachine.VirtualMachineName,
                                item.ApprovalState == Constants.BpmApprovalItemState.Approved ? ManagementStrings.ReconfigureApproved : ManagementStrings.ReconfigureRejected,
                                responseBy,
                                groupName,
                                comments);

                            // Approvals are logged as Info and rejections as Error, for both the
                            // requester and the VM owner.
                            WriteToUserLog(dataContext, instance, item.ApprovalState == Constants.BpmApprovalItemState.Approved ? UserLogSeverity.Info : UserLogSeverity.Error, userLogMessage);
                        }
                    }
                }


                foreach (var item in instanceItems)
                {
                    // if the first instance is waiting then abort and wait for response
                    if (item.ApprovalState == Constants.BpmApprovalItemState.Pending)
                    {
                        Logs.WriteDebugFormatted("Approval Workflow executed on approval with a pending item: {0}, Instance Id: {1}", instance.ApprovalDefinition.Name, instance.Id);
                        return;
                    }

                    // process the approval if it is not done already
                    if (item.ApprovalState == Constants.BpmApprovalItemState.Undetermined)
                    {
                        // The method returns even when the item is approved automatically, so the
                        // next item is handled only on a later call.
                        ExecuteApprovalItem(dataContext, instance, item);
                        return;
                    }

                    // if the previous instance is rejected then the rest of the approval is rejected
                    if (item.ApprovalState == Constants.BpmApprovalItemState.Rejected)
                    {
                        // One rejection rejects the whole instance and sends the rejection mail;
                        // items after it are left untouched.
                        CompleteApproval(false, true, dataContext, instance, item);
                        return;
                    }

                }
                // This line runs only when no item is Pending, Undetermined or Rejected, which
                // includes an empty item list, so such an instance is approved.
                CompleteApproval(true, true, dataContext, instance, null);

            }
            catch (Exception)
            {
                // A failure while the instance is still pending rejects it without sending mail,
                // and the exception is still rethrown to the caller.
                try
                {
                    // Don't log the error as it will be logged by the caller
                    if (instance != null && instance.ApprovalResult == Constants.BpmApprovalResults.Pending)
                    {
                        // This completion sends no mail but still writes user logs, and it can
                        // throw again if the instance's related data is what failed.
                        CompleteApproval(false, false, dataContext, instance, null);
                    }
                }
                catch (Exception ex)
                {
                    // Logging here keeps the original exception for the rethrow below.
                    Logs.WriteDebug("Reconfigure VM Standard approval workflow failed and then failed to complete approval.", ex);
                }
                throw;
            }

        }

        private static void ExecuteApprovalItem(ManagementModelEntities dataContext, ApprovalInstance instance, ApprovalInstanceItem item)
        {
            var logMessage = string.Empty;

            // true is passed as the fallback value for this setting.
            var allowAutoApproval = GlobalPropertyHelper.GetValue("ReconfigureVM.AllowAutomaticApproval", true);

            var vmProvGroupName = string.Empty;
            // A missing link anywhere in the VM, reservation and group chain leaves the name empty
            // and logs a warning instead of stopping the step; an empty name then never matches
            // the item's group.
            try
            {
                vmProvGroupName = instance.StateOperation.VirtualMachine.HostReservation.ProvisioningGroup.GroupName;
            }
            catch (NullReferenceException ex)
            {
                Logs.WriteWarning(string.Format(CultureInfo.InvariantCulture, "Reconfigure VM Approval failed to find the related provisioning group of the virtual machine. Instance Id: {0}, Approval Def: {1}", instance.Id, instance.ApprovalDefinition.Name), ex);
            }

            // The group may already be loaded when Execute's LoadProperty handled this same item.
            if (item.ProvisioningGroup == null)
            {
                dataContext.LoadProperty(item, i => i.ProvisioningGroup);
            }

            bool autoComplete = false;

            // There are two rules for automatic approval. In the first, the item's group is the
            // VM's own group and the requester is an admin of it. In the second, the requester is
            // the only approver in the item's group. Example: a VM in group A, an item for group A
            // and a requester who is an A admin gives approval under the first rule.
            if (allowAutoApproval)
            {
                // check if the requester is an admin of the current provising group
                if (vmProvGroupName == item.ProvisioningGroup.GroupName && ApprovalsHelper.IsGroupAdmin(vmProvGroupName, instance.TriggeringUser.UserName))
                {
                    logMessage = string.Format(
                        CultureInfo.InvariantCulture,
                        ManagementStrings.ReconfigureAutomaticApprovalProvisioningGroup,
                        instance.ApprovalDefinition.Name,
                        item.Priority);

                    autoComplete = true;
                }

                // check if the requester is the only member of the approval group
                if (
                    !autoComplete &&
                    ApprovalsHelper.IsOnlyGroupApprover(item.ProvisioningGroup.GroupName, instance.TriggeringUser.UserName)
                )
                {
                    logMessage = string.Format(
                        CultureInfo.InvariantCulture,
                        ManagementStrings.ReconfigureAutomaticApprovalApprovalGroup,
                        instance.ApprovalDefinition.Name,
                        item.Priority);

                    autoComplete = true;
                }
            }

            // An automatic approval sets RespondedDatetime but not RespondedBy, so when
            // RespondedBy is null the completion mail lists this response as Automatic.
            if (autoComplete)
            {
                Logs.WriteDebug(logMessage);

                item.ApprovalState = Constants.BpmApprovalItemState.Approved;
                item.ResponseComments = ManagementStrings.ReconfigureAutomaticApprovalUserLog;
                item.RespondedDatetime = DateTime.UtcNow;

                dataContext.UpdateObject(item);
                dataContext.SaveChanges();
            }
            else
            {
                Logs.WriteDebugFormatted("Approval process '{0}' started for item {1}", instance.ApprovalDefinition.Name, item.Priority);

                // Pending is saved before the mail goes out, so a send failure leaves the item
                // Pending while the catch in Execute rejects the instance.
                item.ApprovalState = Constants.BpmApprovalItemState.Pending;
                dataContext.UpdateObject(item);
                dataContext.SaveChanges();

                // send the approval request
                var emailAddress = item.ProvisioningGroup.AdministratorEmail;
                var uniqueCode = instance.ApprovalDefinition.AprovalRequestEmailUniqueCode;
                // The request mail names the item's group, while the completion mail names the
                // VM's own group.
                var emailArgs = GetEmailArgs(instance, item.ProvisioningGroup.GroupName);

                ReconfigureVMHelper.SendReconfigureEmail(emailAddress, uniqueCode, emailArgs);
            }
        }

        private static void CompleteApproval(bool isApproved, bool sendEmail, ManagementModelEntities dataContext, ApprovalInstance instance, ApprovalInstanceItem item)
        {
            Logs.WriteDebugFormatted("Approval process '{0}' completed for {0}, InstanceId: {1}, Result: {2}", instance.ApprovalDefinition.Name, instance.Id, isApproved ? "Approved" : "Rejected");

            instance.ApprovalResult = isApproved ?
                Constants.BpmApprovalResults.Approved : Constants.BpmApprovalResults.Rejected;

            instance.CompletedDatetime = DateTime.UtcNow;


            // The result is saved before the user logs and mail. If either of those fails, the
            // catch in Execute finds the instance no longer Pending and does not complete it a
            // second time.
            dataContext.UpdateObject(instance);
            dataContext.SaveChanges();

            var userLogMessage = string.Format(
                CultureInfo.InvariantCulture,
                ManagementStrings.ReconfigureApprovalStandardCompletedUserLogMessage,
                instance.StateOperation.VirtualMachine.VirtualMachineName,
                isApproved ? "Approved" : "Rejected");

            WriteToUserLog(dataContext, instance, isApproved ? UserLogSeverity.Info : UserLogSeverity.Error, userLogMessage);

            // sendEmail is false only on the failure path in Execute.
            if (sendEmail)
            {
                // Send completion email
                var uniqueCode = string.Empty;

                if (isApproved)
                {
                    uniqueCode = instance.ApprovalDefinition.ApprovedEmailUniqueCode;
                }
                else
                {
                    uniqueCode = instance.ApprovalDefinition.RejectedEmailUniqueCode;
                }

                var emailArgs = GetEmailArgs(
                    instance, instance.StateOperation.VirtualMachine.HostReservation.ProvisioningGroup.GroupName);

                var items = new List<string>();
                // Only items with a response time are listed. Each one becomes text such as
                // "Automatic Approved : '<comments>' on <dd MMM yy HH:mm (UTC)>". Any state other
                // than Approved is written as Rejected, and the comments part is left out when it
                // is empty.
                foreach (var approvalInstanceItem in instance.ApprovalInstanceItems)
                {
                    if (approvalInstanceItem.RespondedDatetime != null)
                    {
                        items.Add((approvalInstanceItem.RespondedBy != null ? approvalInstanceItem.RespondedBy : "Automatic") +
                                  (approvalInstanceItem.ApprovalState == Constants.BpmApprovalItemState.Approved ? " Approved " : " Rejected ") +
                                  (!String.IsNullOrEmpty(approvalInstanceItem.ResponseComments) ? ": '" + approvalInstanceItem.ResponseComments + "'" : string.Empty) +
                                  " on " + ((DateTime)approvalInstanceItem.RespondedDatetime).ToString("dd MMM yy HH:mm (UTC)", CultureInfo.InvariantCulture));
                    }
                }

                // Unlike the other arguments, this value is a list of strings, one per response.
                emailArgs.Add("ResponseComments", items);

                ReconfigureVMHelper.SendReconfigureEmail(instance.TriggeringUser.UserName, uniqueCode, emailArgs);
            }

        }

        /// <summary>
        /// The VM owner gets an entry only when the owner is not the requester, so one person never
        /// gets the entry twice; the requester always gets one.
        /// </summary>
        private static void WriteToUserLog(ManagementModelEntities dataContext, ApprovalInstance instance, UserLogSeverity severity, string errorText)
        {
            var userName = instance.TriggeringUser.UserName;
            var ownerName = instance.StateOperation.VirtualMachine.Owner.UserName;

            if (userName != ownerName)
            {
                LogUserLogsHelpers.WriteToUserLog(dataContext, ownerName, instance.StateOperation.VirtualMachine.HostReservation.ProvisioningGroup, severity, errorText);
            }

            LogUserLogsHelpers.WriteToUserLog(dataContext, userName, instance.StateOperation.VirtualMachine.HostReservation.ProvisioningGroup, severity, errorText);
        }

        /// <summary>
        /// Both the request mail and the completion mail build their shared arguments here, and
        /// only the group name differs between them. A null creation time is formatted as
        /// DateTime's default value rather than failing.
        /// </summary>
        private static Dictionary<string, object> GetEmailArgs(ApprovalInstance instance, string groupName)
        {

            return new Dictionary<string, object>
                {
                    {"GroupName", groupName},
                    {
                        "VirtualMachineName",
                        instance.StateOperation.VirtualMachine.VirtualMachineName
                    },
                    {"SummaryText", instance.SummaryText},
                    {
                        "WebsiteURI",
                        GlobalPropertyHelper.GetValue("Installation.DcacWebsiteURI")
                    },
                    {
                        "ProductName",
                        GlobalPropertyHelper.GetValue("Installation.ProductName")
                    },
                    {
                        "RequestedBy",
                        instance.TriggeringUser.UserName
                    },
                    {
                        "RequestReason",
                        instance.StateOperation.GetPropertyValue("RequestReason", String.Empty)
                    },
                    {
                        "RequestDateTime",
                        instance.StateOperation.CreatedDatetime.GetValueOrDefault()
                            .ToString("dd MMM yyyy HH:mm (UTC)", CultureInfo.InvariantCulture)
                    }
                };
        }

    }
    #endregion
}
