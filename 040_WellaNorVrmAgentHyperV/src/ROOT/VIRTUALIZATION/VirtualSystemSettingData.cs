using System;
using System.Management;

namespace WellaNor.Vrm.Agent.HyperV.ROOT.VIRTUALIZATION
{
    /// <summary>
    /// Msvm_VirtualSystemSettingData: name, notes, BIOS GUID and boot order of a machine.
    /// </summary>
    public class VirtualSystemSettingData : WmiInstance
    {
        public VirtualSystemSettingData(ManagementBaseObject theObject) : base(theObject)
        {
        }

        public string ElementName { get { return Get<string>("ElementName"); } }

        /// <summary>
        /// Setting the notes changes this copy only; ModifyVirtualSystem writes it to the host.
        /// </summary>
        public string Notes
        {
            get { return Get<string>("Notes"); }
            set { Set("Notes", value); }
        }

        public string BIOSGUID { get { return Get<string>("BIOSGUID"); } }

        public ushort[] BootOrder { get { return Get<ushort[]>("BootOrder") ?? new ushort[0]; } }
    }
}
