/*
 * Inserts an ISO image into a machine's first CD drive: it walks the VM's virtual block devices in
 * order, takes the first whose type is CD, looks up the disk image by its UUID and calls
 * VBD.insert.
 */
using System;
using XenAPI;

namespace WellaNor.Vrm.Agent.Xen
{
    public class XenInstallToolsRequest : XenActionRequest<XenInstallToolsRequestData>
    {
        public XenInstallToolsRequest(XenInstallToolsRequestData requestData, XenHypervisorData hypervisorData)
            : base(requestData, hypervisorData)
        {
        }

        protected string GetVbdIdentityOfFirstCDRom()
        {
            var vmRecord = GetRecordByIdentity();
            foreach (var vbdRef in vmRecord.VBDs)
            {
                var vbd = VBD.get_record(Session, vbdRef);
                if (vbd.type == vbd_type.CD)
                    return vbdRef;
            }
            // A machine with no CD drive throws ArgumentException without a message.
            throw new ArgumentException();
        }

        protected override void ExecuteImpl()
        {
            var vbdIdentity = GetVbdIdentityOfFirstCDRom();
            var vdiRef = VDI.get_by_uuid(Session, RequestData.IsoImageIdentity);
            VBD.insert(Session, vbdIdentity, vdiRef);
        }
    }
}
