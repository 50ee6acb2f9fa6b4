/*
 * Extends the dispatcher contract under the same contract name with client-side Begin/End variants
 * of agent registration and running-task reporting. Their Action strings match the synchronous
 * operations, so a client can call either shape against the same service.
 */
using System;
using System.ServiceModel;

namespace WellaNor.Common.Tasks
{
    [ServiceContract(Name = "ITaskDispatcher")]
    public interface ITaskDispatcherClient : ITaskDispatcher
    {
        [OperationContract(AsyncPattern = true, Action = "RegisterAgent", ReplyAction = "RegisterAgentResponse")]
        IAsyncResult BeginRegisterAgent(Resource[] resources, AsyncCallback asyncCallback, Object asyncState);
        new Guid EndRegisterAgent(IAsyncResult asyncResult);

        [OperationContract(AsyncPattern = true, Action = "ReportRunningTasks", ReplyAction = "ReportRunningTasksResponse")]
        IAsyncResult BeginReportRunningTasks(Guid agentId, Guid[] taskIds, AsyncCallback asyncCallback, Object asyncState);
        new void EndReportRunningTasks(IAsyncResult asyncResult);
    }
}
