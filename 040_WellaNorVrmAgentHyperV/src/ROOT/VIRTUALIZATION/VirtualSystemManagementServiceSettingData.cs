/*
 * Wraps Msvm_VirtualSystemManagementServiceSettingData around an object already fetched;
 * DefaultVirtualHardDiskPath reads the host's default location for new virtual hard disks.
 */
using System;
using System.Management;

namespace WellaNor.Vrm.Agent.HyperV.ROOT.VIRTUALIZATION
{
    /// <summary>
    /// Msvm_VirtualSystemManagementServiceSettingData: the host's defaults for new machines.
    /// </summary>
    public class VirtualSystemManagementServiceSettingData : WmiInstance
    {
        public VirtualSystemManagementServiceSettingData(ManagementBaseObject theObject) : base(theObject)
        {
        }

        public string DefaultVirtualHardDiskPath { get { return Get<string>("DefaultVirtualHardDiskPath"); } }
    }
}
