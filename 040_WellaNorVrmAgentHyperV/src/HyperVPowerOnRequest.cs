/*
 * Powers on a Hyper-V virtual machine by asking WMI to move its computer system to the enabled
 * state. It skips the request when the machine is already on or a power-on is already pending.
 */
using WellaNor.Vrm.Agent.HyperV.ROOT.VIRTUALIZATION;

namespace WellaNor.Vrm.Agent.HyperV
{
    public class HyperVPowerOnRequest : HyperVActionRequest<HyperVPowerOnRequestData>
    {
        public HyperVPowerOnRequest(HyperVPowerOnRequestData requestData, HyperVHypervisorData hypervisorData) : base(requestData, hypervisorData)
        {
        }

        protected override void ExecuteImpl()
        {
            using (ComputerSystem computerSystem = CreateComputerSystemFromMachine(RequestData.Machine))
            {
                WmiHyperVEnabledState enabledState = (WmiHyperVEnabledState)computerSystem.EnabledState;
                WmiHyperVEnabledState requestedState = (WmiHyperVEnabledState)computerSystem.RequestedState;

                // The requested state is checked as well, so a start that is still in progress is
                // not requested twice.
                if (enabledState == WmiHyperVEnabledState.Enabled || requestedState == WmiHyperVEnabledState.Enabled)
                {
                    return;
                }

                RequestComputerSystemStateChange(computerSystem, WmiHyperVRequestedState.Enabled);
            }
        }
    }
}
