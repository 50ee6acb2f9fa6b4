using System;
using System.Management;

namespace WellaNor.Vrm.Agent.HyperV.ROOT.VIRTUALIZATION
{
    /// <summary>
    /// Msvm_SummaryInformation: what GetSummaryInformation returns for a machine.
    /// </summary>
    public class SummaryInformation : WmiInstance
    {
        public SummaryInformation(ManagementBaseObject theObject) : base(theObject)
        {
        }

        public ushort NumberOfProcessors { get { return Get<ushort>("NumberOfProcessors"); } }
    }
}
