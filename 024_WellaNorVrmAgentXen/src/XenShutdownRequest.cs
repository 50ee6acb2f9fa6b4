/*
 * Cleanly shuts down a running Xen machine and then polls its power state until it is Halted or
 * the timeout passes. Machines that are not Running are skipped.
 */
using System;
using System.Threading;
using XenAPI;

namespace WellaNor.Vrm.Agent.Xen
{
    public class XenShutdownRequest : XenActionRequest<XenShutdownRequestData>
    {
        public XenShutdownRequest(XenShutdownRequestData requestData, XenHypervisorData hypervisorData) : base(requestData, hypervisorData)
        { }

        protected override void ExecuteImpl()
        {
            var vmRecord = GetRecordByIdentity();
            if (vmRecord.power_state != vm_power_state.Running)
                return;

            try
            {
                VM.clean_shutdown(Session, GetReferenceByIdentity());
                WaitForShutdownToComplete();
            }
            catch (Failure)
            {
                // A failure from the shutdown call or from polling becomes an ArgumentException
                // naming the machine.
                var message = string.Format(Resource.ShutdownFailedTemplate, RequestData.Machine.Name);
                throw new ArgumentException(message);
            }
        }

        /// <summary>
        /// Wait for shutdown to complete, but only wait till the ShutdownTimeout has occured
        /// </summary>
        private void WaitForShutdownToComplete()
        {
            // Polling every 15 seconds against a 5-minute timeout checks about 20 times; the
            // method returns without error if the machine is still up at the deadline.
            var timeoutThreshold = DateTime.Now.Add(RequestData.Timeout);
            while (DateTime.Now < timeoutThreshold)
            {
                var vmRecord = GetRecordByIdentity(GetVirtualMachineIdentity());
                if (vmRecord.power_state == vm_power_state.Halted)
                    return;
                Thread.Sleep(TimeSpan.FromSeconds(15));
            }
        }
    }
}
