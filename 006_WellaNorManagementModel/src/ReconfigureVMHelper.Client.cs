namespace WellaNor.ManagementModel
{
   using System;
   using System.Collections.Generic;
   using System.Collections.ObjectModel;
   using System.Globalization;
   using System.Linq;

   using WellaNor.Repository;
   using WellaNor.Repository.Core;
   using WellaNor.Repository.RepositoryModel;
   using WellaNor.Repository.Tracking;

   /// <summary>
   /// Helper for Execution Option.
   /// </summary>
   public static class ReconfigureVMHelper
   {
      /// <summary>
      /// Gets the schedule date time from VM
      /// </summary>
      /// <param name="dataContext">Model context to use.</param>
      /// <param name="machine">Virtual Machine</param>
      /// <returns>Date time of schedule</returns>
      public static DateTime? GetScheduleDateTime(ManagementModelEntities dataContext, VirtualMachine machine)
      {
         // Throws when the machine has no reconfigure request; a null result means the latest
         // request has no schedule time.
         StateOperation operation = GetOperation(dataContext, machine);

         return operation.ScheduleDatetime;
      }

      /// <summary>
      /// Called by the client to cancel a reconfigure. The remoting layer will kick off the state-machine and do the actual cancel.
      /// </summary>
      /// <param name="dataContext">Model context to use.</param>
      /// <param name="machine">Virtual Machine object</param>
      /// <param name="canceledByUserName">User Name of hte user who requested the cancellation</param>
      public static void CancelReconfigure(ManagementModelEntities dataContext, VirtualMachine machine, string canceledByUserName)
      {
         StateOperation operation = GetOperation(dataContext, machine);

         switch (operation.StateOperationExecutionState.Name)
         {
            // These states are "non-executing" in that they have not triggered any steps in the state-machine workflow engine
            case "ReconfigureVM.FailedWaitingForRetry":
            case "ReconfigureVM.WaitingForExecution":
            case "ReconfigureVM.WaitingForApproval":
            case "ReconfigureVM.QueuedForOwner":
               // Falling out of the switch here, or for Scheduled, is what lets the cancel go
               // ahead.
               break;

            // These states are at any point where work is being done by the work flows
            case "ReconfigureVM.Scheduled":
               break;
            case "ReconfigureVM.Queued":
               throw new InvalidOperationException(ManagementStrings.ReconfigureQueuedCannotCancel);
            case "ReconfigureVM.InProgress":
               throw new InvalidOperationException(ManagementStrings.ReconfigureInProgressCannotCancel);

            // These states indicate the state-machine has completed
            case "ReconfigureVM.Failed":
            case "ReconfigureVM.Successful":
            case "ReconfigureVM.Complete":
               throw new InvalidOperationException(ManagementStrings.ReconfigureCompleteCannotCancel);

            // These states indicate that the request has already been canceled
            case "ReconfigureVM.Canceled":
               throw new InvalidOperationException(ManagementStrings.ReconfigureCanceledCannotCancel);

            // An unrecognized state leaves the operation untouched: no log, no schedule change and
            // no exception.
            default:
               // This case represents an "Unknown" state
               return;
         }

         // The user log is written before the schedule check, so a failure on the schedule still
         // leaves this entry queued in dataContext.
         string logText = String.Format(CultureInfo.InvariantCulture, ManagementStrings.ReconfigureGenericUserLogMessageCanceled, operation.VirtualMachine.VirtualMachineName);
         WriteToUserLog(dataContext, operation, UserLogSeverity.Warning, logText);

         // A schedule id of 0 or below, including a missing property, means no workflow schedule
         // is pending and nothing is deleted.
         int workflowScheduleId = operation.GetPropertyValue<int>("WorkflowScheduleId", 0);
         if (workflowScheduleId > 0)
         {
            // Ignore not found exceptions because we're happy to delete the schedule IF it exists
            RepositoryModelEntities repoContext = ModelContextFactory.CreateModelContext<RepositoryModelEntities>();
            // A separate repository context is used, so the schedule delete is saved at once while
            // the operation changes on dataContext are left for the caller to save.
            repoContext.IgnoreResourceNotFoundException = true;

            // This can still throw if the schedule is already picked up by a workflow or runs
            // within the next minute, which aborts the cancel before any state change.
            WorkflowSchedule workflowSchedule = GetScheduleForUpdate(repoContext, workflowScheduleId, ManagementStrings.ReconfigureRequestCannotBeCanceled);
            if (workflowSchedule != null)
            {
               repoContext.DeleteObject(workflowSchedule);
               repoContext.SaveChanges();
            }

            // Clearing the id keeps a later cancel or update from looking up a schedule that has
            // been deleted.
            operation.SetPropertyValue(dataContext, "WorkflowScheduleId", 0);
         }

         operation.AddProperty(dataContext, "CancelingUserName", canceledByUserName, true, true, false);
         // Only pending approvals are removed, so approvals already decided stay as a record on
         // the canceled operation.
         foreach (var approval in operation.ApprovalInstances.Where(a => a.ApprovalResult == ApprovalResult.Pending))
         {
            dataContext.DeleteObject(approval);
         }

         operation.StateOperationExecutionState = StateOperationExecutionState.Get(dataContext, "ReconfigureVM.Canceled");
         // The link must be set explicitly so the data service client sends the changed state
         // reference; assigning the navigation property alone is not tracked.
         dataContext.SetLink(operation, o => o.StateOperationExecutionState, operation.StateOperationExecutionState);
         dataContext.UpdateObject(operation);
      }

      /// <summary>
      /// Updates Execution Preference
      /// </summary>
      /// <param name="dataContext">Model context to use.</param>
      /// <param name="machine">Virtual Machine whose model will be changed</param>
      /// <param name="executionSelector">ExecutionSelector</param>
      /// <param name="scheduleDatetime">ScheduledExecutionDateTime</param>
      public static void UpdateExecution(ManagementModelEntities dataContext, VirtualMachine machine, byte executionSelector, DateTime? scheduleDatetime)
      {
         StateOperation operation = GetOperation(dataContext, machine);

         // The byte selector is stored as an int property value.
         operation.SetPropertyValue(dataContext, "ExecutionSelector", (int)executionSelector);
         operation.ScheduleDatetime = scheduleDatetime;

         // The selector and schedule time are already set on the entity before this switch, so a
         // throwing state leaves them changed in the context unless it is discarded.
         switch (operation.StateOperationExecutionState.Name)
         {
            case "ReconfigureVM.FailedWaitingForRetry":
               operation.StateOperationExecutionState = StateOperationExecutionState.Get(dataContext, "ReconfigureVM.RetryRequestMade");
               // Every state that may be updated ends in the Pending case, which links the current
               // state and marks the operation for update.
               goto case "ReconfigureVM.Pending";
            case "ReconfigureVM.WaitingForExecution":
               operation.StateOperationExecutionState = StateOperationExecutionState.Get(dataContext, "ReconfigureVM.ExecutionUpdated");
               goto case "ReconfigureVM.Pending";
            case "ReconfigureVM.RetryRequestMade":
               // A retry is already requested, so the values are set on the entity but it is not
               // marked for update here.
               return;
            case "ReconfigureVM.Scheduled":
               // The schedule time is assigned twice on this path; both assignments use the same
               // value.
               operation.ScheduleDatetime = scheduleDatetime;
               operation.StateOperationExecutionState = StateOperationExecutionState.Get(dataContext, "ReconfigureVM.ExecutionUpdated");
               dataContext.SetLink(operation, o => o.StateOperationExecutionState, operation.StateOperationExecutionState);
               dataContext.UpdateObject(operation);
               goto case "ReconfigureVM.Pending";
            case "ReconfigureVM.InProgress":
            case "ReconfigureVM.Complete":
            case "ReconfigureVM.Failed":
            case "ReconfigureVM.Successful":
            case "ReconfigureVM.Canceled":
               throw new InvalidOperationException(ManagementStrings.ReconfigureInProgressCannotUpdate);
            default:
               // Any state not listed, including Queued, rejects the update.
               throw new InvalidOperationException(ManagementStrings.ReconfigureInvalidStateCannotUpdate);
            case "ReconfigureVM.Pending":
            case "ReconfigureVM.WaitingForApproval":
               dataContext.SetLink(operation, o => o.StateOperationExecutionState, operation.StateOperationExecutionState);
               dataContext.UpdateObject(operation);
               break;
         }
      }

      /// <summary>
      /// Sends an email using the queues, does not throw exceptions
      /// </summary>
      /// <param name="userName">User to send the email to</param>
      /// <param name="emailCode">EmailTemplateCode that the user service recognizes for the email</param>
      /// <param name="args">Key/Value pairs for formatting/sending of the email</param>
      internal static void SendReconfigureEmail(string userName, string emailCode, Dictionary<string, object> args)
      {
         try
         {
            CoreEmailHelper.SendEmailUsingTemplate(userName, null, emailCode, args);
         }
         catch (FormatException ex)
         {
            Logs.WriteErrorFormatted(ManagementStrings.ReconfigureSendEmailFailedError, emailCode, userName, ex.Message);
         }
         catch (InvalidOperationException ex)
         {
            Logs.WriteErrorFormatted(ManagementStrings.ReconfigureSendEmailFailedError, emailCode, userName, ex.Message);
         }
         catch (Exception ex)
         {
            // Directory and mail failures are matched by type name and logged as a short message,
            // with the inner message appended when present; any other exception is logged in full
            // with its stack.
            if (ex.GetType().Name.Contains("ActiveDirectory") || ex.GetType().Name.Contains("Smtp"))
            {
               Logs.WriteErrorFormatted(ManagementStrings.ReconfigureSendEmailFailedError, emailCode, userName, ex.Message + (ex.InnerException == null ? String.Empty : " - " + ex.InnerException.Message));
            }
            else
            {
               Logs.WriteException(String.Format(CultureInfo.InvariantCulture, ManagementStrings.ReconfigureSendEmailFailed, emailCode, userName), ex);
            }
         }
      }

      /// <summary>
      /// Write to the User log of the creator of the reconfigure, and the desired host owner.
      /// </summary>
      /// <param name="dataContext"> a datacontext /</param>
      /// <param name="operation"> the operation.</param>
      /// <param name="severity">the severity.</param>
      /// <param name="errorText">the error text to log</param>
      internal static void WriteToUserLog(ManagementModelEntities dataContext, StateOperation operation, UserLogSeverity severity, string errorText)
      {
         var fromUser = operation.TriggeringUser.UserName;
         var toUser = operation.VirtualMachine.Owner.UserName;
         // When the owner also triggered the request the entry is written once, not twice.
         if (fromUser != toUser)
         {
            LogUserLogsHelpers.WriteToUserLog(dataContext, toUser, operation.VirtualMachine.HostReservation.ProvisioningGroup, severity, errorText);
         }

         LogUserLogsHelpers.WriteToUserLog(dataContext, fromUser, operation.VirtualMachine.HostReservation.ProvisioningGroup, severity, errorText);
      }

      /// <summary>
      /// Gets a WorkflowSchedule if it exists and attaches it to the provided repository model context for updating.
      /// </summary>
      /// <param name="repoContext">a RepositoryModel context</param>
      /// <param name="workflowScheduleId">the id of the schedule</param>
      /// <param name="errorMessage">an error message to display for exceptions</param>
      /// <returns>a WorkflowSchedule record, or null if not found</returns>
      internal static WorkflowSchedule GetScheduleForUpdate(RepositoryModelEntities repoContext, int workflowScheduleId, string errorMessage)
      {
         // Lookup the targetted schedule, or fail
         var existingSchedule = repoContext.WorkflowSchedules
            .Expand(s => s.WorkflowInstance)
            .Where(s => s.Id == workflowScheduleId)
            .FirstOrDefault();
         if (existingSchedule == null)
         {
            // A missing schedule returns null when the caller has set
            // IgnoreResourceNotFoundException, and throws otherwise.
            if (repoContext.IgnoreResourceNotFoundException)
            {
               return null;
            }

            throw new InvalidOperationException(ManagementStrings.ReconfigureScheduleNotFound + errorMessage);
         }

         if (existingSchedule.WorkflowInstance != null)
         {
            throw new InvalidOperationException(ManagementStrings.ReconfigureQueuedForExecution + errorMessage);
         }

         if (existingSchedule.NextRunDatetime.HasValue)
         {
            // No window for waiting on scheduled items to get grabbed
            if (DateTime.UtcNow.AddMinutes(1.0) > existingSchedule.NextRunDatetime.GetValueOrDefault())
            {
               throw new InvalidOperationException(ManagementStrings.ReconfigureQueuedForExecution + errorMessage);
            }
         }

         return existingSchedule;
      }

      /// <summary>
      /// Get the most recent ReconfigureVM operation for this VM
      /// </summary>
      /// <param name="dataContext">Model context to use.</param>
      /// <param name="machine">VirtualMachine to get the operation state off of</param>
      /// <returns>Operation for the VM</returns>
      private static StateOperation GetOperation(ManagementModelEntities dataContext, VirtualMachine machine)
      {
         // Get the operations via non-$expand queries for each property so that we don't rely on the Deferred Loader Collection methods below
         IEnumerable<StateOperation> operations = dataContext.StateOperations
            .Expand(o => o.StateOperationExecutionState)
            .Expand(o => o.StateOperationProperties)
            .Expand(o => o.ApprovalInstances)
            .Expand(o => o.VirtualMachine.Owner)
            .Expand(o => o.VirtualMachine.HostReservation.ProvisioningGroup)
            .Expand(o => o.TriggeringUser)
            .Where(o => o.StateOperationDefinition.Name == "ReconfigureVM" && o.VirtualMachine.VirtualMachineID == machine.VirtualMachineID).ToList();

         // Sorting is done in memory after ToList because the query cannot order by creation time
         // on this filter; the newest operation wins, and equal times give no defined pick.
         if (operations.Count() > 0)
         {
            // Get the last operation that was created for this VM (work-around for no support on filter on a collection below)
            IOrderedEnumerable<StateOperation> orderedOperations = operations.OrderByDescending(o => o.CreatedDatetime);

            return orderedOperations.First();
         }

         // A machine without any ReconfigureVM operation makes every public method here throw.
         throw new InvalidOperationException(ManagementStrings.ReconfigureRequestNotFound);
      }
   }
}
