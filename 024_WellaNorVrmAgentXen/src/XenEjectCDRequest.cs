/*
 * Ejects the media from each CD drive of the machine that currently holds one. Drives stay
 * attached, and empty drives are skipped.
 */
using XenAPI;

namespace WellaNor.Vrm.Agent.Xen
{
    public class XenEjectCDRequest : XenActionRequest<XenEjectCDRequestData>
    {
        public XenEjectCDRequest(XenEjectCDRequestData requestData, XenHypervisorData hypervisorData)
            : base(requestData, hypervisorData)
        {
        }

        protected override void ExecuteImpl()
        {
            // Retrieve vm
            var vm = GetRecordByIdentity();

            // Eject inserted CDs
            foreach (var vbdRef in vm.VBDs)
            {
                var vbd = VBD.get_record(Session, vbdRef);
                if (vbd.type == vbd_type.CD && !vbd.empty)
                {
                    VBD.eject(Session, vbdRef);
                }
            }
        }
    }
}
