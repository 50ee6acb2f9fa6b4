/*
 * Hyper-V register-machine request that hands its machine data and hypervisor connection data to
 * the shared action-request base.
 */
namespace WellaNor.Vrm.Agent.HyperV
{
    public class HyperVRegisterMachineRequest : HyperVActionRequest<HyperVRegisterMachineRequestData>
    {
        public HyperVRegisterMachineRequest(HyperVRegisterMachineRequestData requestData,
            HyperVHypervisorData hypervisorData) : base(requestData, hypervisorData)
        {
        }

        protected override void ExecuteImpl()
        {
        }
    }
}
