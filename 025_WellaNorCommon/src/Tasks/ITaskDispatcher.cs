/*
 * Declares the WCF dispatcher contract used by agents. Agents register their resources to get an
 * id, fetch tasks, report running task ids, and report completion with any exception; the fetch
 * and completion calls use the Begin/End asynchronous pattern.
 */
using System;
using System.ServiceModel;

namespace WellaNor.Common.Tasks
{
    [ServiceContract(Name = "ITaskDispatcher")]
    public interface ITaskDispatcher
    {
        /// <summary>
        /// The explicit Action and ReplyAction strings are shared with the asynchronous variants in
        /// ITaskDispatcherClient, so both shapes map to the same messages.
        /// </summary>
        [OperationContract(Action = "RegisterAgent", ReplyAction = "RegisterAgentResponse")]
        Guid RegisterAgent(Resource[] resources);
        [OperationContract()]
        void UnregisterAgent(Guid agentId);

        [OperationContract(AsyncPattern = true)]
        [NetDataContractFormat()]
        IAsyncResult BeginGetTask(Guid agentId, AsyncCallback asyncCallback, Object asyncState);
        ITask EndGetTask(IAsyncResult asyncResult);

        [OperationContract(Action = "ReportRunningTasks", ReplyAction = "ReportRunningTasksResponse")]
        void ReportRunningTasks(Guid agentId, Guid[] taskIds);

        [OperationContract(AsyncPattern = true)]
        [NetDataContractFormat()]
        IAsyncResult BeginReportTaskComplete(ITask task, Exception exception, AsyncCallback asyncCallback, Object asyncState);
        void EndReportTaskComplete(IAsyncResult asyncResult);
    }
}
