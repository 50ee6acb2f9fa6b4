using System;
using System.Workflow.ComponentModel;
using System.Workflow.Runtime;

namespace WellaNor.Common.Tasks
{
    /// <summary>
    /// Represents the runtime behavior of a workflow activity which executes a specific
    /// <see cref="ITask"/> object. The <see cref="ITask"/> object is 
    /// supplied to the task execution activity as a task object which is fully configured, so that all the task
    /// execution activity is required to do is submit the task object to the task execution workflow service
    /// (in the execute method) and then process the result object (which is returned as a task object)
    /// when the task is complete.
    /// </summary>
    /// <example>
    /// The following example shows how to use the task execution activity. 
    /// <code xml:space="preserve">
    /// <![CDATA[
    /// <Pipeline a:Class="WellaNor.Common.Tasks.Tests.SimpleExecuteTaskWorkflow" 
    /// xmlns:x="http://schemas.microsoft.com/winfx/2006/xaml" 
    /// xmlns="http://schemas.microsoft.com/winfx/2006/xaml/workflow" 
    /// xmlns:a="http://schemas.microsoft.com/winfx/2006/xaml/activities">
    ///     <Pipeline.Activities>
    ///         <SequenceActivity x:Name="stageInitialization" a:StageName="Initialization">
    ///             <SequenceActivity.Activities>
    ///                 <ExecuteTaskActivity Task="{x:Null}" x:Name="queueBasedActivity" StageName="Provisioning"/>
    ///             </SequenceActivity.Activities>
    ///         </SequenceActivity>
    ///     </Pipeline.Activities>
    /// </Pipeline>
    /// ]]>
    /// </code>
    /// </example>
    public class ExecuteTaskActivity : Activity, IActivityEventListener<QueueEventArgs>
    {
        #region Dependency Properties

        /// <summary>
        /// Task is the input before submission and is replaced by the task returned with the
        /// result.
        /// </summary>
        public static readonly DependencyProperty TaskProperty =
            DependencyProperty.Register("Task", typeof(ITask), typeof(ExecuteTaskActivity));

        public static readonly DependencyProperty ExceptionProperty =
            DependencyProperty.Register("Exception", typeof(Exception), typeof(ExecuteTaskActivity));

        #endregion Dependency Properties

        /// <summary>
        /// The task which is currently being executed by this activity.
        /// </summary>
        public ITask Task
        {
            get { return ((ITask)(base.GetValue(ExecuteTaskActivity.TaskProperty))); }
            set { base.SetValue(ExecuteTaskActivity.TaskProperty, value); }
        }

        /// <summary>
        /// If an exception was thrown by the task while it was executing, then an
        /// appropriate object will be returned at this property.
        /// </summary>
        public Exception Exception
        {
            get { return ((Exception)(base.GetValue(ExecuteTaskActivity.ExceptionProperty))); }
            set { base.SetValue(ExecuteTaskActivity.ExceptionProperty, value); }
        }

        private string _queueName;

        /// <summary>
        /// The name of the queue which will be used to receive the task completion notification.
        /// It is initialized when the <see cref="Initialize"/> method is executed.
        /// </summary>
        public IComparable QueueName
        {
            // Queue names are IComparable in the workflow queuing service, so the string is
            // exposed under that type.
            get { return _queueName; }
        }

        /// <summary>
        /// Creates the workflow queue, registers the given listener for it
        /// and submits the task.
        /// </summary>
        /// <param name="parentContext">The workflow activity's context</param>
        /// <param name="parentEventHandler">The listener that is subscribing to the queue.</param>
        public virtual void Subscribe(ActivityExecutionContext parentContext, IActivityEventListener<QueueEventArgs> parentEventHandler)
        {
            // The queue and its listener exist before the task is submitted, so a completion that
            // arrives right after submission has somewhere to land.
            var queuingService = parentContext.GetService<WorkflowQueuingService>();
            var queue = queuingService.CreateWorkflowQueue(QueueName, false);
            queue.RegisterForQueueItemAvailable(parentEventHandler);
            // Handlers run before submission, and SubmitTask reads Task afterwards, so changes to
            // Task made there are what gets submitted.
            OnBeforeSubmitTask(parentContext);
            SubmitTask(parentContext);
        }

        /// <summary>
        /// The BeforeTaskSubmitted event fires before the task is submitted to the task execution workflow service.
        /// </summary>
        public event EventHandler BeforeTaskSubmitted
        {
            add { AddHandler(ExecuteTaskActivity.BeforeTaskSubmittedEvent, value); }
            remove { RemoveHandler(ExecuteTaskActivity.BeforeTaskSubmittedEvent, value); }
        }

        protected virtual void OnBeforeSubmitTask(ActivityExecutionContext parentContext)
        {
            RaiseEvent(BeforeTaskSubmittedEvent, this, EventArgs.Empty);
        }

        protected virtual void SubmitTask(ActivityExecutionContext parentContext)
        {
            var taskExecutionWorkflowService = parentContext.GetService<ITaskExecutionWorkflowService>();
            // The instance id and queue name tell the service where to deliver the completion
            // item.
            taskExecutionWorkflowService.SubmitTask(WorkflowEnvironment.WorkflowInstanceId, QueueName, Task);
        }

        /// <summary>
        /// Deletes the workflow queue if it exists.
        /// </summary>
        /// <param name="parentContext">The workflow activity's context</param>
        /// <param name="parentEventHandler">The listener that was subscribed to the queue.</param>
        public virtual void Unsubscribe(ActivityExecutionContext parentContext, IActivityEventListener<QueueEventArgs> parentEventHandler)
        {
            var queuingService = parentContext.GetService<WorkflowQueuingService>();
            // The Exists check lets Unsubscribe run again after ProcessQueueItem has already
            // deleted the queue.
            if (queuingService.Exists(QueueName))
            {
                queuingService.DeleteWorkflowQueue(QueueName);
            }
        }

        /// <summary>
        /// When a queued event arrives this method is called.
        /// </summary>
        /// <param name="sender">The sender of the event.</param>
        /// <param name="e">Event information.</param>
        public virtual void OnEvent(object sender, QueueEventArgs e)
        {
            // Items that arrive once the activity is no longer executing, such as after
            // cancellation or closing, are ignored.
            if (base.ExecutionStatus != ActivityExecutionStatus.Executing)
            {
                return;
            }

            // The workflow runtime passes the activity execution context as the sender.
            var context = (ActivityExecutionContext) sender;
            if (ProcessQueueItem(context))
            {
                context.CloseActivity();
            }
        }

        ///<summary>
        /// This is called before the execute activity runs.
        ///</summary>
        ///<param name="provider"></param>
        protected override void Initialize(IServiceProvider provider)
        {
            base.Initialize(provider);
            // The name is generated only once, so a repeated Initialize keeps the existing queue
            // name.
            if (_queueName == null)
            {
                // Name plus a new GUID, e.g. "queueBasedActivity" followed by 36 GUID characters,
                // so activities with equal names still get distinct queues.
                _queueName = Name + Guid.NewGuid().ToString();
            }
        }

        /// <summary>
        /// The primary method of an activity. 
        /// </summary>
        /// <param name="executionContext">The workflow activity's context</param>
        /// <returns>Indicates the activity's status. When the return value is 
        /// <see cref="ActivityExecutionStatus.Executing"/>, the activity has not finished and waits for the task. 
        /// When the activity has finished completely, the return value is 
        /// <see cref="ActivityExecutionStatus.Closed"/>.</returns>
        protected override ActivityExecutionStatus Execute(ActivityExecutionContext executionContext)
        {
            // If a result is already waiting in an existing queue, the activity closes without
            // submitting again.
            if (ProcessQueueItem(executionContext))
            {
                return ActivityExecutionStatus.Closed;
            }
            Subscribe(executionContext, this);
            return ActivityExecutionStatus.Executing;
        }

        ///<summary>
        /// Called when the activity is cancelled.
        ///</summary>
        ///<param name="executionContext"></param>
        ///<returns></returns>
        protected override ActivityExecutionStatus Cancel(ActivityExecutionContext executionContext)
        {
            return base.Cancel(executionContext);
        }

        /// <summary>
        /// Returns false while no result has arrived. Returns true after dequeuing one result,
        /// deleting the queue and processing the result.
        /// </summary>
        private bool ProcessQueueItem(ActivityExecutionContext executionContext)
        {
            var queuingService = executionContext.GetService<WorkflowQueuingService>();
            if (queuingService.Exists(QueueName) == false)
            {
                return false;
            }

            var queue = queuingService.GetWorkflowQueue(QueueName);
            if (queue.Count == 0)
            {
                return false;
            }

            // The cast fails if anything other than WorkflowTaskCompletedEventArgs is enqueued.
            var eventArgs = (WorkflowTaskCompletedEventArgs) queue.Dequeue();
            // The queue is deleted before results are processed, so it is gone even when
            // processing throws.
            Unsubscribe(executionContext, this);
            ProcessTaskResults(eventArgs);
            return true;
        }

        /// <summary>
        /// Processes the results of the executed <see cref="ITask"/>.
        /// </summary>
        /// <param name="eventArgs">The parameters which are being passed back to the workflow
        /// instance as part of the <see cref="WorkflowTaskCompletedEventArgs"/> which
        /// is raised when the task completes.</param>
        protected virtual void ProcessTaskResults(WorkflowTaskCompletedEventArgs eventArgs) 
        {
            // Task and Exception are stored before throwing, so both remain readable on the
            // activity after a failure.
            Task = eventArgs.Task;
            Exception = eventArgs.Exception;

            if (eventArgs.Exception != null)
            {
                throw new TaskExecutionException(Task, Exception);
            }
        }

        /// <summary>
        /// BeforeTaskSubmittedEvent event.
        /// </summary>
        public static readonly DependencyProperty BeforeTaskSubmittedEvent =
            DependencyProperty.Register("BeforeTaskSubmitted", typeof(EventHandler), typeof(ExecuteTaskActivity));
    }
}
