namespace EvteTo.RaldaVik.Utilities
{
    using System;
    using System.IO;

    /// <summary>
    /// Contains all constants used by the installer.
    /// </summary>
    public static partial class Constants
    {
        #region Constants for string processing and manipulation

        /// <summary>
        /// Regex for matching all spaces in a string.
        /// </summary>
        public const string SpaceSymbolsRegex = @"\s+";

        /// <summary>
        /// Regex for matching all end-of-line symbols.
        /// </summary>
        public const string NewLineSymbolsRegex = @"(\r\n|\r|\n)";

        /// <summary>
        /// Regex for matching all end-of-line symbols.
        /// </summary>
        public const string NewLineSymbolsEscapedRegex = @"(\\r|\\n)";

        /// <summary>
        /// Regex for extracting the msbuild target from a string.
        /// </summary>
        public const string ExtractMSBuildTargetRegex = "/t:(?<target>[^\\s]+)";

        /// <summary>
        /// Group name of the msbuild target in extracting regex.
        /// </summary>
        public const string ExtractMSBuildTargetGroupName = "target";

        /// <summary>
        /// String prefix for HTTPS.
        /// </summary>
        public const string HttpsSchemeWithSlashes = "https://";

        /// <summary>
        /// String prefix for HTTP.
        /// </summary>
        public const string HttpSchemeWithSlashes = "http://";

        /// <summary>
        /// Formatter for log entries where only two strings are combined, separated by a space.
        /// </summary>
        public const string LogEntryFormatSimple = "{0} {1}";

        /// <summary>
        /// Formatter for log entries where error message and error details are combined.
        /// </summary>
        public const string LogEntryErrorDetailsFormat = "ERROR: {0} Details: {1}";

        /// <summary>
        /// Formatter for log entries where command output is combined.
        /// </summary>
        public const string LogEntryCommandOutputFormat = "{0} [{1}] {2}{3}";

        /// <summary>
        /// Log time format.
        /// </summary>
        public const string LogTimeFormat = "yyyy-MM-dd HH:mm:ss";

        /// <summary>
        /// Formatter for log entries where message timestamp is combined.
        /// </summary>
        public const string LogMessageTimestampFormat = "[UTC:{0} Local:{1}]";

        /// <summary>
        /// Output folder for all the log files produced by the installer.
        /// </summary>
        public const string LogsFolder = "Logs";

        /// <summary>
        /// Config log file name.
        /// </summary>
        public const string VcacConfigLogFile = "Vcac-Config.log";

        /// <summary>
        /// Command output log file name
        /// </summary>
        public const string CommandOutputLogFile = "CommandOutput.log";

        /// <summary>
        /// Separator of an element from a collection.
        /// </summary>
        public const string CommaWithSpaceSeparator = ", ";

        /// <summary>
        /// Separator of an element from a collection.
        /// </summary>
        public const string CommaSeparator = ",";

        /// <summary>
        /// Separator of each word in a fully qualified domain name.
        /// </summary>
        public const string DotSeparator = ".";

        /// <summary>
        /// Space separator.
        /// </summary>
        public const string SpaceSeparator = " ";

        /// <summary>
        /// Separator for the port in a fully qualified URL.
        /// </summary>
        public const string ColonSeparator = ":";

        /// <summary>
        /// Separator for elements in an array.
        /// </summary>
        public const string SemicolonSeparator = ";";

        /// <summary>
        /// Hyphen separator.
        /// </summary>
        public const string HyphenSeparator = "-";

        /// <summary>
        /// Quote separator.
        /// </summary>
        public const string QuoteSeparator = "\"";

        /// <summary>
        /// Slash separator.
        /// </summary>
        public const string SlashSeparator = "/";

        /// <summary>
        /// Hash separator.
        /// </summary>
        public const string HashSeparator = "#";

        /// <summary>
        /// Template for grouping expression inside brackets.
        /// Example: '{(bla bla)}
        /// </summary>
        public const string BracketsTemplate = "({0})";

        /// <summary>
        /// The inner exception messages separator.
        /// </summary>
        public const string InnerExceptionMessagesSeparator = " Details: ";

        /// <summary>
        /// The double hyphen separator.
        /// </summary>
        public const string DoubleHyphenSeparator = "--";
        #endregion

        #region Paths within the Windows registry

        /// <summary>
        /// Path within the Windows registry where all services are stored.
        /// </summary>
        public const string ServicesRegistryPath = @"SYSTEM\CurrentControlSet\Services\";

        /// <summary>
        /// Path to the Windows registry for accessing security protocols for .NET applications.
        /// </summary>
        public const string SecurityProtocolsRegistryKey = @"SYSTEM\CurrentControlSet\Control\SecurityProviders\SCHANNEL\Protocols";

        /// <summary>
        /// Path within the Windows registry where all info for IIS is stored.
        /// </summary>
        public const string IisRegistryPath = @"SOFTWARE\Microsoft\InetStp";

        /// <summary>
        /// Registry value name for major version in InetStp registry virectory.
        /// </summary>
        public const string IisMajorVersionRegKeyValue = @"MajorVersion";

        /// <summary>
        /// Path within the Windows registry where all vRA components are stored.
        /// </summary>
        public const string VraBaseRegistryPath = @"SOFTWARE\Wow6432Node\EvteTo, Inc.";

        /// <summary>
        /// Path within the Windows registry where all management agent info is stored.
        /// </summary>
        public const string ManagementAgentRegistryPath = @"SOFTWARE\Wow6432Node\EvteTo, Inc.\EvteTo vCloud Automation Center Management Agent";

        /// <summary>
        /// Path within the Windows registry where all server components' info is stored.
        /// </summary>
        public const string ServerComponentsRegistryPath = @"SOFTWARE\Wow6432Node\EvteTo, Inc.\EvteTo vCloud Automation Center Server";

        /// <summary>
        /// Database subkey
        /// </summary>
        public const string DatabaseRegistrySubpath = @"\Database";

        /// <summary>
        /// Website subkey
        /// </summary>
        public const string WebsiteRegistrySubpath = @"\Website";

        /// <summary>
        /// Model Manager Web subkey
        /// </summary>
        public const string ModelManagerWebRegistrySubpath = @"\ModelManagerWeb";

        /// <summary>
        /// Model Manager Data subkey
        /// </summary>
        public const string ModelManagerDataRegistrySubpath = @"\ModelManagerData";

        /// <summary>
        /// Manager Service subkey
        /// </summary>
        public const string ManagerServiceRegistrySubpath = @"\ManagerService";

        #endregion

        #region Relative paths within specific components

        /// <summary>
        /// Path within each of the server components to the vCAC config file.
        /// </summary>
        public const string CafeVcacConfigRelativePath = @"Server\Model Manager Data\Cafe";

        #endregion

        #region Registry keys

        /// <summary>
        /// Registry value for config tool installation path.
        /// </summary>
        public const string ConfigToolPathRegKeyValue = @"ConfigToolInstallRootPath";

        /// <summary>
        /// Registry value for database installation path.
        /// </summary>
        public const string RaldaVikInstallRegKeyValue = @"InstallRootPath";

        /// <summary>
        /// Registry value for website name.
        /// </summary>
        public const string WebsiteNameRegKeyValue = @"WebsiteName";

        /// <summary>
        /// Registry key for website https port.
        /// </summary>
        public const string HttpsPortRegKeyValue = @"HttpsPort";

        /// <summary>
        /// Registry key for components install condition.
        /// </summary>
        public const string ComponentConditionRegKey = @"ComponentCondition";

        /// <summary>
        /// Blueprint management agent "TargetVersion" registry value.
        /// </summary>
        public const string ManagementAgentTargetVersionRegistryValue = "TargetVersion";

        /// <summary>
        /// The section in the management agent configuration file which holds information about the node identifier.
        /// </summary>
        public const string ManagementAgentConfigurationSectionName = "agentConfiguration";

        /// <summary>
        /// The node identifier attribute in the management agent configuration file.
        /// </summary>
        public const string ManagementAgentNodeIdAttributeName = "id";

        /// <summary>
        /// Called 'Raldavik Maintenance Mode' in the Blueprint UX.
        /// </summary>
        public const string RaldaVikMaintenanceModeRegKeyValue = "RaldaVikMaintenanceMode";

        /// <summary>
        /// Registry value for skipping MSDTC settings validation.
        /// </summary>
        public const string SkipMsdtcSettingsValidationRegKeyValue = "SkipMsdtcSettingsValidation";

        /// <summary>
        /// Represents attribute in Windows Service Registry which holds if the Service should be start automatically or should be triggered.
        /// </summary>
        public const string DisabledByDefaultRegistryValueName = "DisabledByDefault";

        /// <summary>
        /// Represents attribute in Windows Service Registry which holds the node / VMHost ID of the Windows System Service.
        /// </summary>
        public const string NodeIdRegistryValueName = "NodeId";

        /// <summary>
        /// Represents a "Enabled" Registry value name.
        /// </summary>
        public const string EnabledRegistryValueName = "Enabled";

        /// <summary>
        /// The Windows Service configuration.
        /// </summary>
        public const string ImagePathServiceRegistryValue = "ImagePath";
        #endregion

        #region TLS related registry keys

        /// <summary>
        /// Registry key path for TLS 1.2.
        /// </summary>
        public const string Tls12RegistryKeyName = SecurityProtocolsRegistryKey + @"\TLS 1.2";

        /// <summary>
        /// Registry key path for TLS 1.2 client.
        /// First placeholder should be filled with the full path to <c>TLS 1.2</c> registry key
        /// <see cref="Tls12RegistryKeyName"/>.
        /// </summary>
        public const string SecurityProtocolClientRegistryKey = @"{0}\Client";

        /// <summary>
        /// Registry key path for TLS 1.2 server.
        /// First placeholder should be filled with the full path to <c>TLS 1.2</c> registry key
        /// <see cref="Tls12RegistryKeyName"/>.
        /// </summary>
        public const string SecurityProtocolServerRegistryKey = @"{0}\Server";

        /// <summary>
        /// App key for strong cryptography.
        /// </summary>
        public const string StrongCryptoNetAppKey = "SchUseStrongCrypto";

        /// <summary>
        /// App key for system default TLS version.
        /// </summary>
        public const string DefaultTlsVersionNetAppKey = "SystemDefaultTlsVersions";

        /// <summary>
        /// Registry key for WOW64 .NET in HKLM\SOFTWARE.
        /// </summary>
        public const string NetFrameworkFor32BitVersionRegistryPath = @"SOFTWARE\Microsoft\.NetFramework\v4.0.30319";

        /// <summary>
        /// Registry key for 64 bit .NET in HKLM\SOFTWARE.
        /// </summary>
        public const string NetFrameworkFor64BitVersionRegistryPath = @"SOFTWARE\Wow6432Node\Microsoft\.NetFramework\v4.0.30319";

        #endregion

        #region Configuration file names

        /// <summary>
        /// Configuration file name for the repository utility.
        /// </summary>
        public const string RepoutilConfigFileName = "Repoutil.exe.config";

        /// <summary>
        /// Managerservice configuration file name
        /// </summary>
        public const string ManagerServiceConfigurationFileName = "ManagerService.exe.config";

        /// <summary>
        /// Management agent configuration file name
        /// </summary>
        public const string ManagementAgentConfigurationFileName = "EvteTo.RaldaVik.Management.Agent.exe.Config";

        /// <summary>
        /// Web configuration file name
        /// </summary>
        public const string ModelManagerWebConfigurationFileName = "web.config";

        /// <summary>
        /// Configuration key for Failover Mode Flag
        /// </summary>
        public const string ManagerServiceFailoverModeConfigKey = "FailoverModeEnabled";

        /// <summary>
        /// Configuration key for Failover Node State
        /// </summary>
        public const string ManagerServiceFailoverNodeStateConfigKey = "FailoverNodeState";

        /// <summary>
        /// Configuration key for the time interval between successive pings
        /// </summary>
        public const string ManagerServiceFailoverPingIntervalConfigKey = "FailoverPingIntervalMilliseconds";

        /// <summary>
        /// Configuration key for the default number of milliseconds between successive pings
        /// </summary>
        public const string ManagerServiceFailoverPingIntervalDefaultValue = "30000";

        /// <summary>
        /// Maximum attempts to ping database.
        /// </summary>
        public const string ManagerServiceFailoverMaxFailedDatabasePingAttemptsConfigKey = "FailoverMaxFailedDatabasePingAttepts";

        /// <summary>
        /// Maximum attempts to ping database (5 as default value).
        /// </summary>
        public const string ManagerServiceFailoverMaxFailedDatabasePingAttemptsDefaultValue = "5";

        /// <summary>
        /// Maximum attempts to ping repository.
        /// </summary>
        public const string ManagerServiceFailoverMaxFailedRepositoryPingAttemptsConfigKey = "FailoverMaxFailedRepositoryPingAttepts";
        /// <summary>
        /// Maximum attempts to ping repository (5 as default value).
        /// </summary>
        public const string ManagerServiceFailoverMaxFailedRepositoryPingAttemptsDefaultValue = "5";
        /// <summary>
        /// Configuration value for the active mode
        /// </summary>
        public const string ManagerServiceFailoverNodeStateActive = "active";

        /// <summary>
        /// Configuration value for the passive mode
        /// </summary>
        public const string ManagerServiceFailoverNodeStatePassive = "passive";

        /// <summary>
        /// Service name for the Manager Service
        /// </summary>
        public const string ManagerServiceServiceName = "EvteTo vCloud Automation Center Service";

        /// <summary>
        /// Service name for the Management Agent
        /// </summary>
        public const string ManagementAgentServiceName = "EvteTo vCloud Automation Center Management Agent";
        #endregion

        #region CLI commands

        /// <summary>
        /// Netsh command name.
        /// </summary>
        public const string NetshCommandName = "netsh";

        /// <summary>
        /// Delete ssl certificate binding argument for netsh.
        /// </summary>
        public const string NetshDeleteSslCertificateBindingArgument = @"http delete sslcert ipport=0.0.0.0:{0}";

        /// <summary>
        /// Show ssl certificate binding argument for netsh.
        /// </summary>
        public const string NetshShowSslCertificateBindingArgument = @"http show sslcert ipport=0.0.0.0:{0}";

        /// <summary>
        /// Add ssl certificate binding argument for netsh.
        /// </summary>
        public const string NetshAddSslCertificateBindingArgument = @"http add sslcert ipport=0.0.0.0:{0} certhash={1} appid={2}";

        /// <summary>
        /// NETSH delete command error message on non-existing ssl certificate binding.
        /// </summary>
        public static readonly string NetshDeleteNonExistingBindingError = @"Error: 2" + Environment.NewLine;

        /// <summary>
        /// NETSH reports that specified ssl certificate can not be found.
        /// </summary>
        public const string NetshCertificateNotBoundMessage = "The system cannot find the file specified.";

        /// <summary>
        /// Regex for extracting certificate thumbprint from NETSH message.
        /// </summary>
        public const string NetshThumbprintMatchingRegex = @"Certificate Hash.*(?<thumbprint>[0-9a-f]{40})";

        /// <summary>
        /// Group name of thumbprint inside NETSH messsage regex.
        /// </summary>
        public const string NetshThumbprintMatchingGroupName = "thumbprint";
        #endregion

        #region PowerShell options

        /// <summary>
        /// The powershell policy.
        /// </summary>
        public const string PowerShellPolicyRootKey = @"Software\Policies\Microsoft\Windows\PowerShell";

        /// <summary>
        /// Indicates if scripts are enabled.
        /// </summary>
        public const string PowerShellEnableScripts = "EnableScripts";

        /// <summary>
        /// Indicates the script execution policy.
        /// </summary>
        public const string PowerShellExecutionPolicy = "ExecutionPolicy";

        /// <summary>
        /// Configures signing requirements for Windows PowerShell scripts and for configuration files that are loaded by Windows PowerShell.
        /// </summary>
        public const string PowerShellRemoteSignedPolicy = "RemoteSigned";
        #endregion

        #region HTTP stuff

        /// <summary>
        /// The repository url format.
        /// </summary>
        public const string RepositoryUrlFormat = HttpsSchemeWithSlashes + "{0}/repository/";

        /// <summary>
        /// The IIS-related url format pointing to "localhost".
        /// </summary>
        public const string IisLocalhostAddressWithPort = HttpsSchemeWithSlashes + "localhost:{0}";

        /// <summary>
        /// The IIS-related default url pointing to "localhost".
        /// </summary>
        public const string IisLocalhostDefaultAddress = HttpSchemeWithSlashes + "localhost:80";
        #endregion

        #region Installation folders

        /// <summary>
        /// The default vCAC folder, relative to a base location.
        /// </summary>
        public const string DefaultVcacFolder = @"EvteTo\vCAC\";

        /// <summary>
        /// The vCAC folder within the temporary folder.
        /// </summary>
        public static readonly string InstallFolderLocation = Path.Combine(Path.GetTempPath(), DefaultVcacFolder);

        /// <summary>
        /// The vCAC installation folder within the 32-bit program files folder.
        /// </summary>
        public static readonly string VcacInstallationFolder = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ProgramFilesX86), DefaultVcacFolder);
        #endregion

        #region Windows Installer stuff

        /// <summary>
        /// The 'ProductVersion' property name of a vCAC component's MSI installer.
        /// </summary>
        public const string WindowsInstallerPropertyProductVersion = "ProductVersion";

        /// <summary>
        /// The COM type of the Windows Installer.
        /// </summary>
        public const string WindowsInstallerTypeName = "WindowsInstaller.Installer";

        /// <summary>
        /// The SQL query for selecting a property from the installer databse.
        /// </summary>
        public const string WindowsInstallerPropertyQuery = "SELECT * FROM Property WHERE Property = '{0}'";

        /// <summary>
        /// Extension for MSI installer files.
        /// </summary>
        public const string WindowsInstallerFileExtension = "msi";
        #endregion

        #region Web HTTP-related constants

        /// <summary>
        /// The ETag response header name.
        /// </summary>
        public const string ETagHeaderName = "ETag";

        #endregion
    }
}
