/*
 * Typed WCF proxy for the task dispatcher: every member hands its arguments to the Channel created
 * by ClientBase and returns that channel's result, so the remote service does the work. Agent
 * registration, running-task reports and completion reports have blocking or Begin/End forms.
 * Fetching a task uses Begin/End only, which lets an agent wait for work without holding a thread.
 */
using System;
using System.ServiceModel;
using System.ServiceModel.Channels;

namespace WellaNor.Common.Tasks
{
    /// <summary>
    /// Client which provides methods for the <see cref="ITaskDispatcher"/> interface.
    /// </summary>
    public class TaskDispatcherClient : ClientBase<ITaskDispatcherClient>, ITaskDispatcherClient, ITaskDispatcher
    {
        #region Constructors

        /// <summary>
        /// Reads binding and address from the named endpoint element in the application
        /// configuration.
        /// </summary>
        public TaskDispatcherClient(string endpointConfigurationName)
            : base(endpointConfigurationName)
        {
        }

        /// <summary>
        /// The address given here overrides the one in the named configuration.
        /// </summary>
        public TaskDispatcherClient(string endpointConfigurationName, EndpointAddress remoteAddress)
            : base(endpointConfigurationName, remoteAddress)
        {
        }

        public TaskDispatcherClient(string endpointConfigurationName, string remoteAddress)
            : base(endpointConfigurationName, remoteAddress)
        {
        }

        /// <summary>
        /// Builds the endpoint entirely in code, with no configuration entry needed.
        /// </summary>
        public TaskDispatcherClient(Binding binding, EndpointAddress remoteAddress)
            : base(binding, remoteAddress)
        {
        }

        #endregion

        #region ITaskDispatcherClient Members

        public Guid RegisterAgent(Resource[] resources)
        {
            return Channel.RegisterAgent(resources);
        }

        public IAsyncResult BeginRegisterAgent(Resource[] resources, AsyncCallback asyncCallback, object asyncState)
        {
            return Channel.BeginRegisterAgent(resources, asyncCallback, asyncState);
        }

        public Guid EndRegisterAgent(IAsyncResult asyncResult)
        {
            return Channel.EndRegisterAgent(asyncResult);
        }

        public void UnregisterAgent(Guid agentId)
        {
            Channel.UnregisterAgent(agentId);
        }

        /// <summary>
        /// Must be paired with EndGetTask on the same IAsyncResult to obtain the task.
        /// </summary>
        public IAsyncResult BeginGetTask(Guid agentId, AsyncCallback asyncCallback, object asyncState)
        {
            return Channel.BeginGetTask(agentId, asyncCallback, asyncState);
        }

        public ITask EndGetTask(IAsyncResult asyncResult)
        {
            return Channel.EndGetTask(asyncResult);
        }

        public void ReportRunningTasks(Guid agentId, Guid[] taskIds)
        {
            Channel.ReportRunningTasks(agentId, taskIds);
        }

        public IAsyncResult BeginReportRunningTasks(Guid agentId, Guid[] taskIds, AsyncCallback asyncCallback, object asyncState)
        {
            return Channel.BeginReportRunningTasks(agentId, taskIds, asyncCallback, asyncState);
        }

        public void EndReportRunningTasks(IAsyncResult asyncResult)
        {
            Channel.EndReportRunningTasks(asyncResult);
        }

        /// <summary>
        /// Sends the finished task together with its exception; call EndReportTaskComplete to
        /// finish the exchange and surface any fault.
        /// </summary>
        public IAsyncResult BeginReportTaskComplete(ITask task, Exception exception, AsyncCallback asyncCallback, object asyncState)
        {
            return Channel.BeginReportTaskComplete(task, exception, asyncCallback, asyncState);
        }

        public void EndReportTaskComplete(IAsyncResult asyncResult)
        {
            Channel.EndReportTaskComplete(asyncResult);
        }

        #endregion
    }
}
