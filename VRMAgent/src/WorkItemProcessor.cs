using WellaNor.Common.WorkItems;
using WellaNor.Repository.Tracking;
using WellaNor.Vrm.Agent.Common.Contracts;

namespace WellaNor.Vrm.Agent.Core
{
    /// <summary>
    /// Hands each work item of a task to the agent.
    /// </summary>
    public class WorkItemProcessor : IWorkItemProcessor
    {
        private readonly IVRMAgent _agent;

        public WorkItemProcessor(IVRMAgent agent)
        {
            _agent = agent;
        }

        public WorkItemResponse ProcessWorkItem(WorkItem workItem)
        {
            Logs.WriteInfo(string.Format("Processing work item {0} [{1}]", workItem.WorkItemID, workItem.TaskType));
            return _agent.ProcessWorkitem(workItem);
        }

        public void FinalizeProcessWorkItem(WorkItem workItem, WorkItemResponse response)
        {
            Logs.WriteInfo(string.Format("Work item {0} [{1}] done, succeeded: {2}", workItem.WorkItemID, workItem.TaskType, response.Succeeded));
        }
    }
}
