/*
 * Declares Win32 calls for opening the service control manager and a service, changing a service's
 * configuration, closing service handles and reading the machine's domain join state. Handles from
 * OpenSCManager and OpenService must be released with CloseServiceHandle. The buffer that
 * NetGetJoinInformation fills must be released with NetApiBufferFree. SetLastError lets callers
 * read the failure code through Marshal.GetLastWin32Error.
 */
namespace EvteTo.RaldaVik.Utilities
{
    using System;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Platform invoke declarations for the service control manager (advapi32) and the domain join
    /// information (netapi32).
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>
        /// Full access to the service control manager.
        /// </summary>
        internal const uint SC_MANAGER_ALL_ACCESS = 0xF003F;

        /// <summary>
        /// Leaves a service configuration value as it is.
        /// </summary>
        internal const uint SERVICE_NO_CHANGE = 0xFFFFFFFF;

        /// <summary>
        /// The join status returned by NetGetJoinInformation.
        /// </summary>
        internal enum NetJoinStatus
        {
            NetSetupUnknownStatus = 0,
            /// <summary>
            /// Values count up from 0, so this is 1, the workgroup is 2 and the domain is 3, in the
            /// native order.
            /// </summary>
            NetSetupUnjoined,
            NetSetupWorkgroupName,
            NetSetupDomainName
        }

        [DllImport("advapi32.dll", EntryPoint = "OpenSCManagerW", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern IntPtr OpenSCManager(string machineName, string databaseName, uint desiredAccess);

        [DllImport("advapi32.dll", EntryPoint = "OpenServiceW", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern IntPtr OpenService(IntPtr serviceControlManager, string serviceName, uint desiredAccess);

        /// <summary>
        /// Pass SERVICE_NO_CHANGE for the numeric settings and null for the strings to leave them
        /// unchanged.
        /// </summary>
        [DllImport("advapi32.dll", EntryPoint = "ChangeServiceConfigW", CharSet = CharSet.Unicode, SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool ChangeServiceConfig(
            IntPtr service,
            uint serviceType,
            uint startType,
            uint errorControl,
            string binaryPathName,
            string loadOrderGroup,
            IntPtr tagId,
            string dependencies,
            string serviceStartName,
            string password,
            string displayName);

        [DllImport("advapi32.dll", SetLastError = true)]
        [return: MarshalAs(UnmanagedType.Bool)]
        internal static extern bool CloseServiceHandle(IntPtr handle);

        /// <summary>
        /// The int returned is the status itself, 0 on success.
        /// </summary>
        [DllImport("netapi32.dll", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern int NetGetJoinInformation(string server, out IntPtr domain, out NetJoinStatus status);

        [DllImport("netapi32.dll", SetLastError = true)]
        internal static extern int NetApiBufferFree(IntPtr buffer);
    }
}
