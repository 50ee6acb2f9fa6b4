/*
 * Gives the machines and templates queries the endpoint plus a host collection. The collection is
 * kept as the same instance the caller passed in and is never reassigned.
 */
namespace WellaNor.Vrm.Agent.Xen
{
    public class XenGetMachinesRequestData : HypervisorGetMachinesRequestData
    {
        #region Accessors

        public ManagementObjectCollection<Host> Hosts
        {
            get
            {
                return _hosts;
            }
        }
        private readonly ManagementObjectCollection<Host> _hosts;

        #endregion

        #region Constructors

        public XenGetMachinesRequestData(ManagementEndpoint managementEndpoint, ManagementObjectCollection<Host> hosts) : base(managementEndpoint)
        {
            _hosts = hosts;
        }

        #endregion
    }
}
