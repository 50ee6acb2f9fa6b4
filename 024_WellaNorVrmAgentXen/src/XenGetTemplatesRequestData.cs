/*
 * Passes endpoint and hosts to the machines request data, so the templates query can use that base
 * constructor.
 */
namespace WellaNor.Vrm.Agent.Xen
{
    public class XenGetTemplatesRequestData : XenGetMachinesRequestData
    {
        #region Constructors

        public XenGetTemplatesRequestData(ManagementEndpoint managementEndpoint, ManagementObjectCollection<Host> hosts) : base(managementEndpoint, hosts) { }

        #endregion
    }
}
