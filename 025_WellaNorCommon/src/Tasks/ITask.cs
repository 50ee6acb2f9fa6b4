/*
 * Declares a disposable, identified unit of work run through a Begin/End asynchronous pair, which
 * also lists the resources it needs and its three timeout policies.
 */
using System;
using System.Collections.Generic;

namespace WellaNor.Common.Tasks
{
    public interface ITask : IDisposable
    {
        IAsyncResult BeginExecute(IServiceProvider serviceProvider, AsyncCallback asyncCallback, Object asyncState);
        void EndExecute(IAsyncResult asyncResult);
        void Interrupt(IAsyncResult asyncResult);

        Guid Id { get; }

        IEnumerable<ResourceRequest> GetRequestedResources();
        TimeoutPolicy ExecutionTimeout { get; }
        TimeoutPolicy IdleTimeout { get; }
        TimeoutPolicy NonexistentResourcesTimeout { get; }
    }
}
