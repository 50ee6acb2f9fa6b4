/*
 * Powers off a Hyper-V virtual machine by asking WMI to move its computer system to the disabled
 * state. It skips the request when the machine is already off or a power-off is already pending.
 */
using WellaNor.Vrm.Agent.HyperV.ROOT.VIRTUALIZATION;

namespace WellaNor.Vrm.Agent.HyperV
{
    public class HyperVPowerOffRequest : HyperVActionRequest<HyperVPowerOffRequestData>
    {
        public HyperVPowerOffRequest(HyperVPowerOffRequestData requestData, HyperVHypervisorData hypervisorData) : base(requestData, hypervisorData)
        {
        }

        protected override void ExecuteImpl()
        {
            using (ComputerSystem computerSystem = CreateComputerSystemFromMachine(RequestData.Machine))
            {
                WmiHyperVEnabledState enabledState = (WmiHyperVEnabledState)computerSystem.EnabledState;
                WmiHyperVEnabledState requestedState = (WmiHyperVEnabledState)computerSystem.RequestedState;

                // Checking the requested state too keeps a second power-off from being sent while
                // an earlier one is still in progress.
                if (enabledState == WmiHyperVEnabledState.Disabled || requestedState == WmiHyperVEnabledState.Disabled)
                {
                    return;
                }

                RequestComputerSystemStateChange(computerSystem, WmiHyperVRequestedState.Disabled);
            }
        }
    }
}
