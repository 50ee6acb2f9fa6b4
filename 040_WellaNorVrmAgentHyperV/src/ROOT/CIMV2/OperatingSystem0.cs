/*
 * Wraps the host's Win32_OperatingSystem WMI instance, taken either from an object already in hand
 * or, by the scope constructor, from the first instance Running finds; properties are read through
 * WmiInstance.Get.
 */
using System;
using System.Management;

namespace WellaNor.Vrm.Agent.HyperV.ROOT.CIMV2
{
    /// <summary>
    /// Win32_OperatingSystem of the host (named OperatingSystem0 beside System.OperatingSystem).
    /// </summary>
    public class OperatingSystem0 : WmiInstance
    {
        private const string ClassName = "Win32_OperatingSystem";

        public OperatingSystem0(ManagementBaseObject theObject) : base(theObject)
        {
        }

        /// <summary>
        /// The operating system running in the scope; it has exactly one.
        /// </summary>
        public OperatingSystem0(ManagementScope mgmtScope, ObjectGetOptions getOptions)
            : base(Running(mgmtScope, getOptions))
        {
        }

        /// <summary>
        /// Runs before the base constructor, so a scope without the class's instances fails here
        /// with a ManagementException naming the class and scope, rather than wrapping null.
        /// </summary>
        private static ManagementBaseObject Running(ManagementScope scope, ObjectGetOptions getOptions)
        {
            var managementClass = new ManagementClass(scope, new ManagementPath(ClassName), getOptions);
            // Returning inside the loop takes the first enumerated instance and leaves the rest
            // unread.
            foreach (ManagementBaseObject instance in managementClass.GetInstances())
            {
                return instance;
            }
            throw new ManagementException(string.Format("No {0} instance in {1}", ClassName, scope.Path));
        }

        /// <summary>
        /// Kilobytes.
        /// </summary>
        public ulong TotalVisibleMemorySize { get { return Get<ulong>("TotalVisibleMemorySize"); } }

        /// <summary>
        /// Kilobytes.
        /// </summary>
        public ulong FreePhysicalMemory { get { return Get<ulong>("FreePhysicalMemory"); } }

        public string SystemDirectory { get { return Get<string>("SystemDirectory"); } }
    }
}
