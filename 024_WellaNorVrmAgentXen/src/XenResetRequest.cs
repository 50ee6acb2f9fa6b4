/*
 * Hard-reboots a Xen machine, the equivalent of pressing reset, only when its power state is
 * Running; halted, paused or suspended machines are left as they are.
 */
using XenAPI;

namespace WellaNor.Vrm.Agent.Xen
{
    public class XenResetRequest : XenActionRequest<XenResetRequestData>
    {
        public XenResetRequest(XenResetRequestData requestData, XenHypervisorData hypervisorData)
            : base(requestData, hypervisorData)
        { }

       
        protected override void ExecuteImpl()
        {
            var vmRecord = GetRecordByIdentity();
            if(vmRecord.power_state == vm_power_state.Running)
                VM.hard_reboot(Session, GetReferenceByIdentity(RequestData.Machine.Identity));
        }
    }
}
