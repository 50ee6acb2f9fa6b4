using System;
using System.Workflow.ComponentModel;
using System.Workflow.Runtime;
using WellaNor.Common.Tasks;


namespace WellaNor.Common.WorkItems
{
    /// <summary>
    /// A task execution activity which builds a <see cref="WorkItemTask"/> from its <see cref="WorkItem"/>
    /// and timeouts, submits it, and exposes the <see cref="WorkItemResponse"/> returned by the agent
    /// when the task is complete.
    /// </summary>
    public class ExecuteWorkItemTaskActivity : ExecuteTaskActivity
    {
        #region DependencyProperties

        public static readonly DependencyProperty WorkItemProperty =
            DependencyProperty.Register("WorkItem", typeof(WorkItem), typeof(ExecuteWorkItemTaskActivity));

        public static readonly DependencyProperty WorkItemResponseProperty =
            DependencyProperty.Register("WorkItemResponse", typeof(WorkItemResponse), typeof(ExecuteWorkItemTaskActivity));

        /// <summary>
        /// Nullable so that it can be left unset; the value, null or not, goes straight to
        /// TimeoutPolicy.Interval.
        /// </summary>
        public static readonly DependencyProperty ExecutionTimeoutProperty =
            DependencyProperty.Register("ExecutionTimeout", typeof(TimeSpan?), typeof(ExecuteWorkItemTaskActivity));

        public static readonly DependencyProperty AgentNotAvailableTimeoutProperty =
            DependencyProperty.Register("AgentNotAvailableTimeout", typeof(TimeSpan?), typeof(ExecuteWorkItemTaskActivity));

        #endregion DependencyProperties

        #region Properties

        /// <summary>
        /// The <see cref="WorkItem"/> which is assigned to this activity. Unlike other activities, the <see cref="WorkItem"/>
        /// is specified as an input to the activity rather than an output.
        /// </summary>
        public WorkItem WorkItem
        {
            get { return (WorkItem)GetValue(WorkItemProperty); }
            set { SetValue(WorkItemProperty, value); }
        }

        /// <summary>
        /// The <see cref="WorkItemResponse"/> object which is returned when the work item is completed by the agent.
        /// </summary>
        public WorkItemResponse WorkItemResponse
        {
            get { return (WorkItemResponse)GetValue(WorkItemResponseProperty); }
            set { SetValue(WorkItemResponseProperty, value); }
        }

        /// <summary>
        /// The maximum amount of time the agent executing the work item is permitted to spend.
        /// </summary>
        public TimeSpan? ExecutionTimeout
        {
            get { return (TimeSpan?)GetValue(ExecutionTimeoutProperty); }
            set { SetValue(ExecutionTimeoutProperty, value); }
        }

        /// <summary>
        /// The maximum amount of time the task dispatchers should wait for the required agent to become available.
        /// </summary>
        public TimeSpan? AgentNotAvailableTimeout
        {
            get { return (TimeSpan?)GetValue(AgentNotAvailableTimeoutProperty); }
            set { SetValue(AgentNotAvailableTimeoutProperty, value); }
        }
        #endregion Properties

        #region Methods

        /// <summary>
        /// A fresh WorkItemTask is built on every submission, replacing any Task assigned
        /// beforehand.
        /// </summary>
        protected override void SubmitTask(ActivityExecutionContext parentContext)
        {
            var task = new WorkItemTask
                           {
                               WorkItem = WorkItem,
                               ExecutionTimeout = TimeoutPolicy.Interval(ExecutionTimeout),
                               NonexistentResourcesTimeout = TimeoutPolicy.Interval(AgentNotAvailableTimeout)
                           };

            SubmitWorkItemTask(parentContext, task);
        }

        /// <summary>
        /// Task must be set before base.SubmitTask, which submits whatever Task holds.
        /// </summary>
        protected virtual void SubmitWorkItemTask(ActivityExecutionContext parentContext, WorkItemTask workItemTask)
        {
            Task = workItemTask;
            // Overrides may pass in a task built elsewhere; this makes sure it carries this
            // activity's WorkItem.
            workItemTask.WorkItem = WorkItem;
            base.SubmitTask(parentContext);
        }

        protected override void ProcessTaskResults(WorkflowTaskCompletedEventArgs eventArgs)
        {
            // The base runs first and throws TaskExecutionException when the task reported an
            // exception, so the response check runs only for tasks that finished without one.
            base.ProcessTaskResults(eventArgs);

            // Assumes the returned task is a WorkItemTask.
            var workItemTask = (WorkItemTask) eventArgs.Task;
            // The response is stored before the success check so it stays readable after the
            // exception below.
            WorkItemResponse = workItemTask.WorkItemResponse;
            // Assumes the agent returned a non-null response.
            if (workItemTask.WorkItemResponse.Succeeded == false)
            {
                throw new WorkItemResponseException(
                    WorkflowEnvironment.WorkflowInstanceId,
                    workItemTask.WorkItemResponse, 
                    "WorkItem response indicates proxy agent failed to perform task.");
            }
        }
        #endregion Methods
    }
}
