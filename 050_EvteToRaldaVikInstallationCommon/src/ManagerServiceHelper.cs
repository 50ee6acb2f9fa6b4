using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.ServiceProcess;
using System.Threading;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;

using Microsoft.Win32;

using EvteTo.RaldaVik.Utilities;

namespace EvteTo.RaldaVik.Installation.Common
{
    /// <summary>
    /// Simple helper class for communicating with the Manager Service.
    /// <para>Currently we only need the following functionalities:</para>
    /// <para>Property IsActive</para>
    /// <para>Method Restart</para>
    /// </summary>
    public class ManagerServiceHelper : IDisposable
    {
        /// <summary>
        /// Seconds; used both for the wait on pending states and for each WaitForStatus call.
        /// </summary>
        private const int StartStopWaitTimeout = 600;
        /// <summary>
        /// The counter is checked before each Start, so at most five Start calls are made.
        /// </summary>
        private const int ManagerServiceMaxRestartAttempts = 6;

        /// <summary>
        /// Pause between status checks in EnsureManagerServiceIsStarted.
        /// </summary>
        private readonly TimeSpan ServiceCheckTimeout = new TimeSpan(0, 0, 30);
        private ServiceController managerServiceController;
        private NotifyUserEventHandler notifyUserEvent;
        private bool disposed;

        public ManagerServiceHelper(NotifyUserEventHandler notifyUserEvent)
        {
            this.notifyUserEvent = notifyUserEvent;
            this.managerServiceController = new ServiceController("EvteTo vCloud Automation Center Service");
        }

        /// <summary>
        /// Null or empty when the installer has not written the value; it is read from the 32-bit
        /// registry view path.
        /// </summary>
        public static string GetManagerServiceHttpsPort
        {
            get
            {
                string httpsPort = null;

                // Local registry is used because the value is written on installation in the registry
                // by the installer and we need to query it from there, otherwise we couldn't determine
                // whether the installation has been completed successfully. We are not expecting to upgrade
                // from a previous version of the product not saving the value in the registry.
                CommonUtilityHelper.GetLocalRegistryValue(
                    "SOFTWARE\\Wow6432Node\\EvteTo, Inc.\\EvteTo vCloud Automation Center Server\\ManagerService",
                    "HttpsPort",
                    RegistryValueKind.String,
                    out httpsPort);

                return httpsPort;
            }
        }

        /// <summary>
        /// Reads the website name from the same registry key as the HTTPS port.
        /// </summary>
        public static string GetManagerServiceWebsiteName
        {
            get
            {
                string httpsPort = null;

                // Local registry is used because the value is written on installation in the registry
                // by the installer and we need to query it from there, otherwise we couldn't determine
                // whether the installation has been completed successfully. We are not expecting to upgrade
                // from a previous version of the product not saving the value in the registry.
                CommonUtilityHelper.GetLocalRegistryValue(
                    "SOFTWARE\\Wow6432Node\\EvteTo, Inc.\\EvteTo vCloud Automation Center Server\\ManagerService",
                    "WebsiteName",
                    RegistryValueKind.String,
                    out httpsPort);

                return httpsPort;
            }
        }

        public static string GetManagerServiceAddressFromConfig()
        {
            // The address is read from the config of the first installed DEM instance, so at least
            // one DEM must be installed.
            var instanceKeys = InstallationHelper.GetInstalledDemAgentInstanceKeys(CommandConstants.DemRegistryPath);

            if (instanceKeys == null || instanceKeys.Count < 1)
            {
                throw new CommandLineInstallerException(CommonStrings.NoDemsInstalled);
            }

            var demInstanceName = instanceKeys.First();
            string demInstallLocation = InstallationHelper.GetDemInstallPath(demInstanceName);

            if (string.IsNullOrEmpty(demInstallLocation))
            {
                // This theoretically cannot happen
                throw new CommandLineInstallerException(CommonStrings.FailedToFindDEMLocation.FormatString(demInstanceName));
            }

            string fileName = Path.Combine(demInstallLocation, "WellaNor.DEM.exe.config");
            if (!File.Exists(fileName))
            {
                throw new CommandLineInstallerException(CommonStrings.FailedToFindDEMConfig.FormatString(demInstanceName));
            }

            return GetManagerServiceAddressFromConfig(fileName);
        }
        
        public bool IsActive()
        {
            try
            {
                this.managerServiceController.Refresh();
                ServiceControllerStatus status = this.managerServiceController.Status;
                // StartPending counts as active, so a service that is still starting is stopped by
                // Restart as well.
                bool isServiceActive = status == ServiceControllerStatus.Running || status == ServiceControllerStatus.StartPending;

                this.NotifyUser(CommonStrings.ManagerServiceActiveMessage.FormatString(isServiceActive.ToString()));
                return isServiceActive;
            }
            catch (InvalidOperationException ex)
            {
                throw new CommandLineInstallerException(CommonStrings.ManagerServiceOperationFailed, ex);
            }
        }

        public void Restart(RestartOption operation)
        {
            try
            {
                if (operation == RestartOption.Stop || operation == RestartOption.Restart)
                {
                    if (this.IsActive())
                    {
                        // Stop fails while the service is in a pending state, so wait up to ten
                        // minutes for it to settle first.
                        DateTime stopTimeout = DateTime.Now.AddSeconds(StartStopWaitTimeout);

                        while (DateTime.Now < stopTimeout)
                        {
                            this.managerServiceController.Refresh();
                            var currentState = this.managerServiceController.Status;
                            if (currentState == ServiceControllerStatus.StartPending ||
                                currentState == ServiceControllerStatus.StopPending ||
                                currentState == ServiceControllerStatus.PausePending)
                            {
                                Thread.Sleep(1000);
                            }
                            else
                            {
                                break;
                            }
                        }

                        NotifyUser(CommonStrings.StoppingManagerService);
                        this.managerServiceController.Stop();
                        this.managerServiceController.WaitForStatus(ServiceControllerStatus.Stopped, new TimeSpan(0, 0, StartStopWaitTimeout));
                        // WaitForStatus throws on timeout, so this check only guards the case
                        // where it returns with another status.
                        if (this.managerServiceController.Status != ServiceControllerStatus.Stopped)
                        {
                            throw new CommandLineInstallerException(CommonStrings.ManagerServiceOperationTimeout.FormatString(ServiceControllerStatus.Stopped.ToString(), StartStopWaitTimeout));
                        }
                    }
                    else if (operation == RestartOption.Stop)
                    {
                        // Service not started
                        return;
                    }
                }

                if (operation == RestartOption.Start || operation == RestartOption.Restart)
                {
                    NotifyUser(CommonStrings.StartingManagerService);
                    this.managerServiceController.Start();
                    this.managerServiceController.WaitForStatus(ServiceControllerStatus.Running, new TimeSpan(0, 0, StartStopWaitTimeout));
                    if (this.managerServiceController.Status != ServiceControllerStatus.Running)
                    {
                        throw new CommandLineInstallerException(CommonStrings.ManagerServiceOperationTimeout.FormatString(ServiceControllerStatus.Running.ToString(), StartStopWaitTimeout));
                    }
                }
            }
            catch (InvalidOperationException ex)
            {
                throw new CommandLineInstallerException(CommonStrings.ManagerServiceOperationFailed, ex);
            }
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
            // Set only after Dispose(true), so a second Dispose call releases nothing again.
            this.disposed = true;
        }

        /// <summary>
        /// Attempts to restart the Manager Service within the given interval.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public void EnsureManagerServiceIsStarted(TimeSpan timeout)
        {
            int restartAttemptsCounter = 0;
            var watch = Stopwatch.StartNew();

            // Elapsed is checked only between 30-second sleeps, so the total wait can exceed the
            // timeout by up to one sleep.
            while (watch.Elapsed < timeout)
            {
                this.managerServiceController.Refresh();

                // Check if started
                if (this.managerServiceController.Status == ServiceControllerStatus.Running)
                {
                    return;
                }

                // Ignore and attempt to start, only if not already attempted to start in the previous iteration
                if (this.managerServiceController.Status != ServiceControllerStatus.StartPending &&
                    this.managerServiceController.Status != ServiceControllerStatus.ContinuePending)
                {
                    try
                    {
                        restartAttemptsCounter++;

                        // Stop attempting to restart if we reached out max attempts.
                        if (restartAttemptsCounter >= ManagerServiceMaxRestartAttempts)
                        {
                            // Leaving the loop early also ends in the TimeoutException below, with
                            // the same message as a real timeout.
                            break;
                        }

                        this.managerServiceController.Start();
                    }
                    catch (Exception ex)
                    {
                        // this can fail due to DTC transaction rollback performed by the Manager Service
                        // Keep trying until server or the service becomes available
                        string message = CommonStrings.ErrorStartingManagerService.FormatString(ex.Message);
                        NotifyUser(message);
                    }
                }

                Thread.Sleep(this.ServiceCheckTimeout);
            }

            throw new System.TimeoutException(CommonStrings.ManagerServiceFailedToStart.FormatString(timeout));
        }

        /// <summary>
        /// Releases unmanaged and - optionally - managed resources
        /// </summary>
        /// <param name="disposing">true to release both managed and unmanaged resources; false to release only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (this.disposed)
            {
                return;
            }

            if (disposing && this.managerServiceController != null)
            {
                this.managerServiceController.Dispose();
            }
        }

        /// <summary>
        /// Retrieves the value from config
        /// </summary>
        private static string GetManagerServiceAddressFromConfig(string configFilePath)
        {
            try
            {
                XDocument doc = XDocument.Load(configFilePath);
                // The first client endpoint whose contract is Provision is used; a missing address
                // attribute throws NullReferenceException, which is not wrapped.
                var endpoint = ((IEnumerable)doc.XPathEvaluate("configuration/system.serviceModel/client/endpoint[@contract='Provision']")).Cast<XElement>().FirstOrDefault();

                if (endpoint == null)
                {
                    throw new CommandLineInstallerException(CommonStrings.FailedToLocateManagerServiceEndpoint);
                }

                return endpoint.Attribute("address").Value;
            }
            catch (XPathException ex)
            {
                throw new CommandLineInstallerException(CommonStrings.FailedToParseConfigurationFile.FormatString(ex.Message), ex);
            }
            catch (XmlException ex)
            {
                throw new CommandLineInstallerException(CommonStrings.FailedToParseConfigurationFile.FormatString(ex.Message), ex);
            }
        }

        private void NotifyUser(string message)
        {
            // The handler is optional here, unlike the Call extension used elsewhere.
            if (notifyUserEvent != null)
            {
                notifyUserEvent.Invoke(message);
            }
        }
    }
}
