/*
 * Upgrades the server components installed on this machine: the admin website, the model manager
 * data and web parts, the manager service and the database. Upgrade runs the checks first. It
 * stops if parameters are only being validated, if no server component is found, if all components
 * are current, or if the downloaded installer's version differs from the management agent version.
 * It then hands the component list to UpgradeServer while third-party components are held stopped.
 * UpgradeServer runs a fixed order of steps, and the private helpers below each cover one of them:
 * installer run, configuration files, database, services and IIS, WAPI, leaving maintenance mode,
 * then the Cafe-side data migrations. Most failures become UpgradeFailedException. A failed
 * manager service restart is only remembered, and it is raised as a machine-restart error after
 * every other step has run.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography.X509Certificates;
using System.ServiceProcess;
using System.Text;
using EvteTo.RaldaVik.ComponentHelper;
using EvteTo.RaldaVik.Installation.Common;
using EvteTo.RaldaVik.Utilities;
using RestartOption = EvteTo.RaldaVik.Installation.Common.RestartOption;

namespace EvteTo.RaldaVik.Upgrade.Common
{
    /// <summary>
    /// Stateless entry point; each call re-reads the installed components and shares nothing with
    /// other calls.
    /// </summary>
    public static class ServerUpgrade
    {
        /// <summary>
        /// Entry point for a server upgrade; the handlers carry user, debugger, error and failure
        /// messages back to the caller, and notifyUserEvent is null-checked before some of its
        /// uses.
        /// </summary>
        public static void Upgrade(ServerUpgradeParameters upgradeParameters, NotifyUserEventHandler notifyUserEvent,
                                   NotifyDebuggerEventHandler notifyDebuggerEvent,
                                   NotifyInstallErrorEventHandler notifyInstallErrorEvent,
                                   NotifyInstallationFailedEventHandler notifyInstallationFailedEvent)
        {
            // The validation-mode notice is sent before Validate so the user sees it even if
            // validation throws.
            if (upgradeParameters.ValidationMode)
            {
                notifyUserEvent.Call(Strings.ValidationModeMessage);
            }

            upgradeParameters.Validate();
            // In validation mode nothing past parameter validation runs, so no installer is
            // downloaded and no component is touched.
            if (upgradeParameters.ValidationMode)
            {
                return;
            }

            // The list is copied once here and the same copy is passed to UpgradeServer, which
            // picks its settings out of it again.
            var installedComponents = new List<InstallBasicServerSettings>(InstalledComponentsHelper.InstalledComponentList());

            // Only the first settings object of each type is used; any further entries of the same
            // type are ignored here.
            var repositoryDataInstallSettings =
                installedComponents.OfType<ManagementModelDataInstallSettings>().FirstOrDefault();
            var repositoryWebInstallSettings =
                installedComponents.OfType<ManagementModelWebServiceInstallSettings>().FirstOrDefault();
            var adminWebsiteInstallSettings =
                installedComponents.OfType<AdminWebAppInstallSettings>().FirstOrDefault();
            var managerServiceInstallSettings =
                installedComponents.OfType<ManagerServiceInstallSettings>().FirstOrDefault();
            var databaseInstallSettings = installedComponents.OfType<MssqlServerInstallSettings>().FirstOrDefault();
            // With none of the five server component kinds installed there is nothing to upgrade,
            // which is reported to the user and is not treated as an error.
            if (repositoryDataInstallSettings == null && repositoryWebInstallSettings == null &&
                managerServiceInstallSettings == null && adminWebsiteInstallSettings == null &&
                databaseInstallSettings == null)
            {
                if (notifyUserEvent != null)
                {
                    notifyUserEvent(CommonStrings.NoneServerComponentsInstalled);
                }

                return;
            }

            // This can also throw UpgradeFailedException when installed components report
            // different versions, and in that case the installer is not downloaded.
            if (!IsServerUpgradeRequired(repositoryDataInstallSettings, repositoryWebInstallSettings,
                                           adminWebsiteInstallSettings, managerServiceInstallSettings,
                                           databaseInstallSettings))
            {
                if (notifyUserEvent != null)
                {
                    notifyUserEvent(CommonStrings.UpToDateServerComponents);
                }

                return;
            }

            // The installer is downloaded only after the checks above pass, so an up-to-date or
            // empty machine never fetches it.
            string installerFile = InstallationHelper.DownloadInstaller(upgradeParameters, CommandConstants.ServerSetupFileName, null, null);
            
            Version installerVersion = CommonUtilityHelper.GetFileVersion(installerFile);
            // The server installer must carry exactly the management agent's version; a mismatch
            // in either direction is reported through the install error handler and the upgrade
            // stops with nothing changed.
            if (UpgradeHelper.ManagementAgentVersion != installerVersion)
            {
                if (notifyInstallErrorEvent != null)
                {
                    notifyInstallErrorEvent(CommonStrings.ServerVersionNotMatchManagementAgentVersion.FormatString(installerVersion,
                                                       UpgradeHelper.ManagementAgentVersion));
                }

                return;
            }

            // Wraps the nullable user handler so that ComponentStateManager can be given a plain
            // callback without a null check of its own.
            Action<string> notifyUser = message =>
            {
                if (notifyUserEvent != null)
                {
                    notifyUserEvent(message);
                }
            };
            // UpgradeServer runs inside the using block, so the state manager is disposed after
            // the upgrade whether it finishes or throws.
            using (var componentStateManager = new ComponentStateManager(notifyUser))
            {
                componentStateManager.StopThirdPartyComponents();
                UpgradeServer(installedComponents, upgradeParameters, notifyUserEvent, notifyDebuggerEvent,
                              notifyInstallErrorEvent, notifyInstallationFailedEvent);
            }
        }

        /// <summary>
        /// Runs the ordered upgrade steps. Configuration files are backed up before the installer
        /// runs, because later steps read the "&lt;config&gt;.bak-&lt;version&gt;" and
        /// "&lt;config&gt;.bak" files. Database and configuration updates happen while maintenance
        /// mode is still on. Catalog, archive, blueprint or entitlement migrations run only after
        /// maintenance mode is turned off.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        private static void UpgradeServer(IEnumerable<InstallBasicServerSettings> installedComponents,
                                          ServerUpgradeParameters upgradeParameters, NotifyUserEventHandler notifyUserEvent,
                                          NotifyDebuggerEventHandler notifyDebuggerEvent,
                                          NotifyInstallErrorEventHandler notifyInstallErrorEvent,
                                          NotifyInstallationFailedEventHandler notifyInstallationFailedEvent)
        {
            // Receives lock details from TryDeleteFile when a leftover DevExpress backup cannot be
            // deleted.
            string fileLockRelease = string.Empty;

            // Same selection as in Upgrade: the first settings object of each type, null when that
            // component is not installed.
            var repositoryDataInstallSettings =
                installedComponents.OfType<ManagementModelDataInstallSettings>().FirstOrDefault();
            var repositoryWebInstallSettings =
                installedComponents.OfType<ManagementModelWebServiceInstallSettings>().FirstOrDefault();
            var adminWebsiteInstallSettings =
                installedComponents.OfType<AdminWebAppInstallSettings>().FirstOrDefault();
            var managerServiceInstallSettings =
                installedComponents.OfType<ManagerServiceInstallSettings>().FirstOrDefault();
            var databaseInstallSettings = installedComponents.OfType<MssqlServerInstallSettings>().FirstOrDefault();

            // Use the pre upgrade configuration files while in maintenance mode

            ServerUpgradeHelper.UpgradeAdminWebsite(adminWebsiteInstallSettings, notifyUserEvent, notifyDebuggerEvent,
                                               notifyInstallErrorEvent);

            // These backups must exist before UpgradeVcacServerInstall replaces the files; the
            // manager service and model manager web steps further down read them back by their
            // versioned names.
            ServerUpgradeHelper.UpgradeBackupRepositoryConfigurationFile(repositoryWebInstallSettings, notifyInstallErrorEvent);
            ServerUpgradeHelper.UpgradeBackupManagerServiceConfigurationFile(managerServiceInstallSettings, notifyInstallErrorEvent);

            // Runs the downloaded installer over every installed component; the settings objects
            // are still used afterwards to find configuration files and folders.
            ServerUpgradeHelper.UpgradeVcacServerInstall(upgradeParameters, repositoryDataInstallSettings,
                                                    repositoryWebInstallSettings, adminWebsiteInstallSettings,
                                                    managerServiceInstallSettings, databaseInstallSettings,
                                                    notifyUserEvent, notifyDebuggerEvent, notifyInstallationFailedEvent);
            
            // Paths are rewritten only when at least two of the website, model manager web and
            // manager service component types are installed together; one of them alone keeps its
            // recorded path.
            if (installedComponents.Count(
                cmp => cmp.ComponentType.Equals(ComponentTypes.Website) ||
                        cmp.ComponentType.Equals(ComponentTypes.ModelManagerWeb) ||
                        cmp.ComponentType.Equals(ComponentTypes.ManagerService)) > 1)
            {
                // Updates both the in-memory settings and the registry, so every later step in
                // this method works with the changed installation paths.
                ServerUpgradeHelper.ChangeComponentSettingsInstallationPath(repositoryDataInstallSettings,
                                                                  repositoryWebInstallSettings,
                                                                  adminWebsiteInstallSettings,
                                                                  managerServiceInstallSettings,
                                                                  databaseInstallSettings);

                ServerUpgradeHelper.UpdateInstallationPathRegistryEntry(repositoryDataInstallSettings, repositoryWebInstallSettings,
                    adminWebsiteInstallSettings, managerServiceInstallSettings, databaseInstallSettings);
            }

            // load repository connection string from web config
            var connectionString = string.Empty;
            // The repository web configuration is the first source of the connection string; any
            // failure to read it aborts the upgrade after reporting the full exception and its
            // message.
            try
            {
                connectionString = ServerUpgradeHelper.GetDatabaseConnectionStringFromRepositoryConfig(repositoryWebInstallSettings);
            }
            catch (Exception exception)
            {
                notifyInstallErrorEvent(exception.ToString());
                notifyUserEvent(exception.Message);
                throw new UpgradeFailedException(exception.Message, exception);
            }

            // In case we don't have model Data settings and have SQL Settings, Take the connection string from there.
            if (databaseInstallSettings != null && String.IsNullOrEmpty(connectionString))
            {
                // Fallback used only when the repository web configuration gave an empty string
                // and SQL settings exist.
                connectionString = ServerUpgradeHelper.GetDatabaseConnectionStringFromSqlSettings(databaseInstallSettings);
            }
            
            // Exactly one database upgrade runs. Installed model manager data takes precedence,
            // and its scripts come from the database feature folder under the repository web root
            // path. The database component's own install directory is used only when model manager
            // data is absent.
            if (repositoryDataInstallSettings != null)
            {
                string databaseFilesPath = Path.Combine(repositoryWebInstallSettings.InstallDirectory.GetRootInstallPath(),
                                                        CommandConstants.CustomInstallFeatureDatabase);

                // In case of full install server the database is already installed, we just need to update it. 
                ServerUpgradeHelper.UpgradeDatabase(databaseFilesPath, connectionString,
                                                    notifyUserEvent, notifyDebuggerEvent, notifyInstallErrorEvent);
            }
            else if (databaseInstallSettings != null)
            {
                // In case of Server only part, the database must be updated anyway.
                ServerUpgradeHelper.UpgradeDatabase(databaseInstallSettings.InstallDirectory, connectionString,
                                                    notifyUserEvent, notifyDebuggerEvent, notifyInstallErrorEvent);
            }

            // The IIS reset restarts the web site so it loads the rewritten web.config.
            if (repositoryWebInstallSettings != null)
            {
                UpdateManagementModelWeb(repositoryWebInstallSettings, connectionString, notifyUserEvent, notifyInstallErrorEvent);
                // no need to stop and start the application pool since machine is still in maintenance mode
                InternetInformationServiceHelper.IisReset(RestartOption.Restart, notifyUserEvent);
            }

            // The manager service connection string is read from its own configuration only if
            // both earlier sources left it empty; the value chosen here is also used by all later
            // steps.
            if (managerServiceInstallSettings != null)
            {
                try
                {
                    if (string.IsNullOrEmpty(connectionString))
                    {
                        connectionString = ServerUpgradeHelper.GetManagerServiceConnectionStringFromConfig(managerServiceInstallSettings);
                    }

                    string currentVersionConfigurationBackupFile = "{0}.bak-{1}".FormatString(managerServiceInstallSettings.ConfigurationFile, managerServiceInstallSettings.Version.ToString());
                    
                    // The current file is both the upgrade target and one of its inputs, and the
                    // versioned backup supplies the pre-upgrade values.
                    ConfigFileUpgrader.UpgradeManagerServiceConfigFileToLatest(
                        currentVersionConfigurationBackupFile, 
                        managerServiceInstallSettings.ConfigurationFile,
                        managerServiceInstallSettings.ConfigurationFile);

                    // The connection string is written after the file upgrade so that the upgrade
                    // does not replace it.
                    ServerUpgradeHelper.UpdateRepositoryConnectionString(managerServiceInstallSettings.ConfigurationFile, connectionString);
                }
                catch (Exception exception)
                {
                    notifyInstallErrorEvent(exception.ToString());
                    notifyUserEvent(CommonStrings.ErrorUpdatingManagerServiceConfig.FormatString(exception.Message));
                    throw new UpgradeFailedException(CommonStrings.ErrorUpdatingManagerServiceConfig.FormatString(exception.Message), exception);
                }
            }

            // The admin site steps run after the manager service steps, and any exception they
            // throw stops the upgrade before the repository data migration.
            if (adminWebsiteInstallSettings != null)
            {

                // update after upgrade
                notifyUserEvent(CommonStrings.UpgradeServerModifyingWebsiteConfig);
                try
                {
                    // Merges settings from the plain ".bak" copy made before the installer ran
                    // into the new configuration file.
                    ServerUpgradeHelper.UpdateAdminSiteConfigFilePostUpgrade(adminWebsiteInstallSettings.ConfigurationFile, adminWebsiteInstallSettings.ConfigurationFile + ".bak");
                }
                catch (Exception exception)
                {
                    notifyInstallErrorEvent(exception.ToString());
                    notifyUserEvent(CommonStrings.ErrorUpdatingManagerServiceConfig.FormatString(exception.Message));
                    throw new UpgradeFailedException(CommonStrings.ErrorUpdatingManagerServiceConfig.FormatString(exception.Message), exception);
                }

                var updateConfigurationFileSucceededMessage = CommonStrings.ApplicationSucceededUpdatedConfigurationFileTemplate.FormatString(adminWebsiteInstallSettings.ConfigurationFile);

                // Removes DevExpress*.bak files from the site's bin folder; a file that cannot be
                // deleted is only logged to the debugger with its lock details and does not stop
                // the upgrade.
                var files = Directory.GetFiles(adminWebsiteInstallSettings.BinDirectory, "DevExpress*.bak");
                foreach (var file in files)
                {
                    if (!CommonUtilityHelper.TryDeleteFile(file, out fileLockRelease))
                    {
                        notifyDebuggerEvent(CommonStrings.ErrorDeletingFile.FormatString(file, fileLockRelease));
                    }
                }

                // The two application names differ only in letter case.
                const string legacyVersionOfTheVcacSite = "vCAC";
                const string currentVersionOfTheVcacSite = "vcac";
                
                ValidationResult legacySiteValidationResult = InternetInformationServiceValidationHelper.VerifyVirtualApplicationExistence(adminWebsiteInstallSettings.WebsiteName, legacyVersionOfTheVcacSite);

                // The rename from the legacy name to the current one is attempted only when this
                // check reports an unsuccessful result; a rename failure aborts the upgrade.
                if (!legacySiteValidationResult.IsSuccessful)
                {
                    try
                    {
                        InternetInformationServiceHelper.RenameVirtualApplication(legacyVersionOfTheVcacSite, currentVersionOfTheVcacSite, adminWebsiteInstallSettings.WebsiteName);
                    }
                    catch (Exception exception)
                    {
                        notifyInstallErrorEvent(exception.ToString());
                        notifyUserEvent(CommonStrings.ErrorUpdatingManagerServiceConfig.FormatString(exception.Message));
                        throw new UpgradeFailedException(CommonStrings.ErrorUpdatingManagerServiceConfig.FormatString(exception.Message), exception);
                    }
                }
            }

            if (repositoryDataInstallSettings != null)
            {
                // Falls back to UpgradeHelper.Version when no management agent version is known.
                var managementAgentVersion = UpgradeHelper.ManagementAgentVersion ?? UpgradeHelper.Version;
                // True only across the 7.0 boundary: installed 6.2 with agent 7.0 gives 6 < 7 and
                // 7 >= 7, so true; installed 7.0 with agent 7.1 gives false.
                bool migrateToNewUserCertVersion = (repositoryDataInstallSettings.Version.Major < 7) && (managementAgentVersion.Major >= 7);

                // Migrate only when upgrading from 6.2 to 7.0
                if (migrateToNewUserCertVersion)
                {
                    // When migrating, the certificate is moved before the model manager data
                    // upgrade, and UpdateSolutionUserCertificate is skipped afterwards.
                    ServerUpgradeHelper.MigrateSolutionUserCertificate(
                        repositoryDataInstallSettings,
                        upgradeParameters,
                        connectionString,
                        notifyInstallErrorEvent,
                        notifyDebuggerEvent);
                }

                // Runs in both cases; the certificate work happens before it when migrating and
                // after it otherwise.
                ServerUpgradeHelper.UpgradeModelManagerData(repositoryDataInstallSettings, connectionString, true, notifyInstallErrorEvent,
                                    notifyDebuggerEvent, notifyUserEvent);

                // Only perform this action if not Migrate to the new User Certificate store
                if (!migrateToNewUserCertVersion)
                {
                    ServerUpgradeHelper.UpdateSolutionUserCertificate(
                        repositoryDataInstallSettings,
                        notifyUserEvent,
                        notifyInstallErrorEvent);
                }

            }
            // Set when the manager service restart fails, so the remaining steps still run and the
            // restart-required error is raised at the very end.
            bool autoRecoveryOn = false;
            if (managerServiceInstallSettings != null)
            {
                // The startup type is looked up by a literal service name, while the running state
                // and the restart below use the name constant.
                var windowsService = ServiceHelper.GetWindowsServiceStartupType("EvteTo vCloud Automation Center Service");
                var isWindowsServiceRunning = ServiceHelper.IsWindowsServiceRunning(CommonStrings.ManagerServiceWindowsServiceName);

                // Despite its name, this flag is true when the startup mode is anything other than
                // Automatic, so the test below restarts the service when it is running or when its
                // startup mode is Automatic.
                bool isManagerServiceStartupAutomatic = windowsService != ServiceStartMode.Automatic;
                if ((isWindowsServiceRunning || !isManagerServiceStartupAutomatic))
                {
                    try
                    {
                        // Restart progress goes to both the user and the debugger handlers.
                        Action<string> logMessage = message =>
                        {
                            notifyUserEvent.Call(message);
                            notifyDebuggerEvent.Call(message);
                        };
                        ServiceHelper.RestartWindowsService(CommonStrings.ManagerServiceWindowsServiceName, true, logMessage);
                    }
                    catch (Exception ex)
                    {
                        // A failed restart is reported but not rethrown; autoRecoveryOn turns it
                        // into a MachineNeedsRestart error after all other steps have finished.
                        notifyUserEvent(CommonStrings.FailedToRestartManagerService.FormatString(ex.Message));
                        notifyDebuggerEvent(CommonStrings.FailedToRestartManagerService.FormatString(ex.ToString()));
                        autoRecoveryOn = true;
                    }
                }

                // Failover mode is given the running state captured before the restart attempt
                // above, not the state after it.
                if (upgradeParameters.ManagerServiceFailoverModeEnabled)
                {
                    var sbMessageForManagerSetupLog = new StringBuilder();

                    CommonUtilityHelper.EnableManagerServiceFailoverMode(
                        isWindowsServiceRunning, false, sbMessageForManagerSetupLog);
                    if (notifyUserEvent != null)
                    {
                        notifyUserEvent(sbMessageForManagerSetupLog.ToString());
                    }
                }
            }

            ////upgrade WAPI
            WapiUpgrade.Upgrade(upgradeParameters, notifyUserEvent, notifyDebuggerEvent, notifyInstallationFailedEvent);

            // Maintenance mode is turned off only after the WAPI upgrade, so every step below runs
            // against the live system.
            CommonUtilityHelper.ToggleRaldavikMaintenanceMode(MaintenanceModeState.Disabled);

            // Catalog type registration needs the data settings for the Cafe folder and the web
            // settings for the IIS certificate, so both components must be installed.
            if (repositoryDataInstallSettings != null && repositoryWebInstallSettings != null)
            {
                UpgradeCatalogTypes(repositoryDataInstallSettings, repositoryWebInstallSettings, notifyUserEvent,
                                    notifyDebuggerEvent, notifyInstallErrorEvent);
            }

            if (repositoryDataInstallSettings != null)
            {
                UpgradeArchiveDays(repositoryDataInstallSettings, notifyDebuggerEvent, notifyInstallErrorEvent);
            }

            // Installed version is the pre-upgrade one: below 7 the blueprint and reservation
            // migrations run, and at 7 or above the approvals and entitlements migration runs
            // instead.
            if (repositoryDataInstallSettings != null && repositoryDataInstallSettings.Version.Major < 7)
            {
                UpgradeBlueprints(repositoryDataInstallSettings, connectionString, notifyUserEvent, notifyDebuggerEvent, notifyInstallErrorEvent);
                UpgradeReservations(repositoryDataInstallSettings, notifyDebuggerEvent, notifyInstallErrorEvent);
            }
            else if (repositoryDataInstallSettings != null)
            {
                UpgradeApprovalsEntitlements(repositoryDataInstallSettings, connectionString, notifyUserEvent,
                                             notifyDebuggerEvent, notifyInstallErrorEvent);
            }

            // Called even when model manager data is absent; the method itself then does nothing.
            TurnUpgradeFlagOff(repositoryDataInstallSettings, notifyDebuggerEvent);

            // Raised last so the caller learns that a restart is needed only after the upgrade
            // steps have been completed.
            if (autoRecoveryOn)
            {
                throw new UpgradeFailedException(CommonStrings.MachineRestartRequiredPostUpgrade,
                                                 UpgradeErrorCode.MachineNeedsRestart);
            }
        }

        /// <summary>
        /// Runs the Cafe tool's TurnUpgradeFlagOff command from "Server\Model Manager Data\Cafe"
        /// under the parent of the root install path, waiting synchronously on the task. A failure
        /// is only written to the debugger handler and never stops the upgrade. When that handler
        /// is null, the outcome is not reported at all.
        /// </summary>
        private static void TurnUpgradeFlagOff(ManagementModelDataInstallSettings repositoryDataInstallSettings,
                                               NotifyDebuggerEventHandler notifyDebuggerEvent)
        {
            if (repositoryDataInstallSettings != null)
            {
                // GetDirectoryName takes the parent of the root install path; the Cafe folder is
                // resolved from that parent.
                string directoryName = Path.GetDirectoryName(repositoryDataInstallSettings.InstallDirectory.GetRootInstallPath());

                var cafeRegistrationStatus = InstallationHelper.CafeRegistrationAsync(
                                Path.Combine(directoryName, @"Server\Model Manager Data\Cafe"), "TurnUpgradeFlagOff -v").Result;
  
                if (notifyDebuggerEvent != null)
                {
                    if (cafeRegistrationStatus.ExecuteWithSuccess)
                    {
                        notifyDebuggerEvent(cafeRegistrationStatus.ExecuteStatusInfo);
                    }
                    else
                    {
                        notifyDebuggerEvent(cafeRegistrationStatus.ExecuteStatusInfo);
                        notifyDebuggerEvent(CommonStrings.TurnUpgradeFlagOffFailed.FormatString(CommonStrings.ManagementAgentAndCatalinaLogDetailsMessage));
                    }
                }
            }
        }

        /// <summary>
        /// Registers catalog types with Cafe after a WAPI health check. Any error while reading the
        /// IIS binding certificate is swallowed, and the health check then receives a null
        /// certificate. The registration task is awaited synchronously. A failed registration
        /// throws only when an install error handler is supplied; without one the failure passes
        /// silently.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private static void UpgradeCatalogTypes(ManagementModelDataInstallSettings repositoryDataInstallSettings,
                                                ManagementModelWebServiceInstallSettings repositoryWebInstallSettings,
                                                NotifyUserEventHandler notifyUserEvent,
                                                NotifyDebuggerEventHandler notifydebuggerEvent,
                                                NotifyInstallErrorEventHandler notifyInstallError)
        {
            string hostname = InstallationHelper.FullHostName;
            X509Certificate2 clientCertificate;
            try
            {
                clientCertificate = InternetInformationServiceHelper.GetCertificateFromIisBinding(repositoryWebInstallSettings.WebsiteName, repositoryWebInstallSettings.Port.ToString(CultureInfo.InvariantCulture));
            }
            catch (Exception)
            {
                clientCertificate = null;
            }

            

            // The health check runs before registration, so registration is attempted only after
            // the check has returned.
            WebInstaller.PerformWapiHealthCheck(hostname, notifyUserEvent, notifydebuggerEvent, clientCertificate);

            string endpointInstallDirectory = Path.GetDirectoryName(repositoryDataInstallSettings.InstallDirectory.GetRootInstallPath());

            // Blocks on the task result, so this method returns only after the Cafe command
            // finishes.
            CafeRegistrationStatus registerCatalogTypesStatus = InstallationHelper.RegisterCatalogTypes(endpointInstallDirectory).Result;
            if (registerCatalogTypesStatus.ExecuteWithSuccess)
            {
                if (notifydebuggerEvent != null)
                {
                    notifydebuggerEvent(registerCatalogTypesStatus.ExecuteStatusInfo);
                }
            }
            else
            {
                // The throw is inside the null check, so a null install error handler turns a
                // failed registration into a silent pass.
                if (notifyInstallError != null)
                {
                    notifyInstallError(registerCatalogTypesStatus.ExecuteStatusInfo);
                    throw new UpgradeFailedException(CommonStrings.UpgradeCatalogTypesFailed.FormatString(CommonStrings.ManagementAgentAndCatalinaLogDetailsMessage), UpgradeErrorCode.General);
                }
            }
        }

        /// <summary>
        /// Runs the Cafe tool's UpgradeArchiveDayTo62 command from the same Cafe folder as
        /// TurnUpgradeFlagOff and waits for it synchronously. Success output goes to the debugger
        /// handler. A failure throws UpgradeFailedException only when notifyInstallError is not
        /// null.
        /// </summary>
        private static void UpgradeArchiveDays(ManagementModelDataInstallSettings repositoryDataInstallSettings,
                                               NotifyDebuggerEventHandler notifyDebuggerEvent,
                                               NotifyInstallErrorEventHandler notifyInstallError)
        {
            string directoryName = Path.GetDirectoryName(repositoryDataInstallSettings.InstallDirectory.GetRootInstallPath());

            CafeRegistrationStatus regArchiveDayStatus = InstallationHelper.CafeRegistrationAsync(
                            Path.Combine(directoryName, @"Server\Model Manager Data\Cafe"), "UpgradeArchiveDayTo62 -v").Result;


            if (regArchiveDayStatus.ExecuteWithSuccess)
            {
                notifyDebuggerEvent(regArchiveDayStatus.ExecuteStatusInfo);
            }
            else
            {
                if (notifyInstallError != null)
                {
                    notifyInstallError(regArchiveDayStatus.ExecuteStatusInfo);
                    throw new UpgradeFailedException(CommonStrings.UpgradeArchiveDaysFailed.FormatString(CommonStrings.ManagementAgentAndCatalinaLogDetailsMessage), UpgradeErrorCode.General);
                }
            }
        }

        /// <summary>
        /// Runs the UpgradeBlueprints target of DeployRepository.xml through MSBuild, then resets
        /// IIS. The repository folder is the parent of InstallDirectory itself, not of its root
        /// install path as in the Cafe steps. The database server, name and credentials all come
        /// from the connection string chosen in UpgradeServer.
        /// </summary>
        private static void UpgradeBlueprints(ManagementModelDataInstallSettings repositoryDataInstallSettings,
                                              string databaseConnectionString, NotifyUserEventHandler notifyUserEvent,
                                              NotifyDebuggerEventHandler notifyDebuggerEvent,
                                              NotifyInstallErrorEventHandler notifyInstallError)
        {
            var directoryName = Path.GetDirectoryName(repositoryDataInstallSettings.InstallDirectory);

            // Parses the connection string into its parts; a malformed string makes the builder
            // throw here, before any build runs.
            var builder = new SqlConnectionStringBuilder(databaseConnectionString);

            // Builds the database connection argument from the parsed user, password,
            // integrated-security and encryption values, using the "-su {0} -sp {1}" template.
            var connectionString = ServerUpgradeHelper.GetDatabaseConnectionParameters(builder.UserID, builder.Password, builder.IntegratedSecurity, builder.Encrypt, "-su {0} -sp {1}");

            notifyUserEvent(CommonStrings.UpgradeModelManagerDataBlueprintsUpgrade);
            // With DataSource "sqlhost" and InitialCatalog "Repo", the properties read
            // /p:RepoUtilDir="<dir>";DBServer="sqlhost";DBName="Repo";DBConnectParam="<params>";InstallType="FullInstall";
            // invariant culture keeps the formatting independent of machine locale.
            var msBuildArguments = string.Format(CultureInfo.InvariantCulture,
                                            "\"{0}\" /t:{1} /p:RepoUtilDir=\"{2}\";DBServer=\"{3}\";DBName=\"{4}\";DBConnectParam=\"{5}\";InstallType=\"{6}\"",
                                            Path.Combine(directoryName, "DeployRepository.xml"),
                                            "UpgradeBlueprints",
                                            directoryName,
                                            builder.DataSource, builder.InitialCatalog, connectionString, InstallationType.FullInstall);

            UpgradeHelper.RunMSBuild(msBuildArguments, true, notifyDebuggerEvent, notifyInstallError);

            // Reset after the build so the web applications pick up the migrated data.
            InternetInformationServiceHelper.IisReset(RestartOption.Restart, notifyUserEvent);
        }

        /// <summary>
        /// Same MSBuild flow as UpgradeBlueprints, with the UpgradeApprovalsEntitlements target;
        /// UpgradeServer calls it only when the installed data component is at version 7 or above.
        /// </summary>
        private static void UpgradeApprovalsEntitlements(ManagementModelDataInstallSettings repositoryDataInstallSettings,
                                                         string databaseConnectionString,
                                                         NotifyUserEventHandler notifyUserEvent,
                                                         NotifyDebuggerEventHandler notifyDebuggerEvent, NotifyInstallErrorEventHandler notifyInstallError)
        {
            var directoryName = Path.GetDirectoryName(repositoryDataInstallSettings.InstallDirectory);

            var builder = new SqlConnectionStringBuilder(databaseConnectionString);

            var connectionString = ServerUpgradeHelper.GetDatabaseConnectionParameters(builder.UserID, builder.Password, builder.IntegratedSecurity, builder.Encrypt, "-su {0} -sp {1}");

            notifyUserEvent(CommonStrings.UpgradeModelManagerDataApprovalsEntitlementsUpgrade);

            var msBuildArguments = string.Format(CultureInfo.InvariantCulture,
                                            "\"{0}\" /t:{1} /p:RepoUtilDir=\"{2}\";DBServer=\"{3}\";DBName=\"{4}\";DBConnectParam=\"{5}\";InstallType=\"{6}\"",
                                            Path.Combine(directoryName, "DeployRepository.xml"),
                                            "UpgradeApprovalsEntitlements",
                                            directoryName,
                                            builder.DataSource, builder.InitialCatalog, connectionString, InstallationType.FullInstall);

            UpgradeHelper.RunMSBuild(msBuildArguments, true, notifyDebuggerEvent, notifyInstallError);

            InternetInformationServiceHelper.IisReset(RestartOption.Restart, notifyUserEvent);
        }

        /// <summary>
        /// Passes the parent of the root install path to the reservation synchronization;
        /// UpgradeServer calls this only for installed versions below 7.
        /// </summary>
        private static void UpgradeReservations(ManagementModelDataInstallSettings repositoryDataInstallSettings,
                                                NotifyDebuggerEventHandler notifyDebuggerEvent, NotifyInstallErrorEventHandler notifyInstallError)
        {
            var directoryName = Path.GetDirectoryName(repositoryDataInstallSettings.InstallDirectory.GetRootInstallPath());

            UpgradeHelper.SynchronizeReservations(directoryName, notifyDebuggerEvent, notifyInstallError);
        }

        /// <summary>
        /// Returns true when any installed component is older than the management agent version,
        /// and skips null entries. It throws when components disagree on their version, even if no
        /// upgrade would be needed. Version.CompareTo treats a null argument as smaller, so an
        /// unknown agent version never marks anything as outdated.
        /// </summary>
        private static bool IsServerUpgradeRequired(params InstallBasicServerSettings[] installedComponents)
        {
            Version version = UpgradeHelper.ManagementAgentVersion;
            // Keyed by component name, so two components with the same name keep only the version
            // of the later one.
            var installedComponentsVersionsList = new Dictionary<string, string>();

            bool isServerUpgradeRequired = false;
            foreach (InstallBasicServerSettings installedComponent in installedComponents)
            {
                if (installedComponent != null)
                {
                    isServerUpgradeRequired = isServerUpgradeRequired || installedComponent.Version.CompareTo(version) < 0;
                    installedComponentsVersionsList[installedComponent.Name] = installedComponent.Version.ToString();
                }
            }


            if (installedComponentsVersionsList.Values.Distinct().Count() > 1)
            {
                var errorMessage = CommonStrings.EnvironmentInInconsistentState.FormatString(
                        string.Join(", ",
                                    installedComponentsVersionsList.Select(
                                        item => "{0}-{1}".FormatString(item.Key, item.Value))));
                throw new UpgradeFailedException(errorMessage, UpgradeErrorCode.General);
            }

            return isServerUpgradeRequired;
        }

        /// <summary>
        /// Rewrites the model manager web configuration in a fixed order: authentication,
        /// web.config contents, connection string, and then the encryption key carried over from
        /// the versioned backup when it is missing. Any exception is reported to both handlers and
        /// rethrown as UpgradeFailedException, so the IIS reset in UpgradeServer does not run after
        /// a failure.
        /// </summary>
        private static void UpdateManagementModelWeb(ManagementModelWebServiceInstallSettings repositoryWebInstallSettings,
                                                     string databaseConnectionString,
                                                     NotifyUserEventHandler notifyUserEvent, NotifyInstallErrorEventHandler notifyInstallErrorEvent)
        {
            try
            {
                // Names the "<config>.bak-<version>" file saved before the installer ran; it
                // supplies the old encryption key below.
                string currentVersionConfigurationBackupFile = "{0}.bak-{1}".FormatString(repositoryWebInstallSettings.ConfigurationFile, repositoryWebInstallSettings.Version.ToString());

                ServerUpgradeHelper.UpdateApplicationAuthentication(repositoryWebInstallSettings.WebsiteName,
                                                              repositoryWebInstallSettings.InstallDirectory, true);

                // Update WebConfig
                ServerUpgradeHelper.UpdateModelManagerWebConfigFile(repositoryWebInstallSettings.ConfigurationFile);
                // Written after the web.config update, which runs on the line above, so the
                // connection string set here is the one left in the file.
                ServerUpgradeHelper.UpdateRepositoryConnectionString(repositoryWebInstallSettings.ConfigurationFile, databaseConnectionString);

                ConfigFileUpgrader.UpdateModelManagerWebConfigFileEncryptionKeyIfMissing(
                    currentVersionConfigurationBackupFile,
                    repositoryWebInstallSettings.ConfigurationFile);
            }
            catch (Exception exception)
            {
                notifyInstallErrorEvent(exception.ToString());
                notifyUserEvent(CommonStrings.ErrorUpdatingModelManagerWebConfig.FormatString(exception.Message));
                throw new UpgradeFailedException(CommonStrings.ErrorUpdatingModelManagerWebConfig.FormatString(exception.Message), exception);
            }
        }
    }
}
