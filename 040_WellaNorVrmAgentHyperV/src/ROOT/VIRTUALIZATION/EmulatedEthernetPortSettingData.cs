using System;
using System.Management;

namespace WellaNor.Vrm.Agent.HyperV.ROOT.VIRTUALIZATION
{
    /// <summary>
    /// Msvm_EmulatedEthernetPortSettingData: a legacy network adapter of a machine.
    /// </summary>
    public class EmulatedEthernetPortSettingData : WmiInstance
    {
        public EmulatedEthernetPortSettingData(ManagementBaseObject theObject) : base(theObject)
        {
        }

        public string InstanceID { get { return Get<string>("InstanceID"); } }

        public string ElementName { get { return Get<string>("ElementName"); } }

        public string Description { get { return Get<string>("Description"); } }

        /// <summary>
        /// MAC address, twelve hexadecimal digits without separators.
        /// </summary>
        public string Address { get { return Get<string>("Address"); } }

        /// <summary>
        /// Path of the switch port the adapter is connected to.
        /// </summary>
        public string[] Connection { get { return Get<string[]>("Connection"); } }
    }
}
