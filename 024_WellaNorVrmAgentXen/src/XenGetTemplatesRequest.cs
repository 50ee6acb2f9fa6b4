/*
 * Reuses the machine-building logic of the machines query but keeps only VM records flagged as
 * templates, so each template becomes a XenVirtualMachine in Machines.
 */
namespace WellaNor.Vrm.Agent.Xen
{
    using _VRM = XenAPI;

    public class XenGetTemplatesRequest : XenGetMachinesRequest
    {
        #region Constructors

        public XenGetTemplatesRequest(XenGetTemplatesRequestData requestData, XenHypervisorData hypervisorData) : base(requestData, hypervisorData) { }

        #endregion

        #region Overrides

        protected override void ExecuteImpl()
        {
            foreach (var record in _VRM.VM.get_all_records(Session))
            {
                if (record.Value.is_a_template == false) continue;

                // Power-event timestamps are not fetched for templates.
                CreateMachineFromXenVirtualMachine(record.Value);
            }
        }

        #endregion
    }
}
