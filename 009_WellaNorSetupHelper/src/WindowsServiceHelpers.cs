/*
 * Registers, removes, starts and stops Windows services through the installer classes of
 * System.Configuration.Install and through ServiceController. InstallService removes any service
 * already using the name, registers the executable under the given account and start mode, and
 * starts it on request. UninstallService stops a service before removing it. Expected failures
 * come back as false plus a message rather than as exceptions, and progress is reported through an
 * optional ConfigurationStatusHelpers. The start and stop helpers wait on the service status for a
 * caller-given timeout and report failure as false.
 */
namespace WellaNor.Setup.Helper
{
    using System;
    using System.ComponentModel;
    using System.Configuration.Install;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Linq;
    using System.Security.Cryptography.X509Certificates;
    using System.ServiceProcess;

    public static class WindowsServiceHelpers
    {
        /// <summary>
        /// Installs a Windows service, replacing an existing one with the same name, and optionally starts it. Returns whether the service was installed.
        /// </summary>
        /// <param name="serviceExePathFileName">Path of the service executable</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public static bool InstallService(string serviceExePathFileName,
            string serviceName,
            string serviceDisplayName,
            string serviceDescription,
            string serviceUserName,
            string serviceUserNamePassword,
            bool serviceStart,
            bool isStandBy,
            double timeoutInSeconds,
            out string svcInstallMessage,
            ConfigurationStatusHelpers configHelper,
            bool verbose = false)
        {
            // Progress messages go through configHelper only when it is not null; passing null
            // runs the method silently.
            if (configHelper != null)
            {
                configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationStartedManagerServiceInstallServiceText);
            }

            bool isInstalled = false;
            svcInstallMessage = string.Empty;
            // Standby services are registered for manual start and all others for automatic start.
            ServiceStartMode startMode = ServiceStartMode.Automatic;
            if (isStandBy)
            {
                startMode = ServiceStartMode.Manual;
            }


            double timeout;
            // An existing service with the same name is stopped and removed first, with a fixed
            // 60-second stop wait instead of timeoutInSeconds. The uninstall result is not
            // checked, and its error text stays in svcInstallMessage unless an install error
            // replaces it.
            if (WindowsServiceExists(serviceName))
            {
                timeout = 60;
                UninstallService(serviceName, timeout, out svcInstallMessage);
            }

            // The service runs under this account because the installer below takes its account
            // settings from this parent.
            using (ServiceProcessInstaller serviceProcessInstaller = new ServiceProcessInstaller()
            {
                Username = serviceUserName,
                Password = serviceUserNamePassword,
            })
            {
                using (ServiceInstaller serviceInstaller = new ServiceInstaller())
                {
                    try
                    {
                        //Context for the service installation.
                        string assemblyPathKey = string.Format(CultureInfo.InvariantCulture, @"/assemblypath={0}", serviceExePathFileName);
                        string[] cmdArgArry = { assemblyPathKey };
                        InstallContext context = new InstallContext(null, cmdArgArry);

                        serviceInstaller.Context = context;
                        serviceInstaller.DisplayName = serviceDisplayName;
                        serviceInstaller.Description = serviceDescription;
                        serviceInstaller.ServiceName = serviceName;
                        serviceInstaller.StartType = startMode;
                        serviceInstaller.Parent = serviceProcessInstaller;

                        // No state saved.
                        System.Collections.Specialized.ListDictionary state = new System.Collections.Specialized.ListDictionary();

                        // Installer.Install throws on a null state dictionary, so an empty one is
                        // passed.
                        serviceInstaller.Install(state);
                        if (configHelper != null)
                        {
                            configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationCompleteManagerServiceInstallServiceText);
                        }


                        isInstalled = true;
                    }
                    catch (Win32Exception ex)
                    {
                        svcInstallMessage = ex.Message;
                        isInstalled = false;
                    }
                    catch (InvalidOperationException ex)
                    {
                        svcInstallMessage = ex.Message;
                        isInstalled = false;
                    }
                    catch (ArgumentException ex)
                    {
                        svcInstallMessage = ex.Message;
                        isInstalled = false;
                    }
                    catch (FormatException ex)
                    {
                        svcInstallMessage = ex.Message;
                        isInstalled = false;
                    }
                }
            }

            if (!isInstalled)
            {
                // verbose only decides whether the underlying error text is pushed; the generic
                // failure message is pushed either way.
                if (verbose)
                {
                    if (configHelper != null)
                    {
                        configHelper.PushMessage(svcInstallMessage);
                    }
                }

                if (configHelper != null)
                {
                    configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationFailedManagerServiceInstallServiceText);
                }

                return isInstalled;
            }

            // The start result is ignored, so the method still returns true when the service
            // installs but then fails or times out while starting.
            if (serviceStart)
            {
                StartWindowsService(serviceName, timeoutInSeconds);
            }

            return isInstalled;
        }

        /// <summary>
        /// Returns whether the service was deleted
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public static bool UninstallService(string serviceName,
            double timeoutInSeconds, out string svcUninstallMessage)
        {
            // Stopping first, with its result ignored, lets removal go ahead even when the service
            // is absent or already stopped. Uninstall accepts a null state; only Win32Exception
            // becomes false, and other errors propagate.
            StopWindowsService(serviceName, timeoutInSeconds);
            svcUninstallMessage = string.Empty;
            try
            {
                using (ServiceInstaller serviceInstaller = new ServiceInstaller())
                {
                    InstallContext context = new InstallContext(null, null);
                    serviceInstaller.Context = context;
                    serviceInstaller.ServiceName = serviceName;
                    serviceInstaller.Uninstall(null);
                }
            }
            catch (Win32Exception ex)
            {
                svcUninstallMessage = ex.Message;
                return false;
            }

            return true;
        }

        public static bool WindowsServiceExists(string serviceName)
        {
            // Matches ServiceName, not the display name, with case-sensitive string equality, so
            // "MySvc" and "mysvc" differ.
            using (ServiceController service = ServiceController.GetServices().SingleOrDefault(s => s.ServiceName == serviceName))
            {
                return service != null;
            }
        }

        /// <summary>
        /// Calls Start for any status other than Running, including pending ones, then waits up to
        /// timeoutSeconds; e.g. 30 gives a 30-second wait. A timeout, a Win32 error or a missing
        /// service (InvalidOperationException) returns false.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private static bool StartWindowsService(string svcName, double timeoutSeconds)
        {
            using (ServiceController service = new ServiceController(svcName))
            {
                try
                {
                    TimeSpan timeout = TimeSpan.FromSeconds(timeoutSeconds);
                    if (service.Status != ServiceControllerStatus.Running)
                    {
                        service.Start();
                        service.WaitForStatus(ServiceControllerStatus.Running, timeout);
                    }
                }
                catch (System.ServiceProcess.TimeoutException)
                {
                    return false;
                }
                catch (Win32Exception)
                {
                    return false;
                }
                catch (InvalidOperationException)
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Acts only when the service is Running; paused or pending services are left as they are
        /// and true is returned. A missing service surfaces as InvalidOperationException and
        /// returns false.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private static bool StopWindowsService(string svcName, double timeoutSeconds)
        {
            using (ServiceController service = new ServiceController(svcName))
            {
                try
                {
                    TimeSpan timeout = TimeSpan.FromSeconds(timeoutSeconds);
                    if (service.Status == ServiceControllerStatus.Running)
                    {
                        service.Stop();
                        service.WaitForStatus(ServiceControllerStatus.Stopped, timeout);
                    }
                }
                catch (System.ServiceProcess.TimeoutException)
                {
                    return false;
                }
                catch (Win32Exception)
                {
                    return false;
                }
                catch (InvalidOperationException)
                {
                    return false;
                }
                return true;
            }
        }
    }
}
