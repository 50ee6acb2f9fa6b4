/*
 * Shuts down a Hyper-V guest through its shutdown integration component, then waits until the
 * machine is off or the request's timeout runs out. Waiting works by polling the machine's WMI
 * enabled state. The power check and shutdown call are protected so the reboot request can reuse
 * them. A machine that is already off is skipped. A failed shutdown call throws, but a timeout
 * returns without error.
 */
using WellaNor.Vrm.Agent.HyperV.ROOT.VIRTUALIZATION;
using System;
using System.Management;
using System.Threading;

namespace WellaNor.Vrm.Agent.HyperV
{
    public class HyperVShutdownRequest : HyperVActionRequest<HyperVShutdownRequestData>
    {
        public HyperVShutdownRequest(HyperVShutdownRequestData requestData, HyperVHypervisorData hypervisorData) : base(requestData, hypervisorData)
        {
        }
        
        /// <summary>
        /// Fetches a fresh computer system on every call, so polling sees the current state; only
        /// Enabled counts as on, so paused or transitional states read as off.
        /// </summary>
        protected bool IsVirtualMachinePoweredOn()
        {
            using (ComputerSystem computerSystem = CreateComputerSystemFromMachine(RequestData.Machine))
            {
                WmiHyperVEnabledState enabledState = (WmiHyperVEnabledState) computerSystem.EnabledState;

                return enabledState == WmiHyperVEnabledState.Enabled;
            }
        }

        protected void ShutdownVirtualMachine()
        {
            // Enumerates every shutdown component in the scope, then matches each one to the
            // machine by system name against the machine identity.
            ShutdownComponent.ShutdownComponentCollection shutdownComponents = ShutdownComponent.GetInstances(ManagementScope, (EnumerationOptions)null);
            bool shutdownFailed = false;

            foreach (ShutdownComponent shutdownComponent in shutdownComponents)
            {
                if (shutdownComponent.SystemName == RequestData.Machine.Identity)
                {
                    // The first argument forces the guest shutdown and the reason text is empty;
                    // any non-zero return code is treated as failure.
                    uint result = shutdownComponent.InitiateShutdown(true, string.Empty);

                    shutdownFailed = result != 0;
                }

                // Each component is disposed whether or not it matched the machine.
                shutdownComponent.Dispose();
            }

            if (shutdownFailed)
            {
                string message = string.Format(Resources.ShutdownFailedTemplate, RequestData.Machine.Name);
                throw new ArgumentException(message);
            }
        }

        protected override void ExecuteImpl()
        {
            if (!IsVirtualMachinePoweredOn())
            {
                return;
            }

            ShutdownVirtualMachine();

            WaitForShutdownToComplete();
        }

        /// <summary>
        /// Polls every 15 seconds until the machine reads as off or the timeout elapses. It does
        /// not report whether the deadline was hit.
        /// </summary>
        private void WaitForShutdownToComplete()
        {
            DateTime startTime = DateTime.Now;
            DateTime endTime = startTime.Add(RequestData.Timeout);

            while (DateTime.Now < endTime)
            {
                if (!IsVirtualMachinePoweredOn())
                {
                    break;
                }

                Thread.Sleep(TimeSpan.FromSeconds(15));
            }
        }
    }
}
