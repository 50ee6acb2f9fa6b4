using System;
using System.Management;

namespace WellaNor.Vrm.Agent.HyperV.ROOT.CIMV2
{
    /// <summary>
    /// Win32_LogicalDisk: a drive of the host; Name is its letter, e.g. "E:".
    /// </summary>
    public class LogicalDisk : WmiInstance
    {
        public LogicalDisk(ManagementBaseObject theObject) : base(theObject)
        {
        }

        public string Name { get { return Get<string>("Name"); } }
    }
}
