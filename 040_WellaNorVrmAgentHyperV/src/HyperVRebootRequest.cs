/*
 * Reboots a Hyper-V virtual machine as a guest shutdown followed by a power-on, reusing the power
 * check and shutdown helpers it inherits. A machine that is already off is left untouched. A
 * shutdown that fails, or that does not finish within the request's timeout, is reported as a
 * reboot failure naming the machine.
 */
using WellaNor.Vrm.Agent.HyperV.ROOT.VIRTUALIZATION;
using System;
using System.Threading;

namespace WellaNor.Vrm.Agent.HyperV
{
    public class HyperVRebootRequest : HyperVShutdownRequest
    {
        public HyperVRebootRequest(HyperVRebootRequestData requestData, HyperVHypervisorData hypervisorData) : base(requestData, hypervisorData)
        {
        }

        /// <summary>
        /// Requests the enabled state without checking the current state; ExecuteImpl calls it only
        /// after confirming the machine is off.
        /// </summary>
        private void PowerOnVirtualMachine()
        {
            using (ComputerSystem computerSystem = CreateComputerSystemFromMachine(RequestData.Machine))
            {
                RequestComputerSystemStateChange(computerSystem, WmiHyperVRequestedState.Enabled);
            }
        }

        protected override void ExecuteImpl()
        {
            if (!IsVirtualMachinePoweredOn())
            {
                return;
            }

            try
            {
                ShutdownVirtualMachine();
            }
            catch (ArgumentException)
            {
                // The shutdown failure is rethrown with the reboot message, so the caller sees the
                // reboot as the failed operation.
                string message = string.Format(Resources.RebootFailedTemplate, RequestData.Machine.Name);
                throw new ArgumentException(message);
            }

            WaitForShutdownToComplete();

            // Power-on is requested only once the machine is off; a wait that timed out is a reboot error.
            if (IsVirtualMachinePoweredOn())
            {
                throw new ArgumentException(string.Format(Resources.RebootFailedTemplate, RequestData.Machine.Name));
            }

            PowerOnVirtualMachine();
        }

        /// <summary>
        /// Polls every 15 seconds until the machine reports off or the timeout passes, and returns
        /// silently on timeout. For example, a two-minute timeout allows about eight checks.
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
