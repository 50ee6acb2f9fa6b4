/*
 * Copies the machine's Description onto the Xen VM's name_description field, with no check of its
 * power state.
 */
namespace WellaNor.Vrm.Agent.Xen
{
    public class XenUpdateDescriptionRequest : XenActionRequest<XenUpdateDescriptionRequestData>
    {
        public XenUpdateDescriptionRequest(XenUpdateDescriptionRequestData requestData, XenHypervisorData hypervisorData) : base(requestData, hypervisorData)
        { }

        protected override void ExecuteImpl()
        {
            XenAPI.VM.set_name_description(Session, GetReferenceByIdentity(), RequestData.Machine.Description);
        }
    }
}
