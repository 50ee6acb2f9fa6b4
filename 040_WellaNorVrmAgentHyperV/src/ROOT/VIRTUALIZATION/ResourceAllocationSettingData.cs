using System;
using System.Management;

namespace WellaNor.Vrm.Agent.HyperV.ROOT.VIRTUALIZATION
{
    /// <summary>
    /// Msvm_ResourceAllocationSettingData: a device of a machine (drive, disk image, controller...).
    /// </summary>
    public class ResourceAllocationSettingData : WmiInstance
    {
        public ResourceAllocationSettingData(ManagementBaseObject theObject) : base(theObject)
        {
        }

        public string InstanceID { get { return Get<string>("InstanceID"); } }

        public string ElementName { get { return Get<string>("ElementName"); } }

        public string Description { get { return Get<string>("Description"); } }

        /// <summary>
        /// What the device is connected to: the image file of a disk or a DVD.
        /// </summary>
        public string[] Connection { get { return Get<string[]>("Connection"); } }
    }
}
