/*
 * Declares submission of a task on behalf of a workflow id, naming the queue that receives its
 * result.
 */
using WellaNor.Common.Tasks;
using System;
using System.Workflow.Activities;
using System.Workflow.Runtime;

namespace WellaNor.Common.Tasks
{
    public interface ITaskExecutionWorkflowService
    {
        void SubmitTask(Guid workflowId, IComparable resultQueueName, ITask task);
    }
}
