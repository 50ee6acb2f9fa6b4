/*
 * Names the services an agent runs: work items, host state reports, inventory retrieval, ping and
 * target-alive checks.
 */
using System;

namespace WellaNor.Vrm.Agent.Common.Model
{
    /// <summary>
    /// Agent states 
    /// </summary>
    [Flags]
    public enum VRMAgentServices
    {
        WorkItemService,
        HostStateReportService,
        InventoryRetrievalService,
        PingService,
        CheckTargetAliveService
    }
}
