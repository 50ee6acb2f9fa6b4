/*
 * Proxy agent: an IVRMAgent that also validates state reports, builds ping reports from hosts or
 * on failure, lists hosts, returns endpoint data and name, and tests target availability, giving
 * back a Message.
 */
using System;
using System.Collections.Generic;
using WellaNor.Common.WorkItems;
using WellaNor.Generic.Messaging.Model;
using WellaNor.Vrm.Agent.Common.Model;


namespace WellaNor.Vrm.Agent.Common.Contracts
{
    public interface IVRMProxyAgent : IVRMAgent
    {
        StateReport ValidateStateReport(StateReport report);
        PingReport ProcessPingReport(List<PhysicalNode> hosts);
        PingReport ProcessPingReportOnFailure();
        List<PhysicalNode> GetHostClusterList();
        Endpoint GetHypervisorData();
        String GetEndpointName();
        Boolean IsTargetAvailable(out Message Response);
    }
}
