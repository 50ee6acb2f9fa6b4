/*
 * Holds the credentials and WMI namespace used to reach a Hyper-V host. The values are fixed at
 * construction and read-only afterwards. HyperVInstallToolsRequest passes Username and Password to
 * WmiManagerService when it opens a CIMV2 connection to the host.
 */
namespace WellaNor.Vrm.Agent.HyperV
{
    public class HyperVHypervisorData : HypervisorData
    {
        private readonly string _username;

        public string Username
        {
            get
            {
                return _username;
            }
        }

        private readonly string _password;

        public string Password
        {
            get
            {
                return _password;
            }
        }

        private readonly string _wmiNamespace;

        public string WmiNamespace
        {
            get
            {
                return _wmiNamespace;
            }
        }

        public HyperVHypervisorData(string username, string password, string wmiNamespace)
        {
            _username = username;
            _password = password;
            _wmiNamespace = wmiNamespace;
        }
    }
}
