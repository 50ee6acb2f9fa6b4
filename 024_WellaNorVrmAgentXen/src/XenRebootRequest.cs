/*
 * Cleanly reboots a Xen machine, doing nothing unless it is Running.
 */
using System;
using XenAPI;

namespace WellaNor.Vrm.Agent.Xen
{
    public class XenRebootRequest : XenActionRequest<XenRebootRequestData>
    {
        public XenRebootRequest(XenRebootRequestData requestData, XenHypervisorData hypervisorData) : base(requestData, hypervisorData)
        { }

        protected override void ExecuteImpl()
        {
            var recordByIdentity = GetRecordByIdentity();
            if (recordByIdentity.power_state != vm_power_state.Running)
                return;

            try
            {
                VM.clean_reboot(Session, GetReferenceByIdentity(RequestData.Machine.Identity));
            }
            catch (Failure)
            {
                // A XenAPI failure is replaced by an ArgumentException naming the machine; the
                // original failure is not kept as the inner exception.
                var message = string.Format(Resource.RebootFailedTemplate, RequestData.Machine.Name);
                throw new ArgumentException(message);
            }
        }
    }
}
