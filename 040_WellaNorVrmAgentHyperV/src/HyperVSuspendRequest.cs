/*
 * Suspends a running Hyper-V virtual machine by requesting the WMI suspended state on its computer
 * system.
 */
using WellaNor.Vrm.Agent.HyperV.ROOT.VIRTUALIZATION;

namespace WellaNor.Vrm.Agent.HyperV
{
    public class HyperVSuspendRequest : HyperVActionRequest<HyperVSuspendRequestData>
    {
        public HyperVSuspendRequest(HyperVSuspendRequestData requestData, HyperVHypervisorData hypervisorData) : base(requestData, hypervisorData)
        {
        }

        protected override void ExecuteImpl()
        {
            using (ComputerSystem computerSystem = CreateComputerSystemFromMachine(RequestData.Machine))
            {
                WmiHyperVEnabledState enabledState = (WmiHyperVEnabledState)computerSystem.EnabledState;
                
                // A machine that is not currently enabled is left as is, so suspending an off or
                // already suspended machine returns quietly.
                if (enabledState != WmiHyperVEnabledState.Enabled)
                {
                    return;
                }

                RequestComputerSystemStateChange(computerSystem, WmiHyperVRequestedState.Suspended);
            }
        }
    }
}
