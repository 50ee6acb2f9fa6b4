/*
 * Suspends a Xen machine through VM.suspend only when it is Running; machines in any other power
 * state are left unchanged.
 */
namespace WellaNor.Vrm.Agent.Xen
{
    public class XenSuspendRequest : XenActionRequest<XenSuspendRequestData>
    {
        public XenSuspendRequest(XenSuspendRequestData requestData, XenHypervisorData hypervisorData) : base(requestData, hypervisorData)
        { }

        protected override void ExecuteImpl()
        {
            var vmRecord = GetRecordByIdentity();
            if(vmRecord.power_state == XenAPI.vm_power_state.Running)
                XenAPI.VM.suspend(Session, GetReferenceByIdentity());
        }
    }
}
