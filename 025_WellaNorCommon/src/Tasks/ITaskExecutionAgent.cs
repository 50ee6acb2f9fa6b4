/*
 * Extends the start/stop task service with setup for an agent: resources it serves, which may only
 * be added before Start, and service objects keyed by type that running tasks can request.
 */
using System;

namespace WellaNor.Common.Tasks
{
    public interface ITaskExecutionAgent : ITaskService
    {
        /// <summary>
        /// Adds a servicing Resource to the ITaskExecutionAgent.  Instances
        /// will queue for Tasks required by this Resource.
        /// 
        /// New resources may be added to a non-started service.  Once started,
        /// the Resources may not be added to the ITaskExecutionAgent.
        /// </summary>
        void AddResource(Resource resource);

        /// <summary>
        /// Associate a service object with a specified service type.
        /// 
        /// These serving types may be requested by a Task when it is executing,
        /// allowing the Task to use the object as needed.
        /// </summary>
        void AddService(Type serviceType, object serviceImplementation);
    }
}
