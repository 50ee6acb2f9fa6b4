/*
 * WCF contract through which a proxy agent exchanges plain-string messages with the service: it
 * pulls work items, host status and its managed host names, and pushes completions, host updates,
 * pings and custom replies. Operations set no Action, so their actions come from the contract
 * namespace and method names.
 */
namespace WellaNor.VMPS.Contracts
{
    using System;
    using System.ServiceModel;

    [ServiceContract(Name = "VMPSProxyAgent", Namespace = "http://microsoft.com/VMPS")]
    public interface IVMPSProxyAgent
    {
        [OperationContract]
        string GetWorkItem(string agentID);

        [OperationContract]
        void WorkItemComplete(string response);

        [OperationContract]
        string GetHostStatus(string hostName);

        [OperationContract]
        void SendHostUpdate(string message);

        [OperationContract]
        void SendPingResponse(string message);

        [OperationContract]
        void SendCustomResponse(Guid id, Object customResponse);

        [OperationContract]
        string[] GetHostsManagedByAgent(string proxyAgentId);
    }
}
