/*
 * Holds the WMI namespace paths, the query strings that select virtual machines or the host, and
 * one device description.
 */
namespace WellaNor.Vrm.Agent.HyperV
{
    using System;
    using System.Management;

    public static class WmiNamespaces
    {
        public static readonly string Virtualization = @"root\virtualization";
        public static readonly string CommonInformationModel = @"root\cimv2";
    
    }

    public static class WmiQuery
    {
        /// <summary>
        /// Backslashes are escaped before quotes, so that the backslash added for a quote is not
        /// doubled; a'b becomes a\'b. A null identity gives Name=''.
        /// </summary>
        public static string VirtualMachineQueryById(string identity)
        {
            var escapedIdentity = identity == null ? null : identity.Replace("\\", "\\\\").Replace("'", "\\'");
            return String.Format("SELECT * FROM {0} WHERE __SERVER != Name AND Name='{1}'", WmiClasses.ComputerSystem, escapedIdentity);
        }

        /// <summary>
        /// A virtual machine is any computer system whose Name differs from the __SERVER system
        /// property; the host is the one whose Name equals it.
        /// </summary>
        public static readonly string VirtualMachineQuery = String.Format("SELECT * FROM {0} WHERE __SERVER != Name", WmiClasses.ComputerSystem);
        public static readonly string HypervisorHostQuery = String.Format("SELECT * FROM {0} WHERE __SERVER = Name", WmiClasses.ComputerSystem);
    }

    public static class WmiDeviceDescriptions
    {
        public static readonly string LocalFixedDisk = "Local Fixed Disk";
    }
}
