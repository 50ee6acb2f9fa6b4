using System;
using System.Management;

namespace WellaNor.Vrm.Agent.HyperV.ROOT.VIRTUALIZATION
{
    /// <summary>
    /// Msvm_SwitchPort: a port of a virtual switch; SystemName names its switch.
    /// </summary>
    public class SwitchPort : WmiInstance
    {
        public SwitchPort(ManagementScope mgmtScope, ManagementPath path) : base(mgmtScope, path)
        {
        }

        public string SystemName { get { return Get<string>("SystemName"); } }
    }
}
