using System;
using System.Diagnostics;
using System.Globalization;
using System.Management;

namespace WellaNor.Common.Utils
{
    /// <summary>
    /// Provides various utility methods for working with services and interacting with the OS.
    /// </summary>
    public static class ServiceHelpers
    {
        /// <summary>
        /// The process ID is formatted in, so the query matches only services hosted in this
        /// process.
        /// </summary>
        private const string ServiceQuery = "SELECT * FROM Win32_Service where ProcessId = {0}";

        /// <summary>
        /// Characters that must not reach the restart command line
        /// </summary>
        private static readonly char[] UnsafeServiceNameCharacters = { '"', '&', '|', '<', '>', '^', '%', '\r', '\n' };

        /// <summary>
        /// Forces a restart for the current service
        /// </summary>
        /// <param name="serviceName">The name of the service to restart</param>
        /// <param name="waitMilliseconds">The number of milliseconds to wait before forcing the restart to happen</param>
        /// <returns>Value indicating the result</returns>
        public static bool RestartService(string serviceName, int waitMilliseconds)
        {
            int exitCode = -1;

            // The name is placed into a command line, so a name with shell metacharacters or line
            // breaks is refused without starting any process.
            if (serviceName != null && serviceName.IndexOfAny(UnsafeServiceNameCharacters) >= 0)
            {
                return false;
            }

            using (Process process = new Process())
            {
                process.StartInfo = new ProcessStartInfo
                {
                    CreateNoWindow = true,
                    FileName = CommonStrings.RestartProccesCommand,
                    Arguments = string.Format(CultureInfo.InvariantCulture, CommonStrings.RestartProcessArguments, serviceName),
                    LoadUserProfile = false,
                    UseShellExecute = false,
                    WindowStyle = ProcessWindowStyle.Hidden
                };

                process.Start();
                // If the wait times out, the process has not exited and has no exit code yet, so
                // the result is reported as a failure.
                if (!process.WaitForExit(waitMilliseconds))
                {
                    return false;
                }

                exitCode = process.ExitCode;
            }

            // Only exit code zero counts as success.
            return exitCode == 0;
        }

        /// <summary>
        /// Forces a restart for the current service
        /// </summary>
        /// <returns>Value indicating the result</returns>
        public static bool RestartService()
        {
            // The default wait is 10000 ms, that is ten seconds.
            return RestartService(10000);
        }

        /// <summary>
        /// Forces a restart for the current service
        /// </summary>
        /// <param name="waitMilliseconds">The number of milliseconds to wait before forcing the restart to happen</param>
        /// <returns>Value indicating the result</returns>
        public static bool RestartService(int waitMilliseconds)
        {
            string serviceName = GetServiceNameForCurrentProcess();
            // A process that is not running as a service has no match, so this throws instead of
            // returning false.
            if (serviceName != null)
            {
                return RestartService(serviceName, waitMilliseconds);
            }

            throw new InvalidOperationException("Unable to find service name for this process in order to invoke service restart.");
        }

        private static string GetServiceNameForCurrentProcess()
        {
            Process currentProcess = Process.GetCurrentProcess();
            int processId = currentProcess.Id;

            string queryString = string.Format(CultureInfo.InvariantCulture, ServiceQuery, processId);
            string serviceName = null;

            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(queryString))
            {
                // A shared service host can run several services; only the first one returned is
                // used.
                foreach (ManagementObject service in searcher.Get())
                {
                    serviceName = service["Name"].ToString();
                    break;
                }
            }

            return serviceName;
        }
    }
}
