/*
 * Guest agent: an IVRMAgent that can also return a closing WorkItemResponse.
 */
using WellaNor.Common.WorkItems;

namespace WellaNor.Vrm.Agent.Common.Contracts
{
    public interface IVRMGuestAgent: IVRMAgent
    {
        WorkItemResponse FinalizeOperation();
    }
}
