/*
 * Wraps one WorkItem as a serializable task that runs synchronously inside BeginExecute. Execution
 * replaces null property values with empty strings, fetches an IWorkItemProcessor from the service
 * provider, and stores the processor's response, turning any exception into a failed response. It
 * then returns an already-completed result. Dispose hands the item and the response back to the
 * processor for finalization.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WellaNor.Common.WorkItems
{
    [Serializable]
    public class WorkItemTask : Tasks.Task
    {
        private WorkItem _workItem;
        /// <summary>
        /// A task restored by BinaryFormatter, as SqlTaskDatabase.GetTask does, has a null
        /// processor until BeginExecute assigns one, and Dispose skips finalization while it is
        /// null.
        /// </summary>
        [NonSerialized]
        private IWorkItemProcessor _workItemProcessor;//Was made NonSerialized as most of the time IWorkItemProcessor does not need to be distributed
        private WorkItemResponse _workItemResponse;
        private Tasks.ResourceRequest[] _requestedResources;

        public override IAsyncResult BeginExecute(IServiceProvider serviceProvider, AsyncCallback asyncCallback, object asyncState)
        {
            try
            {
                // This call sits inside the try, so a null Properties dictionary ends in the catch
                // as a failed response.
                ReplaceNullPropertyValuesWithEmptyStrings(WorkItem);

                // Obtain work item processor
                WorkItemProcessor = (IWorkItemProcessor)serviceProvider.GetService(typeof(IWorkItemProcessor));
                // Process the work item
                WorkItemResponse = WorkItemProcessor.ProcessWorkItem(WorkItem);
            }
            catch (Exception e)
            {
                // Any failure, including a service provider that returns no processor, becomes an
                // unsuccessful response that copies the item's ids and the exception message;
                // nothing is rethrown.
                WorkItemResponse = new WorkItemResponse
                {
                    AgentID = WorkItem.AgentID,
                    Message = e.Message,
                    Succeeded = false,
                    TaskType = WorkItem.TaskType,
                    WorkflowID = WorkItem.WorkflowID,
                    WorkItemID = WorkItem.WorkItemID
                };
            }

            // Runs for both the processor's response and the failure response; the call compiles
            // only because WorkItemResponse converts to WorkItem.
            ReplaceNullPropertyValuesWithEmptyStrings(WorkItemResponse);

            // Task is complete by now
            return Tasks.AsyncResult.CompleteSynchronously(asyncCallback, asyncState);
        }

        private void ReplaceNullPropertyValuesWithEmptyStrings(WorkItem workItem)
        {
            IDictionary<String, String> properties = workItem.Properties;
            
            var copy = new Dictionary<String, String>();
            foreach (var pair in properties)
            {
                // A new Dictionary replaces Properties, so the original instance is not modified
                // and its key comparer is not kept; for example, { a: null, b: "x" } becomes { a:
                // "", b: "x" }.
                copy[pair.Key] = pair.Value == null ? String.Empty : pair.Value;
            }
            workItem.Properties = copy;
        }

        /// <summary>
        /// Nothing to finish here: BeginExecute did all the work before returning a completed
        /// result.
        /// </summary>
        public override void EndExecute(IAsyncResult asyncResult)
        {
        }

        public override void Dispose()
        {
            if (WorkItemProcessor != null)
                WorkItemProcessor.FinalizeProcessWorkItem(WorkItem, WorkItemResponse);
        }

        /// <summary>
        /// This is the work item accepted by the task
        /// </summary>
        public WorkItem WorkItem
        {
            get { return _workItem; }
            set { _workItem = value; }
        }

        private IWorkItemProcessor WorkItemProcessor
        {
            get { return _workItemProcessor; }
            set { _workItemProcessor = value; }
        }

        /// <summary>
        /// The response to the work item
        /// </summary>
        public WorkItemResponse WorkItemResponse
        {
            get { return _workItemResponse; }
            set { _workItemResponse = value; }
        }

        public Tasks.ResourceRequest[] RequestedResources
        {
            get { return _requestedResources; }
            set { _requestedResources = value; }
        }

        public override IEnumerable<global::WellaNor.Common.Tasks.ResourceRequest> GetRequestedResources()
        {
            // RequestedResources must be set first, because Concat checks its arguments
            // immediately and a null array throws ArgumentNullException; this task's requests come
            // before the base task's.
            return _requestedResources.Concat(base.GetRequestedResources());
        }
    }
}
