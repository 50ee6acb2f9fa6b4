/*
 * Declares matching between resource requests and handlers. Handlers register the resources they
 * offer and requests register what they need; an asynchronous Begin/End pair then returns a
 * request id for a handler, or null when none is produced.
 */
using WellaNor.Common.Tasks;
using System;

namespace WellaNor.Common.Tasks
{
    public interface IResourceManager
    {
        void RegisterHandler(Guid requestHandlerId, Resource[] resources);
        void UnregisterHandler(Guid requestHandlerId);

        void AddRequest(Guid requestId, ResourceRequest[] resources);
        void RemoveRequest(Guid requestId);

        IAsyncResult BeginSatisfyRequest(Guid requestHandlerId, TimeSpan timeoutInterval, AsyncCallback asyncCallback, Object asyncState);
        Guid? EndSatisfyRequest(IAsyncResult asyncResult);

        bool DoRequestResourcesExist(Guid requestId);

        void PulseAll();
    }
}
