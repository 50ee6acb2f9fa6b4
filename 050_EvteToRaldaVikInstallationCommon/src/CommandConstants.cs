/*
 * Holds the installer's shared string, number and path constants: file names, registry paths,
 * service names, configuration XPath queries, log and URL format strings, regular expressions and
 * size limits. Members declared const are compile-time literals, so code in other assemblies keeps
 * the old value until it is rebuilt, while static readonly members are set once when the type is
 * first used. A few members are built from others: some const members are joined at compile time,
 * and the two folder paths are resolved from the running application's base directory.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;

namespace EvteTo.RaldaVik.Installation.Common
{
    public static class CommandConstants
    {
        public const string RaldaVikComponentConfiguredStatusRegKeyValue = "ConfiguredStatus";
        public const string DEMInstallRegKeyValue = "InstallDir";

        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Wapi")]
        public static readonly string WapiSetupFileName = "vCAC-Wapi-Setup.exe";
        public static readonly string ServerSetupFileName = "vCAC-Server-Setup.exe";
        public static readonly string ManagementAgentSetupFileName = "vCAC-RaldaVikManagementAgent-Setup.msi";
        public static readonly string AgentsSetupFileName = "VrmAgentInstaller.msi";
        public static readonly string DemsSetupFileName = "WorkflowManagerInstaller.msi";
        /// <summary>
        /// Both paths sit under Wow6432Node, the subtree through which 64-bit Windows shows the
        /// 32-bit registry view.
        /// </summary>
        public static readonly string AgentRegistryPath = @"SOFTWARE\Wow6432Node\EvteTo, Inc.\EvteTo vCloud Automation Center Agents";
        public static readonly string DemRegistryPath = @"SOFTWARE\Wow6432Node\EvteTo, Inc.\EvteTo vCloud Automation Center DEM";

        /// <summary>
        /// The Full and Client keys are the two .NET Framework 4 setup profiles, each checked under
        /// the 32-bit registry view.
        /// </summary>
        public static readonly string DotNet4FrameworkPathFull = @"SOFTWARE\Wow6432Node\Microsoft\NET Framework Setup\NDP\v4\Full";
        public static readonly string DotNet4FrameworkPathClient = @"SOFTWARE\Wow6432Node\Microsoft\NET Framework Setup\NDP\v4\Client";

        public const string ManagerServiceServiceName = "EvteTo vCloud Automation Center Service";
        public const string ManagementAgentServiceName = "EvteTo vCloud Automation Center Management Agent";

        public static readonly string TemporaryUserProfileFolder = "TEMP";

        public static readonly string CustomInstallFeatureDatabase = "Database";
        public static readonly string CustomInstallFeatureOnlyWebsite = "Website";
        public static readonly string CustomInstallFeatureOnlyModelManagerData = "ModelManagerData";
        public static readonly string CustomInstallFeatureOnlyModelManagerWeb = "ModelManagerWeb";
        /// <summary>
        /// These comma-separated lists repeat the single feature names above, so renaming a feature
        /// means editing every list that contains it.
        /// </summary>
        public static readonly string CustomInstallFeatureWeb = "Website,ModelManagerWeb";
        public static readonly string CustomInstallFeatureWebModelManagerData = "Website,ModelManagerWeb,ModelManagerData";
        public static readonly string CustomInstallFeatureManagerService = "ManagerService";
        public static readonly string CustomInstallAllFeatures = "All";

        // DEM roles
        public static readonly string DemRoleOrchestrator = "Orchestrator";
        public static readonly string DemRoleWorker = "Worker";

        /// <summary>
        /// Placeholder 0 takes a file name, so "setup.msi" becomes "/installer/setup.msi".
        /// </summary>
        public static readonly string VirtualAppResourceDownloadLocation = "/installer/{0}";
        public static readonly string ComponentRegistryUrl = "https://{0}/component-registry/services/status/current";

        public const string WebConfigFileName = "web.config";
        public const string DEMConfigFileName = "WellaNor.DEM.exe.config";
        /// <summary>
        /// The XPath selects the add element whose name attribute is vcac-repository under
        /// connectionStrings, starting from the document's configuration root.
        /// </summary>
        public const string RepositoryConnectionStringLocation = @"configuration/connectionStrings/add[@name='vcac-repository']";
        public const string ManagerServiceEndpointLocation = @"configuration/system.serviceModel/client/endpoint[@contract='Provision']";
        public const string EndpointAddressAttributeName = "address";
        public const string AppSettingsLocation = "configuration/appSettings";
        /// <summary>
        /// This path is relative and has no configuration prefix, so it is evaluated from the node
        /// that AppSettingsLocation selects.
        /// </summary>
        public const string InstanceNameAppSetting = "add[@key='InstanceName']";
        public const string RepositoryAddressAppSetting = "add[@key='" + RepositoryBaseUriSettingName + "']";
        public const string AppSettingValueAttributeName = "value";
        public const string VcacWebsiteVirtualDirectory = "vcac";
        public const string RepositoryWebsiteVirtualDirectory = "Repository";

        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Wapi")]
        public const string WapiWebsiteVirtualDirectory = "WAPI";
        public const string Localhost = "localhost";
        public static readonly Guid ManagerServiceAppId = new Guid("ADB46C0E-7210-4F23-B7EA-172E99643129");

        /// <summary>
        /// Path.Combine joins the base directory with the folder name, so a base of C:\app\ yields
        /// C:\app\Management.Commands.Pipeline; the value is fixed when the type initializes.
        /// </summary>
        public static readonly string PipelinePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Management.Commands.Pipeline");
        public static readonly string AddInsPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Management.Commands.AddIns");

        public const string LogsFolder = "Logs";
        public const string InstallationCommandsLogFileName = "InstallationCommands.log";
        /// <summary>
        /// Slots 0 and 1 fill the UTC and local timestamps, slot 2 the bracketed tag, and slots 3
        /// and 4 follow the fixed name pair.
        /// </summary>
        public const string TelemetryLoglineFormat = "[UTC:{0} Local:{1}] [{2}]: - name=\"vcac.raldavik.installer\" {3}{4}";
        /// <summary>
        /// HH is the 24-hour clock, so 3 PM formats as 15 rather than 03.
        /// </summary>
        public const string LogTimeFormat = "yyyy-MM-dd HH:mm:ss";
        public const string LogMessageTimestampFormat = "[UTC:{0} Local:{1}]";
        public const string LogEntryFormat = "{0} : {1}{2}";
        public const string LogInsightAgentSetupFileName = "EvteTo-Log-Insight-Agent.msi";

        // Keys of the installer command-line templates
        public const string InstallerConfigMasterFolder = CommandVariables.InstallFolder;
        public const string InstallerConfigLogFolder = CommandVariables.LogFolder;
        public const string InstallerConfigLogName = CommandVariables.LogFileName;
        public const string InstallerConfigServerHost = "SERVER_HOST";
        public const string InstallerConfigServerProtocol = "SERVER_PROTOCOL";
        public const string InstallerConfigServerPort = "SERVER_PORT";
        public const string LogInsightAgentSyslogProtocol = "syslog";
        public const string LogInsightAgentCfapiProtocol = "cfapi";
        public const string LogInsightAgentDefaultPort = "9000";
        public const string LogInsightServiceName = "LogInsightAgentService";
        public const string LogInsightUpdaterServiceName = "LogInsightAgentUpdaterService";

        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Wapi")]
        public const string WapiStatusUrl = "https://{0}/wapi/api/status/web";
        public const string WapiRegisteredStatus = "REGISTERED";
        /// <summary>
        /// TimeSpan(hours, minutes, seconds) here is ten minutes, and the trust-verification
        /// timeout below is the same.
        /// </summary>
        public static readonly TimeSpan WapiHealthCheckTimeout = new TimeSpan(0, 10, 0);
        public static readonly TimeSpan TrustVerificationTimeout = new TimeSpan(0, 10, 0);
        public const int WapiHealthCheckDelay = 30000;

        public static readonly int WindowsServiceNameMaxLength = 80;
        public static readonly int PathMaxLength = 150;
        public static readonly int DatabaseNameMaxLength = 128;
        public static readonly int DatabasePathMaxLength = 250;

        // Regular expression to extract Data Source from Connection strings (URI or well formed). NOTE: Semicolon (;) is a reserved character
        // in Data Source property value, for more info see http://msdn.microsoft.com/library/ms253895(v=vs.110).aspx.
        public const string DataSourceRegex = @"Data Source=(?<protocol>\w+:)?[^,:;]+(?<port>,\d+)?[^;]*;";
        public const string PortRegexGroupName = "port";
        public const string ProtocolRegexGroupName = "protocol";

        public const string DataSourceProperty = "Data Source=";
        public const string TcpProtocolPrefix = "tcp:";

        /// <summary>
        /// xp_fileexist is the SQL Server extended procedure that reports whether a path exists;
        /// its result set has a column with the name below.
        /// </summary>
        public const string SqlFileExistCommand = "xp_fileexist";
        public const string SqlFileIsDirectoryColumn = "File is a Directory";
        public const string SqlFileNameParameter = "@FileName";

        public static readonly string CommonNameEquals = "CN=";
        public static readonly string UserPrincipleNameDomainDelimiter = "@";
        public static readonly string MasterDatabaseName = "master";

        /// <summary>
        /// These are the Windows user-right names for granting or denying batch-job and service
        /// logon.
        /// </summary>
        public static readonly string BatchLogOnRight = "SeBatchLogonRight";
        public static readonly string ServiceLogOnRight = "SeServiceLogonRight";
        public static readonly string DenyBatchLogOnRight = "SeDenyBatchLogonRight";
        public static readonly string DenyServiceLogOnRight = "SeDenyServiceLogonRight";

        /// <summary>
        /// The label may be 1 to 30 characters with no dash, so "-----BEGIN CERTIFICATE-----"
        /// matches but a label longer than 30 characters does not.
        /// </summary>
        public static readonly string BeginMarkerRegex = "-{5}BEGIN [^-]{1,30}-{5}";
        public static readonly string EndMarkerRegex = "-{5}END [^-]{1,30}-{5}";
        /// <summary>
        /// Each match is a run of exactly 64 characters; as a replacement, the $0 in
        /// PemNewLineSeparatorRegex writes the run back and then a newline, wrapping the body at 64
        /// columns.
        /// </summary>
        public static readonly string PemTerminationIntervalRegex = ".{64}";
        public static readonly string PemNewLineSeparatorRegex = "$0" + Environment.NewLine;
        /// <summary>
        /// Slot 3 is placed between slots 0 and 1 and again between slots 1 and 2; the
        /// extra-newline variant below drops the second separator, leaving slot 2 directly after
        /// slot 1.
        /// </summary>
        public static readonly string PemMarkersFormat = "{0}{3}{1}{3}{2}";
        public static readonly string PemMarkersExtraNewLineFormat = "{0}{3}{1}{2}";
        public static readonly string PrivateKeyBeginTemplate = "-----BEGIN {0}-----";
        public static readonly string PrivateKeyEndTemplate = "-----END {0}-----";
        public static readonly string PrivateKeyRsaMarker = "RSA PRIVATE KEY";
        public static readonly string PrivateKeyEncryptedMarker = "ENCRYPTED PRIVATE KEY";
        /// <summary>
        /// "PRIVATE KEY" is a substring of both markers above, so a substring test for it also
        /// matches RSA and encrypted keys.
        /// </summary>
        public static readonly string PrivateKeyMarker = "PRIVATE KEY";
        public static readonly string SpaceSymbolsRegex = @"\s+";
        public static readonly string NewLineSymbolsRegex = @"(\r\n|\r|\n)";
        /// <summary>
        /// This pattern matches the two-character text sequences \r and \n, not real line breaks.
        /// </summary>
        public static readonly string NewLineSymbolsEscapedRegex = @"(\\r|\\n)";

        public static readonly string HttpsSchemeWithSlashes = "https://";
        public static readonly string HttpSchemeWithSlashes = "http://";
        public static readonly string HostWithPortTemplate = "{0}:{1}";
        /// <summary>
        /// The doubled quote in the verbatim string is one quote character, so the pattern matches
        /// any single one of ? \ / * : &lt; &gt; ` " |.
        /// </summary>
        public static readonly string DemAgentNameValidationRegex = @"(\?|\\|/|\*|:|<|>|`|""|\|)";

        public const string BackupFileNameSuffix = ".bak";
        /// <summary>
        /// Given "web.config" and "1", this format gives "web.config.bak-1"; the format below gives
        /// "web.config.bak".
        /// </summary>
        public const string BackupConfigurationFileVersionFormat = "{0}.bak-{1}";
        public const string BackupConfigurationFileFormat = "{0}.bak";

        public static readonly string ModelManagerWebServiceUrlTemplate = "https://{0}:{1}/repository/Data/MetaModel.svc";
        public static readonly string ManagerServiceUrlTemplate = "https://{0}:{1}/VMPS";
        public static readonly string AuthenticationTypeNegotiate = "Negotiate";
        /// <summary>
        /// For example, "EvteTo DEM-Worker - name" when the values are "Worker" and "name".
        /// </summary>
        public static readonly string DemServiceNameTemplate = "EvteTo DEM-{0} - {1}";
        /// <summary>
        /// Placeholder 0 takes the agent name, so "name" gives the default agent service name
        /// followed by " - name".
        /// </summary>
        public static readonly string AgentServiceNameTemplate = "EvteTo vCloud Automation Center Agent - {0}";
        public static readonly string DefaultAgentsServiceName = "EvteTo vCloud Automation Center Agent";
        public static readonly string HttpsApacheHostWithPort = "https://{0}:443";

        public const string RepositoryBaseUriSettingName = "repositoryAddress";
        public const string FileNameString = "FileName";
        public const string LogFileListenerName = "LogFileListener";
        public const string ErrorLogListenerName = "ErrorLogListenerName";

        /// <summary>
        /// 1024 shifted left 20 bits is 1,073,741,824.
        /// </summary>
        public const long MinimumDiskFreeSpaceRequirement = 1024L << 20; // 1 GB

        /// <summary>
        /// If each attempt waits the full interval, 120 retries at 5 seconds cover 600 seconds, the
        /// same ten minutes as the timeouts above.
        /// </summary>
        public static readonly int ManagerServiceEndpointCallMaxRetryCount = 120;
        public static readonly int ManagerServiceEndpointCallRetryIntervalInSeconds = 5;

        public const string DefaultHttpsPort = "443";
        public const string DefaultWebsiteName = "Default Web Site";
        public const string DefaultTenant = "vsphere.local";
        public const string DefaultSsoAdminUser = "administrator";

        /// <summary>
        /// Given the database name "vcac", this format gives "vcac_log".
        /// </summary>
        public const string DatabaseLogFileNameFormat = "{0}_log";
    }
}
