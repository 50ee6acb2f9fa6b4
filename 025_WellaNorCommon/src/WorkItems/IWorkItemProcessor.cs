/*
 * Turns a work item into a response; finalizing takes the item and a response.
 */
namespace WellaNor.Common.WorkItems
{
    public interface IWorkItemProcessor
    {
        WorkItemResponse ProcessWorkItem(WorkItem workItem);

        void FinalizeProcessWorkItem(WorkItem workItem, WorkItemResponse response);
    }
}
