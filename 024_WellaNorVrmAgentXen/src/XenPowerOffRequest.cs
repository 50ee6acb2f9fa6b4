/*
 * Hard-shuts-down a Xen machine, reading its record first so that a machine already Halted gets no
 * call; any other power state is forced off.
 */
using XenAPI;

namespace WellaNor.Vrm.Agent.Xen
{
    public class XenPowerOffRequest : XenActionRequest<XenPowerOffRequestData>
    {
        public XenPowerOffRequest(XenPowerOffRequestData requestData, XenHypervisorData hypervisorData) : base(requestData, hypervisorData)
        { }

        protected override void ExecuteImpl()
        {
            var recordByIdentity = GetRecordByIdentity();
            if(recordByIdentity.power_state != vm_power_state.Halted)
                VM.hard_shutdown(Session, GetReferenceByIdentity());
        }
    }
}
