using System;

namespace WellaNor.Common.Tasks
{
    /// <summary>Delegates all ITask methods to a concrete underlying ITask instance.</summary>
    [Serializable]
    public class DelegatingTask : ITask, IDisposable
    {
        /// <summary>The underlying ITask.</summary>
        private readonly ITask _underlyingTask;

        /// <summary>
        /// Initializes a new instance of the <see cref="DelegatingTask"/> class.
        /// </summary>
        /// <param name="underlyingTask">The task to wrap.</param>
        public DelegatingTask(ITask underlyingTask)
        {
            // A null task is accepted here but then fails on the first delegated call.
            _underlyingTask = underlyingTask;
        }

        /// <summary>Releases resources held by the task.</summary>
        public void Dispose()
        {
        }

        /// <summary>Gets the underlying task that is being wrapped.</summary>
        /// <value>The underlying task that is being wrapped.</value>
        public ITask UnderlyingTask
        {
            get { return _underlyingTask; }
        }

        /// <summary>Starts a task's execution asynchronoulsy.</summary>
        /// <param name="serviceProvider">Provides miscellaneous services for the task's execution.</param>
        /// <param name="asyncCallback">Callback to be invoked when the task's execution has completed.</param>
        /// <param name="asyncState">Program context.</param>
        /// <returns>
        /// An <see cref="T:System.IAsyncResult"/> that represents the <see cref="M:WellaNor.Common.Tasks.ITask.BeginExecute(System.IServiceProvider,System.AsyncCallback,System.Object)"/> operation.
        /// </returns>
        public IAsyncResult BeginExecute(IServiceProvider serviceProvider, AsyncCallback asyncCallback, object asyncState)
        {
            // The wrapper adds no behaviour. Callbacks and results come straight from the
            // underlying task, so EndExecute and Interrupt must receive that same IAsyncResult.
            return _underlyingTask.BeginExecute(serviceProvider, asyncCallback, asyncState);
        }

        /// <summary>Completes an asynchronous task execution.</summary> 
        public void EndExecute(IAsyncResult asyncResult)
        {
            _underlyingTask.EndExecute(asyncResult);
        }

        /// <summary>Interrupts a task's execution.</summary>
        /// <param name="asyncResult">The task's execution context.</param>
        public void Interrupt(IAsyncResult asyncResult)
        {
            _underlyingTask.Interrupt(asyncResult);
        }

        /// <summary>Gets a globally-unique identifier for the task.</summary>
        /// <value>A globally-unique identifier for the task.</value>
        public Guid Id
        {
            get { return _underlyingTask.Id; }
        }

        /// <summary>Gets resources that cannot be concurrently accessed by another task.</summary>
        /// <returns>An <see cref="T:System.Collections.Generic.IEnumerable`1"/> of <see cref="T:WellaNor.Common.Tasks.ResourceRequest"/> that represent the requested resources.</returns>
        public System.Collections.Generic.IEnumerable<ResourceRequest> GetRequestedResources()
        {
            return _underlyingTask.GetRequestedResources();
        }

        /// <summary>Gets the time allocated to the task before it is considered hung.</summary>
        /// <value>The amount of time allocated to the task executing before a hang is reported.</value>
        public TimeoutPolicy ExecutionTimeout
        {
            get { return _underlyingTask.ExecutionTimeout; }
        }

        /// <summary>Gets the time allocated to the task executing without progress.</summary>
        /// <value>The amount of time allocated to the task executing without it making progress before a hang is reported.</value>
        public TimeoutPolicy IdleTimeout
        {
            get { return _underlyingTask.IdleTimeout; }
        }

        /// <summary>Gets the time allocated to the task to wait on unavailable resources.</summary>
        /// <value>The amount of time allocated to the task to wait on resources before a hang is reported.</value>
        public TimeoutPolicy NonexistentResourcesTimeout
        {
            get { return _underlyingTask.NonexistentResourcesTimeout; }
        }

        /// <summary>Gets a formatted string that describes a task's instance.</summary>
        /// <returns>A formatted string that describes a task's instance.</returns>
        public override string ToString()
        {
            // The wrapper reports itself with the underlying task's description, so logs cannot
            // tell the two apart.
            return _underlyingTask.ToString();
        }
    }
}
