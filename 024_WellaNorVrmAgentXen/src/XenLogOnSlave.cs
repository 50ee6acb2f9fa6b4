/*
 * Logs on like XenLogOn but keeps the session of the first endpoint that reports a pool, never
 * reconnecting to the master.
 */
using XenAPI;

namespace WellaNor.Vrm.Agent.Xen
{
    internal class XenLogOnSlave : XenLogOn
    {
        public XenLogOnSlave(string username, string password, ManagementEndpoint managementEndpoint) : base(username, password, managementEndpoint)
        {
        }

        protected override void ConnectToMaster(XenRef<XenAPI.Host> xenHostRef)
        {
            //Intentionally Blank
        }
    }
}
