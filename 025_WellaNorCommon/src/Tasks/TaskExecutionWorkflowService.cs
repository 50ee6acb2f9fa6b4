/*
 * Connects Windows Workflow Foundation to the task execution service. SubmitTask does not submit
 * immediately: it wraps the task with the workflow id and result queue name and adds it to the
 * workflow's current work batch. The runtime then calls Commit with the batch's transaction, and
 * each wrapped task is submitted inside that transaction. When the execution service reports a
 * completed WorkflowTask, the result is enqueued on the owning workflow's queue to resume it, and
 * TaskCompleted is raised.
 */
using System;
using System.Collections;
using System.Linq;
using System.Transactions;
using WellaNor.Common.Exceptions;
using System.Workflow.Runtime;
using System.Workflow.Runtime.Hosting;

namespace WellaNor.Common.Tasks
{
	public class TaskExecutionWorkflowService : WorkflowRuntimeService, ITaskExecutionWorkflowService, IPendingWork
	{
		private readonly ITaskExecutionService _taskExecutionService;

		public TaskExecutionWorkflowService(ITaskExecutionService taskExecutionService)
		{
			_taskExecutionService = taskExecutionService;
			_taskExecutionService.TaskCompleted += TaskExecutionService_TaskCompleted;
		}

		private void TaskExecutionService_TaskCompleted(object sender, TaskCompletedEventArgs e)
		{
			// Completions of tasks not wrapped by this service are ignored.
			var task = e.Task as WorkflowTask;
			if (task == null)
			{
				return;
			}

			try
			{
				var workflowInstance = Runtime.GetWorkflow(task.WorkflowId);
				var eventArgs = new WorkflowTaskCompletedEventArgs(workflowInstance.WorkflowRuntime,
				                                                   task.WorkflowId,
				                                                   task.UnderlyingTask,
				                                                   e.Exception);
				// Put an item into the queue to reschedule the workflow instance.
				workflowInstance.EnqueueItem(task.WorkflowQueueName, eventArgs, this, eventArgs);

				EventHelpers.FireEvent(TaskCompleted, this, eventArgs);
			}
			catch (InvalidOperationException)
			{
				// Happens if the workflow has been destroyed.
			}
		}

		#region BaseTaskService

		/// <summary>
		/// The execution service starts after this runtime service and stops before it.
		/// </summary>
		protected override void Start()
		{
			base.Start();

			_taskExecutionService.Start();
		}

		protected override void Stop()
		{
			_taskExecutionService.Stop();

			base.Stop();
		}

		#endregion

		#region Implementation of ITaskWorkflowService

		public event EventHandler<WorkflowTaskCompletedEventArgs> TaskCompleted;

		public void SubmitTask(Guid workflowId, IComparable resultQueueName, ITask task)
		{
			var workflowTask = new WorkflowTask(workflowId, resultQueueName, task);
			WorkflowEnvironment.WorkBatch.Add(this, workflowTask);
		}

		#endregion

		#region Implementation of IPendingWork

		public void Commit(Transaction transaction, ICollection items)
		{
			try
			{
				using (var transactionScope = new TransactionScope(transaction))
				{
					// OfType skips batch items that are not WorkflowTask.
					foreach (var workflowTask in items.OfType<WorkflowTask>())
					{
						CommitWorkflowTask(workflowTask);
					}

					transactionScope.Complete();
				}
			}
			catch (RetryTransactionException ex)
			{
				// Rethrown so the failure reaches the workflow runtime as a PersistenceException.
				throw new PersistenceException(ex.Message, ex);
			}
		}

		private void CommitWorkflowTask(WorkflowTask workflowTask)
		{
			// While the workflow is in the process of completing a task, it might
			// submit some more tasks to the service.
			_taskExecutionService.SubmitTask(workflowTask);
		}

		/// <summary>
		/// Always true, so Commit runs for every batch this service adds to.
		/// </summary>
		public bool MustCommit(ICollection items)
		{
			return true;
		}

		public void Complete(bool succeeded, ICollection items)
		{
		}

		#endregion
	}
}
