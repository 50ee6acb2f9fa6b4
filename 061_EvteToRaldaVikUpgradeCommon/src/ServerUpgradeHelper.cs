/*
 * Drives the server side of an upgrade with static helpers that each take the settings of the
 * installed components, where a null settings object means that component is skipped.
 * Configuration files and matching assemblies are renamed to ".bak" copies before the server
 * installer runs, because the installer's failure callback renames them back. Install paths are
 * then rewritten in memory and in the registry, the database is upgraded by an external
 * DBUpgrade.exe unless its recorded version already matches UpgradeHelper.ManagementAgentVersion,
 * and XML configuration files, IIS authentication, Cafe registration commands and MSBuild
 * repository targets are applied in fixed sequences. UpgradeHelper.ManagementAgentVersion is the
 * shared target version.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SqlClient;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Web.Configuration;
using System.Xml;

using Microsoft.Win32;
using Microsoft.Web.Administration;

using EvteTo.RaldaVik.ComponentHelper;
using EvteTo.RaldaVik.Installation.Common;
using EvteTo.RaldaVik.Utilities;
using RestartOption = EvteTo.RaldaVik.Installation.Common.RestartOption;

namespace EvteTo.RaldaVik.Upgrade.Common
{
    /// <summary>
    /// Holds no state of its own: every method works only on its arguments, the files and registry
    /// they point to, and the shared target version in UpgradeHelper.ManagementAgentVersion.
    /// </summary>
    public static class ServerUpgradeHelper
    {
        /// <summary>
        /// Runs with both parameters set to the same agent version string, so only a VRM_ID row
        /// whose VRMDBVersion already equals that version gets its MMDVersion changed.
        /// </summary>
        private const string MMDUpdateVersionQuery = "UPDATE dbo.VRM_ID SET MMDVersion = @mmdVersion WHERE VRMDBVersion = @dbVersion";
        /// <summary>
        /// Read by GetDatabaseVersion through ExecuteScalar, which takes the first column of the
        /// first row after this descending sort.
        /// </summary>
        private const string DbVersionQuery = "SELECT VRMDBVersion FROM dbo.VRM_ID Order by VRMDBVersion desc";
        #region Public Methods

        /// <summary>
        /// Backs up the admin website configuration file and DevExpress assemblies
        /// </summary>
        /// <param name="adminWebInstallSettings">The admin website install settings</param>
        /// <param name="notifyUserEvent">Event to notify user about progress</param>
        /// <param name="notifyDebuggerEvent">Event to notify debugger about progress</param>
        /// <param name="notifyInstallErrorEvent">Event to notify install error about progress</param>
        public static void UpgradeAdminWebsite(AdminWebAppInstallSettings adminWebInstallSettings, NotifyUserEventHandler notifyUserEvent, NotifyDebuggerEventHandler notifyDebuggerEvent,
            NotifyInstallErrorEventHandler notifyInstallErrorEvent)
        {
            // Starts empty and is filled by the out parameter of each MoveFile call, so after a
            // failure it holds the text of the most recent failed move.
            var errorMessage = string.Empty;
            // When the admin website settings are null the method does nothing at all, so no
            // backups exist for the rollback in UpgradeVcacServerInstall to restore.
            if (adminWebInstallSettings != null)
            {
                // Rename the existing configuration file
                notifyUserEvent.Invoke(CommonStrings.UpgradeServerBackingUpWebsite);
                // A failed rename is reported, but the method still goes on to rename the
                // assemblies, unless the error handler throws.
                if (!FileOperationsHelper.MoveFile(adminWebInstallSettings.ConfigurationFile, adminWebInstallSettings.ConfigurationFile + ".bak", true, out errorMessage))
                {
                    notifyInstallErrorEvent.Invoke(CommonStrings.ErrorMovingFile.FormatString(adminWebInstallSettings.ConfigurationFile, errorMessage));
                }
                // Update the dlls in the folder
                var devExpressDlls = Directory.GetFiles(adminWebInstallSettings.BinDirectory, "DevExpress*");
                // Each file whose name starts with "DevExpress" in the bin folder gets ".bak"
                // appended to its full name, so "DevExpressX.dll" becomes "DevExpressX.dll.bak";
                // the rollback later looks for that exact suffix.
                foreach (var file in devExpressDlls)
                {
                    if (!FileOperationsHelper.MoveFile(file, file + ".bak", true, out errorMessage))
                    {
                        // Restores the files already renamed and the configuration file before the
                        // error is raised, so the site is put back even when the error handler
                        // throws and ends the loop.
                        RevertFileChangesOnServerUpgradeError(errorMessage, "DevExpress*", adminWebInstallSettings.ConfigurationFile, adminWebInstallSettings.BinDirectory, notifyUserEvent, notifyDebuggerEvent);
                        notifyInstallErrorEvent.Invoke(CommonStrings.ErrorDeletingFile.FormatString(file, errorMessage));
                    }
                }
            }
        }

        /// <summary>
        /// Makes a versioned backup of the repository web service configuration file; null settings
        /// skip the backup entirely.
        /// </summary>
        public static void UpgradeBackupRepositoryConfigurationFile(
            ManagementModelWebServiceInstallSettings repositoryWebInstallSettings,
            NotifyInstallErrorEventHandler notifyInstallErrorEvent)
        {
            var errorMessage = string.Empty;
            // The && short-circuits, so CreateFileBackup is not called for null settings, and
            // errorMessage only matters when the backup returns false.
            if (repositoryWebInstallSettings != null && !FileOperationsHelper.CreateFileBackup(repositoryWebInstallSettings.ConfigurationFile, repositoryWebInstallSettings.Version.ToString(), true, out errorMessage))
            {
                notifyInstallErrorEvent.Invoke(CommonStrings.ErrorCreateBackupFile.FormatString(repositoryWebInstallSettings.ConfigurationFile, errorMessage));
            }
        }

        /// <summary>
        /// Finds the repository database connection string in the web.config under the component's
        /// install directory and returns null when the settings are null or nothing is found.
        /// </summary>
        public static string GetDatabaseConnectionStringFromRepositoryConfig(ComponentInfo managementModelWebSettings)
        {
            if (managementModelWebSettings != null)
            {
                var configurationFile = Path.Combine(managementModelWebSettings.InstallDirectory, "web.config");
                // Only major version 6 takes the XML path: a version such as 6.2 reads the
                // repository element directly, while 7.0 goes through the IIS helper.
                if (managementModelWebSettings.Version.Major == 6)
                {
                    return Get6xDatabaseConnectionString(configurationFile);
                }

                var connectionString = InternetInformationServiceHelper.GetRepositoryConnectionString(configurationFile);
                // An empty result from the helper is turned into null, so callers only need one
                // check.
                if (!string.IsNullOrEmpty(connectionString))
                {
                    return connectionString;
                }
            }

            return null;
        }

        /// <summary>
        /// Builds the string straight from the SQL settings; there is no null check, so a null
        /// argument throws NullReferenceException.
        /// </summary>
        public static string GetDatabaseConnectionStringFromSqlSettings(MssqlServerInstallSettings mssqlInstallSettings)
        {
            var sb = new SqlConnectionStringBuilder
            {
                InitialCatalog = mssqlInstallSettings.Catalog,
                DataSource = mssqlInstallSettings.Server,
                Encrypt = mssqlInstallSettings.UseEncryption,
                UserID = mssqlInstallSettings.UserName,
                Password = mssqlInstallSettings.Password,
                IntegratedSecurity = mssqlInstallSettings.WindowsAuthentication,
            };

            // User name and password are written into the string even when IntegratedSecurity is
            // true; SqlClient then uses Windows authentication and UpgradeDatabase also checks
            // IntegratedSecurity first.
            return sb.ConnectionString;
        }

        /// <summary>
        /// Makes a versioned backup of the manager service configuration file;
        /// GetManagerServiceConnectionStringFromConfig later reads a ".bak-&lt;version&gt;" file
        /// built from the same Version property.
        /// </summary>
        public static void UpgradeBackupManagerServiceConfigurationFile(
            ManagerServiceInstallSettings managerServiceInstallSettings,
            NotifyInstallErrorEventHandler notifyInstallErrorEvent)
        {
            var errorMessage = string.Empty;
            // Same short-circuit as in the repository backup: null settings skip the backup and no
            // error is raised.
            if (managerServiceInstallSettings != null && !FileOperationsHelper.CreateFileBackup(managerServiceInstallSettings.ConfigurationFile, managerServiceInstallSettings.Version.ToString(), true, out errorMessage))
            {
                notifyInstallErrorEvent.Invoke(CommonStrings.ErrorCreateBackupFile.FormatString(managerServiceInstallSettings.ConfigurationFile, errorMessage));
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters")]
        public static void UpgradeVcacServerInstall(InstallParameters parameters,
            ManagementModelDataInstallSettings repositoryDataInstallSettings,
            ManagementModelWebServiceInstallSettings repositoryWebInstallSettings,
            AdminWebAppInstallSettings adminWebInstallSettings,
            ManagerServiceInstallSettings managerServiceInstallSettings,
            MssqlServerInstallSettings mssqlServerInstallSettings,
            NotifyUserEventHandler notifyUserEvent,
            NotifyDebuggerEventHandler notifyDebuggerEvent,
            NotifyInstallationFailedEventHandler notifyInstallationFailedEvent)
        {
            // Stays empty in this method; it is passed to the rollback only because that method
            // takes it, and the rollback overwrites it with its own move results.
            var errorMessage = string.Empty;
            var installDirectory = string.Empty;
            var customFeatures = string.Empty;
            var installableModules = new List<string>();

            notifyUserEvent.Invoke(CommonStrings.UpgradeServerRunningInstallshield);

            // root folder
            if (adminWebInstallSettings != null)
            {
                // The admin website is checked first, so when it is present its folder decides the
                // root path for every feature installed.
                installDirectory = adminWebInstallSettings.InstallDirectory.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                installDirectory = Utility.GetRootInstallPath(installDirectory);
                installableModules.Add(CommandConstants.CustomInstallFeatureOnlyWebsite);
            }

            if (managerServiceInstallSettings != null)
            {
                // Only the first non-null component sets the root: the priority order is admin
                // website, manager service, repository data, repository web, then SQL settings.
                if (string.IsNullOrEmpty(installDirectory))
                {
                    // Unlike the other components, the manager service directory goes to
                    // GetRootInstallPath without trailing separators being trimmed.
                    installDirectory = Utility.GetRootInstallPath(managerServiceInstallSettings.InstallDirectory);
                }
                installableModules.Add(CommandConstants.CustomInstallFeatureManagerService);
            }

            if (repositoryDataInstallSettings != null)
            {
                if (string.IsNullOrEmpty(installDirectory))
                {
                    installDirectory = repositoryDataInstallSettings.InstallDirectory.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                    installDirectory = Utility.GetRootInstallPath(installDirectory);
                }
                installableModules.Add(CommandConstants.CustomInstallFeatureOnlyModelManagerData);
            }

            if (repositoryWebInstallSettings != null)
            {
                if (string.IsNullOrEmpty(installDirectory))
                {
                    installDirectory = repositoryWebInstallSettings.InstallDirectory.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                    installDirectory = Utility.GetRootInstallPath(installDirectory);
                }
                installableModules.Add(CommandConstants.CustomInstallFeatureOnlyModelManagerWeb);

                // The database feature is added here only when there are no SQL settings, because
                // the SQL block below adds it otherwise, so the list holds it at most once.
                if (mssqlServerInstallSettings == null)
                {
                    installableModules.Add(CommandConstants.CustomInstallFeatureDatabase);
                }
            }

            // With admin website and repository web settings but no SQL settings, the list becomes
            // website, model manager web, database; with SQL settings present, database is added
            // here instead.
            if (mssqlServerInstallSettings != null)
            {
                if (string.IsNullOrEmpty(installDirectory))
                {
                    installDirectory = mssqlServerInstallSettings.InstallDirectory.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
                    installDirectory = Utility.GetRootInstallPath(installDirectory);
                }
                installableModules.Add(CommandConstants.CustomInstallFeatureDatabase);
            }

            // Joins the features to install into a comma separated list
            customFeatures = string.Join(",", installableModules);
            // The shared parameters object is changed in place; when every settings object is
            // null, the installer gets an empty installation path and an empty feature list.
            parameters.InstallationPath = installDirectory;

            // Run the server installer
            var commonInstallationSucceeded = InstallationHelper.RunServerInstaller(
                                                parameters,
                                                customFeatures,
                                                notifyUserEvent,
                                                notifyDebuggerEvent,
                                                (installer) =>
                                                    {
                                                        // Handle event when install of common server components fails
                                                        if (null != adminWebInstallSettings)
                                                        {
                                                            // Only the admin website has ".bak" copies made by
                                                            // UpgradeAdminWebsite, so only it is rolled back; if
                                                            // those copies are missing, the failed moves are
                                                            // only logged to the debugger.
                                                            RevertFileChangesOnServerUpgradeError(
                                                                errorMessage,
                                                                "DevExpress*",
                                                                adminWebInstallSettings.ConfigurationFile,
                                                                adminWebInstallSettings.BinDirectory,
                                                                notifyUserEvent,
                                                                notifyDebuggerEvent);
                                                        }
                                                        // The failure handler is told first; the caller
                                                        // still gets UpgradeFailedException afterwards when
                                                        // RunServerInstaller returns false.
                                                        notifyInstallationFailedEvent.Invoke(installer);
                                                        return;
                                                    });

            // A false return, whether or not the callback ran, turns into UpgradeFailedException
            // with the general error code.
            if (!commonInstallationSucceeded)
            {
                throw new UpgradeFailedException(CommonStrings.ErrorUpgradingServerComponents, UpgradeErrorCode.General);
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1011:ConsiderPassingBaseTypesAsParameters")]
        public static void UpdateInstallationPathRegistryEntry(ManagementModelDataInstallSettings repositoryDataInstallSettings,
            ManagementModelWebServiceInstallSettings repositoryWebInstallSettings,
            AdminWebAppInstallSettings adminWebInstallSettings,
            ManagerServiceInstallSettings managerServiceInstallSettings,
            MssqlServerInstallSettings mssqlServerInstallSettings)
        {
            if (repositoryDataInstallSettings != null)
            {
                InstallationHelper.ChangeRegistryValue(RegistryHive.LocalMachine, repositoryDataInstallSettings.RegistryKey, "InstallRootPath", repositoryDataInstallSettings.InstallDirectory, RegistryValueKind.String);
            }

            if (repositoryWebInstallSettings != null)
            {
                InstallationHelper.ChangeRegistryValue(RegistryHive.LocalMachine, repositoryWebInstallSettings.RegistryKey, "InstallRootPath", repositoryWebInstallSettings.InstallDirectory, RegistryValueKind.String);
            }

            if (adminWebInstallSettings != null)
            {
                InstallationHelper.ChangeRegistryValue(RegistryHive.LocalMachine, adminWebInstallSettings.RegistryKey, "InstallRootPath", adminWebInstallSettings.InstallDirectory, RegistryValueKind.String);
            }

            if (managerServiceInstallSettings != null)
            {
                InstallationHelper.ChangeRegistryValue(RegistryHive.LocalMachine, managerServiceInstallSettings.RegistryKey, "InstallRootPath", managerServiceInstallSettings.InstallDirectory, RegistryValueKind.String);
            }

            if (mssqlServerInstallSettings != null)
            {
                InstallationHelper.ChangeRegistryValue(RegistryHive.LocalMachine, mssqlServerInstallSettings.RegistryKey, "InstallRootPath", mssqlServerInstallSettings.InstallDirectory, RegistryValueKind.String);
            }
        }

        /// <summary>
        /// Picks a new root from the admin website, else the SQL settings, else the manager
        /// service, and moves every non-null component under it; with only repository settings
        /// present, nothing changes.
        /// </summary>
        public static void ChangeComponentSettingsInstallationPath(ManagementModelDataInstallSettings repositoryDataInstallSettings,
            ManagementModelWebServiceInstallSettings repositoryWebInstallSettings,
            AdminWebAppInstallSettings adminWebInstallSettings,
            ManagerServiceInstallSettings managerServiceInstallSettings,
            MssqlServerInstallSettings mssqlServerInstallSettings)
        {

            if (adminWebInstallSettings != null)
            {
                // For "C:\A\B\Web\" the trailing separator is trimmed and GetDirectoryName gives
                // "C:\A\B", the parent of the website folder; only the primary separator is
                // trimmed here.
                var newPath = Path.GetDirectoryName(adminWebInstallSettings.InstallDirectory.TrimEnd(Path.DirectorySeparatorChar));
                SetAllComponentsNewPath(newPath, repositoryDataInstallSettings, repositoryWebInstallSettings, adminWebInstallSettings, managerServiceInstallSettings, mssqlServerInstallSettings);
            }
            else if (mssqlServerInstallSettings != null)
            {
                var newPath = Path.GetDirectoryName(mssqlServerInstallSettings.InstallDirectory.TrimEnd(Path.DirectorySeparatorChar));
                SetAllComponentsNewPath(newPath, repositoryDataInstallSettings, repositoryWebInstallSettings, adminWebInstallSettings, managerServiceInstallSettings, mssqlServerInstallSettings);
            }
            else if (managerServiceInstallSettings != null)
            {
                // The manager service directory itself becomes the root, without taking its
                // parent, which matches SetComponentNewPath skipping its folder name.
                var newPath = managerServiceInstallSettings.InstallDirectory.TrimEnd(Path.DirectorySeparatorChar);
                SetAllComponentsNewPath(newPath, repositoryDataInstallSettings, repositoryWebInstallSettings, adminWebInstallSettings, managerServiceInstallSettings, mssqlServerInstallSettings);
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public static void UpgradeDatabase(string installDirectory,
            string databaseConnectionString,
            NotifyUserEventHandler notifyUserEvent,
            NotifyDebuggerEventHandler notifyDebuggerEvent,
            NotifyInstallErrorEventHandler notifyInstallErrorEvent)
        {
            // Returns early when the highest VRMDBVersion already equals the agent version; a
            // failed version query returns false here, so the tool still runs.
            if (CheckMsSqlServerUpgraded(databaseConnectionString, notifyDebuggerEvent))
            {
                return;
            }

            // Stays -1 when ExecuteProgram returns no process, so the exit-code check below then
            // throws.
            var result = -1;

            var sb = new SqlConnectionStringBuilder(databaseConnectionString);

            try
            {
                notifyUserEvent.Invoke(CommonStrings.UpgradeSQLServerDatabase);
                var repoUtilFile = Path.Combine(installDirectory, "DBUpgrade.exe");
                var repoUtilArgs = new StringBuilder();
                var maskedRepoUtilArgs = new StringBuilder();

                // For server "db01" and catalog "Repo" this gives " -S db01 -d Repo", with " -N "
                // added when encryption is on.
                repoUtilArgs.AppendFormat(" -S {0} -d {1}", sb.DataSource, sb.InitialCatalog);
                if (sb.Encrypt)
                {
                    repoUtilArgs.Append(" -N ");
                }

                // The copy is taken before credentials are appended, so the text sent to the
                // debugger shows asterisks where the real user name and password go on the command
                // line.
                maskedRepoUtilArgs = new StringBuilder(repoUtilArgs.ToString());

                // Windows authentication takes precedence: when IntegratedSecurity is set, the
                // user name and password are not passed at all.
                if (sb.IntegratedSecurity)
                {
                    repoUtilArgs.Append(" -E ");
                    maskedRepoUtilArgs.Append(" -E ");
                }
                else
                {
                    repoUtilArgs.AppendFormat(" -U {0} -P {1}", sb.UserID, sb.Password);
                    maskedRepoUtilArgs.AppendFormat(" -U {0} -P {1}", "******", "******");
                }

                notifyDebuggerEvent.Invoke(CommonStrings.ExecutingDBUpgrade.FormatString(repoUtilFile, maskedRepoUtilArgs.ToString()));
                // Standard output is read to its end before WaitForExit; waiting first could block
                // if the tool fills the output pipe buffer while no one reads it.
                using (var repoUtilProcess = InstallationHelper.ExecuteProgram(repoUtilFile, repoUtilArgs.ToString(), notifyDebuggerEvent, false, false, true, true))
                {
                    if (repoUtilProcess != null)
                    {
                        while (!repoUtilProcess.StandardOutput.EndOfStream)
                        {
                            var line = repoUtilProcess.StandardOutput.ReadLine();
                            notifyDebuggerEvent.Invoke(line);
                        }
                        repoUtilProcess.WaitForExit();

                        // ExitCode is read only after WaitForExit has returned, when the process
                        // has ended.
                        result = repoUtilProcess.ExitCode;
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception, including a missing executable, is reported with catalog, server
                // and exception text, then rethrown with its original stack trace.
                notifyInstallErrorEvent.Invoke(CommonStrings.ErrorMsSqlServerUpgrade.FormatString(sb.InitialCatalog, sb.DataSource, ex));
                throw;
            }
            if (result != 0)
            {
                // A non-zero exit code is reported with an empty detail part, since the tool's
                // output has already gone to the debugger handler.
                var error = CommonStrings.ErrorMsSqlServerUpgrade.FormatString(sb.InitialCatalog, sb.DataSource, string.Empty);
                notifyInstallErrorEvent.Invoke(error);
                throw new UpgradeFailedException(error, UpgradeErrorCode.General);
            }
        }

        /// <summary>
        /// Adds the repository connection string, logging and hardening settings to the model manager web configuration file.
        /// </summary>
        public static bool UpdateModelManagerWebConfigFile(string configPathFileName)
        {
            // add missing nodes
            ConfigurationFileSettingsHelper.AddNode(configPathFileName, "configuration", "connectionStrings", false);
            // Creates the add element that UpdateRepositoryConnectionString later finds by its
            // name to set the connectionString attribute, so this must run before that call.
            ConfigurationFileSettingsHelper.AddNodeWithAttributeNameValue(configPathFileName, "configuration/connectionStrings", "add",
                                                                                    new Dictionary<string, string>
                                                                                    {
                                                                                            { "name", "vcac-repository" },
                                                                                            { "providerName", "System.Data.SqlClient" }
                                                                                    });

            // need to update rollSize
            {
                var nodeRoot = "configuration/loggingConfiguration/listeners";
                // An XPath relative to the listeners node that selects only the add element whose
                // name is LogFileListener.
                var filePath = string.Format(CultureInfo.InvariantCulture, "add[@name='{0}']", "LogFileListener");

                var attributes = new Dictionary<string, string>
                                      {
                                            { "type", "WellaNor.Common.Tracking.CompressedRollingFlatFileTraceListener, WellaNor.Core.Common" },
                                            { "listenerDataType", "WellaNor.Common.Tracking.CompressedRollingFlatFileTraceListenerData,WellaNor.Core.Common" },
                                            { "rollSizeKB", "25000" },
                                            { "timeStampPattern", "yyyy-MM-dd" },
                                            { "rollsToKeep", "10" }
                                      };

                // Each of the five attributes is written by its own helper call, so the listener
                // element is updated once per attribute.
                foreach (var keyValue in attributes)
                {
                    ConfigurationFileSettingsHelper.UpdateNodeAttributeValue(configPathFileName, nodeRoot, filePath, keyValue.Key, keyValue.Value);
                }

            }

            // harden web config
            {
                // MaxQueryString indicates the maximum query string permitted. Setting to 4k is 4,096.
                {
                    {
                        var nodeRoot = "configuration/system.web";
                        // Adds the authorization element so the deny rule below has a parent to go
                        // under.
                        ConfigurationFileSettingsHelper.AddNode(configPathFileName, nodeRoot, "authorization", false);

                        {
                            var nodeRootAuth = "configuration/system.web/authorization";
                            // In ASP.NET authorization rules, "?" stands for anonymous users, so
                            // this deny entry blocks unauthenticated requests at the application
                            // level.
                            var attributeValues = new Dictionary<string, string> { {"users", "?"} };
                            ConfigurationFileSettingsHelper.AddNodeWithAttributeNameValue(configPathFileName, nodeRootAuth, "deny", attributeValues);
                            {
                                var targetNode = "//authentication/anonymousAuthentication";
                                // The "//" prefix matches anonymousAuthentication elements
                                // anywhere in the file, and the plural helper sets enabled="true"
                                // on the matching nodes.
                                ConfigurationFileSettingsHelper.UpdateNodesAttributeValue(configPathFileName, targetNode, "enabled", "true");
                                {
                                    var nodeRootService = "configuration/system.serviceModel/serviceHostingEnvironment";
                                    // Sets aspNetCompatibilityEnabled on the
                                    // serviceHostingEnvironment element of the service model
                                    // section.
                                    ConfigurationFileSettingsHelper.AddAttributeNameValue(configPathFileName, nodeRootService, "aspNetCompatibilityEnabled", "true");
                                    {
                                        {
                                            var nodeRootModules = "configuration/system.webServer/modules";
                                            var attributesModules = new Dictionary<string, string> 
                                            { 
                                                {"name", "IxneTor"}, {"type", "EvteTo.SSOAuthentication.IxneTor, IxneTor"} 
                                            };
                                            // Registers the IxneTor module in the web server
                                            // modules list with the type given above.
                                            ConfigurationFileSettingsHelper.AddNodeWithAttributeNameValue(configPathFileName, nodeRootModules, "add", attributesModules); 
                                        }
                                        {
                                            {
                                                var nodeRootWebServer = "configuration/system.webServer";
                                                // security, requestFiltering and requestLimits are
                                                // created parent first, one call each, because each
                                                // AddNode needs its parent node to exist.
                                                ConfigurationFileSettingsHelper.AddNode(configPathFileName, nodeRootWebServer, "security", false);
                                            }
                                            {
                                                var nodeRootSecurity = "configuration/system.webServer/security";
                                                ConfigurationFileSettingsHelper.AddNode(configPathFileName, nodeRootSecurity, "requestFiltering", false);
                                            }
                                            {
                                                var nodeRootRequestFiltering = "configuration/system.webServer/security/requestFiltering";
                                                ConfigurationFileSettingsHelper.AddNode(configPathFileName, nodeRootRequestFiltering, "requestLimits", false);
                                                {
                                                    var currentNode = "configuration/system.webServer/security/requestFiltering/requestLimits";
                                                    {
                                                        // Compares both values as unsigned integers with
                                                        // invariant culture: an existing 2048 is raised to
                                                        // 4096, an existing 8192 is kept; a value that is
                                                        // not a valid unsigned number makes Convert.ToUInt32
                                                        // throw FormatException.
                                                        Func<string, string, bool> isOldValueLessThanNewValue = (oldValue, newValue) => Convert.ToUInt32(oldValue, CultureInfo.InvariantCulture) < Convert.ToUInt32(newValue, CultureInfo.InvariantCulture);

                                                        ConfigurationFileSettingsHelper.UpdateNodesAttributeValue(configPathFileName, currentNode,
                                                                                      "maxQueryString", "4096", isOldValueLessThanNewValue);
                                                        // There is no path that returns false, so callers
                                                        // only get a different outcome through an exception.
                                                        return true;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Sets the IIS anonymous authentication flag for the application in the named site whose
        /// virtual directory points at the given physical path, and throws ArgumentException when
        /// the site or application is not found.
        /// </summary>
        public static void UpdateApplicationAuthentication(string siteName, string physicalPath, bool allowAnonymousAuthentication)
        {
            // reads the section to update the value inside the configuration file
            using (var serverManager = new ServerManager())
            {
                // Site names are compared with ==, so the match is exact and case-sensitive.
                var site = serverManager.Sites.Where(s => s.Name == siteName).FirstOrDefault();
                if (site == null)
                {
                    throw new ArgumentException(CommonStrings.ApplicationFailedUpdateAuthenticationWebSiteNotFound.FormatString(siteName));
                }

                // Both paths go through NormalizePath and are compared without regard to case; an
                // application matches when any of its virtual directories points at the path.
                var application = site.Applications.Where(a => a.VirtualDirectories.Any(v => InstallationHelper.NormalizePath(physicalPath).Equals(InstallationHelper.NormalizePath(v.PhysicalPath), StringComparison.OrdinalIgnoreCase))).FirstOrDefault();
                if (application == null)
                {
                    throw new ArgumentException(CommonStrings.ApplicationFailedUpdateAuthenticationApplicationNotFound.FormatString(physicalPath));
                }

                var config = serverManager.GetApplicationHostConfiguration();
                // The location path is the site name followed by the application path, so "Default
                // Web Site" and "/repository" give "Default Web Site/repository".
                var anonymousSection = config.GetSection("system.webServer/security/authentication/anonymousAuthentication", "{0}{1}".FormatString(siteName, application.Path));

                anonymousSection["enabled"] = allowAnonymousAuthentication;

                // Nothing is written to the server configuration until CommitChanges; disposing
                // the ServerManager without it would drop the change.
                serverManager.CommitChanges();
            }
        }

        [SuppressMessage("Microsoft.Security", "CA2100:Review SQL queries for security vulnerabilities")]
        public static int UpdateModelManagerDataVersion(string connectionString)
        {
            using (SqlConnection sqlConnection = new SqlConnection(connectionString))
            {
                sqlConnection.Open();

                using (SqlCommand cmd = new SqlCommand(MMDUpdateVersionQuery, sqlConnection))
                {
                    cmd.Parameters.AddWithValue("@mmdVersion", Convert.ToString(UpgradeHelper.ManagementAgentVersion, CultureInfo.InvariantCulture));
                    cmd.Parameters.AddWithValue("@dbVersion", Convert.ToString(UpgradeHelper.ManagementAgentVersion, CultureInfo.InvariantCulture));
                    var updateStatus = cmd.ExecuteNonQuery();
                    return InstallationHelper.ConvertFromDBValue<Int32>(updateStatus);
                }
            }
        }

        /// <summary>
        /// Sets the connectionString attribute on the add element named vcac-repository that
        /// UpdateModelManagerWebConfigFile creates.
        /// </summary>
        public static void UpdateRepositoryConnectionString(string configPathFileName, string databaseConnectionString)
        {
            ConfigurationFileSettingsHelper.UpdateNodeAttributeValue(configPathFileName, "configuration/connectionStrings", "add[@name='vcac-repository']", "connectionString", databaseConnectionString);
        }

        public static void UpdateRepoutilConfigToCallRepositoryLocally(string repoutilDirectory)
        {
            var repoutilConfigPathFileName = Path.Combine(repoutilDirectory, "Repoutil.exe.config");
            var repositoryAddress = "https://{0}/repository/".FormatString(CommonUtilityHelper.GetFQDNHostName());
            ConfigurationFileSettingsHelper.UpdateNodeAttributeValue(repoutilConfigPathFileName, "configuration/appSettings", "add[@key='repositoryAddress']", "value", repositoryAddress);
        }

        /// <summary>
        /// Carries the repository address, web farm session, certificate mismatch and log folder
        /// settings from the old admin site configuration into the new one through
        /// ConfigureWebConfigFile.
        /// </summary>
        public static void UpdateAdminSiteConfigFilePostUpgrade(string adminSiteConfigFileFullPath, string oldAdminSiteConfigFileFullPath)
        {
            var oldConfiguration = ConfigurationFileSettingsHelper.GetConfigurationFromFile(oldAdminSiteConfigFileFullPath);
            var repositoryAddres = ConfigurationFileSettingsHelper.GetRepositoryAddressFromConfigFile(oldConfiguration);
            // A missing repository address in the old file is treated as unreadable configuration
            // and stops the update before the new file is touched.
            if (repositoryAddres == null)
            {
                throw new ArgumentException(CommonStrings.UpgradeServerFailedToReadWebConfig.FormatString(oldAdminSiteConfigFileFullPath));
            }

            // Reflection reads the default value that SessionStateSection declares for
            // SqlConnectionString in its ConfigurationPropertyAttribute, which is the baseline for
            // the web farm test below.
            var sqlConnectionString = typeof(SessionStateSection).GetProperty("SqlConnectionString");
            var configPropertyAttribute = sqlConnectionString.GetCustomAttributes(false).OfType<ConfigurationPropertyAttribute>().FirstOrDefault();
            // Needs a system.web section group in the old configuration; without one,
            // FirstOrDefault returns null and the chained access throws NullReferenceException.
            var connectionString = oldConfiguration.SectionGroups.OfType<SystemWebSectionGroup>().FirstOrDefault().SessionState.SqlConnectionString;
            // The site counts as a web farm session only when the old session-state connection
            // string differs from the declared default, that is, it was set explicitly.
            var isWebFarmSession = !connectionString.Equals(configPropertyAttribute.DefaultValue);
            var isSuppressCertificateMismatch = ConfigurationFileSettingsHelper.IsSuppressedCertMismatchInConfigFile(oldConfiguration);
            var loggingPath = ConfigurationFileSettingsHelper.GetLogFilePathFromConfigFile(oldConfiguration);
            // Only the folder of the old log file is kept, and the file name of the new
            // configuration path is passed separately from its folder.
            ConfigureWebConfigFile(
                Path.GetDirectoryName(adminSiteConfigFileFullPath),
                Path.GetDirectoryName(loggingPath),
                Path.GetFileName(adminSiteConfigFileFullPath),
                repositoryAddres.Port.ToString(CultureInfo.InvariantCulture),
                repositoryAddres.Host,
                isWebFarmSession,
                isSuppressCertificateMismatch,
                connectionString);
        }

        /// <summary>
        /// Edits the admin site configuration file in place: log file paths, the repository
        /// address, optional certificate check settings, and optional SQL Server session state.
        /// </summary>
        public static void ConfigureWebConfigFile(string installedPath,
            string logPath,
            string configFileName,
            string httpsPort,
            string modelManagerHostName,
            bool isWebFarmSession,
            bool suppressCertificateMismatch,
            string webFarmDBConnectionString)
        {
            var configurationFile = Path.Combine(installedPath, configFileName);

            var nodeRoot = "configuration/loggingConfiguration/listeners";
            var attributeName = "fileName";

            var filesInformation = new Dictionary<string, string>();
            // With logPath "D:\Logs" the two listeners get "D:\Logs\Web_Admin_All.log" and
            // "D:\Logs\Web_Admin_Error.log"; the two keys differ, so Dictionary.Add does not
            // throw.
            filesInformation.Add("add[@name='{0}']".FormatString("LogFileListener"), Path.Combine(logPath, "Web_Admin_All.log"));
            filesInformation.Add("add[@name='{0}']".FormatString("ErrorLogListenerName"), Path.Combine(logPath, "Web_Admin_Error.log"));

            foreach (var keyValue in filesInformation)
            {
                ConfigurationFileSettingsHelper.UpdateNodeAttributeValue(configurationFile, nodeRoot, keyValue.Key, attributeName, keyValue.Value);
            }

            nodeRoot = "configuration/appSettings";
            var defaultFilter = "add[@key='repositoryAddress']";
            attributeName = "value";

            var webValue = "https://{0}:{1}/repository/".FormatString(modelManagerHostName, httpsPort);
            ConfigurationFileSettingsHelper.UpdateNodeAttributeValue(configurationFile, nodeRoot, defaultFilter, attributeName, webValue);

            // system.net and then settings are added before servicePointManager, so each node is
            // created under an existing parent.
            if (suppressCertificateMismatch)
            {
                nodeRoot = "configuration";
                var node = "system.net";
                ConfigurationFileSettingsHelper.AddNode(configurationFile, nodeRoot, node);

                nodeRoot = "configuration/system.net";
                node = "settings";
                ConfigurationFileSettingsHelper.AddNode(configurationFile, nodeRoot, node);

                nodeRoot = "configuration/system.net/settings";
                var attributes = new Dictionary<string, string>();
                attributes.Add("checkCertificateName", "false");
                attributes.Add("checkCertificateRevocationList", "false");

                node = "servicePointManager";
                ConfigurationFileSettingsHelper.AddNodeWithAttributeNameValue(configurationFile, nodeRoot, node, attributes);
            }

            // For Web Farm
            if (isWebFarmSession)
            {
                var sqlConnectionString = webFarmDBConnectionString;
                nodeRoot = "configuration/system.web";
                var attributeValues = new Dictionary<string, string>();
                attributeValues.Add("mode", "SQLServer");
                attributeValues.Add("allowCustomSqlDatabase", "true");
                attributeValues.Add("sqlConnectionString", sqlConnectionString);
                var node = "sessionState";

                ConfigurationFileSettingsHelper.AddNodeWithAttributeNameValue(configurationFile, nodeRoot, node, attributeValues);
            }
        }

        /// <summary>
        /// Runs the Cafe command that updates the solution user certificate, then restarts IIS; a
        /// null settings object skips everything.
        /// </summary>
        public static void UpdateSolutionUserCertificate(ComponentInfo repositoryDataInstallSettings, NotifyUserEventHandler notifyUserEvent, NotifyInstallErrorEventHandler notifyInstallError)
        {
            if (repositoryDataInstallSettings != null)
            {
                // Takes the parent of the root install path, then appends the fixed relative
                // folder, so the Cafe tools are expected under "<parent>\Server\Model Manager
                // Data\Cafe".
                var installDir = Path.GetDirectoryName(Utility.GetRootInstallPath(repositoryDataInstallSettings.InstallDirectory));
                var cafeInstallDir = Path.Combine(installDir, @"Server\Model Manager Data\Cafe");
                var updateCmd = "UpdateSolutionUserCertificate -v";
                // Result blocks until the asynchronous registration finishes; an exception inside
                // the task surfaces as AggregateException.
                var status = InstallationHelper.CafeRegistrationAsync(cafeInstallDir, updateCmd).Result;
                if (!status.ExecuteWithSuccess && notifyInstallError != null)
                {
                    notifyInstallError.Invoke(CommonStrings.ErrorUpdatingSolutionUserCertificate.FormatString(status.ExecuteStatusInfo));
                }

                // IIS is restarted even when the certificate command failed, and the status text
                // is shown afterwards only when a user handler was given.
                InternetInformationServiceHelper.IisReset(RestartOption.Restart, notifyUserEvent);
                if (notifyUserEvent != null)
                {
                    notifyUserEvent.Invoke(status.ExecuteStatusInfo);
                }
            }
        }

        /// <summary>
        /// Runs three Cafe commands in order, sharing one data file: export registration data from
        /// the database to the file, register the solution user with that file, and import the file
        /// back into the database.
        /// </summary>
        public static void MigrateSolutionUserCertificate(ComponentInfo repositoryDataInstallSettings, ServerUpgradeParameters upgradeParameters,
            string databaseConnectionString, NotifyInstallErrorEventHandler notifyInstallError, NotifyDebuggerEventHandler notifyDebuggerEvent)
        {
            if (repositoryDataInstallSettings != null)
            {
                var installDir = Path.GetDirectoryName(Utility.GetRootInstallPath(repositoryDataInstallSettings.InstallDirectory));
                var cafeInstallDir = Path.Combine(installDir, @"Server\Model Manager Data\Cafe");
                var cafeJsonDataFile = Path.Combine(cafeInstallDir, "Vcac-Config.data");
                var sqlBuilder = new SqlConnectionStringBuilder(databaseConnectionString);
                // For SQL login "svc" with password "pw" and encryption on, this yields "-su svc
                // -sp pw -N "; with Windows authentication and no encryption it is empty.
                var maskedConnectionString = GetDatabaseConnectionParameters(sqlBuilder.UserID, sqlBuilder.Password, sqlBuilder.IntegratedSecurity, sqlBuilder.Encrypt, "-su {0} -sp {1}");

                // read data from sql db and store the params in vcac-config.data file
                var moveCommand = "MoveRegistrationDataToFile -d \"{0}\" -s \"{1}\" {2} -f \"{3}\" -v".FormatString(sqlBuilder.InitialCatalog, sqlBuilder.DataSource, maskedConnectionString, cafeJsonDataFile);
                // Each step's failure is reported, but the next step still runs, so a later step
                // can work with a file the earlier one did not produce.
                CafeRegistrationStatus status = InstallationHelper.CafeRegistrationAsync(cafeInstallDir, moveCommand).Result;
                if (!status.ExecuteWithSuccess)
                {
                    notifyInstallError.Invoke(CommonStrings.ErrorUpdatingSolutionUserCertificate.FormatString(status.ExecuteStatusInfo));
                }
                notifyDebuggerEvent.Invoke(status.ExecuteStatusInfo);

                // register the solution user
                var registerUserCommand = "RegisterSolutionUser -url https://{0} -t \"{1}\" -cu \"{2}\" -cp \"{3}\" -f \"{4}\" -v".FormatString(
                    upgradeParameters.VraAddress, upgradeParameters.DefaultTenant, upgradeParameters.VidmAdminUser, upgradeParameters.VidmAdminPassword, cafeJsonDataFile);
                status = InstallationHelper.CafeRegistrationAsync(cafeInstallDir, registerUserCommand).Result;
                if (!status.ExecuteWithSuccess)
                {
                    notifyInstallError.Invoke(CommonStrings.ErrorUpdatingSolutionUserCertificate.FormatString(status.ExecuteStatusInfo));
                }
                notifyDebuggerEvent.Invoke(status.ExecuteStatusInfo);

                // write the solution user data to sql db
                var importCommand = "MoveRegistrationDataToDb -d \"{0}\" -s \"{1}\" {2} -f \"{3}\" -v".FormatString(sqlBuilder.InitialCatalog, sqlBuilder.DataSource, maskedConnectionString, cafeJsonDataFile);
                // The import reads the same data file path the export wrote, so the three commands
                // must stay in this order.
                status = InstallationHelper.CafeRegistrationAsync(cafeInstallDir, importCommand).Result;
                if (!status.ExecuteWithSuccess)
                {
                    notifyInstallError.Invoke(CommonStrings.ErrorUpdatingSolutionUserCertificate.FormatString(status.ExecuteStatusInfo));
                }
                notifyDebuggerEvent.Invoke(status.ExecuteStatusInfo);
            }
        }

        /// <summary>
        /// Runs the model manager data upgrade as a fixed sequence: point Repoutil at the local
        /// repository, run the MSBuild repository targets with IIS restarts between them, then
        /// record the new version in the database.
        /// </summary>
        public static void UpgradeModelManagerData(ComponentInfo repositoryDataInstallSettings, string databaseConnectionString, bool rollbackCdkWorkflows,
            NotifyInstallErrorEventHandler notifyInstallError,
            NotifyDebuggerEventHandler notifyDebuggerEvent,
            NotifyUserEventHandler notifyUserEvent)
        {
            if (repositoryDataInstallSettings != null)
            {
                var sqlBuilder = new SqlConnectionStringBuilder(databaseConnectionString);
                // SetComponentNewPath leaves a trailing separator, so GetDirectoryName of
                // "C:\A\Model Manager Data\" returns "C:\A\Model Manager Data", the folder itself.
                var installDir = Path.GetDirectoryName(repositoryDataInstallSettings.InstallDirectory);
                // Credential arguments use the "-u" and "-p" pattern; with Windows authentication
                // only the optional encryption flag remains.
                var maskedConnectionString = GetDatabaseConnectionParameters(sqlBuilder.UserID, sqlBuilder.Password, sqlBuilder.IntegratedSecurity, sqlBuilder.Encrypt, "-u {0} -p {1}");

                // Repoutil.exe.config is rewritten first, so the following MSBuild targets that
                // use that folder see the local repository address.
                UpdateRepoutilConfigToCallRepositoryLocally(installDir);

                notifyUserEvent.Invoke(CommonStrings.UpgradeModelManagerDataRunningRepoReg);
                // Formatting the enum with string.Format writes its member name, so InstallType
                // becomes "ConfigurationOnly" in the MSBuild properties.
                var updateRepoArgs = string.Format(CultureInfo.InvariantCulture,
                                                   "\"{0}\" /t:{1} /p:RepoUtilDir=\"{2}\";DBServer=\"{3}\";DBName=\"{4}\";DBConnectParam=\"{5}\";InstallType=\"{6}\"",
                                                   Path.Combine(installDir, "DeployRepository.xml"),
                                                   "UpdateRepo",
                                                   installDir,
                                                   sqlBuilder.DataSource,
                                                   sqlBuilder.InitialCatalog,
                                                   maskedConnectionString,
                                                   InstallationType.ConfigurationOnly);

                UpgradeHelper.RunMSBuild(updateRepoArgs, true, notifyDebuggerEvent, notifyInstallError);

                // IIS is restarted after the UpdateRepo target and again after InstallRepoModel,
                // before the next target runs.
                InternetInformationServiceHelper.IisReset(RestartOption.Restart, notifyUserEvent);

                notifyUserEvent.Invoke(CommonStrings.UpgradeModelManagerDataModelUpgrade);

                RunMSBuildForRepoUtil(installDir, "InstallRepoModel", InstallationType.ConfigurationOnly, maskedConnectionString, sqlBuilder.DataSource, sqlBuilder.InitialCatalog, notifyDebuggerEvent, notifyInstallError);

                InternetInformationServiceHelper.IisReset(RestartOption.Restart, notifyUserEvent);

                notifyUserEvent.Invoke(CommonStrings.UpgradeModelManagerDataRepositoryDataUpgrade);

                RunMSBuildForRepoUtil(installDir, "InstallRepoAWSE", InstallationType.ConfigurationOnly, maskedConnectionString, sqlBuilder.DataSource, sqlBuilder.InitialCatalog, notifyDebuggerEvent, notifyInstallError);

                // The CDK workflow rollback target runs only when the caller asks for it, and
                // always before the final VA registration steps.
                if (rollbackCdkWorkflows)
                {
                    notifyUserEvent.Invoke(CommonStrings.UpgradeModelManagerDataModelCdkRollback);
                    RunMSBuildForRepoUtil(installDir, "CdkWorkflowRollback", InstallationType.ConfigurationOnly, maskedConnectionString, sqlBuilder.DataSource, sqlBuilder.InitialCatalog, notifyDebuggerEvent, notifyInstallError);
                }
                notifyUserEvent.Invoke(CommonStrings.UpgradeModelManagerDataModelDataUpgradeVA);
                RunMSBuildForRepoUtil(installDir, "VARegistrationFinalSteps", InstallationType.ConfigurationOnly, maskedConnectionString, sqlBuilder.DataSource, sqlBuilder.InitialCatalog, notifyDebuggerEvent, notifyInstallError);

                // Update Version in Database
                var version = UpdateModelManagerDataVersion(databaseConnectionString);
                // A row count of zero, meaning no row matched the agent version, is passed over
                // silently.
                if (version != 0)
                {
                    notifyUserEvent.Invoke(CommonStrings.UpdatedModelManagerDataVersion);
                }
            }
        }

        /// <summary>
        /// Builds the credential arguments for the MS SQL Server connection
        /// </summary>
        /// <returns>The database credentials based on Windows Authentication option, and whether or not to use encryption</returns>
        public static string GetDatabaseConnectionParameters(string databaseUser, string databaseUserPassword, bool useWindowsAuthentication, bool databaseSqlEncryptConnection, string userNamePasswordArgumentsPattern)
        {
            // Builds command-line credential text: SQL logins fill the caller's pattern with user
            // and password, and encryption appends " -N ".
            var credentialString = string.Empty;

            // With Windows authentication the user and password are dropped, so "-u {0} -p {1}"
            // gives "" or " -N " depending on encryption.
            if (!useWindowsAuthentication)
            {
                credentialString = string.Format(CultureInfo.InvariantCulture, userNamePasswordArgumentsPattern, databaseUser, databaseUserPassword);
            }
            if (databaseSqlEncryptConnection)
            {
                credentialString += " -N ";
            }

            return credentialString;
        }

        /// <summary>
        /// Reads the connectionString attribute under connectionStrings/add from the backup copy,
        /// not the live file.
        /// </summary>
        public static string GetManagerServiceConnectionStringFromConfig(ManagerServiceInstallSettings managerServiceSettings)
        {
            var nodeRoot = "configuration/connectionStrings/add";
            // For ConfigurationFile "Manager.config" and version 7.0.1 this reads
            // "Manager.config.bak-7.0.1", which must already exist when the method is called.
            var connectionStringPath = "{0}.bak-{1}".FormatString(managerServiceSettings.ConfigurationFile, managerServiceSettings.Version.ToString());

            var connectionString = ConfigurationFileSettingsHelper.GetNodeAttributeValue(connectionStringPath, nodeRoot, "connectionString");

            return connectionString;
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Runs one named target of DeployRepository.xml in the install folder; the CDK version
        /// property always comes from the agent version.
        /// </summary>
        private static void RunMSBuildForRepoUtil(string installDirectory, string target, InstallationType configMode, string connectionParameter,
            string databaseServerName, string databaseName, NotifyDebuggerEventHandler notifyDebuggerEvent, NotifyInstallErrorEventHandler notifyInstallError)
        {
            // Builds quoted MSBuild property values, such as DBServer="db01", so paths and names
            // with spaces stay single values.
            var repoUtilArgs = string.Format(CultureInfo.InvariantCulture,
                                                "\"{0}\" /t:{1} /p:RepoUtilDir=\"{2}\";InstallType=\"{3}\";CdkVersion=\"{4}\";DBServer=\"{5}\";DBName=\"{6}\";DBConnectParam=\"{7}\"",
                                                Path.Combine(installDirectory, "DeployRepository.xml"),
                                                target,
                                                installDirectory,
                                                configMode,
                                                UpgradeHelper.ManagementAgentVersion,
                                                databaseServerName,
                                                databaseName,
                                                connectionParameter);

            UpgradeHelper.RunMSBuild(repoUtilArgs, true, notifyDebuggerEvent, notifyInstallError);
        }

        /// <summary>
        /// Renames the ".bak" assembly copies and the configuration backup back to their original
        /// names after a failed upgrade; each failure only goes to the debugger handler.
        /// </summary>
        private static string RevertFileChangesOnServerUpgradeError(string errorMessage,
            string devExpressFilePreFix,
            string adminSiteConfigFileFullPath,
            string adminSiteBinDirectory,
            NotifyUserEventHandler notifyUserEvent,
            NotifyDebuggerEventHandler notifyDebuggerEvent)
        {
            // The pattern "DevExpress*.bak" finds only the copies UpgradeAdminWebsite made by
            // appending ".bak" to whole file names.
            var files = Directory.GetFiles(adminSiteBinDirectory, devExpressFilePreFix + ".bak");
            notifyUserEvent.Invoke(CommonStrings.UpgradeServerRollingBackOldWebsiteBackup);
            foreach (var file in files)
            {
                // Removing ".bak" turns "DevExpressX.dll.bak" back into "DevExpressX.dll"; the
                // errorMessage passed in is overwritten by the first move.
                if (!FileOperationsHelper.MoveFile(file, file.Replace(".bak", string.Empty), true, out errorMessage))
                {
                    notifyDebuggerEvent.Invoke(CommonStrings.ErrorMovingFile.FormatString(file, errorMessage));
                }
            }

            // The configuration file is restored after the assemblies, and a failure here does not
            // stop the method or raise an install error.
            if (!FileOperationsHelper.MoveFile(adminSiteConfigFileFullPath + ".bak", adminSiteConfigFileFullPath, true, out errorMessage))
            {
                notifyDebuggerEvent.Invoke(CommonStrings.ErrorMovingFile.FormatString(adminSiteConfigFileFullPath, errorMessage));
            }
            // Returns the message from the last move, which the callers shown ignore.
            return errorMessage;
        }

        /// <summary>
        /// Moves every non-null component under the new root; only the manager service is placed at
        /// the root itself rather than in a subfolder.
        /// </summary>
        private static void SetAllComponentsNewPath(string newPath, ManagementModelDataInstallSettings repositoryDataInstallSettings,
            ManagementModelWebServiceInstallSettings repositoryWebInstallSettings, AdminWebAppInstallSettings adminWebInstallSettings, ManagerServiceInstallSettings managerServiceInstallSettings, MssqlServerInstallSettings mssqlServerInstallSettings)
        {
            if (adminWebInstallSettings != null)
            {
                SetComponentNewPath(adminWebInstallSettings, newPath, false);
            }

            if (repositoryDataInstallSettings != null)
            {
                SetComponentNewPath(repositoryDataInstallSettings, newPath, false);
            }

            if (repositoryWebInstallSettings != null)
            {
                SetComponentNewPath(repositoryWebInstallSettings, newPath, false);
            }

            if (managerServiceInstallSettings != null)
            {
                SetComponentNewPath(managerServiceInstallSettings, newPath, true);
            }

            if (mssqlServerInstallSettings != null)
            {
                SetComponentNewPath(mssqlServerInstallSettings, newPath, false);
            }
        }

        private static void SetComponentNewPath(ComponentInfo component, string newRootPath, bool skipComponentName)
        {
            // For InstallDirectory "C:\Old\Website\" and root "C:\New" the folder name "Website"
            // is kept, giving "C:\New\Website\"; with skipComponentName the result is "C:\New\".
            var componentName = skipComponentName ? string.Empty : Path.GetFileName(component.InstallDirectory.TrimEnd(Path.DirectorySeparatorChar));
            // The result always ends with a directory separator, which later callers such as
            // UpgradeModelManagerData rely on when they call GetDirectoryName.
            component.InstallDirectory = Path.Combine(newRootPath, componentName) + Path.DirectorySeparatorChar;
        }

        /// <summary>
        /// Builds a connection string from the repository element of a version 6 web.config; the
        /// server and database attributes must exist or the access throws NullReferenceException.
        /// </summary>
        private static string Get6xDatabaseConnectionString(string configPathFileName)
        {
            var sb = new SqlConnectionStringBuilder();
            var xDoc = new XmlDocument();
            xDoc.Load(configPathFileName);
            var node = xDoc.DocumentElement.SelectSingleNode("/configuration/repository");
            sb.DataSource = node.Attributes["server"].Value;
            sb.InitialCatalog = node.Attributes["database"].Value;

            bool isEncryptConfigured;
            // Encryption is set only when the attribute exists and parses as a boolean; otherwise
            // the builder's default applies.
            if (node.Attributes["encryptSqlConnection"] != null && bool.TryParse(node.Attributes["encryptSqlConnection"].Value, out isEncryptConfigured))
            {
                sb.Encrypt = isEncryptConfigured;
            }

            // A user attribute switches to SQL authentication, and a password attribute is then
            // required; without a user, Windows authentication is used.
            if (node.Attributes["user"] != null)
            {
                sb.UserID = node.Attributes["user"].Value;
                sb.Password = node.Attributes["password"].Value;
            }
            else
            {
                sb.IntegratedSecurity = true;
            }

            // Pool size, MARS, pooling and timeout are fixed values here, not read from the file.
            sb.MaxPoolSize = 200;
            sb.MultipleActiveResultSets = true;
            sb.Pooling = true;
            sb.ConnectTimeout = 200;
            return sb.ConnectionString;
        }

        /// <summary>
        /// Returns true only when the database already carries the agent version; a query error or
        /// empty version returns false so the upgrade tool runs.
        /// </summary>
        private static bool CheckMsSqlServerUpgraded(string databaseConnectionString, NotifyDebuggerEventHandler notifyDebuggerEvent)
        {
            string queryMessage;
            var databaseVersionFromConnectionString = GetDatabaseVersion(databaseConnectionString, out queryMessage);

            if (!string.IsNullOrEmpty(queryMessage))
            {
                notifyDebuggerEvent.Invoke(queryMessage);
            }

            if (!string.IsNullOrEmpty(databaseVersionFromConnectionString))
            {
                // new Version throws when the stored text is not a valid version, which aborts the
                // upgrade; Version equality compares every part, so "7.3" does not equal 7.3.0.
                Version currentDbVersion = new Version(databaseVersionFromConnectionString);
                if (UpgradeHelper.ManagementAgentVersion == currentDbVersion)
                {
                    return true;
                }
            }
            return false;
        }

        [SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters")]
        private static string GetDatabaseVersion(string connectionString, out string queryMessage)
        {
            queryMessage = string.Empty;
            try
            {
                using (SqlConnection sqlConnection = new SqlConnection(connectionString))
                {
                    sqlConnection.Open();

                    using (SqlCommand cmd = new SqlCommand(DbVersionQuery, sqlConnection))
                    {
                        //ExecuteScalar returns the first column in first record. Order by is descending so the first value is the highest
                        object versionOrNull = cmd.ExecuteScalar();
                        // An empty VRM_ID table makes ExecuteScalar return null, which callers
                        // treat like a database that has not yet been upgraded.
                        return InstallationHelper.ConvertFromDBValue<string>(versionOrNull);
                    }
                }
            }
            catch (SqlException ex)
            {
                // Only SqlException is caught; other errors, such as a malformed connection
                // string, propagate to the caller.
                queryMessage = ex.Message;
            }
            return null;
        }

        #endregion Private Methods
    }
}
