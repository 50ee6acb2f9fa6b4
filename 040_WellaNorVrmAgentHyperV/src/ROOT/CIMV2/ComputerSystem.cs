/*
 * Wraps Win32_ComputerSystem instances. GetInstances queries the class in the given scope through
 * the inherited Query, the nested collection turns each result into a ComputerSystem with its
 * factory lambda, and NumberOfProcessors reads that property by name.
 */
using System;
using System.Management;

namespace WellaNor.Vrm.Agent.HyperV.ROOT.CIMV2
{
    /// <summary>
    /// Win32_ComputerSystem: the Hyper-V host as Windows sees it.
    /// </summary>
    public class ComputerSystem : WmiInstance
    {
        private const string ClassName = "Win32_ComputerSystem";

        public ComputerSystem(ManagementBaseObject theObject) : base(theObject)
        {
        }

        public static ComputerSystemCollection GetInstances(ManagementScope mgmtScope, EnumerationOptions enumOptions)
        {
            return new ComputerSystemCollection(Query(mgmtScope, ClassName, enumOptions));
        }

        public uint NumberOfProcessors { get { return Get<uint>("NumberOfProcessors"); } }

        public class ComputerSystemCollection : WmiInstanceCollection<ComputerSystem>
        {
            internal ComputerSystemCollection(ManagementObjectCollection collection)
                : base(collection, item => new ComputerSystem(item))
            {
            }
        }
    }
}
