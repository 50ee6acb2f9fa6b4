/*
 * Upgrades the installed DEM components on this machine to the management agent's version. Upgrade
 * validates the parameters and finds the installed DEMs older than the agent. It reports service
 * names that are too long, downloads one installer, requires that installer's file version to
 * equal the agent version, stops third-party components and then calls UpgradeDems. UpgradeDems
 * backs up every configuration file, then either removes and reinstalls each DEM or upgrades it in
 * place. It then migrates each configuration file to the new version and restarts the services.
 * The private helpers build the value dictionaries that RunCommandLineInstaller receives for the
 * Worker and Orchestrator roles.
 */
namespace EvteTo.RaldaVik.Upgrade.Common
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.IO;
    using EvteTo.RaldaVik.ComponentHelper;
    using EvteTo.RaldaVik.Installation.Common;
    using EvteTo.RaldaVik.Utilities;

    /// <summary>
    /// A class containing all the logic that is required to upgrade DEMs.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Need to access many classes.")]
    public static class DemUpgrade
    {
        /// <summary>
        /// Performs the DEM upgrade.
        /// </summary>
        /// <param name="parameters">The parameters.</param>
        /// <param name="notifyUserEvent">The notify user event.</param>
        /// <param name="notifyDebuggerEvent">The notify debugger event.</param>
        /// <param name="notifyInstallErrorEvent">The notify install error event.</param>
        /// <param name="notifyInstallationFailedEvent">The notify installation failed event.</param>
        public static void Upgrade(
            DemUpgradeParameters parameters,
            NotifyUserEventHandler notifyUserEvent,
            NotifyDebuggerEventHandler notifyDebuggerEvent,
            NotifyInstallErrorEventHandler notifyInstallErrorEvent,
            NotifyInstallationFailedEventHandler notifyInstallationFailedEvent)
        {
            // The validation-mode message is sent before Validate runs, so the user sees it ahead
            // of any output or exception from validation.
            if (parameters.ValidationMode)
            {
                notifyUserEvent.Call(Strings.ValidationModeMessage);
            }

            parameters.Validate();

            // In validation mode the method stops right after Validate, so nothing is downloaded,
            // stopped or installed.
            if (parameters.ValidationMode)
            {
                return;
            }

            // Only DEMs older than the management agent are returned, so an empty list means every
            // installed DEM is already current or none is installed.
            var dems = GetDemListForUpgrade();

            if (dems.Count == 0)
            {
                if (notifyUserEvent != null)
                {
                    notifyUserEvent(CommonStrings.NoDemsForUpgrade);
                }

                return;
            }

            // One formatted message is appended for each DEM whose service name is over the limit.
            // The error event is raised once with all of them, and the upgrade then carries on
            // rather than returning. If notifyInstallErrorEvent is null, nothing is reported.
            var invalidServiceNames = string.Empty;
            foreach (var dem in dems)
            {
                if (dem.ServiceName.Length > CommandConstants.WindowsServiceNameMaxLength)
                {
                    invalidServiceNames += CommonStrings.WindowsServiceNameTooLongMessage.FormatString(dem.ServiceName, CommandConstants.WindowsServiceNameMaxLength);
                }
            }

            if (!string.IsNullOrEmpty(invalidServiceNames) && notifyInstallErrorEvent != null)
            {
                notifyInstallErrorEvent(CommonStrings.DemServiceNameTooLongMessage.FormatString(invalidServiceNames, Environment.NewLine, CommandConstants.WindowsServiceNameMaxLength));
            }

            // The installer is downloaded once, and its path is shared by every DEM below; its
            // folder becomes the installers' working directory.
            var installerDownloadFile = InstallationHelper.DownloadInstaller(parameters, CommandConstants.DemsSetupFileName);

            var installerFileVersion = CommonUtilityHelper.GetFileVersion(installerDownloadFile);
            if (UpgradeHelper.ManagementAgentVersion != installerFileVersion)
            {
                if (notifyInstallErrorEvent != null)
                {
                    notifyInstallErrorEvent(CommonStrings.DemVersionNotMatchManagementAgentVersion.FormatString(installerFileVersion, UpgradeHelper.ManagementAgentVersion));
                }

                return;
            }

            // Wraps the possibly null notifyUserEvent, so the state manager can send messages
            // without checking for null itself.
            Action<string> stopMessageCallback = message =>
            {
                if (notifyUserEvent != null)
                {
                    notifyUserEvent(message);
                }
            };

            // The using block disposes the state manager whether UpgradeDems returns normally or
            // throws.
            using (var stateManager = new ComponentStateManager(stopMessageCallback))
            {
                // Third-party components are stopped before any DEM service is stopped or
                // reinstalled.
                stateManager.StopThirdPartyComponents();
                UpgradeDems(dems, installerDownloadFile, parameters, notifyUserEvent, notifyDebuggerEvent, notifyInstallationFailedEvent);
            }
        }

        /// <summary>
        /// Upgrades the DEMs.
        /// </summary>
        /// <param name="dems">The DEMs to upgrade.</param>
        /// <param name="installerDownloadFile">The installer download file.</param>
        /// <param name="parameters">The parameters.</param>
        /// <param name="notifyUserEvent">The notify user event.</param>
        /// <param name="notifyDebuggerEvent">The notify debugger event.</param>
        /// <param name="notifyInstallationFailedEvent">The notify installation failed event.</param>
        public static void UpgradeDems(
            IEnumerable<DemInstallSettings> dems,
            string installerDownloadFile,
            DemUpgradeParameters parameters,
            NotifyUserEventHandler notifyUserEvent,
            NotifyDebuggerEventHandler notifyDebuggerEvent,
            NotifyInstallationFailedEventHandler notifyInstallationFailedEvent)
        {
            // error is reused as the out value of every CreateFileBackup call, and only the latest
            // failure's text reaches the exception.
            var error = string.Empty;
            foreach (var dem in dems)
            {
                // Every configuration file is backed up under the DEM's current version before any
                // installer runs. A failure on any DEM therefore throws before a single DEM has
                // been removed or upgraded.
                if (!FileOperationsHelper.CreateFileBackup(dem.ConfigurationFile, dem.Version.ToString(), emptyBackupOnError: true, error: out error))
                {
                    throw new UpgradeFailedException(CommonStrings.ErrorCreateBackupFile.FormatString(dem.ConfigurationFile, error), UpgradeErrorCode.General);
                }
            }

            // With optional parameters, every DEM is removed first, and each is then installed
            // afresh using the service and web credentials from parameters. All removals finish
            // before the first install starts, and an exception in either loop leaves the
            // remaining DEMs untouched.
            if (parameters.OptionalParametersProvided)
            {
                foreach (var dem in dems)
                {
                    UninstalDem(dem, installerDownloadFile, notifyUserEvent, notifyDebuggerEvent, notifyInstallationFailedEvent);
                }

                foreach (var dem in dems)
                {
                    InstallDem(dem, installerDownloadFile, parameters, notifyUserEvent, notifyDebuggerEvent, notifyInstallationFailedEvent);
                }
            }
            else
            {
                // Without optional parameters, each DEM is upgraded in place and keeps its current
                // service account. A thrown failure stops the loop, so later DEMs stay on their
                // old version.
                foreach (var dem in dems)
                {
                    UpgradeDem(dem, installerDownloadFile, notifyUserEvent, notifyDebuggerEvent, notifyInstallationFailedEvent);
                }
            }

            // newVersion is the agent version that Upgrade already required the installer's file
            // version to match.
            var newVersion = UpgradeHelper.ManagementAgentVersion;
            foreach (var dem in dems)
            {
                // A second backup is taken after the installers have run, this time tagged with
                // the new version.
                if (!FileOperationsHelper.CreateFileBackup(dem.ConfigurationFile, newVersion.ToString(), emptyBackupOnError: true, error: out error))
                {
                    throw new UpgradeFailedException(CommonStrings.ErrorCreateBackupFile.FormatString(dem.ConfigurationFile, error), UpgradeErrorCode.General);
                }

                var currentBackupFile = string.Format(
                    CultureInfo.InvariantCulture,
                    "{0}.bak-{1}",
                    dem.ConfigurationFile,
                    dem.Version);
                var newBackupFile = string.Format(
                    CultureInfo.InvariantCulture,
                    "{0}.bak-{1}",
                    dem.ConfigurationFile,
                    newVersion);

                var versionFormatTemplate = "Version={0}.{1}.0.0";
                var oldDemPackageVersion = string.Format(CultureInfo.InvariantCulture, versionFormatTemplate, dem.Version.Major, dem.Version.Minor);
                var newDemPackageVersion = string.Format(CultureInfo.InvariantCulture, versionFormatTemplate, newVersion.Major, newVersion.Minor);

                // Any exception from the configuration upgrade is rethrown as
                // UpgradeFailedException carrying the file name and the original message, and the
                // remaining DEMs are skipped.
                try
                {
                    ConfigFileUpgrader.UpgradeDemConfigFileToLatest(
                        currentBackupFile,
                        newBackupFile,
                        dem.ConfigurationFile,
                        oldDemPackageVersion,
                        newDemPackageVersion);
                }
                catch (Exception e)
                {
                    throw new UpgradeFailedException(CommonStrings.ErrorUpgradingBackupFile.FormatString(dem.ConfigurationFile, e.Message), UpgradeErrorCode.General);
                }
            }

            // Restart progress goes to both the user and the debugger channels.
            Action<string> restartInfoCallback = message =>
            {
                notifyUserEvent.Call(message);
                notifyDebuggerEvent.Call(message);
            };

            // Services are restarted only after every configuration file has been migrated, so no
            // DEM restarts while a later DEM's migration could still throw.
            foreach (var dem in dems)
            {
                ServiceHelper.RestartWindowsService(dem.ServiceName, true, restartInfoCallback);
            }
        }

        /// <summary>
        /// Stops the named service together with its dependent services, and forwards each progress
        /// message to both the user and the debugger handlers.
        /// </summary>
        private static void StopService(string serviceName, NotifyUserEventHandler notifyUserEvent, NotifyDebuggerEventHandler notifyDebuggerEvent)
        {
            Action<string> stopInfoCallback = message =>
            {
                notifyUserEvent.Call(message);
                notifyDebuggerEvent.Call(message);
            };

            ServiceHelper.StopWindowsService(serviceName, stopDependentServices: true, stopMessageCallBack: stopInfoCallback);
        }

        /// <summary>
        /// Gets the list of installed DEMs to be upgraded.
        /// </summary>
        /// <returns>The list of DEMs to be upgraded.</returns>
        private static List<DemInstallSettings> GetDemListForUpgrade()
        {
            // A component is kept only if it is a DemInstallSettings with a non-null Role and
            // ProductGuid and a version strictly below the agent's. For example, with the agent at
            // 7.0, a DEM at 6.2 is kept, while one at 7.0 or 7.1 is skipped.
            var dems = new List<DemInstallSettings>();
            var ma = UpgradeHelper.ManagementAgentVersion;
            foreach (InstallBasicServerSettings server in InstalledComponentsHelper.InstalledComponentList())
            {
                DemInstallSettings dem = server as DemInstallSettings;
                if (dem != null && dem.Role != null && dem.ProductGuid != null && dem.Version.CompareTo(ma) < 0)
                {
                    dems.Add(dem);
                }
            }

            return dems;
        }

        /// <summary>
        /// Builds the values for a removal run: the product GUID, the display name, a cleaned copy
        /// of the name, the install-log folder and the log file name. The Dictionary extension
        /// turns the anonymous object into the dictionary given to RunCommandLineInstaller.
        /// </summary>
        private static Dictionary<string, object> UninstallDemTextDictionary(
            string guid,
            string name,
            string logFileName)
        {
            return new
            {
                RegKey = guid,
                DisplayName = name,
                PropertyValue = name.CleanFileName(),
                LogDirectory = Embed.GetInstallLogsFullPath(),
                LogFileName = logFileName
            }.Dictionary();
        }

        /// <summary>
        /// Fills the full-install overload from the DEM's recorded settings, while the service and
        /// repository credentials come from the caller. InstallDem passes them from parameters.
        /// </summary>
        private static Dictionary<string, object> InstallDemTextDictionary(
            DemInstallSettings dem,
            string userName,
            string password,
            string logFileName,
            string repositoryUsername,
            string repositoryPassword)
        {
            return InstallDemTextDictionary(
                dem.ComponentInfo.Name,
                dem.Description,
                dem.InstanceName,
                dem.ComponentInfo.InstallDirectory,
                dem.RepositoryServiceHost,
                dem.ManagerServiceHost,
                userName,
                password,
                logFileName,
                dem.Role,
                repositoryUsername,
                repositoryPassword);
        }

        /// <summary>
        /// Builds the full set of values for a fresh install. DemDisplayName keeps the raw name,
        /// while DemTempName holds the name after CleanFileName.
        /// </summary>
        private static Dictionary<string, object> InstallDemTextDictionary(
            string demName,
            string description,
            string instanceName,
            string installFolder,
            string repositoryHostAddress,
            string managerServiceMachineName,
            string userName,
            string password,
            string logFileName,
            string demRole,
            string repositoryUsername,
            string repositoryPassword)
        {
            return new
            {
                InstallFolder = installFolder,
                RepositoryHostAddress = repositoryHostAddress,
                RepositoryUserName = repositoryUsername,
                RepositoryPassword = repositoryPassword,
                ServiceUserAccount = userName,
                ServiceUserPassword = password,
                DemDisplayName = demName,
                DemTempName = demName.CleanFileName(),
                Description = description,
                DemRole = demRole,
                InstanceName = instanceName,
                ManagerServiceAddress = managerServiceMachineName,
                LogDirectory = Embed.GetInstallLogsFullPath(),
                LogFileName = logFileName
            }.Dictionary();
        }

        /// <summary>
        /// Builds the values for an in-place upgrade from the DEM's recorded hosts and product GUID
        /// plus the existing service account name. No password is included.
        /// </summary>
        private static Dictionary<string, object> InstallDemTextDictionary(DemInstallSettings dem, string userName, string logFileName)
        {
            return InstallDemTextDictionary(dem.RepositoryServiceHost, dem.ManagerServiceHost, userName, logFileName, dem.ProductGuid);
        }

        /// <summary>
        /// Holds fewer values than the install dictionary: the installed product is identified by
        /// its GUID under RegKey, and no install folder, role or credentials are passed.
        /// </summary>
        private static Dictionary<string, object> InstallDemTextDictionary(
            string repositoryHostAddress,
            string managerServiceMachineName,
            string userName,
            string logFileName,
            string productGuid)
        {
            return new
            {
                RepositoryHostAddress = repositoryHostAddress,
                ServiceUserAccount = userName,
                ManagerServiceAddress = managerServiceMachineName,
                LogDirectory = Embed.GetInstallLogsFullPath(),
                LogFileName = logFileName,
                RegKey = productGuid
            }.Dictionary();
        }

        /// <summary>
        /// Reinstalls one DEM with the Setup template that matches its role: "Worker" uses the Dem
        /// files and an Install-DEM log, and "Orchestrator" uses the Deo files and an Install-DEO
        /// log. The role check is exact and case-sensitive.
        /// </summary>
        private static void InstallDem(DemInstallSettings dem, string installerDownloadFile, DemUpgradeParameters parameters, NotifyUserEventHandler notifyUserEvent, NotifyDebuggerEventHandler notifyDebuggerEvent, NotifyInstallationFailedEventHandler notifyInstallationFailedEvent)
        {
            var workingDirectory = Path.GetDirectoryName(installerDownloadFile);
            var result = false;
            if (dem.Role.Equals("Worker"))
            {
                var workerDirectory = dem.ComponentInfo.InstallDirectory;
                // The log file name is built twice from the same format. It is combined with the
                // logs folder for the path, and passed on its own as LogFileName. For example, a
                // DEM named W1 gives Install-DEM-W1.log.
                var demInstallLogFile = Path.Combine(
                    Embed.GetInstallLogsFullPath(),
                    string.Format(CultureInfo.CurrentCulture, "Install-DEM-{0}.log", dem.ComponentInfo.Name));
                var setupName = "vCAC-Dem-Setup";
                var templateName = "vCAC-Dem-Setup.Template.txt";
                var commentFile = "vCAC-Dem-Setup.Comment.txt";
                var errorMessage = CommonStrings.ErrorInstallingDem.FormatString(dem.ComponentInfo.Name);
                result = InstallationHelper.RunCommandLineInstaller(
                    workerDirectory,
                    workingDirectory,
                    demInstallLogFile,
                    null,
                    setupName,
                    templateName,
                    commentFile,
                    errorMessage,
                    InstallDemTextDictionary(dem, parameters.ServiceUser, parameters.ServiceUserPassword, string.Format(CultureInfo.CurrentCulture, "Install-DEM-{0}.log", dem.ComponentInfo.Name), parameters.WebUserName, parameters.WebUserPassword),
                    notifyUserEvent,
                    notifyDebuggerEvent,
                    notifyInstallationFailedEvent);
            }
            else if (dem.Role.Equals("Orchestrator"))
            {
                var workerDirectory = dem.ComponentInfo.InstallDirectory;
                var demInstallLogFile = Path.Combine(
                    Embed.GetInstallLogsFullPath(),
                    string.Format(CultureInfo.CurrentCulture, "Install-DEO-{0}.log", dem.ComponentInfo.Name));
                var setupName = "vCAC-Deo-Setup";
                var templateName = "vCAC-Deo-Setup.Template.txt";
                var commentFile = "vCAC-Deo-Setup.Comment.txt";
                var errorMessage = CommonStrings.ErrorInstallingDeo.FormatString(dem.ComponentInfo.Name);
                result = InstallationHelper.RunCommandLineInstaller(
                    workerDirectory,
                    workingDirectory,
                    demInstallLogFile,
                    null,
                    setupName,
                    templateName,
                    commentFile,
                    errorMessage,
                    InstallDemTextDictionary(dem, parameters.ServiceUser, parameters.ServiceUserPassword, string.Format(CultureInfo.CurrentCulture, "Install-DEO-{0}.log", dem.ComponentInfo.Name), parameters.WebUserName, parameters.WebUserPassword),
                    notifyUserEvent,
                    notifyDebuggerEvent,
                    notifyInstallationFailedEvent);
            }

            // result stays false for a role that is neither Worker nor Orchestrator, so such a DEM
            // also throws here. The message uses the DEM text for both roles.
            if (!result)
            {
                throw new UpgradeFailedException(CommonStrings.ErrorInstallingDem.FormatString(dem.ComponentInfo.Name), UpgradeErrorCode.General);
            }
        }

        /// <summary>
        /// Upgrades one DEM in place. It stops the service, reads the account the service currently
        /// runs under, and then runs the Upgrade template with that account, so the reinstalled
        /// service keeps the same user.
        /// </summary>
        private static void UpgradeDem(DemInstallSettings dem, string installerDownloadFile, NotifyUserEventHandler notifyUserEvent, NotifyDebuggerEventHandler notifyDebuggerEvent, NotifyInstallationFailedEventHandler notifyInstallationFailedEvent)
        {
            StopService(dem.ServiceName, notifyUserEvent, notifyDebuggerEvent);

            // The service lookup key is formed from the DEM's role and component name through
            // DemServiceNameTemplate.
            var serviceInfoPrefix = CommandConstants.DemServiceNameTemplate.FormatString(dem.Role, dem.ComponentInfo.Name);
            var serviceUserName = WindowsServiceHelper.GetServiceUserName(serviceInfoPrefix);

            var workingDirectory = Path.GetDirectoryName(installerDownloadFile);
            var workerDirectory = dem.ComponentInfo.InstallDirectory;
            var demInstallLogFile = Path.Combine(
                Embed.GetInstallLogsFullPath(),
                string.Format(CultureInfo.CurrentCulture, "Install-DEM-{0}.log", dem.ComponentInfo.Name));
            var setupName = "vCAC-Dem-Upgrade";
            var templateName = "vCAC-Dem-Upgrade.Template.txt";
            var commentFile = "vCAC-Dem-Upgrade.Comment.txt";
            var errorMessage = CommonStrings.ErrorInstallingDem.FormatString(dem.ComponentInfo.Name);
            var result = InstallationHelper.RunCommandLineInstaller(
                workerDirectory,
                workingDirectory,
                demInstallLogFile,
                null,
                setupName,
                templateName,
                commentFile,
                errorMessage,
                InstallDemTextDictionary(dem, serviceUserName, string.Format(CultureInfo.CurrentCulture, "Install-DEM-{0}.log", dem.ComponentInfo.Name)),
                notifyUserEvent,
                notifyDebuggerEvent,
                notifyInstallationFailedEvent);

            // A false result from the installer is turned into UpgradeFailedException, which also
            // stops UpgradeDems from upgrading any later DEM.
            if (!result)
            {
                throw new UpgradeFailedException(CommonStrings.ErrorInstallingDem.FormatString(dem.ComponentInfo.Name), UpgradeErrorCode.General);
            }
        }

        /// <summary>
        /// Removes one DEM with the Remove template for its role. The service is stopped first
        /// whatever the role, so a DEM with an unrecognized role is stopped and then fails at the
        /// result check.
        /// </summary>
        private static void UninstalDem(DemInstallSettings dem, string installerDownloadFile, NotifyUserEventHandler notifyUserEvent, NotifyDebuggerEventHandler notifyDebuggerEvent, NotifyInstallationFailedEventHandler notifyInstallationFailedEvent)
        {
            var result = false;
            StopService(dem.ServiceName, notifyUserEvent, notifyDebuggerEvent);
            if (dem.Role.Equals("Worker"))
            {
                // Removal passes an empty install folder; the product is identified only by its
                // GUID in the uninstall dictionary.
                var workerDirectory = string.Empty;
                var workingDirectory = Path.GetDirectoryName(installerDownloadFile);
                var demUninstallLogFile = Path.Combine(
                    Embed.GetInstallLogsFullPath(),
                    string.Format(CultureInfo.CurrentCulture, "Uninstall-DEM-{0}.log", dem.ComponentInfo.Name));
                var setupName = "vCAC-Dem-Remove";
                var templateName = "vCAC-Dem-Remove.Template.txt";
                var commentFile = "vCAC-Dem-Remove.Comment.txt";
                var errorMessage = CommonStrings.ErrorUninstallingDem.FormatString(dem.ComponentInfo.Name);
                result = InstallationHelper.RunCommandLineInstaller(
                    workerDirectory,
                    workingDirectory,
                    demUninstallLogFile,
                    null,
                    setupName,
                    templateName,
                    commentFile,
                    errorMessage,
                    UninstallDemTextDictionary(dem.ProductGuid, dem.ComponentInfo.Name, string.Format(CultureInfo.CurrentCulture, "Uninstall-DEM-{0}.log", dem.ComponentInfo.Name)),
                    notifyUserEvent,
                    notifyDebuggerEvent,
                    notifyInstallationFailedEvent);
            }
            else if (dem.Role.Equals("Orchestrator"))
            {
                var workerDirectory = string.Empty;
                var workingDirectory = Path.GetDirectoryName(installerDownloadFile);
                var demUninstallLogFile = Path.Combine(
                    Embed.GetInstallLogsFullPath(),
                    string.Format(CultureInfo.CurrentCulture, "Uninstall-DEO-{0}.log", dem.ComponentInfo.Name));
                var setupName = "vCAC-Deo-Remove";
                var templateName = "vCAC-Deo-Remove.Template.txt";
                var commentFile = "vCAC-Deo-Remove.Comment.txt";
                var errorMessage = CommonStrings.ErrorUninstallingDeo.FormatString(dem.ComponentInfo.Name);
                result = InstallationHelper.RunCommandLineInstaller(
                    workerDirectory,
                    workingDirectory,
                    demUninstallLogFile,
                    null,
                    setupName,
                    templateName,
                    commentFile,
                    errorMessage,
                    UninstallDemTextDictionary(dem.ProductGuid, dem.ComponentInfo.Name, string.Format(CultureInfo.CurrentCulture, "Uninstall-DEO-{0}.log", dem.ComponentInfo.Name)),
                    notifyUserEvent,
                    notifyDebuggerEvent,
                    notifyInstallationFailedEvent);
            }

            // The exception uses the DEM removal message for both roles and for an unrecognized
            // role.
            if (!result)
            {
                throw new UpgradeFailedException(CommonStrings.ErrorUninstallingDem.FormatString(dem.ComponentInfo.Name), UpgradeErrorCode.General);
            }
        }
    }
}
