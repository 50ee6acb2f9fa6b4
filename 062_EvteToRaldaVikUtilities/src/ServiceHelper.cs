namespace EvteTo.RaldaVik.Utilities
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Globalization;
    using System.Linq;
    using System.Management;
    using System.Runtime.InteropServices;
    using System.ServiceProcess;
    using System.Text;
    using System.Threading;
    using Microsoft.Win32;

    /// <summary>
    /// Helper class for Windows services configuration.
    /// </summary>
    public static class ServiceHelper
    {
        /// <summary>
        /// The name of the ProcessId system field.
        /// </summary>
        private const string ProcessIdField = "ProcessId";

        /// <summary>
        /// The name of CIMV2 namespace.
        /// </summary>
        private const string CimV2Namespace = @"root\CIMV2";

        /// <summary>
        /// WMI query for getting the process id of a Windows services.
        /// </summary>
        private const string SelectServiceProcessIdQuery = "SELECT ProcessId FROM Win32_Service WHERE Name = '{0}'";

        /// <summary>
        /// Access rights for querying and changing the configuration of a service.
        /// </summary>
        private const uint ServiceQueryAndChangeConfigAccess = 0x0003;

        /// <summary>
        /// Changes the Windows startup behavior of a service on the local machine through the service control manager.
        /// </summary>
        /// <param name="serviceName">The exact Windows service name and not the display name.</param>
        /// <param name="mode">The desired startup type.</param>
#pragma warning disable CA1806 // Do not ignore method results
        [System.Diagnostics.CodeAnalysis.SuppressMessage(
           "Microsoft.Usage",
           "CA1806:DoNotIgnoreMethodResults",
           MessageId = "EvteTo.RaldaVik.Utilities.NativeMethods.CloseServiceHandle(System.IntPtr)")]
        public static void ChangeServiceStartupType(string serviceName, ServiceStartMode mode)
#pragma warning restore CA1806 // Do not ignore method results
        {
            // ArgumentException from an invalid service name is rethrown as
            // InvalidOperationException, so callers only need to handle one exception type.
            try
            {
                // The controller resolves the caller's name, which may be a display name, to the
                // service name that OpenService needs below.
                using (var serviceController = new ServiceController(serviceName))
                {
                    // Both native handles are closed only on the success path; any of the throws
                    // below leaves them open.
                    IntPtr scMamagerHandle = NativeMethods.OpenSCManager(null, null, NativeMethods.SC_MANAGER_ALL_ACCESS);
                    if (scMamagerHandle == IntPtr.Zero)
                    {
                        throw new InvalidOperationException(Strings.FailedToOpenSCMMessage);
                    }

                    // Access 0x0003 requests query-config plus change-config, which is enough for
                    // ChangeServiceConfig and nothing more.
                    IntPtr serviceHandle = NativeMethods.OpenService(
                        scMamagerHandle,
                        serviceController.ServiceName,
                        ServiceQueryAndChangeConfigAccess);
                    if (serviceHandle == IntPtr.Zero)
                    {
                        throw new InvalidOperationException(Strings.FailedToOpenServiceMessage.FormatString(serviceController.DisplayName));
                    }

                    // SERVICE_NO_CHANGE for the service type and error control, and null or zero
                    // for the path, group, tag, dependencies, account, password and display name,
                    // leave everything except the start type as it is.
                    bool success = NativeMethods.ChangeServiceConfig(
                        serviceHandle,
                        NativeMethods.SERVICE_NO_CHANGE,
                        (uint)mode,
                        NativeMethods.SERVICE_NO_CHANGE,
                        null,
                        null,
                        IntPtr.Zero,
                        null,
                        null,
                        null,
                        null);

                    if (!success)
                    {
                        // GetLastWin32Error is read first, before any other call can overwrite the
                        // thread's last error.
                        int errorCode = Marshal.GetLastWin32Error();
                        Win32Exception win32Exception = new Win32Exception(errorCode);

                        throw new InvalidOperationException(Strings.FailedToChangeServiceTypeMessage.FormatString(serviceController.DisplayName, mode, win32Exception.Message));
                    }

                    NativeMethods.CloseServiceHandle(serviceHandle);
                    NativeMethods.CloseServiceHandle(scMamagerHandle);
                }
            }
            catch (ArgumentException argumentException)
            {
                string exceptionMessage = Strings.ServiceNotFoundMessage.FormatString(serviceName);
                throw new InvalidOperationException(exceptionMessage, argumentException);
            }
        }

        /// <summary>
        /// Determines whether the specified service is running.
        /// </summary>
        /// <param name="svcName">Name of the service.</param>
        /// <returns>true if the service is running; otherwise, false.</returns>
        public static bool IsWindowsServiceRunning(string svcName)
        {
            using (ServiceController svcController = new ServiceController(svcName))
            {
                return svcController.Status == ServiceControllerStatus.Running;
            }
        }

        /// <summary>
        /// Determines whether the specified service is running.
        /// </summary>
        /// <param name="svcName">Name of the service.</param>
        /// <param name="machineName">Name of the machine.</param>
        /// <returns>
        /// true if the service is running; otherwise, false.
        /// </returns>
        public static bool IsWindowsServiceRunning(string svcName, string machineName)
        {
            // A missing service, an unreachable machine or an invalid name all report false here
            // instead of throwing.
            try
            {
                using (ServiceController svcController = new ServiceController(svcName, machineName))
                {
                    if (svcController.Status == ServiceControllerStatus.Running)
                    {
                        return true;
                    }
                }
            }
            catch (InvalidOperationException)
            {
            }
            catch (ArgumentException)
            {
            }

            return false;
        }
        /// <summary>
        /// Determines whether the specified service is stopped.
        /// </summary>
        /// <param name="svcName">Name of the service.</param>
        /// <returns>true if the service is stopped; otherwise, false.</returns>
        public static bool IsWindowsServiceStopped(string svcName)
        {
            using (var svcController = new ServiceController(svcName))
            {
                return svcController.Status == ServiceControllerStatus.Stopped;
            }
        }

        /// <summary>
        /// Determines whether the specified service is installed.
        /// </summary>
        /// <param name="svcName">Name of the service by system name or display name.</param>
        /// <returns>true if service is installed; otherwise, false.</returns>
        public static bool IsWindowsServiceInstalled(string svcName)
        {
            // Matches on either the service name or the display name, using an ordinal,
            // case-sensitive comparison.
            return ServiceController.GetServices().Any(x => string.Equals(svcName, x.ServiceName) || string.Equals(svcName, x.DisplayName));
        }

        /// <summary>
        /// Gets the startup type of service located in the system registry.
        /// </summary>
        /// <param name="serviceName">Name of the service.</param>
        /// <returns>The startup type of service.</returns>
        public static ServiceStartMode GetWindowsServiceStartupType(string serviceName)
        {
            const string RegPathTemplate = @"System\CurrentControlSet\services\{0}";
            const string StartKeyName = "Start";

            var serviceRegPath = string.Format(CultureInfo.InvariantCulture, RegPathTemplate, serviceName);
            // An absent registry key is reported as Automatic, not as an error.
            var serviceStartMode = ServiceStartMode.Automatic;
            using (RegistryKey serviceInfoKey = Registry.LocalMachine.OpenSubKey(serviceRegPath))
            {
                if (serviceInfoKey != null)
                {
                    // The Start value is cast straight to the enum; a key that lacks the value
                    // makes the unboxing throw.
                    serviceStartMode = (ServiceStartMode)serviceInfoKey.GetValue(StartKeyName);
                }
            }

            return serviceStartMode;
        }

        /// <summary>
        /// Retrieves all depended on services displaying names that are configured for startup type disabled.
        /// </summary>
        /// <param name="serviceName">Name of the service.</param>
        /// <returns>List of dependency services's names</returns>
        public static IList<string> RetrieveDisabledDependedOnServices(string serviceName)
        {
            List<string> disabledDependedOnServices = new List<string>();
            // The existence test accepts a display name, but GetWindowsServiceStartupType below is
            // always passed the resolved ServiceName.
            if (!ServiceController.GetServices().Any(svc => svc.ServiceName.Equals(serviceName) || svc.DisplayName.Equals(serviceName)))
            {
                //if service is not found, there are no dependent services.
                return disabledDependedOnServices;
            }

            using (var vCacService = new ServiceController(serviceName))
            {
                // ServicesDependedOn lists only direct dependencies, not the whole dependency
                // tree.
                List<ServiceController> dependedOnServices = vCacService.ServicesDependedOn.ToList();

                // The service itself goes first, so its own disabled state is reported ahead of
                // its dependencies.
                dependedOnServices.Insert(0, vCacService);
                foreach (var svc in dependedOnServices)
                {
                    ServiceStartMode serviceStart = GetWindowsServiceStartupType(svc.ServiceName);
                    // The Contains check keeps each display name from being listed twice.
                    if (serviceStart == ServiceStartMode.Disabled && !disabledDependedOnServices.Contains(svc.DisplayName))
                    {
                        disabledDependedOnServices.Add(svc.DisplayName);
                    }
                }

                return disabledDependedOnServices;
            }
        }

        /// <summary>
        /// Starts, stops or restarts the specified service.
        /// </summary>
        /// <param name="operation">The restart operation.</param>
        /// <param name="serviceName">The name of the service.</param>
        /// <param name="executionOutput">The output collecting log.</param>
        /// <param name="timeoutSeconds">The service stop/start timeout.</param>
        /// <param name="retry">Indicates if a retry will be attempted on failure.</param>
        public static void ChangeServiceState(RestartOption operation, string serviceName, StringBuilder executionOutput, int timeoutSeconds, bool retry)
        {
            // A null log is replaced with a local builder, so the caller never sees that output.
            if (executionOutput == null)
            {
                executionOutput = new StringBuilder();
            }

            try
            {
                using (var service = new ServiceController(serviceName))
                {
                    try
                    {
                        // WaitForStatus() throws InvalidOperationException if the controller is already in the expected state
                        bool isRunning = service.Status == ServiceControllerStatus.Running ||
                                         service.Status == ServiceControllerStatus.StartPending;

                        if (operation == RestartOption.Stop ||
                            operation == RestartOption.Restart)
                        {
                            if (isRunning)
                            {
                                executionOutput.AppendLine(Strings.StoppingServiceMessage.FormatString(serviceName));
                                service.Stop();
                                service.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(timeoutSeconds));
                                // After a successful stop in a restart, this flag makes the start
                                // branch below run.
                                isRunning = false;
                                executionOutput.AppendLine(Strings.SuccessfullyStoppedServiceMessage.FormatString(serviceName));
                            }
                            else
                            {
                                executionOutput.AppendLine(Strings.ServiceAlreadyStopped.FormatString(serviceName));
                            }
                        }

                        if (operation == RestartOption.Start ||
                            operation == RestartOption.Restart)
                        {
                            if (!isRunning)
                            {
                                executionOutput.AppendLine(Strings.StartingServiceMessage.FormatString(serviceName));
                                service.Start();
                                service.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(timeoutSeconds));

                                executionOutput.AppendLine(Strings.SuccessfullyStartedServiceMessage.FormatString(serviceName));
                            }
                            else
                            {
                                executionOutput.AppendLine(Strings.ServiceAlreadyStarted.FormatString(serviceName));
                            }
                        }
                    }
                    catch (InvalidOperationException invEx)
                    {
                        if (retry)
                        {
                            // The pause before the retry lasts timeoutSeconds seconds.
                            Thread.Sleep(TimeSpan.FromSeconds(timeoutSeconds));

                            executionOutput.AppendLine(Strings.ComponentRestartOperationRetryFailed.FormatString(operation, serviceName));

                            // The retry passes retry=false, so at most one extra attempt is made
                            // and its failure is thrown.
                            ChangeServiceState(operation, serviceName, executionOutput, timeoutSeconds, false);
                        }
                        else
                        {
                            // The service cannot be stopped due to some error appeared while stopping the service 
                            // or a change of the security context of the service.
                            string exceptionMessage = Strings.ComponentRestartOperationFailedMessage.FormatString(operation, serviceName);
                            executionOutput.AppendLine(exceptionMessage);
                            throw new InvalidOperationException(exceptionMessage, invEx);
                        }
                    }
                    catch (System.ServiceProcess.TimeoutException timeoutException)
                    {
                        if (retry)
                        {
                            executionOutput.AppendLine(Strings.ComponentRestartOperationRetryFailed.FormatString(operation, serviceName));

                            // A timeout retries at once without any pause, and also passes
                            // retry=false.
                            ChangeServiceState(operation, serviceName, executionOutput, timeoutSeconds, false);
                        }
                        else
                        {
                            // The service failed to start after specified timeout.
                            string exceptionMessage = Strings.ComponentRestartOperationFailedMessage.FormatString(operation, serviceName);
                            executionOutput.AppendLine(exceptionMessage);
                            throw new InvalidOperationException(exceptionMessage, timeoutException);
                        }
                    }
                    catch (Exception ex)
                    {
                        string exceptionMessage = Strings.ComponentRestartOperationFailedMessage.FormatString(operation, serviceName);
                        executionOutput.AppendLine(exceptionMessage);
                        throw new InvalidOperationException(exceptionMessage, ex);
                    }
                }
            }
            catch (ArgumentException argumentException)
            {
                // it is OK to mask some invalid configuration exception, since String.Format cannot throw an exception
                string exceptionMessage = Strings.ServiceNotFoundMessage.FormatString(serviceName);
                executionOutput.AppendLine(exceptionMessage);
                throw new InvalidOperationException(exceptionMessage, argumentException);
            }
        }

        /// <summary>
        /// Restarts the windows service.
        /// </summary>
        /// <param name="serviceName">The service to restart.</param>
        public static void RestartWindowsService(string serviceName)
        {
            ServiceHelper.StopWindowsService(serviceName);
            ServiceHelper.StartWindowsService(serviceName);
        }

        /// <summary>
        /// Restarts the windows service.
        /// </summary>
        /// <param name="serviceName">The service to restart.</param>
        /// <param name="forceStop">forces windows service to stop upon failure</param>
        /// <param name="logger">A delegate that logs information of each step.</param>
        public static void RestartWindowsService(string serviceName, bool forceStop, Action<string> logger)
        {
            ServiceHelper.StopWindowsService(serviceName, forceStop, logger);
            ServiceHelper.StartWindowsService(serviceName, logger);
        }

        /// <summary>
        /// Starts the windows service.
        /// </summary>
        /// <param name="serviceName">The service to start.</param>
        public static void StartWindowsService(string serviceName)
        {
            // Matches only the exact service name; a missing service makes this a silent no-op.
            // SingleOrDefault would throw on duplicates, but service names are unique.
            using (var service = ServiceController.GetServices().SingleOrDefault(x => x.ServiceName == serviceName))
            {
                // test service exists
                if (service != null)
                {
                    var startType = ServiceHelper.GetWindowsServiceStartupType(serviceName);

                    // happy path, service needs to be started and the given disabled service is not being handled
                    if (startType != ServiceStartMode.Disabled)
                    {
                        if (service.Status != ServiceControllerStatus.Running && service.Status != ServiceControllerStatus.StartPending)
                        {
                            service.Start();
                        }

                        // This waits even when the service was already running or start-pending.
                        // The wait is 3 * 60 = 180 s, and WaitForStatus throws a TimeoutException
                        // when it expires.
                        service.WaitForStatus(ServiceControllerStatus.Running, TimeSpan.FromSeconds(Constants.DefaultServiceStartStopTimeoutSeconds));
                    }
                }
            }
        }

        /// <summary>
        /// Starts the windows service.
        /// </summary>
        /// <param name="serviceName">The service to start.</param>
        /// <param name="logger">A delegate that logs information of each step.</param>
        public static void StartWindowsService(string serviceName, Action<string> logger)
        {
            ServiceHelper.StartWindowsService(serviceName);
            // Success is logged even when the service was missing or disabled and nothing was
            // started.
            logger.Call(Strings.WindowsServiceStartSuccessfully.FormatString(serviceName, Environment.MachineName));
        }

        /// <summary>
        /// Starts a windows service.
        /// </summary>
        /// <param name="serviceName">The name of the service to start.</param>
        /// <param name="attempts">The number of retries.</param>
        /// <param name="retryInterval">The retry interval.</param>
        /// <param name="logger">A delegate that logs information of each step.</param>
        public static void StartWindowsService(string serviceName, int attempts, TimeSpan retryInterval, Action<string> logger)
        {
            using (var retryHelper = new RetryHelper())
            {
                retryHelper.OnError += (sender, args) => logger.Call(Strings.WindowsServiceStartFailed.FormatString(serviceName, args.Error.GetBaseException().Message));
                retryHelper.OnRetry += (sender, args) => logger.Call(Strings.WindowsServiceStartRetry.FormatString(serviceName, args.Retry));
                // The logging handlers are attached before Run, so the first failure is logged
                // too.
                retryHelper.Run(() => ServiceHelper.StartWindowsService(serviceName), attempts, retryInterval);
            }
        }

        /// <summary>
        /// Stops the windows service.
        /// </summary>
        /// <param name="serviceName">The service to stop.</param>
        public static void StopWindowsService(string serviceName)
        {
            using (var service = ServiceController.GetServices().SingleOrDefault(x => x.ServiceName == serviceName))
            {
                // test service exists
                if (service != null)
                {
                    // A service that is already stop-pending is not sent a second Stop; the code
                    // only waits for it.
                    if (service.Status != ServiceControllerStatus.Stopped && service.Status != ServiceControllerStatus.StopPending)
                    {
                        service.Stop();
                    }

                    service.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(Constants.DefaultServiceStartStopTimeoutSeconds));
                }
            }
        }

        /// <summary>
        /// Stops the windows service.
        /// </summary>
        /// <param name="serviceName">The name of the service to stop.</param>
        /// <param name="forceStop">Force windows service to stop upon failure.</param>
        /// <param name="logger">A delegate that logs information of each step.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public static void StopWindowsService(string serviceName, bool forceStop, Action<string> logger)
        {
            try
            {
                // Any failure here, including the 180 s wait timeout, goes to the catch below.
                ServiceHelper.StopWindowsService(serviceName);
                logger.Call(Strings.WindowsServiceStoppedSuccessfully.FormatString(serviceName, Environment.MachineName));
            }
            catch (Exception exception)
            {
                logger.Call(Strings.WindowsServiceStopFailed.FormatString(serviceName, exception.GetBaseException().Message));
                // Without forceStop the original exception is rethrown with its stack trace kept.
                if (forceStop)
                {
                    KillWindowsServiceProcess(serviceName, logger);
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Stops a windows service.
        /// </summary>
        /// <param name="serviceName">The name of the service to stop.</param>
        /// <param name="attempts">The number of retries.</param>
        /// <param name="retryInterval">The retry interval.</param>
        /// <param name="logger">A delegate that logs information of each step.</param>
        public static void StopWindowsService(string serviceName, int attempts, TimeSpan retryInterval, Action<string> logger)
        {
            using (var retryHelper = new RetryHelper())
            {
                retryHelper.OnError += (sender, args) => logger.Call(Strings.WindowsServiceStopFailed.FormatString(serviceName, args.Error.GetBaseException().Message));
                retryHelper.OnRetry += (sender, args) => logger.Call(Strings.WindowsServiceStopRetry.FormatString(serviceName, args.Retry));
                retryHelper.Run(() => ServiceHelper.StopWindowsService(serviceName), attempts, retryInterval);
            }
        }

        /// <summary>
        /// Kills the specified windows service process.
        /// </summary>
        /// <param name="serviceName">The name of the service to kill.</param>
        /// <param name="logger">A delegate that logs information of each step.</param>
        public static void KillWindowsServiceProcess(string serviceName, Action<string> logger)
        {
            using (var service = ServiceController.GetServices().SingleOrDefault(x => x.ServiceName == serviceName))
            {
                // test service exists
                if (service != null)
                {
                    // A stopped service is not killed; the wait below then returns at once.
                    if (service.Status != ServiceControllerStatus.Stopped)
                    {
                        // A process id of 0 means no row was found or the service has no process.
                        var processId = GetServiceProcessId(serviceName);
                        if (processId > 0)
                        {
                            using (var process = Process.GetProcessById(processId))
                            {
                                // Killing the host process also ends any other services that share
                                // that process.
                                process.Kill();
                                logger.Call(Strings.WindowsServiceKilledSuccessfully.FormatString(serviceName, processId));
                            }
                        }
                        else
                        {
                            logger.Call(Strings.WindowsServiceProcessNotFound.FormatString(serviceName));
                        }
                    }

                    // This waits for the SCM to notice the process has ended; the wait is 180 s.
                    service.WaitForStatus(ServiceControllerStatus.Stopped, TimeSpan.FromSeconds(Constants.DefaultServiceStartStopTimeoutSeconds));
                }
            }
        }

        /// <summary>
        /// Gets the service process identifier.
        /// </summary>
        /// <param name="serviceName">The name of the service.</param>
        /// <returns>The id of the service process.</returns>
        public static int GetServiceProcessId(string serviceName)
        {
            // The service name is inserted into the WQL text unescaped, so a name containing a
            // quote breaks the query.
            using (ManagementObjectSearcher mngObjSearcher = new ManagementObjectSearcher(CimV2Namespace, SelectServiceProcessIdQuery.FormatString(serviceName)))
            {
                foreach (ManagementObject mngObj in mngObjSearcher.Get())
                {
                    // WMI returns ProcessId as uint32, so it must be unboxed as uint before the
                    // cast to int.
                    return (int)(uint)mngObj[ProcessIdField];
                }
            }

            return 0;
        }
    }
}
