using System;
using System.Collections.Generic;
using System.Data.Services.Client;
using System.Linq;
using WellaNor.Repository.RepositoryModel;


namespace WellaNor.Repository
{
    /// <summary>
    /// Helper to Claim, Unclaim and Close Workflows
    /// </summary>
    public static class WorkflowClaimHelpers
    {
        /// <summary>
        /// Unclaims the DEM instances.
        /// </summary>
        /// <param name="dataContext">The data context.</param>
        /// <param name="sessionId">The session id.</param>
        /// <param name="resultText">The result text.</param>
        public static void UnclaimAllDEMInstances(RepositoryModelEntities dataContext, Guid sessionId, string resultText)
        {            
            // Expand loads the history result and schedule with each instance. The client does not
            // load them on demand, and UnclaimWorkflowInstances reads both.
            var instances = dataContext.WorkflowInstances.Expand(i => i.WorkflowHistoryResult)
                                                         .Expand(i => i.WorkflowSchedule)
                                                         .Where(i => i.ExecutionState == (short)WorkflowExecutionStateCodes.Claimed && i.DEMSessionId == sessionId);

            UnclaimWorkflowInstances(dataContext, instances, resultText);
        }

        /// <summary>
        /// Unclaim DEM instances for a specific workflow instance id.
        /// </summary>
        /// <remarks>This is primarily used for when a workflow is cancelled.</remarks>
        /// <param name="workflowInstanceId">The workflow instance id.</param>
        /// <param name="resultText">The work result text that indicates why the workflow was Unclaimed.</param>
        public static void UnclaimWorkflowInstance(int workflowInstanceId, string resultText)
        {
            // Uses its own context, so the unclaim is saved independently of any caller's pending
            // changes.
            RepositoryModelEntities dataContext = ModelContextFactory.CreateModelContext<RepositoryModelEntities>();
            
            var instances = dataContext.WorkflowInstances.Expand(i => i.WorkflowHistoryResult)
                                                         .Expand(i => i.WorkflowSchedule)
                                                         .Where(i => i.ExecutionState == (short)WorkflowExecutionStateCodes.Claimed && i.Id == workflowInstanceId);

            UnclaimWorkflowInstances(dataContext, instances, resultText);
        }

        /// <summary>
        /// The query runs when enumerated here. All changes go out in the single SaveChanges at the
        /// end, which has nothing to send when no instance matched.
        /// </summary>
        private static void UnclaimWorkflowInstances(RepositoryModelEntities dataContext, IEnumerable<WorkflowInstance> instances, string resultText)
        {
            foreach (WorkflowInstance instance in instances)
            {
                // Each claimed instance must have a history result; a null one throws here.
                WorkflowHistoryResult workflowHistory = instance.WorkflowHistoryResult;
                workflowHistory.CompletedDatetime = DateTime.UtcNow;
                workflowHistory.ResultCode = (short)WorkflowExecutionResultCodes.Closed;
                workflowHistory.ResultText = resultText;
                dataContext.UpdateObject(workflowHistory);

                instance.WorkflowHistoryResult = null;
                // Clearing the property only changes the client object; SetLink records the
                // removed link so that SaveChanges sends it.
                dataContext.SetLink(instance, i => i.WorkflowHistoryResult, null);

                // DEM's are a special case. Because of the one-to-one cardintality we need to remove both sides of the link to ensure proper update of fields on workflow instance.
                instance.DEM = null;
                dataContext.SetLink(instance, i => i.DEM, null);

                // Workflows removing remote connections still have a WFScheduleId, the other connectors do not.
                if (instance.WorkflowSchedule != null)
                {
                    instance.WorkflowSchedule = null;
                    dataContext.SetLink(instance, i => i.WorkflowSchedule, null);
                }

                instance.ClaimedDatetime = null;
                instance.DEMSessionId = null;

                // Closed instances no longer match the Claimed filter, so a repeat call finds
                // nothing to unclaim.
                instance.ExecutionState = (short)WorkflowExecutionStateCodes.Closed;
                dataContext.UpdateObject(instance);
            }

            dataContext.SaveChanges();
        }
    }
}
