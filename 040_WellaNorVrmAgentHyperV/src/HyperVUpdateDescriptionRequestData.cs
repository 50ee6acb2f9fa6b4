/*
 * Update-description data wrapping the Hyper-V machine whose description is applied.
 */
namespace WellaNor.Vrm.Agent.HyperV
{
    public class HyperVUpdateDescriptionRequestData : HypervisorUpdateDescriptionRequestData<HyperVVirtualMachine>
    {
        public HyperVUpdateDescriptionRequestData(HyperVVirtualMachine machine) : base(machine)
        {
        }
    }
}
