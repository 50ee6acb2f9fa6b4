using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using WellaNor.Common.Utils;
using WellaNor.Repository;
using WellaNor.Repository.Core;
using WellaNor.Repository.ApiModel;
using WellaNor.Repository.RepositoryModel;
using WellaNor.Repository.Tracking;
using WellaNor.Repository.TrackingModel;
using System.Data.Services.Client;

namespace WellaNor.ManagementModel
{
    /// <summary>
    /// This class handles all the logic for a Reconfigure request.  This action is triggered anytime a PendingOperation.Reconfigure record
    /// is created.
    /// </summary>
    public static class ReconfigureVMAction
    {
        /// <summary>
        /// Executes the current state of this action.
        /// </summary>
        /// <param name="dataContext"></param>
        /// <param name="operation"></param>
        public static void Execute(ManagementModelEntities dataContext, StateOperation operation)
        {
            Logs.WriteTrace("ReconfigureVMAction.Execute");

            //Re-query with all appropriate expands
            operation = dataContext.StateOperations
                               .Expand(o => o.StateOperationExecutionState)
                               .Expand(o => o.StateOperationDefinition)
                               .Expand(o => o.StateOperationDefinition.StateOperationDefinitionProperties)
                               .Expand(o => o.StateOperationProperties)
                               .Expand(o => o.TriggeringUser)
                               .Expand(o => o.ApprovalInstances)
                               .Expand(o => o.VirtualMachine.Host)
                               .Expand(o => o.VirtualMachine.Host.HostProperties)
                               .Expand(o => o.VirtualMachine.Host.ManagementEndpoint)
                               .Expand(o => o.VirtualMachine.Host.ManagementEndpoint.ManagementEndpointProperties)
                               .Expand(o => o.VirtualMachine.Owner)
                               .Expand(o => o.VirtualMachine.HostReservation)
                               .Expand(o => o.VirtualMachine.HostReservation.ProvisioningGroup)
                               .Expand(o => o.VirtualMachine.HostReservation.ProvisioningGroup.ProvisioningGroupProperties)
                               .Expand(o => o.VirtualMachine.HostReservation.HostReservationProperties)
                               .Expand(o => o.VirtualMachine.VirtualMachineProperties)
                               .Expand(o => o.VirtualMachine.VirtualMachineTemplate.VirtualMachineTemplateProperties)
                               .Where(o => o.Id == operation.Id)
                               .FirstOrDefault();

            // ExecutionSelector picks how the request runs once it may proceed: 1 queues it at
            // once, 2 schedules it for ScheduleDatetime, and 3 first asks the machine owner; any
            // other value is logged as an error and cleaned up. A missing property counts as 1.
            var executionType = operation.GetPropertyValue<byte>("ExecutionSelector", 1);

            // Each pass handles one state and either moves the operation to a new state or starts
            // a workflow that later moves it. A state not listed here, such as Queued, Scheduled
            // or FailedWaitingForRetry, does nothing on this pass.
            switch (operation.StateOperationExecutionState.Name)
            {
                //Stats State for the Reconfigure Request
                case "ReconfigureVM.Pending":
                    OnNewReconfigure(dataContext, operation, executionType);
                    break;
                case "ReconfigureVM.WaitingForApproval":
                    OnStandardApprovalComplete(dataContext, operation, executionType);
                    break;
                // Both this state and RetryRequestMade re-run with checkDateInFuture false, so a
                // scheduled run whose time has passed still gets a schedule instead of dropping
                // into WaitingForExecution again.
                case "ReconfigureVM.ExecutionUpdated":
                    RunReconfigure(dataContext, operation, executionType, false);
                    break;
                case "ReconfigureVM.QueuedForOwner":
                    OnQueueForOwnerComplete(dataContext, operation, executionType);
                    break;
                case "ReconfigureVM.RetryRequestMade":
                    RunReconfigure(dataContext, operation, executionType, false);
                    break;
                case "ReconfigureVM.Failed":
                    OnReconfigureFailed(dataContext, operation);
                    break;
                case "ReconfigureVM.Successful":
                    OnReconfigureSuccessful(dataContext, operation);
                    break;
                case "ReconfigureVM.Canceled":
                    OnReconfigureCanceled(dataContext, operation);
                    break;
                case "ReconfigureVM.Complete":
                    CompleteCleanup(dataContext, operation);
                    break;
                default:
                    //This should never occur...
					Logs.WriteDebug("Invalid state");
                    break;
            }
        }

        /// <summary>
        /// This method handles all new reconfigure requests.  This state is executed when a reconfigure operation is created.
        /// </summary>
        /// <param name="dataContext"></param>
        /// <param name="operation"></param>
        /// <param name="executionType"></param>
        private static void OnNewReconfigure(ManagementModelEntities dataContext, StateOperation operation, byte executionType)
        {
            Logs.WriteTrace("ReconfigureVMAction.OnNewReconfigure");

            Logs.WriteDebugFormatted("ReconfigureVM - New Request - Machine: {0}, Triggering User: {1} Summary: {2}",
                                     operation.VirtualMachine.VirtualMachineName,
                                     operation.TriggeringUser.UserName,
                                     operation.SummaryText);

            WriteAuditStateOperation(dataContext, operation, 1000);

            //Check the status of the flags.
            bool isAlwaysApprove = GlobalPropertyHelper.GetValue<bool>("ReconfigureVM.IsAlwaysApprove", false);
            bool isLimitReached = operation.GetPropertyValue<bool>("ApprovalLimitReached", false);

            //Determine if we need to approve this request using the approval policy.
            var approvalPolicy = (operation.VirtualMachine.GetPropertyHierarchically("Approval.Policy.Name")
                                  ?? operation.VirtualMachine.GetPropertyHierarchically("__approvalprofile"));

            // A policy value of "No Approval", in any letter case, means no approval is needed,
            // the same as having no policy property at all.
            bool isApprovalRequired = approvalPolicy != null && !approvalPolicy.PropertyValue.Equals("No Approval", StringComparison.OrdinalIgnoreCase);

            //If we need to approve this request, then we should create the approval instance.
            if ((isAlwaysApprove || isLimitReached) && isApprovalRequired)
            {
                CreateApproval(dataContext, operation, approvalPolicy.PropertyValue);
            }
            else
            {
                // checkDateInFuture is true here, so a scheduled time already in the past leaves
                // the request waiting for execution and creates no schedule.
                RunReconfigure(dataContext, operation, executionType, true);
            }
        }

        /// <summary>
        /// This method executes a reconfigure workflow or queues or schedules it for execution.
        /// </summary>
        /// <param name="dataContext"></param>
        /// <param name="operation"></param>
        /// <param name="executionType"></param>
        /// <param name="checkDateInFuture"></param>
        private static void RunReconfigure(ManagementModelEntities dataContext, StateOperation operation, byte executionType, bool checkDateInFuture)
        {
            try
            {
                Logs.WriteTrace("ReconfigureVMAction.RunReconfigure");

                // The owner branch only creates the owner approval. The request is queued, never
                // scheduled, once the owner approves.
                if (executionType == 3)
                {
                    CreateOwnerApproval(dataContext, operation);
                }
                else if (executionType == 2)
                {
                    // Get the Next Run Datetime from the WorkflowSchedule and compare the datetime value
                    ScheduleReconfigure(dataContext, operation, checkDateInFuture);
                }
                else if (executionType == 1)
                {
                    QueueReconfigure(dataContext, operation);
                }
                else
                {
                    // An unrecognised executionType falls through to cleanup as a failure, so the
                    // request is not left stuck in its current state.
                    Logs.WriteError(String.Format(CultureInfo.InvariantCulture, ManagementStrings.ReconfigureGenericLogMessageInvalidExecutionType, operation.VirtualMachine.VirtualMachineName));
                    //write to the user log
                    ReconfigureVMHelper.WriteToUserLog(dataContext,
                                                       operation,
                                                       UserLogSeverity.Error,
                                                       String.Format(CultureInfo.InvariantCulture, ManagementStrings.ReconfigureGenericUserLogMessageUnexpectedError, operation.VirtualMachine.VirtualMachineName));

                    InitiateCleanup(dataContext, operation, false);
                }
            }
            catch (Exception ex)
            {
                //write to the user log
                ReconfigureVMHelper.WriteToUserLog(dataContext,
                                                   operation,
                                                   UserLogSeverity.Error,
                                                   String.Format(CultureInfo.InvariantCulture, ManagementStrings.ReconfigureGenericUserLogMessageUnexpectedError, operation.VirtualMachine.VirtualMachineName));

                Logs.WriteException("Reconfigure Request failed when attempting to queue or schedule the request.", ex);
                InitiateCleanup(dataContext, operation, false);
            }
        }

        #region Standard Approvals

        /// <summary>
        /// Handles the creation of the approval records if an approval is required.  This method is called when a new reconfigure operation is created.
        /// </summary>
        /// <param name="dataContext"></param>
        /// <param name="operation"></param>
        private static void CreateApproval(ManagementModelEntities dataContext, StateOperation operation, string approvalPolicyValue)
        {
            Logs.WriteTrace("ReconfigureVMAction.CreateApproval");

            Logs.WriteDebugFormatted("ReconfigureVM - Creating Approval Instance for operation Id: {0}", operation.Id);

            ApprovalInstance approvalInstance = null;

            try
            {
                // This policy name is matched exactly and is case-sensitive. It builds the
                // approval from the provisioning group instead of looking up a named policy.
                if (approvalPolicyValue == "Default Approval (Group Manager)")
                {
                    approvalInstance = ApprovalsHelper.CreateFromProvisioningGroup(dataContext, operation.VirtualMachine.HostReservation.ProvisioningGroup);
                }
                else
                {
                    approvalInstance = ApprovalsHelper.CreateFromPolicy(dataContext, approvalPolicyValue, operation.VirtualMachine.HostReservation.ProvisioningGroup.GroupID);
                }
            }
            catch (InvalidOperationException ex)
            {
                Logs.WriteError(String.Format(CultureInfo.InvariantCulture, ManagementStrings.ReconfigureUnableToRunApprovalProcessTrackingLog, approvalPolicyValue, ex.Message));
                string userMessage = String.Format(CultureInfo.InvariantCulture, ManagementStrings.ReconfigureUnableToRunApprovalProcessUserLog, operation.VirtualMachine.VirtualMachineName);
                ReconfigureVMHelper.WriteToUserLog(dataContext, operation, UserLogSeverity.Error, userMessage);
                operation.CompletionText = ManagementStrings.ReconfigureUnableToRunApprovalProcessCompletionText;

                //The approval process encountered an error, so cancel this user's request.
                UpdateState(dataContext, operation, "ReconfigureVM.Canceled");
                dataContext.SaveChanges();

                return;
            }

            //Set the summary text from the reconfigure operation
            approvalInstance.SummaryText = operation.SummaryText;

            //Set the parent links that are need to create an approval
            var standardApproval = ApprovalDefinition.Get(dataContext, "ReconfigureVM.Standard", false);
            approvalInstance.ApprovalDefinition = standardApproval;
            dataContext.SetLink(approvalInstance, a => a.ApprovalDefinition, standardApproval);

            approvalInstance.TriggeringUser = operation.TriggeringUser;
            dataContext.SetLink(approvalInstance, a => a.TriggeringUser, operation.TriggeringUser);

            approvalInstance.StateOperation = operation;
            dataContext.SetLink(approvalInstance, a => a.StateOperation, operation);

            // The request waits in WaitingForApproval. Execute comes back to
            // OnStandardApprovalComplete when the approval result changes.
            UpdateCurrentTask(dataContext, operation, "Reconfigure.WaitingForApproval");
            UpdateState(dataContext, operation, "ReconfigureVM.WaitingForApproval");
            dataContext.SaveChanges();
        }

        /// <summary>
        /// This returns the ApprovalResult of the first approval of the given definition for this
        /// operation. When no such approval exists it returns 2, which callers read as a rejection,
        /// so the request is cleaned up instead of waiting forever.
        /// </summary>
        private static byte CheckIsApproved(ManagementModelEntities dataContext, StateOperation operation, string approvalDefinitionName)
        {
            Logs.WriteTrace("ReconfigureVMAction.CheckIsApproved");

            //Get the approval instance
            var approvalInstances = dataContext.ApprovalInstances
                            .Where(a => a.ApprovalDefinition.Name == approvalDefinitionName && a.StateOperation.Id == operation.Id);
            ApprovalInstance approvalInstance = approvalInstances.FirstOrDefault();

            if (approvalInstance == null)
            {
                Logs.WriteError(String.Format(CultureInfo.InvariantCulture, ManagementStrings.ReconfigureAssumptionNoApprovalInstancesTrackingLog, approvalDefinitionName));
                //write to the user log
                ReconfigureVMHelper.WriteToUserLog(dataContext,
                                                   operation,
                                                   UserLogSeverity.Error,
                                                   String.Format(CultureInfo.InvariantCulture, ManagementStrings.ReconfigureGenericUserLogMessageUnexpectedError, operation.VirtualMachine.VirtualMachineName));

                return 2;
            }

            return approvalInstance.ApprovalResult;
        }

        private static void OnStandardApprovalComplete(ManagementModelEntities dataContext, StateOperation operation, byte executionType)
        {
            Logs.WriteTrace("ReconfigureVMAction.OnStandardApprovalComplete");

            byte isApproved = CheckIsApproved(dataContext, operation, "ReconfigureVM.Standard");
            // 1 runs the request and 2 rejects it. Any other result, such as one still pending,
            // leaves the state unchanged so a later pass can check again.
            switch (isApproved)
            {
                case 1 :
                    WriteAuditStateOperation(dataContext, operation, 1002);
                    RunReconfigure(dataContext, operation, executionType, true);
                    break;
                case 2 :
                    WriteAuditStateOperation(dataContext, operation, 1003);
                    InitiateCleanup(dataContext, operation, false);
                    break;
                default :
                    break;
            }
        }

        #endregion Standard Approvals

        #region Owner Approvals

        /// <summary>
        /// Creates an owner approval.  This is called if the owner needs to approve the request.
        /// </summary>
        /// <param name="dataContext"></param>
        /// <param name="operation"></param>
        private static void CreateOwnerApproval(ManagementModelEntities dataContext, StateOperation operation)
        {
            Logs.WriteTrace("ReconfigureVMAction.CreateOwnerApproval");

            // Owner approvals go into the fixed owner-approval group queue, with a single pending
            // item at priority 1.
            var queue = dataContext.ProvisioningGroups
                            .Where(p => p.GroupID == ProvisioningGroup.OwnerApprovalGroupGuid)
                            .FirstOrDefault();

            var ownerApproval = dataContext.ApprovalDefinitions
                                    .Where(d => d.Name == "ReconfigureVM.Owner")
                                    .FirstOrDefault();

            var approvalInstance = new ApprovalInstance
            {
                SummaryText = operation.SummaryText,
                TriggeringUser = operation.TriggeringUser,
                ApprovalDefinition = ownerApproval,
                StateOperation = operation
            };
            // The instance and its item are both new, so each must be added to the context before
            // any link to it is set. AddLink also records the item in the instance's collection on
            // the service.
            dataContext.AddToApprovalInstances(approvalInstance);
            dataContext.SetLink(approvalInstance, i => i.StateOperation, operation);
            dataContext.SetLink(approvalInstance, i => i.TriggeringUser, operation.TriggeringUser);
            dataContext.SetLink(approvalInstance, i => i.ApprovalDefinition, ownerApproval);

            var instanceItem = new ApprovalInstanceItem
            {
                ApprovalInstance = approvalInstance,
                ApprovalState = ApprovalState.Pending,
                Priority = 1,
                ProvisioningGroup = queue,
            };
            dataContext.AddToApprovalInstanceItems(instanceItem);
            dataContext.SetLink(instanceItem, i => i.ApprovalInstance, approvalInstance);
            dataContext.SetLink(instanceItem, i => i.ProvisioningGroup, queue);
            dataContext.AddLink(approvalInstance, i => i.ApprovalInstanceItems, instanceItem);

            UpdateCurrentTask(dataContext, operation, "Reconfigure.QueuedForOwner");
            UpdateState(dataContext, operation, "ReconfigureVM.QueuedForOwner");
            dataContext.SaveChanges();
        }

        /// <summary>
        /// Called when the owner approval instance state changes. If it is rejected then we initiate cleanup.
        /// If it is approved, then the workflows should be queued for execution.
        /// </summary>
        /// <param name="dataContext"></param>
        /// <param name="operation"></param>
        /// <param name="executionType"></param>
        private static void OnQueueForOwnerComplete(ManagementModelEntities dataContext, StateOperation operation, byte executionType)
        {
            Logs.WriteTrace("ReconfigureVMAction.OnQueueForOwnerComplete");

            //We want to check the value of the final approval.
            var isApproved = CheckIsApproved(dataContext, operation, "ReconfigureVM.Owner");
            // Like the standard approval, any result other than 1 or 2 leaves the request in
            // QueuedForOwner.
            switch (isApproved)
            {
                case 1 :
                    string approved = String.Format(CultureInfo.InvariantCulture, ManagementStrings.ReconfigureUserLogMessageQueueForOwner, operation.VirtualMachine.VirtualMachineName, ManagementStrings.Approved);
                    ReconfigureVMHelper.WriteToUserLog(dataContext, operation, UserLogSeverity.Info, approved);
                    QueueReconfigure(dataContext, operation);
                    break;
                case 2 :
                    string rejected = String.Format(CultureInfo.InvariantCulture, ManagementStrings.ReconfigureUserLogMessageQueueForOwner, operation.VirtualMachine.VirtualMachineName, ManagementStrings.Rejected);
                    ReconfigureVMHelper.WriteToUserLog(dataContext, operation, UserLogSeverity.Info, rejected);

                    InitiateCleanup(dataContext, operation, false);
                    break;
                default :
                    break;
            }
        }

        /// <summary>
        /// This method is used by the owner approval process to queue a reconfigure request so that a workflow can
        /// be instantiated by a PendingOperation trigger that can run the request.
        /// </summary>
        /// <param name="dataContext"></param>
        /// <param name="operation"></param>
        private static void QueueReconfigure(ManagementModelEntities dataContext, StateOperation operation)
        {
            Logs.WriteTrace("ReconfigureVMAction.QueueReconfigure");

            Logs.WriteDebugFormatted("ReconfigureVM - Queueing Workflow Instance for operation Id: {0}", operation.Id);

            string workflowName = GetExecuteWorkflowName(dataContext, operation);
            CreateDEMInstance(dataContext, operation, workflowName);

            UpdateState(dataContext, operation, "ReconfigureVM.Queued");
            UpdateCurrentTask(dataContext, operation, "Reconfigure.Scheduled");
            dataContext.SaveChanges();

            //Write to the user log about queueing
            string rejected = String.Format(CultureInfo.InvariantCulture, ManagementStrings.ReconfigureGenericUserLogMessageQueued, operation.VirtualMachine.VirtualMachineName);
            ReconfigureVMHelper.WriteToUserLog(dataContext, operation, UserLogSeverity.Info, rejected);
        }

        #endregion Owner Approvals

        #region Schedule and Run Reconfigure

        /// <summary>
        /// Handles the creation of the workflow schedule to wake up a Reconfigure Workflow.
        /// </summary>
        /// <param name="dataContext">The data context.</param>
        /// <param name="operation">The operation.</param>
        /// <param name="checkDateInFuture">Indicated whether or not to check with the current time. If not check against the system date and time</param>
        private static void ScheduleReconfigure(ManagementModelEntities dataContext, StateOperation operation, bool checkDateInFuture)
        {
            Logs.WriteTrace("ReconfigureVMAction.ScheduleReconfigure");

            Logs.WriteDebugFormatted("ReconfigureVM - Scheduling Workflow Instance for operation Id: {0} at {1}", operation.Id, operation.ScheduleDatetime.GetValueOrDefault().ToString());

            var repoContext = ModelContextFactory.CreateModelContext<RepositoryModelEntities>();

            //First, lets make sure the user did not hit refresh / back button and resubmit the form.
            //We can check this by seeing if the operation has a workflow schedule id already created.
            var workflowScheduleId = operation.GetPropertyValue<int>("WorkflowScheduleId", 0);
            if (workflowScheduleId > 0)
            {
                WorkflowSchedule schedule;
                try
                {
                    // The helper throws InvalidOperationException when the schedule cannot be
                    // changed. The request then keeps its current state and only a warning goes to
                    // the user log.
                    schedule = ReconfigureVMHelper.GetScheduleForUpdate(repoContext, workflowScheduleId, ManagementStrings.ReconfigureRequestCannotBeRescheduled);
                }
                catch (InvalidOperationException ioe)
                {
                    schedule = null;
                    ReconfigureVMHelper.WriteToUserLog(dataContext, operation, UserLogSeverity.Warning, ioe.Message);
                    return;
                }

                //set the new date time
                schedule.StartDatetime = operation.ScheduleDatetime;
                // NextRunDatetime is cleared so the repository works it out again from the new
                // StartDatetime.
                schedule.NextRunDatetime = null;
                repoContext.UpdateObject(schedule);
                repoContext.SaveChanges();
            }
            else
            {
                //The requested time has already passed. Simply put it in a wait state
                //and let the back end service queue it up.
                if(checkDateInFuture && operation.ScheduleDatetime < DateTime.UtcNow)
                {
                    UpdateState(dataContext, operation, "ReconfigureVM.WaitingForExecution");
                    UpdateCurrentTask(dataContext, operation, "Reconfigure.WaitingForExecution");
                    dataContext.SaveChanges();
                    string waitingForExecution = String.Format(CultureInfo.InvariantCulture, ManagementStrings.ReconfigureGenericUserLogMessageWaitingForExecution, operation.VirtualMachine.VirtualMachineName);
                    ReconfigureVMHelper.WriteToUserLog(dataContext, operation, UserLogSeverity.Warning, waitingForExecution);
                    return;
                }

                //Otherwise, create a schedule for the requested time
                string workflowName = GetExecuteWorkflowName(dataContext, operation);
                var scheduleId = CreateDEMSchedule(repoContext, operation, workflowName);
                
                // CreateDEMSchedule returns -1 when it finds no workflow definition. In that case
                // no id is saved and the request goes to failed cleanup.
                if(scheduleId > 0)
                {
                    // Saving the id here is what lets a repeat submission and cleanup find this
                    // schedule later.
                    operation.AddProperty(dataContext, "WorkflowScheduleId", scheduleId);
                }
                else
                {
                    InitiateCleanup(dataContext, operation, false);
                    return;
                }
            }

            UpdateCurrentTask(dataContext, operation, "Reconfigure.Scheduled");
            UpdateState(dataContext, operation, "ReconfigureVM.Scheduled");
            dataContext.SaveChanges();

            // The time in the user log uses the server's current culture and is written as stored,
            // without converting from UTC.
            string scheduled = String.Format(CultureInfo.InvariantCulture, ManagementStrings.ReconfigureGenericUserLogMessageScheduled, operation.VirtualMachine.VirtualMachineName, operation.ScheduleDatetime.GetValueOrDefault().ToString("g", CultureInfo.CurrentCulture));
            ReconfigureVMHelper.WriteToUserLog(dataContext, operation, UserLogSeverity.Info, scheduled);
        }

        #endregion Schedule and Run Reconfigure

        #region Operation Successful

        /// <summary>
        /// Called when the reconfigure succeeded.  This notifies the user and sends an email.
        /// </summary>
        /// <param name="dataContext"></param>
        /// <param name="operation"></param>
        private static void OnReconfigureSuccessful(ManagementModelEntities dataContext, StateOperation operation)
        {
            Logs.WriteTrace("ReconfigureVMAction.OnReconfigureSuccessful");

            Logs.WriteDebugFormatted("ReconfigureVM - Reconfigure successful for operation Id: {0}", operation.Id);

            WriteAuditStateOperation(dataContext, operation, 1008);

            string succeededMessage = string.Format(CultureInfo.InvariantCulture, ManagementStrings.ReconfigureGenericUserLogMessageComplete, operation.VirtualMachine.VirtualMachineName, ManagementStrings.Successfully);
            ReconfigureVMHelper.WriteToUserLog(dataContext, operation, UserLogSeverity.Info, succeededMessage);

            // The same template code is used for both the triggering user and the requester. The
            // email is sent before cleanup, so a failure to send leaves cleanup unstarted for this
            // pass.
            var emailUniqueCode = operation.StateOperationDefinition.GetPropertyValue("EmailUniqueCode.Successful");
            var triggeringUserName = operation.TriggeringUser.UserName;
            var emailArgs = GetEmailArgs(operation, operation.VirtualMachine.HostReservation.ProvisioningGroup.GroupName);
            ReconfigureVMHelper.SendReconfigureEmail(triggeringUserName, emailUniqueCode, emailArgs);

            InitiateCleanup(dataContext, operation, true);
        }

        #endregion Operation Successful

        #region Operation Failed

        /// <summary>
        /// Called when a reconfigure operation failed.  This sends an email to the user, writes to the user log, and starts the cleanup process.
        /// </summary>
        /// <param name="dataContext"></param>
        /// <param name="operation"></param>
        private static void OnReconfigureFailed(ManagementModelEntities dataContext, StateOperation operation)
        {
            Logs.WriteTrace("ReconfigureVMAction.OnReconfigureFailed");

            Logs.WriteDebugFormatted("ReconfigureVM - Reconfigure failed for operation Id: {0}", operation.Id);

            // IsRetry marks a failure that has already used its one retry. Only whether the
            // property exists matters; its value is null.
            bool isRetryPending = operation.PropertyExists("IsRetry");

            string emailUniqueCode = operation.StateOperationDefinition.GetPropertyValue("EmailUniqueCode.Failed");

            string triggeringUserName = operation.TriggeringUser.UserName;
            Dictionary<string, object> emailArgs = GetEmailArgs(operation, operation.VirtualMachine.HostReservation.ProvisioningGroup.GroupName);
            emailArgs.Add("RequestCanceled", false.ToString());
            emailArgs.Add("CompletionText", operation.CompletionText);
            // This tells the email template whether the user can still ask for a retry, which is
            // true only on the first failure.
            emailArgs.Add("RetryOnFailure", (!isRetryPending).ToString());
            ReconfigureVMHelper.SendReconfigureEmail(triggeringUserName, emailUniqueCode, emailArgs);

            // On the first failure the request waits in FailedWaitingForRetry and adds IsRetry,
            // and a retry comes back through RetryRequestMade. On the second failure it is audited
            // and cleaned up.
            if (!isRetryPending)
            {
                //The work item failed. Write to user log and set to failed but wait for a retry
                string message = string.Format(CultureInfo.InvariantCulture, ManagementStrings.ReconfigureGenericUserLogMessageFailedWaitingForRetry, operation.VirtualMachine.VirtualMachineName);
                ReconfigureVMHelper.WriteToUserLog(dataContext, operation, UserLogSeverity.Error, message);

                UpdateState(dataContext, operation, "ReconfigureVM.FailedWaitingForRetry");
                UpdateCurrentTask(dataContext, operation, "Reconfigure.WaitingForRetry");
                operation.AddProperty(dataContext, "IsRetry", null);
                dataContext.SaveChanges();
            }
            else
            {
                string message = string.Format(CultureInfo.InvariantCulture, ManagementStrings.ReconfigureGenericUserLogMessageComplete, operation.VirtualMachine.VirtualMachineName, ManagementStrings.Failed);
                ReconfigureVMHelper.WriteToUserLog(dataContext, operation, UserLogSeverity.Warning, message);
                WriteAuditStateOperation(dataContext, operation, 1007);
                InitiateCleanup(dataContext, operation, false);
            }
        }

        #endregion Operation Failed

        #region Operation Canceled

        /// <summary>
        /// Called when a reconfigure operation is canceled by a user.  This send an email, inserts a user log and initiates cleanup.
        /// </summary>
        /// <param name="dataContext"></param>
        /// <param name="operation"></param>
        private static void OnReconfigureCanceled(ManagementModelEntities dataContext, StateOperation operation)
        {
            Logs.WriteTrace("ReconfigureVMAction.OnReconfigureCanceled");

            Logs.WriteDebugFormatted("ReconfigureVM - Reconfigure canceled for operation Id: {0}", operation.Id);

            // A cancel is sent through the failed email template, with RequestCanceled set to true
            // so the template can tell the two apart.
            WriteAuditStateOperation(dataContext, operation, 1004);

            var emailUniqueCode = operation.StateOperationDefinition.GetPropertyValue("EmailUniqueCode.Failed");
            var triggeringUserName = operation.TriggeringUser.UserName;
            var emailArgs = GetEmailArgs(operation, operation.VirtualMachine.HostReservation.ProvisioningGroup.GroupName);
            emailArgs.Add("RequestCanceled", true.ToString());
            emailArgs.Add("CompletionText", String.IsNullOrEmpty(operation.CompletionText) ? string.Empty : operation.CompletionText);
            emailArgs.Add("CanceledByUser", operation.GetPropertyValue("CancelingUserName", string.Empty));
            ReconfigureVMHelper.SendReconfigureEmail(triggeringUserName, emailUniqueCode, emailArgs);

            InitiateCleanup(dataContext, operation, false);
        }

        #endregion Operation Canceled

        #region Cleanup

        /// <summary>
        /// This initiates the cleanup phase of this request.  This removes any workflow schedule and queues up the complete workflow.
        /// </summary>
        /// <param name="dataContext"></param>
        /// <param name="operation"></param>
        /// <param name="wasSuccessful"></param>
        private static void InitiateCleanup(ManagementModelEntities dataContext, StateOperation operation, bool wasSuccessful)
        {
            // wasSuccessful is not used here. Success and failure both queue the same Complete
            // workflow.
            Logs.WriteTrace("ReconfigureVMAction.InitiateCleanup");

            Logs.WriteDebugFormatted("ReconfigureVM - Starting cleanup for operation Id: {0}", operation.Id);

            //First, retrieve the schedule id, and delete the workflow schedule that was put in place to execute the reconfigure Workflow.
            int workflowScheduleId = operation.GetPropertyValue<int>("WorkflowScheduleId", 0);
            if (workflowScheduleId > 0)
            {
                var repoContext = ModelContextFactory.CreateModelContext<RepositoryModelEntities>();
                repoContext.IgnoreResourceNotFoundException = true;

                var schedule = repoContext
                                .WorkflowSchedules
                                .Where(s => s.Id == workflowScheduleId)
                                .FirstOrDefault();

                if (schedule != null)
                {
                    repoContext.DeleteObject(schedule);
                    repoContext.SaveChanges();
                }
            }


            //Now,lets queue up the workflow to run the cleanup workflow
            string workflowName = GetCompleteWorkflowName(dataContext, operation);
            // The Complete workflow later sets the state to Complete, and CompleteCleanup then
            // removes the operation. If its definition is missing, CreateDEMInstance only logs an
            // error and does not call back into this method.
            CreateDEMInstance(dataContext, operation, workflowName);
        }

        /// <summary>
        /// This is called by the Complete workflow after all work is complete.
        /// This will unlock all the resources (template, machine, pool) and delete the request.
        /// </summary>
        /// <param name="dataContext"></param>
        /// <param name="operation"></param>
        private static void CompleteCleanup(ManagementModelEntities dataContext, StateOperation operation)
        {
            Logs.WriteTrace("ReconfigureVMAction.CompleteCleanup");

            Logs.WriteDebugFormatted("ReconfigureVM - Completing cleanup for operation Id: {0}", operation.Id);

            //blank out the current task
            UpdateCurrentTask(dataContext, operation, null);

            // The approval instances are deleted before the operation that owns them, and
            // everything is saved in one call.
            foreach (var approval in operation.ApprovalInstances)
            {
                dataContext.DeleteObject(approval);
            }

            dataContext.DeleteObject(operation);
            dataContext.SaveChanges();
        }

        #endregion Cleanup

        #region Helper Methods

        /// <summary>
        /// Gets the proper execute workflow name based on the host/management endpoint type and any override.
        /// </summary>
        /// <param name="dataContext"></param>
        /// <param name="operation"></param>
        /// <returns></returns>
        private static string GetExecuteWorkflowName(ManagementModelEntities dataContext, StateOperation operation)
        {
            Logs.WriteTrace("ReconfigureVMAction.GetExecuteWorkflowName");

            // A non-empty ReconfigureVM.ExecuteWorkflowName property on the machine overrides the
            // default name. The default puts the endpoint interface type in front, for example an
            // InterfaceType of "X" gives "XReconfigureVM".
            var workflowNameProperty =
                    operation.VirtualMachine.VirtualMachineProperties.Where(p => p.PropertyName == "ReconfigureVM.ExecuteWorkflowName").FirstOrDefault();
            if (workflowNameProperty != null && !String.IsNullOrEmpty(workflowNameProperty.PropertyValue))
            {
                return workflowNameProperty.PropertyValue;
            }

            string interfaceType = operation.VirtualMachine.Host.ManagementEndpoint.InterfaceType;

            return interfaceType + "ReconfigureVM";
        }

        /// <summary>
        /// Gets the proper complete workflow name based on the host/management endpoint type and any override.
        /// </summary>
        /// <param name="dataContext"></param>
        /// <param name="operation"></param>
        /// <returns></returns>
        private static string GetCompleteWorkflowName(ManagementModelEntities dataContext, StateOperation operation)
        {
            Logs.WriteTrace("ReconfigureVMAction.GetCompleteWorkflowName");

            // This works the same way as GetExecuteWorkflowName: an InterfaceType of "X" gives
            // "XReconfigureVMComplete" unless the ReconfigureVM.CompleteWorkflowName property
            // overrides it.
            var workflowNameProperty =
                    operation.VirtualMachine.VirtualMachineProperties.Where(p => p.PropertyName == "ReconfigureVM.CompleteWorkflowName").FirstOrDefault();
            if (workflowNameProperty != null && !String.IsNullOrEmpty(workflowNameProperty.PropertyValue))
            {
                return workflowNameProperty.PropertyValue;
            }

            string interfaceType = operation.VirtualMachine.Host.ManagementEndpoint.InterfaceType;

            return interfaceType + "ReconfigureVMComplete";
        }

        /// <summary>
        /// Updates the execution state of the operation.
        /// </summary>
        /// <param name="dataContext"></param>
        /// <param name="operation"></param>
        /// <param name="executionStateName"></param>
        private static void UpdateState(ManagementModelEntities dataContext, StateOperation operation, string executionStateName)
        {
            Logs.WriteTrace("ReconfigureVMAction.UpdateState");

            //Look up the state in the database.
            var state = StateOperationExecutionState.Get(dataContext, executionStateName);
            operation.StateOperationExecutionState = state;
            dataContext.SetLink(operation, o => o.StateOperationExecutionState, state);

            dataContext.UpdateObject(operation);
        }

        /// <summary>
        /// Updates the current task in the vm entity.  This is useful for determining which step this request is currently in.
        /// </summary>
        /// <param name="dataContext"></param>
        /// <param name="operation"></param>
        /// <param name="currentTask"></param>
        private static void UpdateCurrentTask(ManagementModelEntities dataContext, StateOperation operation, string currentTask)
        {
            Logs.WriteTrace("ReconfigureVMAction.UpdateCurrentTask");

            operation.VirtualMachine.CurrentTask = currentTask;
            dataContext.UpdateObject(operation.VirtualMachine);
        }

        /// <summary>
        /// Creates a workflow schedule.  Queues up the vm reconfigure to run at the time specified by the user. 
        /// </summary>
        /// <param name="operation"></param>
        /// <param name="workflowName"></param>
        /// <returns></returns>
        private static int CreateDEMSchedule(RepositoryModelEntities repoContext, StateOperation operation, string workflowName)
        {
            Logs.WriteTrace("ReconfigureVMAction.CreateDEMSchedule");

            // When several revisions share a name, the one with the highest Revision is used.
            var workflowDefinition = repoContext.WorkflowDefinitions
                                           .Where(d => d.Name == workflowName)
                                           .OrderByDescending(d => d.Revision)
                                           .FirstOrDefault();
            if (workflowDefinition == null)
            {
                Logs.WriteErrorFormatted("Reconfigure Request failed - workflow definition '{0}' not found.", workflowName);
                return -1;
            }

            var workflowSchedule = new WorkflowSchedule()
            {
                StartDatetime = operation.ScheduleDatetime,
                WorkflowDefinition = workflowDefinition,
                IsActive = true,
                Name = String.Format(CultureInfo.InvariantCulture, "Scheduled VM Reconfigure for machine '{0}'", operation.VirtualMachine.VirtualMachineName),
                Description = "System created schedule to run a VM reconfigure at a time specified by the user.",
                IsSystemGenerated = true,
                TriggeringUser = operation.TriggeringUser.UserName,
            };
            // The schedule and its argument are saved in the repository context with their own
            // SaveChanges, apart from the management context. The id is read after the save
            // because the service assigns it.
            repoContext.AddToWorkflowSchedules(workflowSchedule);
            repoContext.SetLink(workflowSchedule, i => i.WorkflowDefinition, workflowDefinition);

            var workflowArg = new WorkflowScheduleArgument
            {
                Name = "StateOperation",
                Value = SerializeUtils.SerializeEntity(operation),
                WorkflowSchedule = workflowSchedule
            };
            repoContext.AddToWorkflowScheduleArguments(workflowArg);
            workflowSchedule.WorkflowScheduleArguments.Add(workflowArg);
            repoContext.AddLink(workflowSchedule, i => i.WorkflowScheduleArguments, workflowArg);

            repoContext.SaveChanges();

            return workflowSchedule.Id;
        }

        /// <summary>
        /// Creates a workflow instance.  The WellaNorEnterpriseManager will find the instance and execute the workflow.
        /// </summary>
        /// <param name="dataContext"></param>
        /// <param name="operation"></param>
        /// <param name="workflowName"></param>
        private static void CreateDEMInstance(ManagementModelEntities dataContext, StateOperation operation, string workflowName)
        {
            Logs.WriteTrace("ReconfigureVMAction.CreateDEMInstance");

            // A new repository context is created for each instance. It is saved apart from
            // dataContext, so the instance can exist even when the caller's later state save
            // fails.
            var repoContext = ModelContextFactory.CreateModelContext<RepositoryModelEntities>();
            var workflowDefinition = repoContext.WorkflowDefinitions
                                           .Where(d => d.Name == workflowName)
                                           .OrderByDescending(d => d.Revision)
                                           .FirstOrDefault();

            if (workflowDefinition == null)
            {
                Logs.WriteErrorFormatted("Reconfigure Request failed - workflow definition '{0}' not found.", workflowName);
                if (workflowName != GetCompleteWorkflowName(dataContext, operation))
                {
                    InitiateCleanup(dataContext, operation, false);
                }
                return;
            }

            var workflowInstance = new WorkflowInstance
            {
                CreatedDatetime = DateTime.UtcNow,
                ExecutionState = ExecutionState.Created,
                TriggeringUser = operation.TriggeringUser.UserName,
                WorkflowDefinition = workflowDefinition,
            };
            repoContext.AddToWorkflowInstances(workflowInstance);
            repoContext.SetLink(workflowInstance, i => i.WorkflowDefinition, workflowDefinition);

            var workflowArg = new WorkflowInstanceArgument
            {
                Name = "StateOperation",
                Value = SerializeUtils.SerializeEntity(operation),
            };
            repoContext.AddToWorkflowInstanceArguments(workflowArg);
            workflowInstance.WorkflowInstanceArguments.Add(workflowArg);
            repoContext.AddLink(workflowInstance, i => i.WorkflowInstanceArguments, workflowArg);

            repoContext.SaveChanges();
        }

        /// <summary>
        /// Generates the email arguments.  These are used to fill in the email template.
        /// </summary>
        /// <param name="operation"></param>
        /// <param name="groupName"></param>
        /// <returns></returns>
        private static Dictionary<string, object> GetEmailArgs(StateOperation operation, String groupName)
        {
            var emailArgs = new Dictionary<string, object>
            {
                { "GroupName" , groupName},
                { "VirtualMachineName", operation.VirtualMachine.VirtualMachineName },
                { "SummaryText", operation.SummaryText },
                { "WebsiteURI", GlobalPropertyHelper.GetValue("Installation.DcacWebsiteURI") },
                { "ProductName", GlobalPropertyHelper.GetValue("Installation.ProductName") },
                { "RequestedBy", operation.TriggeringUser.UserName },
                { "RequestReason", operation.GetPropertyValue("RequestReason", string.Empty)},
                { "RequestDateTime", operation.CreatedDatetime.GetValueOrDefault().ToString(CultureInfo.InvariantCulture)},
            };
            return emailArgs;
        }

        /// <summary>
        /// Writes an audit entry to the audit log for this operation.
        /// </summary>
        /// <param name="dataContext"></param>
        /// <param name="operation"></param>
        /// <param name="action"></param>
        private static void WriteAuditStateOperation(ManagementModelEntities dataContext, StateOperation operation, int action)
        {
            // The audit entry is written with no extra properties. The numeric action code says
            // which step it records, for example 1000 for a new request and 1008 for success.
            var properties = new List<AuditLogItemProperty>();

            RepoAuditing.WriteAction(
                action,
                operation.SummaryText,
                operation.TriggeringUser.UserName,
                operation.VirtualMachine.VirtualMachineID.ToString(),
                operation.VirtualMachine.VirtualMachineName,
                operation.VirtualMachine.ToString(),
                operation.UniqueId,
                properties);
        }

        #endregion Helper Methods
    }
}
