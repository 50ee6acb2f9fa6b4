/*
 * Wraps Msvm_ShutdownComponent. GetInstances returns every shutdown component in the scope, the
 * caller picks one by its SystemName, and InitiateShutdown asks that guest to shut down.
 */
using System;
using System.Management;

namespace WellaNor.Vrm.Agent.HyperV.ROOT.VIRTUALIZATION
{
    /// <summary>
    /// Msvm_ShutdownComponent: the integration component that shuts a machine's guest down;
    /// SystemName is the machine's identity.
    /// </summary>
    public class ShutdownComponent : WmiInstance
    {
        private const string ClassName = "Msvm_ShutdownComponent";

        public ShutdownComponent(ManagementBaseObject theObject) : base(theObject)
        {
        }

        public static ShutdownComponentCollection GetInstances(ManagementScope mgmtScope, EnumerationOptions enumOptions)
        {
            return new ShutdownComponentCollection(Query(mgmtScope, ClassName, enumOptions));
        }

        public string SystemName { get { return Get<string>("SystemName"); } }

        public uint InitiateShutdown(bool Force, string Reason)
        {
            // Arguments go to the inherited InvokeMethod as name and value pairs, so these
            // parameter names must match the WMI method's, and the numeric result is passed back
            // unchanged.
            return InvokeMethod("InitiateShutdown", "Force", Force, "Reason", Reason);
        }

        public class ShutdownComponentCollection : WmiInstanceCollection<ShutdownComponent>
        {
            internal ShutdownComponentCollection(ManagementObjectCollection collection)
                : base(collection, item => new ShutdownComponent(item))
            {
            }
        }
    }
}
