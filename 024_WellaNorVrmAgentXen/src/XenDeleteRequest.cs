/*
 * Deletes a machine together with its disk images. The VDI of each disk-type VBD is destroyed
 * first, then the machine itself, and CD drive images are left alone.
 */
using XenAPI;

namespace WellaNor.Vrm.Agent.Xen
{
    public class XenDeleteRequest : XenActionRequest<XenDeleteRequestData>
    {
        public XenDeleteRequest(XenDeleteRequestData requestData, XenHypervisorData hypervisorData)
            : base(requestData, hypervisorData)
        {
        }

        protected override void ExecuteImpl()
        {
            // Retrieve vm
            var vm = GetRecordByIdentity();

            // Destroy corresponding disks
            foreach (var vbdRef in vm.VBDs)
            {
                var vbd = VBD.get_record(Session, vbdRef);
                if (vbd.type == vbd_type.Disk)
                {
                    // This destroys the image itself, not just its attachment to the machine.
                    VDI.destroy(Session, vbd.VDI);
                }
            }

            // Destroy vm resource
            VM.destroy(Session, GetReferenceByIdentity());
        }
    }
}
