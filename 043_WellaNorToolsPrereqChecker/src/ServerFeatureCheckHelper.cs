namespace WellaNor.Tools.PrereqChecker
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Management;
    using System.Net.Sockets;
    using NetFwTypeLib;
    using Microsoft.Win32;
    using EvteTo.RaldaVik.Utilities;

    /// <summary>
    /// The server feature check helper.
    /// </summary>
    public static class ServerFeatureCheckHelper
    {
        private const string NotOK = "Not OK";
        private const string OK = "OK";
        private const string Installed = "Installed";
        private const string NotInstalled = "Not Installed";
        private const string DEFAULTSQLINSTANCENAME = "MSSQLSERVER";

        private const string ClusterNameRegistryEntryName = "ClusterName";

        private const string MsdtcRootKey = @"Software\Microsoft\MSDTC";
        private const string MsdtcClusterRootKey = @"Cluster\Resources\{0}\MSDTCPRIVATE\MSDTC";
        private const string SecurityRegistryKey = "Security";
        private const string NetworkDtcAccessRegistryEntryName = "NetworkDtcAccess";
        private const string NetworkDtcAccessClientsRegistryEntryName = "NetworkDtcAccessClients";
        private const string NetworkDtcAccessInboundRegistryEntryName = "NetworkDtcAccessInbound";
        private const string NetworkDtcAccessOutboundRegistryEntryName = "NetworkDtcAccessOutbound";
        private const string AllowOnlySecureRpcCallsRegistryEntryName = "AllowOnlySecureRpcCalls";
        private const string TurnOffRpcSecurityRegistryEntryName = "TurnOffRpcSecurity";
        private const string DistributedTransactionCoordinatorRegistryEntryData = "Distributed Transaction Coordinator";
        private const string MsdtcServiceProcessName = "msdtc";
        private const string LsaRegistryKey = @"SYSTEM\CurrentControlSet\Control\Lsa";
        private const string DisableLoopbackCheckRegistryEntryName = "DisableLoopbackCheck";
        private const string FipsRegistryKeyName = "FipsAlgorithmPolicy";

        /// <summary>
        /// Convert to feature enum.
        /// </summary>
        /// <param name="feature">The feature.</param>
        /// <returns>Win32 server feature</returns>
        public static Win32ServerFeature ConvertToFeatureEnum(string feature)
        {
            // Enum.Parse is case-sensitive and throws ArgumentException for a name that is not a
            // Win32ServerFeature member; a numeric string parses even when no member has that
            // value.
            return (Win32ServerFeature)Enum.Parse(typeof(Win32ServerFeature), feature);
        }

        /// <summary>
        /// Gets the server feature rule.
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <returns>Checker rule</returns>
        public static CheckerRules GetServerFeatureRule(Win32ServerFeature id)
        {
            WinOSName osType = OperatingSystemCheckHelper.GetOSName();
            // The enum member name becomes the rule name and the resource key for the
            // troubleshooting guide, so renaming a member changes both.
            string sid = Convert.ToString(id, CultureInfo.InvariantCulture);
            // A rule starts as Not OK / Not Installed; only a positive detection below changes it.
            CheckerRules rule = new CheckerRules
            {
                RuleName = sid,
                RuleDescription = string.Format(CultureInfo.InvariantCulture, "Windows Process Activation Service/Application Services {0} Role", sid),
                SuccessMessage = PrereqCheckerAppResource.ResourceInstalledMessage,
                TroubleshootingGuide = PrereqCheckerAppResource.ResourceManager.GetString(sid),
                Status = ServerFeatureCheckHelper.NotOK,
                Result = ServerFeatureCheckHelper.NotInstalled,
                ErrorCode = PrereqErrorCode.Unknown
            };
            
            // Features without a case here keep ErrorCode Unknown.
            switch (id)
            {
                case Win32ServerFeature.ConfigurationApi:
                    rule.ErrorCode = PrereqErrorCode.ConfigurationApiCheckFailed;
                    break;
                case Win32ServerFeature.NetEnvironment:
                    rule.ErrorCode = PrereqErrorCode.NetEnvironmentCheckFailed;
                    break;
                case Win32ServerFeature.ProcessModel:
                    rule.ErrorCode = PrereqErrorCode.ProcessModelCheckFailed;
                    break;
                case Win32ServerFeature.WcfActivation:
                    rule.ErrorCode = PrereqErrorCode.WcfActivationCheckFailed;
                    break;
                case Win32ServerFeature.HttpActivation:
                    rule.ErrorCode = PrereqErrorCode.HttpActivationCheckFailed;
                    break;
                case Win32ServerFeature.NonHttpActivation:
                    rule.ErrorCode = PrereqErrorCode.NonHttpActivationCheckFailed;
                    break;
                default:
                    break;
            }

            // Win2012 we should check for registry key.
            if (id == Win32ServerFeature.HttpActivation
                && osType == WinOSName.Win2012)
            {
                // On Win2012, HTTP activation is decided only by the registry value; WMI is not
                // queried for it.
                if (IsWin2012PlusServerHttpActivationFeatureInstalled())
                {
                    rule.Status = ServerFeatureCheckHelper.OK;
                    rule.Result = ServerFeatureCheckHelper.Installed;
                }
            }
            else if (IsWin2K8PlusServerFeatureInstalled(id))
            {
                rule.Status = ServerFeatureCheckHelper.OK;
                rule.Result = ServerFeatureCheckHelper.Installed;
            }

            return rule;
        }

        /// <summary>
        /// Determines whether [is MSDTC settings enabled] [the specified SQL machine name].
        /// </summary>
        /// <param name="sqlMachineName">Name of the SQL machine.</param>
        /// <param name="isCheckForDatabase">if set to <c>true</c> [is check for database].</param>
        /// <returns>A value indicating whether msdtc settings are enabled</returns>
        public static bool IsMsdtcSettingsEnabled(string sqlMachineName, bool isCheckForDatabase)
        {
            bool isSqlClustered = false;
            string machineName = string.Empty;
            string msdtcSecurityKeyPath = Path.Combine(MsdtcRootKey, SecurityRegistryKey);

            // When false, machineName stays empty and isSqlClustered stays false, so the
            // standalone MSDTC keys are read with the empty machine name that the local registry
            // checks in this class also pass.
            if (isCheckForDatabase)
            {
                string vmName = GetVirtualMachineNameFromDatabaseName(sqlMachineName);
                string sqlInstance = GetSqlInstanceNameFromDatabaseName(sqlMachineName);
                isSqlClustered = IsSqlServerClustered(vmName, sqlInstance);
                machineName = vmName;
            }

            // A clustered SQL instance is judged only by its clustered DTC resources, a standalone
            // one only by the MSDTC security keys.
            return (isSqlClustered && IsMsdtcClusterConfigured(machineName))
                || (!isSqlClustered && IsMsdtcConfigured(machineName, MsdtcRootKey, msdtcSecurityKeyPath));
        }

        /// <summary>
        /// Determines whether DTC service is running.
        /// </summary>
        /// <param name="sqlMachineName">Name of the SQL machine.</param>
        /// <returns>Running state of DTC service</returns>
        public static bool IsDistributedTransactionCoordinatorServiceRunning(string sqlMachineName)
        {
            // "." is the usual name for the local computer in Windows service APIs.
            string machineName = ".";
            // True whenever any name is supplied; no clustering is tested here, and the name only
            // picks the remote machine.
            bool isSqlClustered = !string.IsNullOrEmpty(sqlMachineName);

            if (isSqlClustered)
            {
                string vmName = GetVirtualMachineNameFromDatabaseName(sqlMachineName);
                machineName = vmName;
            }

            return ServiceHelper.IsWindowsServiceRunning(MsdtcServiceProcessName, machineName);
        }

        /// <summary>
        /// Determines whether Windows Firewall is ON.
        /// </summary>
        /// <returns>Enabled or disabled of Firewall</returns>
        public static bool IsWindowsFirewallOn()
        {
            Type objectType = null;
            // GetTypeFromProgID returns null when the ProgID is not registered, and CreateInstance
            // then throws ArgumentNullException.
            objectType = Type.GetTypeFromProgID("HNetCfg.FwMgr");
            var firewall = (INetFwMgr)Activator.CreateInstance(objectType);
            // Only the current firewall profile is read.
            return firewall.LocalPolicy.CurrentProfile.FirewallEnabled;
        }

        /// <summary>
        /// Determines whether SQL Server TCP/IP is enabled.
        /// </summary>
        /// <param name="hostName">Name of the host.</param>
        /// <param name="port">The port.</param>
        /// <returns>TCP/IP enabled state</returns>
        public static bool IsSqlServerTcpIPEnabled(string hostName, int port)
        {
            bool result = false;
            try
            {
                using (TcpClient tcpClient = new TcpClient())
                {
                    // Any listener on the port counts as success; no SQL handshake is made. A null
                    // hostName throws NullReferenceException and an out-of-range port throws
                    // ArgumentOutOfRangeException; only SocketException is caught below.
                    tcpClient.Connect(hostName.Trim(), port);
                }
 
                result = true;
            }
            catch (SocketException exception)
            {
                // A refused or unresolved connection leaves result false.
                Console.Write(exception);
            }

            return result;
        }

        /// <summary>
        /// Determines whether [is SQL server clustered] [the specified machine name].
        /// </summary>
        /// <param name="machineName">Name of the machine.</param>
        /// <param name="instanceName">Name of the instance.</param>
        /// <returns>Returns true if sql server cluster</returns>
        public static bool IsSqlServerClustered(string machineName, string instanceName)
        {
            Dictionary<string, string> mssqlInstanceNameData = CommonUtilityHelper.GetMssqlInstanceNameData(machineName);

            // MSSQL instance with user given instanceName doesn't exist.
            if (mssqlInstanceNameData == null || (mssqlInstanceNameData != null && mssqlInstanceNameData.Count == 0))
            {
                return false;
            }

            const string SqlClusteredRegistryPath = @"SOFTWARE\Microsoft\Microsoft SQL Server\{0}\Cluster";
            // The dictionary value, not the instance name, goes into the registry path.
            if (mssqlInstanceNameData.ContainsKey(instanceName))
            {
                string subKeyPath = string.Format(CultureInfo.InvariantCulture, SqlClusteredRegistryPath, mssqlInstanceNameData[instanceName]);
                string registryValue = string.Empty;
                // The presence of a ClusterName value is enough; its content is not examined.
                if (CommonUtilityHelper.GetRegistryValue<string>(RegistryHive.LocalMachine, machineName, subKeyPath, ClusterNameRegistryEntryName, RegistryValueKind.String, out registryValue))
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Gets the name of the virtual machine from the database.
        /// e.g. SQLServer\DATABASE will return only SQLServer part.
        /// </summary>
        /// <param name="databaseInstance">The database instance e.g. SQLServer\DATABASE and returns SQLServer part.</param>
        /// <returns>virtual machine name from database</returns>
        public static string GetVirtualMachineNameFromDatabaseName(string databaseInstance)
        {
            if (string.IsNullOrEmpty(databaseInstance))
            {
                return string.Empty;
            }

            // Only a name with exactly two non-empty parts splits. For example, "SQL01\INST" gives
            // "SQL01", while "SQL01", "SQL01\" and "a\b\c" come back unchanged.
            string[] sqlInstance = GetSqlServerAndInstanceNameFromDatabaseInstanceName(databaseInstance);
            if (sqlInstance.Length == 2)
            {
                return sqlInstance[0];
            }

            return databaseInstance;
        }

        /// <summary>
        /// Gets the name of the SQL instance from the database.
        /// <example>
        /// e.g. if passed full sql instance SQLServer\DATABASE will return DATABASE.
        /// Passed only machine name SQLServer then returns DEFAULTSQLINSTANCENAME which is "MSSQLSERVER"
        /// Passed invalid sql instance name SQLServer#MYInstance then returns DEFAULTSQLINSTANCENAME.
        /// </example>
        /// </summary>
        /// <param name="databaseInstance">The database instance e.g. SQLServer\DATABASE.</param>
        /// <returns>SQL instance name</returns>
        public static string GetSqlInstanceNameFromDatabaseName(string databaseInstance)
        {
            if (string.IsNullOrEmpty(databaseInstance))
            {
                return DEFAULTSQLINSTANCENAME;
            }

            // For example, "SQL01\INST" gives "INST", while "SQL01" and "a\b\c" both give
            // MSSQLSERVER.
            string[] sqlInstance = GetSqlServerAndInstanceNameFromDatabaseInstanceName(databaseInstance);
            if (sqlInstance.Length == 2)
            {
                return sqlInstance[1];
            }

            return DEFAULTSQLINSTANCENAME;
        }

        /// <summary>
        /// Determines whether loopback check is disabled or not.
        /// </summary>
        /// <returns>Returns true if check is disabled</returns>
        public static bool IsLoopbackCheckDisabled()
        {
            string registryValue = string.Empty;
            // Only a value read as "1" counts as disabled; a missing value, failed read or any
            // other number means the loopback check is active.
            if (CommonUtilityHelper.GetRegistryValue<string>(RegistryHive.LocalMachine, string.Empty, LsaRegistryKey, DisableLoopbackCheckRegistryEntryName, RegistryValueKind.DWord, out registryValue)
                && registryValue == "1")
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Determines whether fips is disabled or not.
        /// </summary>
        /// <returns>Returns true if fips is disabled</returns>
        public static bool IsFipsDisabled()
        {
            string registryValue = string.Empty;
            // Only a value read as "1" counts as FIPS enabled; a missing key or failed read is
            // reported as disabled.
            if (CommonUtilityHelper.GetRegistryValue<string>(RegistryHive.LocalMachine, string.Empty, Path.Combine(LsaRegistryKey, FipsRegistryKeyName), "Enabled", RegistryValueKind.DWord, out registryValue)
                && registryValue == "1")
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Check for TLS 1.2 in Registry.
        /// ".Client" and ".Server" Registry DWORD values should exist and both should be 0 to confirm this setting
        /// If requisites met, method will return True.
        /// </summary>
        /// <returns>bool</returns>
        public static bool IsTls12Enabled()
        {
            int clientEnabled, clientDisabled;
            string tlsv1x20ClientRegistryPath = "{0}\\Client".FormatString(@"SYSTEM\CurrentControlSet\Control\SecurityProviders\SCHANNEL\Protocols\TLS 1.2");
            string tlsv1x20ServerRegistryPath = "{0}\\Server".FormatString(@"SYSTEM\CurrentControlSet\Control\SecurityProviders\SCHANNEL\Protocols\TLS 1.2");
            // The Client key passes only when both values exist, Enabled is non-zero and
            // DisabledByDefault is 0; a missing value fails the whole check.
            if (CommonUtilityHelper.GetRegistryValue(RegistryHive.LocalMachine, string.Empty, tlsv1x20ClientRegistryPath, "Enabled", RegistryValueKind.DWord, out clientEnabled) && CommonUtilityHelper.GetRegistryValue(RegistryHive.LocalMachine, string.Empty, tlsv1x20ClientRegistryPath, "DisabledByDefault", RegistryValueKind.DWord, out clientDisabled))
            {
                if (clientEnabled == 0 || clientDisabled != 0)
                {
                    return false;
                }
            }
            else
            {
                return false;
            }

            int serverEnabled, serverDisabled;
            // The Server key follows the same rule as Client, and both must pass.
            if (CommonUtilityHelper.GetRegistryValue(RegistryHive.LocalMachine, string.Empty, tlsv1x20ServerRegistryPath, "Enabled", RegistryValueKind.DWord, out serverEnabled) && CommonUtilityHelper.GetRegistryValue(RegistryHive.LocalMachine, string.Empty, tlsv1x20ServerRegistryPath, "DisabledByDefault", RegistryValueKind.DWord, out serverDisabled))
            {
                if (serverEnabled == 0 || serverDisabled != 0)
                {
                    return false;
                }
            }
            else
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Check for .Net4.0+ applications to use newer versions of TLS protocol.
        /// Registry DWORD value "SchUseStrongCrypto" should exist and have a value of 1.
        /// If requisites met, method will return True.
        /// </summary>
        /// <returns>bool</returns>
        public static bool IsStrongCryptoForNetApplicationsEnabled()
        {
            bool isEnabled64, isEnabled32;
            // Both the 64-bit and Wow6432Node views must hold the value and both must be true; a
            // missing value in either view fails.
            if (CommonUtilityHelper.GetRegistryValue(RegistryHive.LocalMachine, string.Empty, @"SOFTWARE\Microsoft\.NetFramework\v4.0.30319", "SchUseStrongCrypto", RegistryValueKind.DWord, out isEnabled64) && CommonUtilityHelper.GetRegistryValue(RegistryHive.LocalMachine, string.Empty, @"SOFTWARE\Wow6432Node\Microsoft\.NetFramework\v4.0.30319", "SchUseStrongCrypto", RegistryValueKind.DWord, out isEnabled32))
            {
                if (!isEnabled64)
                { 
                    return false;
                }

                return isEnabled32;
            }

            return false;
        }

        /// <summary>
        /// Check for .Net4.0+ applications.
        /// Registry flag is checked for SystemDefaultTlsVersions flag to be set so that ".Net4.0+" uses the TLS versions of the operating system.
        /// </summary>
        /// <returns>SystemDefaultTlsVersions flag bool value</returns>
        public static bool IsDefaultTlsVersionForNetApplicationsEnabled()
        {
            bool isEnabled64, isEnabled32;
            // Same rule as strong crypto: both registry views must exist and both must be true.
            if (CommonUtilityHelper.GetRegistryValue(RegistryHive.LocalMachine, string.Empty, @"SOFTWARE\Microsoft\.NetFramework\v4.0.30319", "SystemDefaultTlsVersions", RegistryValueKind.DWord, out isEnabled64) && CommonUtilityHelper.GetRegistryValue(RegistryHive.LocalMachine, string.Empty, @"SOFTWARE\Wow6432Node\Microsoft\.NetFramework\v4.0.30319", "SystemDefaultTlsVersions", RegistryValueKind.DWord, out isEnabled32))
            {
                if (!isEnabled64)
                {
                    return false;
                }

                return isEnabled32;
            }

            return false;
        }

        private static string[] GetSqlServerAndInstanceNameFromDatabaseInstanceName(string databaseInstance)
        {
            if (databaseInstance.Contains(@"\"))
            {
                char[] seperator = { '\\' };
                // RemoveEmptyEntries drops empty parts, so "\SQL01\INST" still yields two parts,
                // but "SQL01\\" yields one.
                string[] sqlInstance = databaseInstance.Split(seperator, StringSplitOptions.RemoveEmptyEntries);

                if (sqlInstance.Length == 2)
                {
                    return sqlInstance;
                }
            }

            // Callers rely on an empty array, never null, when the name does not split into
            // exactly two parts.
            return new string[0];
        }

        /// <summary>
        /// Determines whether [is win2 k8 plus server feature installed] [the specified id].
        /// </summary>
        /// <param name="id">The identifier.</param>
        /// <returns>Returns true if feature is installed</returns>
        private static bool IsWin2K8PlusServerFeatureInstalled(Win32ServerFeature id)
        {
            try
            {
                var connOptions = new ConnectionOptions();
                // This always queries the local machine, even when the other checks target a
                // remote SQL server.
                var scope = new ManagementScope(@"\\localhost\root\cimv2", connOptions);
                var query = new ObjectQuery("SELECT Id FROM Win32_ServerFeature");

                using (var searcher = new ManagementObjectSearcher(scope, query))
                {
                    using (ManagementObjectCollection collection = searcher.Get())
                    {
                        foreach (ManagementObject queryObj in collection)
                        {
                            // Unboxing requires the WMI ID to be a uint, and the enum's numeric
                            // values must equal the Win32_ServerFeature IDs.
                            if ((uint)queryObj["ID"] == ((int)id))
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            catch (ManagementException)
            {
                // Any WMI failure is replaced with this message, and the new exception carries no
                // inner exception.
                throw new ManagementException("The operation is only supported on Windows Server 2008 and above.");
            }

            return false;
        }

        /// <summary>
        /// Determines whether [is win2012 plus server HTTP activation feature installed].
        /// </summary>
        /// <returns>Returns true if http activation feature is installed</returns>
        private static bool IsWin2012PlusServerHttpActivationFeatureInstalled()
        {
            string subKeyPath = @"SOFTWARE\Microsoft\ServerManager\ServicingStorage\ServerComponentCache\NET-WCF-HTTP-Activation45";
            int registryValue = 0;

            // The success flag is ignored; because registryValue starts at 0, a missing value or
            // failed read counts as not installed, and any non-zero InstallState counts as
            // installed.
            CommonUtilityHelper.GetRegistryValue<int>(RegistryHive.LocalMachine, string.Empty, subKeyPath, "InstallState", RegistryValueKind.DWord, out registryValue);

            if (registryValue == 0)
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Determines whether [is MSDTC cluster configured] [the specified machine name].
        /// </summary>
        /// <param name="machineName">Name of the machine.</param>
        /// <returns>Returns true if msdtc cluster is configured</returns>
        private static bool IsMsdtcClusterConfigured(string machineName)
        {
            // Every DTC cluster resource must pass, and an empty list returns true.
            IList<string> clusterNames = CommonUtilityHelper.GetClusterResourcesOfType(machineName, DistributedTransactionCoordinatorRegistryEntryData);

            // Path.Combine keeps the {0} placeholder, so the format call below fills it in both
            // paths. For example, resource "X" gives
            // Cluster\Resources\X\MSDTCPRIVATE\MSDTC\Security.
            string clusteredMsdtcSecurityKeyPath = Path.Combine(MsdtcClusterRootKey, SecurityRegistryKey);

            foreach (string clusterName in clusterNames)
            {
                string clusteredMsdtcRootKeyPath = MsdtcClusterRootKey.FormatString(clusterName);
                string clusteredMsdtcSecurityPath = clusteredMsdtcSecurityKeyPath.FormatString(clusterName);
                if (!IsMsdtcConfigured(machineName, clusteredMsdtcRootKeyPath, clusteredMsdtcSecurityPath))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Determines whether [is MSDTC configured] [the specified machine name].
        /// </summary>
        /// <param name="machineName">Name of the machine.</param>
        /// <param name="msdtcRootKey">The msdtc root key.</param>
        /// <param name="msdtcSecurityKey">The msdtc security key.</param>
        /// <returns>Returns true if msdtc is configured</returns>
        private static bool IsMsdtcConfigured(string machineName, string msdtcRootKey, string msdtcSecurityKey)
        {
            int registryValue;

            // Domain membership is tested without machineName, unlike the registry reads below.
            bool isMachineJoinedToDomain = CommonUtilityHelper.IsMachineInDomain();

            List<string> registryKeyNames = new List<string>
                                                {
                                                    NetworkDtcAccessRegistryEntryName,
                                                    NetworkDtcAccessClientsRegistryEntryName,
                                                    NetworkDtcAccessInboundRegistryEntryName,
                                                    NetworkDtcAccessOutboundRegistryEntryName
                                                };

            foreach (string keyName in registryKeyNames)
            {
                // The read's success flag is not checked; each of the four access values must be
                // non-zero.
                CommonUtilityHelper.GetRegistryValue<int>(RegistryHive.LocalMachine, machineName, msdtcSecurityKey, keyName, RegistryValueKind.DWord, out registryValue);
                if (registryValue == 0)
                {
                    return false;
                }
            }

            int secureRpcCallsRegistryValue;
            // Both RPC values must exist; a missing one fails the check in either domain or
            // workgroup mode.
            if (!CommonUtilityHelper.GetRegistryValue<int>(RegistryHive.LocalMachine, machineName, msdtcRootKey, AllowOnlySecureRpcCallsRegistryEntryName, RegistryValueKind.DWord, out secureRpcCallsRegistryValue))
            {
                return false;
            }

            int rpcSecurityRegistryValue;
            if (!CommonUtilityHelper.GetRegistryValue<int>(RegistryHive.LocalMachine, machineName, msdtcRootKey, TurnOffRpcSecurityRegistryEntryName, RegistryValueKind.DWord, out rpcSecurityRegistryValue))
            {
                return false;
            }

            // A domain member needs AllowOnlySecureRpcCalls=1 and TurnOffRpcSecurity=0, and a
            // workgroup machine needs exactly the reverse, 0 and 1.
            if (isMachineJoinedToDomain)
            {
                return secureRpcCallsRegistryValue == 1 && rpcSecurityRegistryValue == 0;
            }
            else
            {
                if (secureRpcCallsRegistryValue == 0)
                {
                    return rpcSecurityRegistryValue == 1;
                }
                else
                {
                    return false;
                }
            }
        }
    }
}
