using System;
using System.Collections.Concurrent;
using System.ServiceModel;
using System.ServiceModel.Channels;
using WellaNor.Common.Tasks;

namespace WellaNor.Vrm.Agent.Core
{
    /// <summary>
    /// The manager's task dispatcher, each call on a TaskDispatcherClient of its own: a channel of
    /// Mono's WCF client hangs when a call ends while another one is under way on it, and the
    /// agent's fetches and reports overlap.
    /// </summary>
    internal sealed class TaskDispatcherChannels : ITaskDispatcher
    {
        private readonly Binding _binding;
        private readonly EndpointAddress _address;
        private readonly ConcurrentDictionary<IAsyncResult, TaskDispatcherClient> _pending = new ConcurrentDictionary<IAsyncResult, TaskDispatcherClient>();

        public TaskDispatcherChannels(Binding binding, EndpointAddress address)
        {
            _binding = binding;
            _address = address;
        }

        public Guid RegisterAgent(Resource[] resources)
        {
            return Call(client => client.RegisterAgent(resources));
        }

        public void UnregisterAgent(Guid agentId)
        {
            Call(client => { client.UnregisterAgent(agentId); return true; });
        }

        public void ReportRunningTasks(Guid agentId, Guid[] taskIds)
        {
            Call(client => { client.ReportRunningTasks(agentId, taskIds); return true; });
        }

        public IAsyncResult BeginGetTask(Guid agentId, AsyncCallback asyncCallback, object asyncState)
        {
            return Begin((client, callback) => client.BeginGetTask(agentId, callback, asyncState), asyncCallback);
        }

        public ITask EndGetTask(IAsyncResult asyncResult)
        {
            return End(asyncResult, client => client.EndGetTask(asyncResult));
        }

        public IAsyncResult BeginReportTaskComplete(ITask task, Exception exception, AsyncCallback asyncCallback, object asyncState)
        {
            return Begin((client, callback) => client.BeginReportTaskComplete(task, exception, callback, asyncState), asyncCallback);
        }

        public void EndReportTaskComplete(IAsyncResult asyncResult)
        {
            End(asyncResult, client => { client.EndReportTaskComplete(asyncResult); return true; });
        }

        private T Call<T>(Func<TaskDispatcherClient, T> call)
        {
            var client = new TaskDispatcherClient(_binding, _address);
            try
            {
                return call(client);
            }
            finally
            {
                client.Abort();
            }
        }

        private IAsyncResult Begin(Func<TaskDispatcherClient, AsyncCallback, IAsyncResult> begin, AsyncCallback asyncCallback)
        {
            var client = new TaskDispatcherClient(_binding, _address);
            var asyncResult = begin(client, result =>
            {
                _pending[result] = client;
                if (asyncCallback != null)
                {
                    asyncCallback(result);
                }
            });
            _pending[asyncResult] = client;
            return asyncResult;
        }

        private T End<T>(IAsyncResult asyncResult, Func<TaskDispatcherClient, T> end)
        {
            TaskDispatcherClient client;
            _pending.TryRemove(asyncResult, out client);
            try
            {
                return end(client);
            }
            finally
            {
                client.Abort();
            }
        }
    }
}
