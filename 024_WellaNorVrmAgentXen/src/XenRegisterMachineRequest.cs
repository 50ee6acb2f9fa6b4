/*
 * Connects register-machine request data to the Xen action request base; its ExecuteImpl override
 * makes no XenAPI call.
 */
using XenAPI;

namespace WellaNor.Vrm.Agent.Xen
{
    public class XenRegisterMachineRequest : XenActionRequest<XenRegisterMachineRequestData>
    {
        public XenRegisterMachineRequest(XenRegisterMachineRequestData requestData, XenHypervisorData hypervisorData) : base(requestData, hypervisorData)
        { }

        protected override void ExecuteImpl()
        {
        }
    }
}
