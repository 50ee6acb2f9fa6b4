namespace EvteTo.RaldaVik.Installation.Common
{
    using System;
    using System.Linq;
    using System.Management;
    using System.ServiceProcess;
    using System.Threading;
    using EvteTo.RaldaVik.Utilities;
    /// <summary>
    /// Static helpers that check, start, stop and restart services by name, and query WMI for a
    /// service's account and process id.
    /// </summary>
    public static class WindowsServiceHelper
    {
        /// <summary>
        /// The 30000 ms (30 seconds) pause that RestartWindowsService always waits between stopping
        /// and starting.
        /// </summary>
        private const int TimeoutBetweenStoppingAndStartingService = 30 * 1000;

        #region Windows service helper
        /// <summary>
        /// CIMv2 Namespace
        /// </summary>
        private const string CimV2Namespace = @"root\CIMV2";

        /// <summary>
        /// The select service start name query to get the StartName from Win32_Service class
        /// </summary>
        private const string SelectServiceStartNameQuery = "SELECT StartName FROM Win32_Service WHERE Name = '{0}'";

        private const string SelectServiceProcessIdQuery = "SELECT ProcessId FROM Win32_Service WHERE Name = '{0}'";

        private const string ProcessIdField = "ProcessId";

        /// <summary>
        /// Start name field
        /// </summary>
        private const string StartNameField = "StartName";

        /// <summary>
        /// Checks if Windows service with a given name exists
        /// </summary>
        /// <param name="serviceName">Name of the service to check</param>
        /// <returns>True if service with a given name exists</returns>
        public static bool WindowsServiceExists(string serviceName)
        {
            // Throws if two services share the name, and the using block disposes the controller
            // it finds.
            using (ServiceController service = ServiceController.GetServices().SingleOrDefault(s => s.ServiceName == serviceName))
            {
                return service != null;
            }
        }

        /// <summary>
        /// Restarts windows service with a given name
        /// after stopping for 30 seconds
        /// </summary>
        /// <param name="serviceName">Name of the windows service to restart</param>
        public static void RestartWindowsService(string serviceName, double timeoutSeconds)
        {
            // A service that does not exist is skipped quietly, and no exception is raised.
            if (WindowsServiceExists(serviceName))
            {
                StopWindowsService(serviceName, timeoutSeconds);
                Thread.Sleep(TimeoutBetweenStoppingAndStartingService);
                StartWindowsService(serviceName, timeoutSeconds);
            }
        }

        /// <summary>
        /// Starts windows service with a given name
        /// </summary>
        /// <param name="serviceName">Name of the windows service to start</param>
        /// <param name="timeoutSeconds">Timeout period to start service</param>
        public static void StartWindowsService(string serviceName, double timeoutSeconds)
        {
            ServiceStartMode currentStateOfService = ServiceHelper.GetWindowsServiceStartupType(serviceName);
            TimeSpan timeout = TimeSpan.FromSeconds(timeoutSeconds);

            // A disabled service is left alone without an error, so the caller cannot tell whether
            // it is running.
            if (currentStateOfService.Equals(ServiceStartMode.Disabled))
            {
                return;
            }

            using (ServiceController serviceController = new ServiceController(serviceName))
            {
                // A service still stopping cannot be started, so the wait for Stopped comes first.
                if (serviceController.Status == ServiceControllerStatus.StopPending)
                {
                    serviceController.WaitForStatus(ServiceControllerStatus.Stopped, timeout);
                }

                // Start is called only when the service is not already running or starting,
                // because calling Start on a running service throws.
                if (serviceController.Status != ServiceControllerStatus.Running && serviceController.Status != ServiceControllerStatus.StartPending)
                {
                    serviceController.Start();
                }

                // wait until the service finishes starting
                serviceController.WaitForStatus(ServiceControllerStatus.Running, timeout);
            }
        }

        /// <summary>
        /// Stops windows service with a given name
        /// </summary>
        /// <param name="svcName">Name of the windows service to stop</param>
        public static void StopWindowsService(string svcName, double timeoutSeconds)
        {
            using (ServiceController sc = new ServiceController(svcName))
            {
                TimeSpan timeout = TimeSpan.FromSeconds(timeoutSeconds);

                // A service that is still starting is allowed to reach Running before Stop is
                // sent.
                if (sc.Status == ServiceControllerStatus.StartPending)
                {
                    sc.WaitForStatus(ServiceControllerStatus.Running, timeout);
                }

                if (sc.Status != ServiceControllerStatus.Stopped && sc.Status != ServiceControllerStatus.StopPending)
                {
                    sc.Stop();
                }

                // This throws a timeout if the service has not stopped in time.
                sc.WaitForStatus(ServiceControllerStatus.Stopped, timeout);
            }
        }

        /// <summary>
        /// Gets username for a windows service
        /// </summary>
        /// <param name="serviceName">Windows serice name</param>
        /// <returns>User name the service runs as</returns>
        public static string GetServiceUserName(string serviceName)
        {
            string username = string.Empty;
            // The escaped name keeps quotes and backslashes from ending the WQL string literal
            // early.
            using (ManagementObjectSearcher searcher = new ManagementObjectSearcher(CimV2Namespace, SelectServiceStartNameQuery.FormatString(EscapeWqlValue(serviceName))))
            {
                foreach (ManagementObject process in searcher.Get())
                {
                    username = process[StartNameField].ToString();
                    if (username.Contains('\\'))
                    {
                        string[] userNameWithoutDomain = username.Split(new char[] { '\\' });
                        if (userNameWithoutDomain[0].Equals("."))
                        {
                            username = userNameWithoutDomain[1];
                        }
                    }
                }
            }
            // Returns an empty string when no service matches, and the last match if there is more
            // than one.
            return username;
        }


        public static int GetServiceProcessId(string serviceName)
        {
            try
            {
            using (ManagementObjectSearcher searcher = 
                new ManagementObjectSearcher(CimV2Namespace, SelectServiceProcessIdQuery.FormatString(EscapeWqlValue(serviceName))))
            {
                foreach (ManagementObject process in searcher.Get())
                {
                    // WMI returns ProcessId as uint, so it is unboxed to uint before being cast to
                    // int.
                    return (int)(uint)process[ProcessIdField];
                }
            }
            }
            catch (NotImplementedException)
            {
                // No WMI behind System.Management (Mono): no service is found.
            }

            // Returns 0 when no service matches; a stopped service also reports process id 0.
            return 0;
        }

        /// <summary>
        /// Escapes a value for use inside a quoted WQL string literal
        /// </summary>
        private static string EscapeWqlValue(string value)
        {
            if (string.IsNullOrEmpty(value))
            {
                return value;
            }

            // Backslashes are escaped before quotes, otherwise the backslash added for a quote
            // would be doubled again; for example, a'b becomes a\'b.
            return value.Replace("\\", "\\\\").Replace("'", "\\'");
        }

        #endregion /Windows service helper
    }
}
