/*
 * Holds a username and password for the hypervisor alongside the base hypervisor data, each set
 * once in the constructor and exposed read-only.
 */
namespace WellaNor.Vrm.Agent.Xen
{
    public class XenHypervisorData : HypervisorData
    {
        #region Accessors

        public string Username
        {
            get
            {
                return _username;
            }
        }
        private readonly string _username;

        public string Password
        {
            get
            {
                return _password;
            }
        }
        private readonly string _password;

        #endregion

        #region Constructors

        /// <summary>
        /// Values are stored as given, with no checks for null or empty.
        /// </summary>
        public XenHypervisorData(string username, string password)
        {
            _username = username;
            _password = password;
        }

        #endregion
    }
}
