/*
 * Base for schedulable tasks. Each instance gets a new Guid Id, three timeout policies that
 * default to Never, and no requested resources; subclasses provide BeginExecute and EndExecute.
 */
using System;
using System.Collections.Generic;

namespace WellaNor.Common.Tasks
{
    [Serializable]
    public abstract class Task : ITask
    {
        private TimeoutPolicy _executionTimeout = TimeoutPolicy.Never;
        private TimeoutPolicy _idleTimeout = TimeoutPolicy.Never;
        private TimeoutPolicy _nonexistentResourcesTimeout = TimeoutPolicy.Never;
        private Guid _id;

        public Task()
        {
            // The private setter keeps Id fixed for the instance, and because it is a serializable
            // field, the Id travels with the task when it is serialized.
            Id = Guid.NewGuid();
        }

        public Guid Id
        {
            get { return _id; }
            private set { _id = value; }
        }

        public abstract IAsyncResult BeginExecute(IServiceProvider serviceProvider, AsyncCallback asyncCallback, object asyncState);

        public abstract void EndExecute(IAsyncResult asyncResult);

        public void Interrupt(IAsyncResult asyncResult)
        {
            // Interruption is not supported; every call throws NotSupportedException.
            throw new NotSupportedException();
        }

        public virtual void Dispose()
        {
        }

        private static readonly ResourceRequest[] _emptyResourceRequest = new ResourceRequest[0];

        public virtual IEnumerable<ResourceRequest> GetRequestedResources()
        {
            // Returns one shared empty array; overrides supply the resources a task needs.
            return _emptyResourceRequest;
        }

        public TimeoutPolicy ExecutionTimeout
        {
            get { return _executionTimeout; }
            // Null maps to Never, so the getter never returns null.
            set { _executionTimeout = value ?? TimeoutPolicy.Never; }
        }

        public TimeoutPolicy IdleTimeout
        {
            get { return _idleTimeout; }
            set { _idleTimeout = value ?? TimeoutPolicy.Never; }
        }

        public TimeoutPolicy NonexistentResourcesTimeout
        {
            get { return _nonexistentResourcesTimeout; }
            set { _nonexistentResourcesTimeout = value ?? TimeoutPolicy.Never; }
        }

        public override string ToString()
        {
            // For example, MyTask followed by a space and its Guid.
            return string.Format("{0} {1}", GetType().Name, Id);
        }
    }
}
