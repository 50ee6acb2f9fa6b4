/*
 * Resets a running Hyper-V virtual machine by requesting the WMI reboot state change on its
 * computer system.
 */
using WellaNor.Vrm.Agent.HyperV.ROOT.VIRTUALIZATION;

namespace WellaNor.Vrm.Agent.HyperV
{
    public class HyperVResetRequest : HyperVActionRequest<HyperVResetRequestData>
    {
        public HyperVResetRequest(HyperVResetRequestData requestData, HyperVHypervisorData hypervisorData) : base(requestData, hypervisorData)
        {
        }

        protected override void ExecuteImpl()
        {
            using (ComputerSystem computerSystem = CreateComputerSystemFromMachine(RequestData.Machine))
            {
                WmiHyperVEnabledState enabledState = (WmiHyperVEnabledState)computerSystem.EnabledState;
                
                // Only a machine that is currently enabled is reset; a machine in any other state
                // returns without error or any request.
                if (enabledState != WmiHyperVEnabledState.Enabled)
                {
                    return;
                }

                RequestComputerSystemStateChange(computerSystem, WmiHyperVRequestedState.Reboot);
            }
        }
    }
}
