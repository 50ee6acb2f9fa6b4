/*
 * Upgrades an installed WAPI component when its recorded version is older than the installed
 * Management Agent version. Upgrade picks the candidate, stops third-party components through a
 * ComponentStateManager, then runs UpgradeWapi inside that scope. UpgradeWapi downloads the setup,
 * backs up both configuration files and runs the command-line installer. It then copies the
 * rolling log file path and repository address from the backed-up configuration into the newly
 * installed one, and writes configured status, website name and HTTPS port under the component's
 * registry key.
 */
namespace EvteTo.RaldaVik.Upgrade.Common
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using Microsoft.Practices.EnterpriseLibrary.Logging.Configuration;
    using Microsoft.Win32;
    using EvteTo.RaldaVik.ComponentHelper;
    using EvteTo.RaldaVik.Installation.Common;
    using EvteTo.RaldaVik.Utilities;

    /// <summary>
    /// WAPI upgrade class
    /// </summary>
    public static class WapiUpgrade
    {
        /// <summary>
        /// XPath of the appSettings entry whose value attribute receives the repository address
        /// read from the backup.
        /// </summary>
        private const string RepositoryConfigPath = "/configuration/appSettings/add[@key='repositoryAddress']";

        /// <summary>
        /// Upgrades the specified WapiUpgrade parameters
        /// </summary>
        /// <param name="parameters">Install parameters.</param>
        /// <param name="notifyUserEvent">The notify user event.</param>
        /// <param name="notifyDebuggerEvent">The notify debugger event.</param>
        /// <param name="notifyInstallationFailedEvent">The notify installation failed event.</param>
        public static void Upgrade(InstallParameters parameters, NotifyUserEventHandler notifyUserEvent, NotifyDebuggerEventHandler notifyDebuggerEvent, NotifyInstallationFailedEventHandler notifyInstallationFailedEvent)
        {
            // Prepare the parameters for upgrade overriding all wapi.
            WapiInstallSettings wapiSettings = GetWapiForUpgrade();
            // Null means there is no WAPI entry, it has no product GUID, or it is not older than
            // the agent; in that case nothing is stopped or changed.
            if (wapiSettings == null)
            {
                return;
            }

            // Wraps the optional user callback so the state manager can report progress even when
            // no handler was supplied.
            Action<string> notify = message =>
            {
                if (notifyUserEvent != null)
                {
                    notifyUserEvent(message);
                }
            };

            // Third-party components are stopped before the installer runs, and the state manager
            // is disposed whether UpgradeWapi returns or throws.
            using (ComponentStateManager stateManager = new ComponentStateManager(notify))
            {
                stateManager.StopThirdPartyComponents();
                UpgradeWapi(wapiSettings, parameters, notifyUserEvent, notifyDebuggerEvent, notifyInstallationFailedEvent);
            }
        }

        private static void UpgradeWapi(
            WapiInstallSettings wapiSettings,
            InstallParameters parameters,
            NotifyUserEventHandler notifyUserEvent,
            NotifyDebuggerEventHandler notifyDebuggerEvent,
            NotifyInstallationFailedEventHandler notifyInstallationFailedEvent)
        {
            // download Wapi MSI
            string certInstallerFile = InstallationHelper.DownloadInstaller(parameters, CommandConstants.WapiSetupFileName, null, null);

            string backupFilePath = string.Empty;
            if (!FileOperationsHelper.CreateFileBackup(wapiSettings.ConfigurationFile, wapiSettings.Version.ToString(), true, out backupFilePath))
            {
                throw new UpgradeFailedException(ExtensionMethods.FormatString(CommonStrings.ErrorCreateBackupFile, wapiSettings.ConfigurationFile, backupFilePath), UpgradeErrorCode.General);
            }

            // Either backup failing aborts with error code General before the installer is run, so
            // no component files are changed.
            if (!FileOperationsHelper.CreateFileBackup(wapiSettings.ConfigToolConfigurationFile, wapiSettings.Version.ToString(), true, out backupFilePath))
            {
                throw new UpgradeFailedException(ExtensionMethods.FormatString(CommonStrings.ErrorCreateBackupFile, wapiSettings.ConfigToolConfigurationFile, backupFilePath), UpgradeErrorCode.General);
            }

            // Runs every feature ("All") from the downloaded installer's folder. The log folder
            // and log file name are passed both as the log path and as placeholder values for the
            // template.
            bool success = InstallationHelper.RunCommandLineInstaller(
                wapiSettings.InstallDirectory,
                Path.GetDirectoryName(certInstallerFile),
                Path.Combine(Embed.GetInstallLogsFullPath(null), "Wapi-Setup.log"),
                "All",
                "Wapi Custom Setup",
                "vCAC-WAPI-Custom-Setup.Template.txt",
                "vCAC-WAPI-Custom-Setup.Comment.txt",
                CommonStrings.ErrorInstallingWapi,
                SyntaxHelper.Dictionary(new { RALDAVIK_INSTALL_LOG_DIR = Embed.GetInstallLogsFullPath(null), RALDAVIK_INSTALL_LOG_FILE = "Wapi-Setup.log" }),
                notifyUserEvent,
                notifyDebuggerEvent,
                notifyInstallationFailedEvent);

            // A false result stops the upgrade before any configuration or registry value is
            // touched.
            if (!success)
            {
                throw new UpgradeFailedException(CommonStrings.ErrorUpgradingWapi, UpgradeErrorCode.General);
            }

            // Despite its name, this is the pre-upgrade backup, so the values read from it carry
            // old settings into the file the installer wrote.
            Configuration newConfig = ConfigurationFileSettingsHelper.GetConfigurationFromFile(
                string.Format(CultureInfo.InvariantCulture, "{0}.bak-{1}", wapiSettings.ConfigurationFile, wapiSettings.Version.ToString()));
            // Empty when there is no configuration, no listener with that name, or no FileName
            // property; the installer's log settings are then kept.
            string logFilePath = GetLogFilePathFromConfigFile<RollingFlatFileTraceListenerData>(newConfig, wapiSettings.LogFileListenerName);
            if (!string.IsNullOrEmpty(logFilePath))
            {
                ConfigurationFileSettingsHelper.UpdateLogFileConfiguration(wapiSettings.ConfigurationFile, logFilePath);
            }

            ConfigurationFileSettingsHelper.UpdateModulesConfiguration(wapiSettings.ConfigurationFile);

            // The repository address comes from the backup, so the new configuration points at the
            // same repository as before.
            Uri newV2RepositoryAddress = ConfigurationFileSettingsHelper.GetRepositoryAddressFromConfigFile(newConfig);
            ConfigurationFileSettingsHelper.UpdateNodeAttributeValue(wapiSettings.ConfigurationFile, RepositoryConfigPath, "value", newV2RepositoryAddress.OriginalString);

            // Registry values are written last, after the configuration is updated;
            // ConfiguredStatus is a DWord 1 and the port is stored as a string.
            InstallationHelper.ChangeRegistryValue(RegistryHive.LocalMachine, wapiSettings.RegistryKey, "ConfiguredStatus", 1, RegistryValueKind.DWord);
            InstallationHelper.ChangeRegistryValue(RegistryHive.LocalMachine, wapiSettings.RegistryKey, "WebsiteName", wapiSettings.WebsiteName, RegistryValueKind.String);
            InstallationHelper.ChangeRegistryValue(RegistryHive.LocalMachine, wapiSettings.RegistryKey, "HttpsPort", wapiSettings.Port, RegistryValueKind.String);
        }

        private static WapiInstallSettings GetWapiForUpgrade()
        {
            WapiInstallSettings wapiForUpgrade = null;

            // Get the version of the installed Management Agent
            Version currentMAVersion = UpgradeHelper.ManagementAgentVersion;

            // Only the first WAPI entry in the installed component list is considered.
            WapiInstallSettings existingWapiInstallInfo = InstalledComponentsHelper.InstalledComponentList().OfType<WapiInstallSettings>().FirstOrDefault();

            if (existingWapiInstallInfo != null && existingWapiInstallInfo.ProductGuid != null && existingWapiInstallInfo.Version.CompareTo(currentMAVersion) < 0)
            {
                wapiForUpgrade = existingWapiInstallInfo;
            }

            return wapiForUpgrade;
        }

        /// <summary>
        /// Gets the log file path from config file.
        /// </summary>
        /// <typeparam name="T">Type</typeparam>
        /// <param name="config">The config.</param>
        /// <param name="logListenerName">The log listener name.</param>
        /// <returns> Log file path</returns>
        private static string GetLogFilePathFromConfigFile<T>(Configuration config, string logListenerName)
        {
            string logFile = null;

            if (config != null)
            {
                // Uses the first LoggingSettings section in the configuration.
                TraceListenerDataCollection listenerDataCollection = config.Sections.OfType<LoggingSettings>().FirstOrDefault().TraceListeners;
                TraceListenerData logListener = listenerDataCollection.Get(logListenerName);

                if (logListener != null)
                {
                    // The file name is read through reflection, so any listener type that exposes
                    // a FileName property yields a path; other listener types yield null.
                    PropertyInfo logInfo = logListener.GetType().GetProperty("FileName");
                    if (logInfo != null)
                    {
                        logFile = logInfo.GetGetMethod().Invoke(logListener, null) as string;
                    }
                }
            }

            return logFile;
        }
    }
}
