// Part of the manager service stand-in: the task store and resource manager that the manager keeps
// in SQL Server (SqlTaskDatabase, SqlResourceManager), held in memory. A waiting request goes to
// the first agent that offers each of its resources (same name and value; a resource that is not
// explicit also passes when the agent offers nothing of that name), oldest request first.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using WellaNor.Common.Tasks;

namespace WellaNor.Manager.StandIn
{
    internal sealed class InMemoryTaskStore : ITaskDatabase, IResourceManager
    {
        private readonly object sync = new object();
        private readonly Dictionary<Guid, ITask> tasks = new Dictionary<Guid, ITask>();
        private readonly Dictionary<Guid, DateTime> agentExpirations = new Dictionary<Guid, DateTime>();
        private readonly Dictionary<Guid, Resource[]> handlers = new Dictionary<Guid, Resource[]>();
        private readonly List<KeyValuePair<Guid, ResourceRequest[]>> waiting = new List<KeyValuePair<Guid, ResourceRequest[]>>();

        #region ITaskDatabase

        public IEnumerable<Guid> ExpireTaskExecutionAgents(DateTime currentDateTimeUtc)
        {
            lock (sync)
            {
                var expired = agentExpirations.Where(a => a.Value <= currentDateTimeUtc && handlers.ContainsKey(a.Key)).Select(a => a.Key).ToList();
                return expired;
            }
        }

        public DateTime UpdateTaskExecutionAgentExpiration(Guid taskExecutionAgentId, DateTime expirationDateTimeUtc)
        {
            lock (sync)
            {
                DateTime previous;
                agentExpirations.TryGetValue(taskExecutionAgentId, out previous);
                agentExpirations[taskExecutionAgentId] = expirationDateTimeUtc;
                return previous;
            }
        }

        public Dictionary<Guid, TaskExecutionStatus> GetExpiredTasks(DateTime currentDateTimeUtc)
        {
            return new Dictionary<Guid, TaskExecutionStatus>();
        }

        public void AddTask(ITask task, Guid taskId, DateTime? idleTimeout, DateTime? nonexistentResourcesTimeout)
        {
            lock (sync)
            {
                tasks[taskId] = task;
            }
        }

        public bool RemoveTask(Guid taskId)
        {
            lock (sync)
            {
                return tasks.Remove(taskId);
            }
        }

        public void UpdateTaskNonExistentResourcesTimeout(Guid taskId, DateTime? nonexistentResourcesTimeout) { }
        public void UpdateTaskExecutionTimeout(Guid taskId, DateTime? executionTimeout) { }
        public void UpdateTaskStatusUpdateTimeout(Guid taskId, DateTime? statusUpdateTimeout) { }
        public void UpdateTaskStatus(Guid taskId, TaskExecutionStatus status) { }

        public ITask GetTask(Guid taskId)
        {
            lock (sync)
            {
                ITask task;
                return tasks.TryGetValue(taskId, out task) ? task : null;
            }
        }

        #endregion

        #region IResourceManager

        public void RegisterHandler(Guid requestHandlerId, Resource[] resources)
        {
            lock (sync)
            {
                handlers[requestHandlerId] = resources ?? new Resource[0];
                Monitor.PulseAll(sync);
            }
        }

        public void UnregisterHandler(Guid requestHandlerId)
        {
            lock (sync)
            {
                handlers.Remove(requestHandlerId);
                Monitor.PulseAll(sync);
            }
        }

        public void AddRequest(Guid requestId, ResourceRequest[] resources)
        {
            lock (sync)
            {
                waiting.Add(new KeyValuePair<Guid, ResourceRequest[]>(requestId, resources ?? new ResourceRequest[0]));
                Monitor.PulseAll(sync);
            }
        }

        public void RemoveRequest(Guid requestId)
        {
            lock (sync)
            {
                waiting.RemoveAll(r => r.Key == requestId);
            }
        }

        /// <summary>
        /// Waits up to the timeout for a request the handler can serve and hands it out.
        /// </summary>
        public IAsyncResult BeginSatisfyRequest(Guid requestHandlerId, TimeSpan timeoutInterval, AsyncCallback asyncCallback, object asyncState)
        {
            var satisfy = System.Threading.Tasks.Task.Factory.StartNew(state =>
            {
                var deadline = DateTime.UtcNow + timeoutInterval;
                lock (sync)
                {
                    for (;;)
                    {
                        Resource[] offered;
                        if (!handlers.TryGetValue(requestHandlerId, out offered))
                        {
                            return (Guid?)null;
                        }
                        var index = waiting.FindIndex(r => CanHandle(offered, r.Value));
                        if (index >= 0)
                        {
                            var requestId = waiting[index].Key;
                            waiting.RemoveAt(index);
                            return requestId;
                        }
                        var left = deadline - DateTime.UtcNow;
                        if (left <= TimeSpan.Zero)
                        {
                            return null;
                        }
                        Monitor.Wait(sync, left);
                    }
                }
            }, asyncState);
            if (asyncCallback != null)
            {
                satisfy.ContinueWith(t => asyncCallback(t));
            }
            return satisfy;
        }

        public Guid? EndSatisfyRequest(IAsyncResult asyncResult)
        {
            return ((System.Threading.Tasks.Task<Guid?>)asyncResult).Result;
        }

        public bool DoRequestResourcesExist(Guid requestId)
        {
            lock (sync)
            {
                var request = waiting.FirstOrDefault(r => r.Key == requestId);
                return request.Value == null || handlers.Values.Any(offered => CanHandle(offered, request.Value));
            }
        }

        public void PulseAll()
        {
            lock (sync)
            {
                Monitor.PulseAll(sync);
            }
        }

        private static bool CanHandle(Resource[] offered, ResourceRequest[] requested)
        {
            return requested.All(r => offered.Any(o => o.Name == r.Name && o.Value == r.Value)
                                      || (!r.Explicit && offered.All(o => o.Name != r.Name)));
        }

        #endregion
    }
}
