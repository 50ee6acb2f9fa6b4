/*
 * Wraps Msvm_VirtualSwitch, either around an object already fetched or by binding to one through
 * its two keys, the creation class name and the name. It then reads the switch's name, display
 * name and description.
 */
using System;
using System.Management;

namespace WellaNor.Vrm.Agent.HyperV.ROOT.VIRTUALIZATION
{
    /// <summary>
    /// Msvm_VirtualSwitch: a virtual network of the host.
    /// </summary>
    public class VirtualSwitch : WmiInstance
    {
        public VirtualSwitch(ManagementBaseObject theObject) : base(theObject)
        {
        }

        public VirtualSwitch(ManagementScope mgmtScope, string keyCreationClassName, string keyName)
            : base(mgmtScope, CreationClassNamePath(keyCreationClassName, keyName))
        {
        }

        public string Name { get { return Get<string>("Name"); } }

        public string ElementName { get { return Get<string>("ElementName"); } }

        public string Description { get { return Get<string>("Description"); } }
    }
}
