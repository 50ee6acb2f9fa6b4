using System;
using System.Management;

namespace WellaNor.Vrm.Agent.HyperV.ROOT.VIRTUALIZATION
{
    /// <summary>
    /// Msvm_MemorySettingData: the memory of a machine.
    /// </summary>
    public class MemorySettingData : WmiInstance
    {
        public MemorySettingData(ManagementBaseObject theObject) : base(theObject)
        {
        }

        /// <summary>
        /// Memory in megabytes.
        /// </summary>
        public ulong VirtualQuantity { get { return Get<ulong>("VirtualQuantity"); } }
    }
}
