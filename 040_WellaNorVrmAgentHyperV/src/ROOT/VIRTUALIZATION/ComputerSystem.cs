using System;
using System.Management;

namespace WellaNor.Vrm.Agent.HyperV.ROOT.VIRTUALIZATION
{
    /// <summary>
    /// Msvm_ComputerSystem: a virtual machine (or the host) of the Hyper-V host.
    /// </summary>
    public class ComputerSystem : WmiInstance
    {
        public ComputerSystem(ManagementBaseObject theObject) : base(theObject)
        {
        }

        public ComputerSystem(ManagementScope mgmtScope, string keyCreationClassName, string keyName)
            : base(mgmtScope, CreationClassNamePath(keyCreationClassName, keyName))
        {
        }

        public string ElementName { get { return Get<string>("ElementName"); } }

        /// <summary>
        /// The machine's identity (a GUID for a virtual machine).
        /// </summary>
        public string Name { get { return Get<string>("Name"); } }

        public ushort EnabledState { get { return Get<ushort>("EnabledState"); } }

        public ushort RequestedState { get { return Get<ushort>("RequestedState"); } }

        public DateTime InstallDate { get { return GetDateTime("InstallDate"); } }

        public DateTime TimeOfLastStateChange { get { return GetDateTime("TimeOfLastStateChange"); } }
    }
}
