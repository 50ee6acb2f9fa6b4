using System;
using System.Management;

namespace WellaNor.Vrm.Agent.HyperV.ROOT.CIMV2
{
    /// <summary>
    /// Win32_DiskPartition: a partition of a host disk.
    /// </summary>
    public class DiskPartition : WmiInstance
    {
        public DiskPartition(ManagementBaseObject theObject) : base(theObject)
        {
        }

        public string DeviceID { get { return Get<string>("DeviceID"); } }
    }
}
