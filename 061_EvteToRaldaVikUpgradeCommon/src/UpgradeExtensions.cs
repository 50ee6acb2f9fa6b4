/*
 * Extension methods for upgrade steps. They move a component's install directory and record it in
 * the registry, read install and root paths, and apply a condition to filtered components. They
 * also build database connection strings from three kinds of install settings and upgrade the Wapi
 * component. The Wapi upgrade runs three steps in a fixed order: it runs the downloaded installer,
 * copies settings from the "<config>.bak-<version>" backup into the new configuration file, then
 * writes registry values. Configure reads that backup file, so it must already exist when Upgrade
 * is called.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data.SqlClient;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using Microsoft.Practices.EnterpriseLibrary.Logging.Configuration;
using Microsoft.Win32;
using EvteTo.RaldaVik.ComponentHelper;
using EvteTo.RaldaVik.Installation.Common;
using EvteTo.RaldaVik.Utilities;

namespace EvteTo.RaldaVik.Upgrade.Common
{
    /// <summary>
    /// With no access modifier the class is internal. The attribute marks it as not CLS-compliant.
    /// </summary>
    [CLSCompliant(false)]
    static class UpgradeExtensions
    {
        /// <summary>
        /// XPath of the appSettings entry whose key is repositoryAddress. Configure writes the
        /// repository address into its value attribute.
        /// </summary>
        const string RepositoryConfigPath = "/configuration/appSettings/add[@key='repositoryAddress']";

        /// <summary>
        /// Moves the component under installPath while keeping its last folder name, then writes
        /// the new path to the InstallRootPath registry value. Example: InstallDirectory
        /// "C:\Old\Agent\" with installPath "D:\New" becomes "D:\New\Agent\". With skipName set it
        /// becomes "D:\New\". A null component is ignored.
        /// </summary>
        public static void ChangeInstallDirectory(this ComponentInfo component, string installPath, bool skipName = false)
        {
            if (component != null)
            {
                // The trailing separator is trimmed first because Path.GetFileName returns an
                // empty string for a path ending in a separator.
                string compName = skipName ? string.Empty : Path.GetFileName(component.InstallDirectory.TrimEnd(Path.DirectorySeparatorChar));
                // The stored directory always gets a trailing backslash, which later callers trim
                // again (see GetInstallDirectory).
                component.InstallDirectory = Path.Combine(installPath, compName) + "\\";
                InstallationHelper.ChangeRegistryValue<string>(RegistryHive.LocalMachine, component.RegistryKey, "InstallRootPath", component.InstallDirectory, RegistryValueKind.String);
            }
        }

        /// <summary>
        /// Returns null for a null component or an empty directory. Otherwise it strips trailing
        /// primary separators only, e.g. "C:\X\Agent\" gives "C:\X\Agent".
        /// </summary>
        public static string GetInstallDirectory(this ComponentInfo component)
        {
            if (component == null || string.IsNullOrEmpty(component.InstallDirectory))
                return null;

            return component.InstallDirectory.TrimEnd(Path.DirectorySeparatorChar);
        }

        /// <summary>
        /// Applies the condition to each component that matches predicate. It returns true only if
        /// every call returned true, and true when nothing matches. Because &amp;= does not
        /// short-circuit, every matching component is still changed after one of them fails.
        /// </summary>
        public static bool ChangeConditions<T>(this IEnumerable<T> components, ComponentCondition condition, Func<T, bool> predicate) where T : ComponentInfo
        {
            bool retVal = true;
            var comps = components.Where(c => predicate(c));

            foreach (var c in comps)
                retVal &= c.ChangeCondition(condition);

            return retVal;
        }
        /// <summary>
        /// Reads web.config in the model manager's install directory. Major version 6 uses the
        /// local XML parser; any other version uses the IIS helper. installDirectory is set only
        /// when a connection string was found. In that case it is the root install path combined
        /// with the database feature folder. Otherwise both results are null.
        /// </summary>
        public static string GetDatabaseConnectionString(this ManagementModelWebServiceInstallSettings modelManagerWeb, out string installDirectory)
        {
            installDirectory = null;
            string dbconnString = null;

            if (modelManagerWeb != null)
            {
                string installPath = Path.Combine(modelManagerWeb.InstallDirectory, "web.config");

                if (modelManagerWeb.Version.Major == 6)
                {
                    dbconnString = Get6xDatabaseConnectionString(installPath);
                }
                else
                {
                    dbconnString = InternetInformationServiceHelper.GetRepositoryConnectionString(installPath);
                }
            }

            if (!string.IsNullOrEmpty(dbconnString))
            {
                // Reached only when a connection string was read, which requires modelManagerWeb
                // to be non-null, so modelManagerWeb is a real object here.
                installDirectory = Path.Combine(Utility.GetRootInstallPath(modelManagerWeb.InstallDirectory), CommandConstants.CustomInstallFeatureDatabase);
                return dbconnString;
            }

            return null;
        }
        /// <summary>
        /// Reads the connectionString attribute from the manager service's backup configuration,
        /// whose name is the configuration file followed by ".bak-" and the version, e.g.
        /// "app.config.bak-6.2.1". Unlike the model manager overload, installDirectory is the
        /// service's own install directory. It stays null when no connection string is found.
        /// </summary>
        public static string GetDatabaseConnectionString(this ManagerServiceInstallSettings managerService, out string installDirectory)
        {
            installDirectory = null;
            string dbconnString = null;

            if (managerService != null)
            {
                var configFile = ExtensionMethods.FormatString("{0}.bak-{1}", managerService.ConfigurationFile, managerService.Version.ToString());
                var dbconnData = ConfigurationFileSettingsHelper.GetNodeAttributeValue(configFile, "configuration/connectionStrings/add", "connectionString");

                if (!string.IsNullOrEmpty(dbconnData))
                {
                    dbconnString = dbconnData;
                    installDirectory = managerService.InstallDirectory;
                }
            }

            return dbconnString;
        }

        /// <summary>
        /// Builds the connection string from the stored database settings rather than from any
        /// file. installDirectory and the result stay null when database is null or the built
        /// string is empty.
        /// </summary>
        public static string GetDatabaseConnectionString(this MssqlServerInstallSettings database, out string installDirectory)
        {
            installDirectory = null;
            string dbconnString = null;
            SqlConnectionStringBuilder connectionStringBuilder = new SqlConnectionStringBuilder();

            if (database != null)
            {
                connectionStringBuilder.InitialCatalog = database.Catalog;
                connectionStringBuilder.DataSource = database.Server;
                connectionStringBuilder.Encrypt = database.UseEncryption;
                connectionStringBuilder.UserID = database.UserName;
                connectionStringBuilder.Password = database.Password;
                connectionStringBuilder.IntegratedSecurity = database.WindowsAuthentication;

                if (!string.IsNullOrEmpty(connectionStringBuilder.ConnectionString))
                {
                    dbconnString = connectionStringBuilder.ConnectionString;
                    installDirectory = database.InstallDirectory;
                }
            }

            return dbconnString;
        }

        /// <summary>
        /// Optionally trims trailing separators of both kinds before resolving the root, whereas
        /// GetInstallDirectory trims only the primary separator. Returns null for a null component
        /// or an empty directory.
        /// </summary>
        public static string GetRootPath(this ComponentInfo component, bool removePathSeparator)
        {
            if (component != null && !string.IsNullOrEmpty(component.InstallDirectory))
                return Utility.GetRootInstallPath(removePathSeparator ? component.InstallDirectory.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar) : component.InstallDirectory);

            return null;
        }

        public static string ToVersionString(this Version version)
        {
            const string versionStringPattern = @"Version={0}.{1}.0.0";
            return string.Format(CultureInfo.InvariantCulture, versionStringPattern, version.Major, version.Minor);
        }

        /// <summary>
        /// A null wapi does nothing. RunInstaller throws UpgradeFailedException when the installer
        /// reports failure, so configuration and registry changes happen only after a successful
        /// install.
        /// </summary>
        public static void Upgrade(this WapiInstallSettings wapi, InstallParameters parameters, NotifyUserEventHandler notifyUserEvent, NotifyDebuggerEventHandler notifyDebuggerEvent,
            NotifyInstallationFailedEventHandler notifyInstallationFailedEvent)
        {
            if (wapi != null)
            {
                RunInstaller(wapi, parameters, notifyUserEvent, notifyDebuggerEvent, notifyInstallationFailedEvent);
                Configure(wapi);
                UpdateRegistry(wapi);
            }
        }

        private static void RunInstaller(this WapiInstallSettings wapi, InstallParameters parameters, NotifyUserEventHandler notifyUserEvent, NotifyDebuggerEventHandler notifyDebuggerEvent,
            NotifyInstallationFailedEventHandler notifyInstallationFailedEvent)
        {
            var setupFilePath = InstallationHelper.DownloadInstaller(parameters, CommandConstants.WapiSetupFileName, null, null);
            // The downloaded file's folder, a log path of Wapi-Setup.log under the install logs
            // folder, the template and comment file names and a logPath/logFileName dictionary are
            // handed to the command-line installer.
            var result = InstallationHelper.RunCommandLineInstaller(wapi.InstallDirectory, Path.GetDirectoryName(setupFilePath), Path.Combine(Embed.GetInstallLogsFullPath(null), "Wapi-Setup.log"),
                "All", "Wapi Custom Setup", "vCAC-WAPI-Custom-Setup.Template.txt", "vCAC-WAPI-Custom-Setup.Comment.txt", CommonStrings.ErrorInstallingWapi,
                SyntaxHelper.Dictionary(new { logPath = Embed.GetInstallLogsFullPath(null), logFileName = "Wapi-Setup.log" }), notifyUserEvent, notifyDebuggerEvent, notifyInstallationFailedEvent);

            if (!result)
            {
                throw new UpgradeFailedException(CommonStrings.ErrorUpgradingWapi, UpgradeErrorCode.General);
            }
        }

        /// <summary>
        /// The old settings come from the backup copy
        /// "&lt;ConfigurationFile&gt;.bak-&lt;Version&gt;", while the new ConfigurationFile is the
        /// target. The log file path is copied only when the named listener yields one. The modules
        /// section and repository address are then updated in the new file.
        /// </summary>
        private static void Configure(this WapiInstallSettings wapi)
        {
            var config = ConfigurationFileSettingsHelper.GetConfigurationFromFile(string.Format(CultureInfo.InvariantCulture, "{0}.bak-{1}", wapi.ConfigurationFile, wapi.Version.ToString()));
            var logFilePath = GetLogFilePathFromConfigFile<RollingFlatFileTraceListenerData>(config, wapi.LogFileListenerName);
            if (!string.IsNullOrEmpty(logFilePath))
            {
                ConfigurationFileSettingsHelper.UpdateLogFileConfiguration(wapi.ConfigurationFile, logFilePath);
            }

            ConfigurationFileSettingsHelper.UpdateModulesConfiguration(wapi.ConfigurationFile);
            var repositoryAddress = ConfigurationFileSettingsHelper.GetRepositoryAddressFromConfigFile(config);
            // OriginalString writes the address exactly as it was read rather than in its
            // normalised Uri form.
            ConfigurationFileSettingsHelper.UpdateNodeAttributeValue(wapi.ConfigurationFile, UpgradeExtensions.RepositoryConfigPath, "value", repositoryAddress.OriginalString);
        }

        /// <summary>
        /// Marks the Wapi as configured with a ConfiguredStatus of 1, then records its website name
        /// and port under the component's registry key.
        /// </summary>
        private static void UpdateRegistry(this WapiInstallSettings wapi)
        {
            InstallationHelper.ChangeRegistryValue<int>(RegistryHive.LocalMachine, wapi.RegistryKey, "ConfiguredStatus", 1, RegistryValueKind.DWord);
            InstallationHelper.ChangeRegistryValue<string>(RegistryHive.LocalMachine, wapi.RegistryKey, "WebsiteName", wapi.WebsiteName, RegistryValueKind.String);
            InstallationHelper.ChangeRegistryValue<int>(RegistryHive.LocalMachine, wapi.RegistryKey, "HttpsPort", wapi.Port, RegistryValueKind.String);
        }

        /// <summary>
        /// Takes the first LoggingSettings section, finds the listener by name and reads its
        /// FileName property through reflection, so any listener data type with that property
        /// works. Returns null when config is null, the listener is absent or it has no FileName
        /// property.
        /// </summary>
        private static string GetLogFilePathFromConfigFile<T>(Configuration config, string logListenerName)
        {
            string logFilePath = null;

            if (config != null)
            {
                var loggingSetting = config.Sections.OfType<LoggingSettings>().FirstOrDefault();
                var traceListeners = loggingSetting.TraceListeners;
                var traceListenerData = traceListeners.Get(logListenerName);

                if (traceListenerData != null)
                {
                    PropertyInfo fileNameInfo = traceListenerData.GetType().GetProperty("FileName");

                    if (fileNameInfo != null)
                    {
                        logFilePath = fileNameInfo.GetGetMethod().Invoke(traceListenerData, null) as string;
                    }
                }
            }

            return logFilePath;
        }

        /// <summary>
        /// Builds a connection string from the attributes of the /configuration/repository element.
        /// server and database are read directly. encryptSqlConnection is applied only when present
        /// and parseable as a bool, e.g. "true" or "False". A user attribute switches to SQL login
        /// with its password; without it, integrated security is used.
        /// </summary>
        private static string Get6xDatabaseConnectionString(string configPathFileName)
        {
            var connBuilder = new SqlConnectionStringBuilder();

            var doc = new XmlDocument();
            doc.Load(configPathFileName);

            XmlNode node = doc.DocumentElement.SelectSingleNode("/configuration/repository");
            connBuilder.DataSource = node.Attributes["server"].Value;
            connBuilder.InitialCatalog = node.Attributes["database"].Value;
            bool encryptSqlConnection;
            if (node.Attributes["encryptSqlConnection"] != null && Boolean.TryParse(node.Attributes["encryptSqlConnection"].Value, out encryptSqlConnection))
            {
                connBuilder.Encrypt = encryptSqlConnection;
            }
            if (node.Attributes["user"] != null)
            {
                connBuilder.UserID = node.Attributes["user"].Value;
                connBuilder.Password = node.Attributes["password"].Value;
            }
            else
            {
                connBuilder.IntegratedSecurity = true;
            }

            // Fixed values: a pool of up to 200 connections, multiple active result sets, pooling
            // on and a 200-second connect timeout.
            connBuilder.MaxPoolSize = 200;
            connBuilder.MultipleActiveResultSets = true;
            connBuilder.Pooling = true;
            connBuilder.ConnectTimeout = 200;

            if (string.IsNullOrEmpty(connBuilder.ConnectionString))
            {
                return null;
            }
            else
            {
                return connBuilder.ConnectionString;
            }
        }
    }
}
