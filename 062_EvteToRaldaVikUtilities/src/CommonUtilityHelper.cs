namespace EvteTo.RaldaVik.Utilities
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Configuration;
    using System.Data.SqlClient;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Management.Automation;
    using System.Management.Automation.Runspaces;
    using System.Net;
    using System.Net.Http;
    using System.Net.Http.Headers;
    using System.Net.NetworkInformation;
    using System.Net.Security;
    using System.Reflection;
    using System.Runtime.InteropServices;
    using System.Security.Cryptography.X509Certificates;
    using System.ServiceProcess;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Threading;
    using System.Windows.Forms;
    using System.Xml;
    using Microsoft.Win32;

    /// <summary>
    /// Common utility for internal use only.
    /// </summary>
    [SuppressMessage(
        "Microsoft.Maintainability",
        "CA1506:AvoidExcessiveClassCoupling")]
    public static partial class CommonUtilityHelper
    {
        /// <summary>
        /// Java home environment variable name.
        /// </summary>
        public const string JavaHome = "JAVA_HOME";

        /// <summary>
        /// Message indicating JAVA_HOME variable has been set.
        /// </summary>
        public const string JavaHomeMessage = "JAVA_HOME environment variable is set to: {0}";

        /// <summary>
        /// The default minimum major number for Java 8 {'1.[8]_129'}.
        /// </summary>
        public const string DefaultMinimumJavaMajorVersion = "8";

        /// <summary>
        /// The default minimum build number for Java 8 {'1._[201]'}.
        /// </summary>
        public const string DefaultMinimumJavaBuild = "201";

        /// <summary>
        /// Java check exception message template.
        /// </summary>
        private const string JavaCheckExceptionMessageTemplate =
            "Failed to perform Java check. Details:{0}{1}{0}";

        /// <summary>
        /// Java version error information.
        /// </summary>
        private const string JavaVersionCommandFailedMessageTemplate =
            "Failed to get Java version information. Details:{0}{1}{0}";
        
        /// <summary>
        /// Represents the 'Failed to get Java version information. ' message.
        /// </summary>
        private const string FailedToGetJavaVersionInfoMessageTemplate = "Failed to get Java version information. ";

        /// <summary>
        /// Represents the 'JAVA_HOME variable not set. ' message.
        /// </summary>
        private const string JavaHomeNotSetMessageTemplate = "JAVA_HOME variable not set. ";

        /// <summary>
        /// Represents the 'Could not find file "{0}". ' message where the placeholder is the path to the java.exe file.
        /// </summary>
        private const string JavaExeNotFoundMessageTemplate = "Could not find file \"{0}\". ";

        /// <summary>
        /// Represents the 'File "{0}" is not valid java.exe file. Its original name is "{1}". ' message where the placeholders are the path of the Java.exe file and the name of the file.
        /// </summary>
        private const string JavaExeFileInvalidNameMessageTemplate = "File \"{0}\" is not valid java.exe file. Its original name is \"{1}\". ";

        /// <summary>
        /// Represents the 'The "{0}" file does not meet the version requrements' message where the placeholder is the path to the java.exe file.
        /// </summary>
        private const string JavaExeVersionMismatchMessageTemplate = "The \"{0}\" file does not meet the version requrements. ";

        /// <summary>
        /// Represents the 'The "{0}" file is not 64-bit' message where the placeholder is the path to the java.exe file.
        /// </summary>
        private const string JavaExeIsNot64BitMessageTemplate = "The \"{0}\" file is not 64-bit. ";

        /// <summary>
        /// Java missing message template.
        /// </summary>
        private const string JavaVersionErrorMessageTemplate = "{0}Java version 1.{1} update {2} or higher (64-bit) must be installed, the environment variable JAVA_HOME must be set to the Java install folder, and %JAVA_HOME%\\bin\\java.exe must exist.";
        
        /// <summary>
        /// Template used for extracting the Java version from the java -version command output.
        /// </summary>
        private const string JavaVersionRegexTemplate = @"version\D*(?:1\.(?<version>\d+)\.\d+_(?<update>\d+)|(?<version>\d+))";

        /// <summary>
        /// Regular expression group name for the Java version.
        /// </summary>
        private const string VersionGroupName = "version";

        /// <summary>
        /// Regular expression group name for the Java update number.
        /// </summary>
        private const string UpdateGroupName = "update";

        /// <summary>
        /// 'bin' folder path subpath.
        /// </summary>
        private const string JavaBin = "bin";

        /// <summary>
        /// 'java.exe' file name.
        /// </summary>
        private const string JavaExecutableName = "java.exe";

        /// <summary>
        /// Java version command argument.
        /// </summary>
        private const string JavaVersionCommandArgument = "-version";

        private static Dictionary<string, string> managerServiceFailoverDefaultConfigSettings = new Dictionary<string, string>()
        {
            { "FailoverModeEnabled", bool.TrueString },
            { "FailoverPingIntervalMilliseconds", "30000" },
            { "FailoverNodeState", "passive" },
            { "FailoverMaxFailedDatabasePingAttepts", "5" },
            { "FailoverMaxFailedRepositoryPingAttepts", "5" },
        };

        /// <summary>
        /// A cache of the TEMP folder content link to the installation bin folder.
        /// </summary>
        private static string assemblyPath = null;

        /// <summary>
        /// A cache for the TEMP folder.
        /// </summary>
        private static string vcacTempFolder = null;

        /// <summary>
        /// Current java minimum version.
        /// </summary>
        private static int currentJavaMinVersion = int.Parse(DefaultMinimumJavaMajorVersion, CultureInfo.InvariantCulture);

        /// <summary>
        /// Current java minimum build.
        /// </summary>
        private static int currentJavaMinBuild = int.Parse(DefaultMinimumJavaBuild, CultureInfo.InvariantCulture);

        /// <summary>
        /// Gets the vCAC temp folder.
        /// </summary>
        public static string VcacTempFolder
        {
            get
            {
                // Cached after the first call, and the folder is created once. If it is deleted
                // later, the cached path is still returned without being recreated.
                if (CommonUtilityHelper.vcacTempFolder == null)
                {
                    CommonUtilityHelper.vcacTempFolder = Path.Combine(Environment.GetEnvironmentVariable("TEMP"), "vCAC");
                    if (!Directory.Exists(CommonUtilityHelper.vcacTempFolder))
                    {
                        Directory.CreateDirectory(CommonUtilityHelper.vcacTempFolder);
                    }
                }

                return CommonUtilityHelper.vcacTempFolder;
            }
        }

        /// <summary>
        /// Gets the assembly path.
        /// </summary>
        public static string AssemblyPath
        {
            get
            {
                if (CommonUtilityHelper.assemblyPath == null)
                {
                    // The first access deletes any existing Bin folder so that each run starts
                    // empty. If the delete fails, the error is shown and the stale path is still
                    // cached and returned.
                    CommonUtilityHelper.assemblyPath = Path.Combine(VcacTempFolder, "Bin");

                    if (Directory.Exists(CommonUtilityHelper.assemblyPath))
                    {
                        try
                        {
                            Directory.Delete(CommonUtilityHelper.assemblyPath, true);
                        }
                        catch (IOException exception)
                        {
                            MessageBoxError("Unable to delete {0}. {1}".FormatString(CommonUtilityHelper.assemblyPath, exception.Message));

                            return CommonUtilityHelper.assemblyPath;
                        }
                        catch (UnauthorizedAccessException exception)
                        {
                            MessageBoxError("Unable to delete {0}. {1}".FormatString(CommonUtilityHelper.assemblyPath, exception.Message));

                            return CommonUtilityHelper.assemblyPath;
                        }
                    }

                    Directory.CreateDirectory(CommonUtilityHelper.assemblyPath);
                }

                return CommonUtilityHelper.assemblyPath;
            }
        }

        /// <summary>
        /// Gets java missing error message.
        /// </summary>
        public static string JavaMissingMessage
        {
            get
            {
                return String.Format(CultureInfo.InvariantCulture, JavaVersionErrorMessageTemplate, JavaError, currentJavaMinVersion, currentJavaMinBuild);
            }
        }
        
        /// <summary>
        /// Gets or sets Java error information.
        /// </summary>
        public static string JavaError { get; set; }

        /// <summary>
        /// Check a Message box with the error message by using userMessage and details.
        /// </summary>
        /// <param name="message">Error message that should be displayed.</param>
        /// <param name="args">Additional format arguments.</param>
        [SuppressMessage("Microsoft.Globalization", "CA1300:SpecifyMessageBoxOptions")]
        public static void MessageBoxError(string message, params object[] args)
        {
            string outputMessage = args != null && args.Length > 0 ?
                    string.Format(CultureInfo.CurrentCulture, message, args) :
                    message;

            MessageBox.Show(outputMessage, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
        
        /// <summary>
        /// Check remote registry value.
        /// </summary>
        /// <typeparam name="T">Value type.</typeparam>
        /// <param name="hive">The base registry key.</param>
        /// <param name="machineName">Machine to check.</param>
        /// <param name="key">Registry path to check.</param>
        /// <param name="value">Value to check.</param>
        /// <param name="kind">Expected value kind.</param>
        /// <param name="data">Variable to insert key to.</param>
        /// <returns>True is check succeeded, false otherwise.</returns>
        [SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters")]
        public static bool GetRegistryValue<T>(RegistryHive hive, string machineName, string key, string value, RegistryValueKind kind, out T data)
        {
            bool result = false;
            data = default(T);

            try
            {
                // An empty machine name opens the local hive. The local-only helpers below rely on
                // this.
                using (RegistryKey root = (string.IsNullOrEmpty(machineName) ? RegistryKey.OpenBaseKey(hive, RegistryView.Default) : RegistryKey.OpenRemoteBaseKey(hive, machineName)))
                {
                    if (root != null)
                    {
                        using (RegistryKey registryKey = root.OpenSubKey(key, RegistryKeyPermissionCheck.ReadSubTree))
                        {
                            if (registryKey != null)
                            {
                                try
                                {
                                    // GetValueKind throws IOException when the value name is
                                    // absent. That exception is caught below and reported as
                                    // false.
                                    RegistryValueKind valueKind = registryKey.GetValueKind(value);

                                    // A value of a different registry kind is treated as not found
                                    // rather than converted.
                                    if (valueKind == kind)
                                    {
                                        object regValue = registryKey.GetValue(value, null);

                                        if (regValue != null)
                                        {
                                            // The conversion uses the invariant culture. A value
                                            // that cannot be converted to T throws to the caller,
                                            // because only IOException and
                                            // UnauthorizedAccessException are caught.
                                            data = (T)Convert.ChangeType(regValue, typeof(T), CultureInfo.InvariantCulture);
                                            result = true;
                                        }
                                    }
                                }
                                catch (IOException)
                                {
                                }
                            }
                        }
                    }
                }
            }
            catch (UnauthorizedAccessException)
            {
            }

            return result;
        }

        /// <summary>
        /// Check local registry value.
        /// </summary>
        /// <typeparam name="T">Value type.</typeparam>
        /// <param name="key">Registry path to check.</param>
        /// <param name="value">Value to check.</param>
        /// <param name="kind">Expected value kind.</param>
        /// <param name="data">Variable to insert key to.</param>
        /// <returns>True is check succeeded, false otherwise.</returns>
        [SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters")]
        public static bool GetLocalRegistryValue<T>(string key, string value, RegistryValueKind kind, out T data)
        {
            return CommonUtilityHelper.GetRegistryValue<T>(RegistryHive.LocalMachine, string.Empty, key, value, kind, out data);
        }

        /// <summary>
        /// Sets the specified remote registry value.
        /// </summary>
        /// <param name="hive">The base registry key.</param>
        /// <param name="machineName">Machine to check.</param>
        /// <param name="key">Registry path to check.</param>
        /// <param name="value">Value to set.</param>
        /// <param name="kind">Expected value kind.</param>
        /// <param name="data">Variable to insert key to.</param>
        /// <returns>True is set succeeded, false otherwise.</returns>
        public static bool SetRegistryValue(RegistryHive hive, string machineName, string key, string value, RegistryValueKind kind, object data)
        {
            bool result = false;
            
            try
            {
                using (RegistryKey root = (string.IsNullOrEmpty(machineName) ? RegistryKey.OpenBaseKey(hive, RegistryView.Default) : RegistryKey.OpenRemoteBaseKey(hive, machineName)))
                {
                    if (root != null)
                    {
                        using (RegistryKey registryKey = root.OpenSubKey(key, RegistryKeyPermissionCheck.ReadWriteSubTree))
                        {
                            if (registryKey != null)
                            {
                                try
                                {
                                    registryKey.SetValue(value, data, kind);
                                    result = true;
                                }
                                catch (IOException)
                                {
                                }
                            }
                        }
                    }
                }
            }
            catch (UnauthorizedAccessException)
            {
            }

            return result;
        }

        /// <summary>
        /// Sets the local registry value.
        /// </summary>
        /// <param name="key">Registry path to check.</param>
        /// <param name="value">Value to set.</param>
        /// <param name="kind">Expected value kind.</param>
        /// <param name="data">Variable to insert key to.</param>
        /// <returns>True is set succeeded, false otherwise.</returns>
        public static bool SetLocalRegistryValue(string key, string value, RegistryValueKind kind, object data)
        {
            return CommonUtilityHelper.SetRegistryValue(RegistryHive.LocalMachine, string.Empty, key, value, kind, data);
        }

        /// <summary>
        /// Removes a value from the remote registry.
        /// </summary>
        /// <param name="hive">The base registry key.</param>
        /// <param name="machineName">Machine to check.</param>
        /// <param name="key">Registry path to check.</param>
        /// <param name="value">Value to remove.</param>
        /// <returns>True is remove succeeded, false otherwise.</returns>
        public static bool RemoveRegistryValue(RegistryHive hive, string machineName, string key, string value)
        {
            bool result = false;

            try
            {
                using (RegistryKey root = (string.IsNullOrEmpty(machineName) ? RegistryKey.OpenBaseKey(hive, RegistryView.Default) : RegistryKey.OpenRemoteBaseKey(hive, machineName)))
                {
                    if (root != null)
                    {
                        using (RegistryKey registryKey = root.OpenSubKey(key, RegistryKeyPermissionCheck.ReadWriteSubTree))
                        {
                            if (registryKey != null)
                            {
                                try
                                {
                                    registryKey.DeleteValue(value);
                                    result = true;
                                }
                                catch (ArgumentException)
                                {
                                    result = true;
                                }
                            }
                        }
                    }
                }
            }
            catch (UnauthorizedAccessException)
            {
            }

            return result;
        }

        /// <summary>
        /// Removes a value from the local registry.
        /// </summary>
        /// <param name="key">Registry path to check.</param>
        /// <param name="value">Value to remove.</param>
        /// <returns>True is remove succeeded, false otherwise.</returns>
        public static bool RemoveLocalRegistryValue(string key, string value)
        {
            return CommonUtilityHelper.RemoveRegistryValue(RegistryHive.LocalMachine, string.Empty, key, value);
        }

        /// <summary>
        /// Validates whether the local registry key exists.
        /// </summary>
        /// <param name="key">Registry path to check.</param>
        /// <returns>True is the key exists, false otherwise.</returns>
        public static bool IsLocalRegistryKeyExists(string key)
        {
            using (RegistryKey registryKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(key))
            {
                return registryKey != null;
            }
        }

        /// <summary>
        /// Creates if not exists a registry key.
        /// </summary>
        /// <param name="key">Registry path to check.</param>
        /// <returns>True is the key exists or has been created, false otherwise.</returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public static bool TryCreateLocalRegistryKey(string key)
        {
            try
            {
                using (RegistryKey registryKey = Microsoft.Win32.Registry.LocalMachine.CreateSubKey(key))
                {
                    return registryKey != null;
                }
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Gets whether a Windows service is running.
        /// </summary>
        /// <param name="svcName">The service name.</param>
        /// <param name="machineName">The machine name.</param>
        /// <returns>True if the service is running, false otherwise.</returns>
        public static bool IsWindowsServiceRunning(string svcName, string machineName)
        {
            try
            {
                using (ServiceController sc = new ServiceController(svcName, machineName))
                {
                    if (sc.Status == ServiceControllerStatus.Running)
                    {
                        return true;
                    }
                }
            }
            catch (InvalidOperationException)
            {
            }
            catch (ArgumentException)
            {
            }

            return false;
        }

        /// <summary>
        /// Start the specified Windows service asynchronously.
        /// </summary>
        /// <param name="svcName">The service name.</param>
        /// <param name="timeoutSeconds">The time to wait for the service to start.</param>
        /// <returns>The status of the service, should be 'Running'.</returns>
        public static string StartWindowsService(string svcName, double timeoutSeconds)
        {
            using (ServiceController sc = new ServiceController(svcName))
            {
                TimeSpan timeout = TimeSpan.FromSeconds(timeoutSeconds);

                if (sc.Status != ServiceControllerStatus.Running)
                {
                    sc.Start();
                    sc.WaitForStatus(ServiceControllerStatus.Running, timeout);
                }

                return sc.Status.ToString();
            }
        }

        /// <summary>
        /// Executes a given PowerShell script and puts the output in a string.
        /// </summary>
        /// <param name="featureName">The name of the PowerShell feature to install.</param>
        /// <returns>The output of Power Shell install IIS feature.</returns>
        public static string ExecutePowerShell(string featureName)
        {
            bool powerShell2 = false;
            string powerShellRoot = string.Empty;

            // PowerShell 1 and 2 share the first key and must report 2.0. Finding the second key
            // alone counts as acceptable.
            if (GetRegistryValue<string>(RegistryHive.LocalMachine, string.Empty, Strings.ResourcePowerShellRootKey, Strings.ResourcePowerShellCompatibleVersion, RegistryValueKind.String, out powerShellRoot))
            {
                if (!string.IsNullOrEmpty(powerShellRoot) && powerShellRoot.Contains("2.0"))
                {
                    powerShell2 = true;
                }
            }
            else if (GetRegistryValue<string>(RegistryHive.LocalMachine, string.Empty, Strings.ResourcePowerShell3RootKey, Strings.ResourcePowerShellCompatibleVersion, RegistryValueKind.String, out powerShellRoot))
            {
                powerShell2 = true;
            }

            if (!powerShell2)
            {
                return Strings.ResourcePowerShellRequiredMessage;
            }

            InitialSessionState iss = InitialSessionState.CreateDefault();
            iss.ThrowOnRunspaceOpenError = true;
            // The servermanager module provides Add-WindowsFeature. ThrowOnRunspaceOpenError makes
            // a failed import throw at Open rather than later.
            iss.ImportPSModule(new string[] { "servermanager" });

            using (Runspace runspace = RunspaceFactory.CreateRunspace(iss))
            {
                StringBuilder stringBuilder = new StringBuilder();
                runspace.Open();

                using (PowerShell posh = PowerShell.Create())
                {
                    posh.Runspace = runspace;
                    posh.AddCommand("Add-WindowsFeature");
                    posh.AddArgument(featureName);

                    foreach (PSObject psObject in posh.Invoke())
                    {
                        stringBuilder.AppendLine(string.Format(CultureInfo.CurrentCulture, Strings.ResourcePowerShellFixMe, psObject.Properties["Name"]));
                    }
                }

                return stringBuilder.ToString();
            }
        }

        /// <summary>
        /// Server certificate validation callback implementation.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="certification">The certification.</param>
        /// <param name="chain">The chain.</param>
        /// <param name="sslPolicyErrors">The ssl policy errors.</param>
        /// <returns>True when the certificate has no policy errors, false otherwise.</returns>
        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "certification")]
        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "sender")]
        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "sslPolicyErrors")]
        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "chain")]
        public static bool AcceptAllCertifications(
            object sender,
            X509Certificate certification,
            X509Chain chain,
            SslPolicyErrors sslPolicyErrors)
        {
            // Despite the name, the callback accepts only certificates with no policy errors.
            return sslPolicyErrors == SslPolicyErrors.None;
        }

        /// <summary>
        /// Retrieves the list of resources of a given type. 
        /// </summary>
        /// <param name="machineName">The name of the server you are wanting to check.</param>
        /// <param name="resourceType">The type of the resource you want to retrieve.</param>
        /// <returns>The list of resources of type resourceType.</returns>
        public static IList<string> GetClusterResourcesOfType(string machineName, string resourceType)
        {
            List<string> resources = new List<string>();
            RegistryKey localKey = Registry.LocalMachine;
            string type = string.Empty;

            try
            {
                using (RegistryKey root = (string.IsNullOrEmpty(machineName) ? RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default) : RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, machineName)))
                {
                    if (root != null)
                    {
                        // Enumeration opens the key for write even though it only reads. On a
                        // machine without the Cluster key the result is an empty list.
                        using (localKey = root.OpenSubKey(@"Cluster\Resources", true))
                        {
                            if (localKey != null)
                            {
                                foreach (string resourceGuid in localKey.GetSubKeyNames())
                                {
                                    type = string.Empty;
                                    if (!string.IsNullOrEmpty(resourceGuid))
                                    {
                                        string resourcesKeyPath = System.IO.Path.Combine(@"Cluster\Resources", resourceGuid);
                                        // Each resource's Type is read through a separate remote
                                        // connection. A resource with no string Type is skipped
                                        // silently.
                                        if (CommonUtilityHelper.GetRegistryValue<string>(
                                            RegistryHive.LocalMachine,
                                            machineName,
                                            resourcesKeyPath,
                                            "Type",
                                            RegistryValueKind.String,
                                            out type))
                                        {
                                            if (!string.IsNullOrEmpty(type) && type == resourceType)
                                            {
                                                resources.Add(resourceGuid);
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (ArgumentNullException)
            {
            }
            catch (System.Security.SecurityException)
            {
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }

            return resources;
        }

        /// <summary>
        /// Retrieves a Dictionary of instane names.
        /// </summary>
        /// <param name="machineName">The name of the server you are wanting to check.</param>
        /// <returns>The dictionary for the instance names.</returns>
        public static Dictionary<string, string> GetMssqlInstanceNameData(string machineName)
        {
            Dictionary<string, string> itemsToReturn = new Dictionary<string, string>();

            RegistryKey localKey = Registry.LocalMachine;
            string keyLocation = @"SOFTWARE\Microsoft\Microsoft SQL Server\Instance Names\SQL";

            try
            {
                using (RegistryKey root = (string.IsNullOrEmpty(machineName) ? RegistryKey.OpenBaseKey(RegistryHive.LocalMachine, RegistryView.Default) : RegistryKey.OpenRemoteBaseKey(RegistryHive.LocalMachine, machineName)))
                {
                    localKey = root.OpenSubKey(keyLocation, true);

                    if (localKey != null)
                    {
                        foreach (string valueName in localKey.GetValueNames())
                        {
                            if (!string.IsNullOrEmpty(valueName))
                            {
                                // Add throws on a duplicate name, although value names within a
                                // single key are unique. A null root from the remote open would
                                // throw NullReferenceException here, and that exception is not
                                // caught.
                                itemsToReturn.Add(valueName, localKey.GetValue(valueName).ToString());
                            }
                        }

                        // The key is closed only on the success path. Any exception on the way
                        // returns null, which callers must tell apart from an empty dictionary.
                        localKey.Close();
                    }
                }
            }
            catch (ArgumentNullException)
            {
                return null;
            }
            catch (System.Security.SecurityException)
            {
                return null;
            }
            catch (IOException)
            {
                return null;
            }
            catch (UnauthorizedAccessException)
            {
                return null;
            }

            return itemsToReturn;
        }

        /// <summary>
        /// Gets the FQDN name of the operating system.
        /// </summary>
        /// <returns>The FQDN name of the operating system.</returns>
        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
        [SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "FQDN")]        
        public static string GetFQDNHostName()
        {
            IPGlobalProperties ipGlobalProperties = IPGlobalProperties.GetIPGlobalProperties();
            // Without a DNS domain suffix, the bare host name is returned with no trailing dot.
            if (!string.IsNullOrEmpty(ipGlobalProperties.DomainName))
            {
                return string.Format(CultureInfo.InvariantCulture, "{0}.{1}", ipGlobalProperties.HostName, ipGlobalProperties.DomainName);
            }

            return ipGlobalProperties.HostName;
        }

        /// <summary>
        /// In the Windows logon scenario, the system creates a temporary profile for a user when
        /// they are unable to load their user profile. The system also logs an event with event ID
        /// 1511 in the application log. For more information about this event, click the following
        /// article number to view the article in the Microsoft Knowledge Base: 947215
        /// http://support.microsoft.com/kb/947215/. As an administrator, you can test this
        /// scenario manually. To do this, follow these steps:
        /// 1. Log on to your computer by using an account other than the account that is described
        /// in the "Symptoms" section.
        /// 2. Click Start, type regedit in the Start Search box, and then press ENTER.
        /// 3. In Registry Editor, locate and then click the following registry subkey:
        /// HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows NT\CurrentVersion\ProfileList
        /// 4. Under the ProfileList subkey, click the subkey that corresponds to the user profile that
        /// is causing the problem.
        /// NOTE: The user profile that is causing the problem has a value for ProfileImagePath in
        /// the right side of Registry Editor that ends in ".000".
        /// 5. Double-click the State REG_DWORD item.
        /// 6. In the Value data field, type 1536, and then click OK.
        /// 7. Exit Registry Editor, and then restart the computer.
        /// </summary>
        /// <returns>True if the user profile is temporary.</returns>
        public static bool IsUserProfileTemporary()
        {
            string suspectedDirectoryName = "TEMP";
            string currentProfileDirectory = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
            string currentDirectoryName = Path.GetFileName(currentProfileDirectory.TrimEnd(Path.DirectorySeparatorChar));
            
            // matches suspectedDirectoryName or suspectedDirectoryName.anyvalue
            if (currentDirectoryName.Equals(suspectedDirectoryName)
                || currentDirectoryName.StartsWith(suspectedDirectoryName + ".", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Gets free space of a drive which contains the given path.
        /// </summary>
        /// <param name="path">Target path</param>
        /// <returns>Free space of the drive containing that path in bytes.</returns>
        public static long GetDiskFreeSpace(string path)
        {
            DriveInfo drive = new DriveInfo(path);
            return drive.AvailableFreeSpace;
        }

        /// <summary>
        /// In Windows Vista, Windows Server 2003, and Windows Server 2008 000 the following rule applies.
        /// http://winqual.microsoft.com/help/misc/appendixa.htm#17
        /// </summary>
        /// <returns>True if reboot is pending.</returns>
        public static bool CheckIfRebootIsPending()
        {
            RegistryKey subkey = null;

            // Check for WinSXS Pending Reboot. Applicable to Vista/Win2k8 and up.
            using (subkey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Component Based Servicing\"))
            {
                // Each probe returns on the first indicator found. A missing key only skips that
                // probe.
                if (subkey != null && subkey.GetSubKeyNames().Contains("RebootPending"))
                {
                    return true;
                }
            }

            // check for Cbs was performed by SxS Pending Reboot. applicable to Server 2008 with Cumulative Update for Windows Server 2008 (KB936330)
            // https://support.microsoft.com/en-us/kb/936330
            using (subkey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\WindowsUpdate\Auto Update\"))
            {
                if (subkey != null && subkey.GetSubKeyNames().Contains("RebootPending"))
                {
                    return true;
                }
            }

            // Check for FileRename Pending Reboot. Reboot pending when there are files that have been marked for replacement.
            using (subkey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\Session Manager\"))
            {
                if (subkey != null && subkey.GetValue("PendingFileRenameOperations") != null)
                {
                    return true;
                }
            }

            // Check for Offline Domain Join Pending Reboot.
            using (subkey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Services\Netlogon"))
            {
                if (subkey != null)
                {
                    // "AvoidSpnSet", "JoinDomain", "ResetOfflineJoinProperties", "SpnValidationLevel"
                    if (subkey.GetSubKeyNames().Contains("JoinDomain") || subkey.GetSubKeyNames().Contains("AvoidSpnSet"))
                    {
                        return true;
                    }
                }
            }

            // as of Windows 2000 the following rule applies.
            using (RegistryKey reg1 = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\ComputerName\ComputerName\"))
            {
                using (RegistryKey reg2 = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SYSTEM\CurrentControlSet\Control\ComputerName\ActiveComputerName\"))
                {
                    // Both keys are expected to exist. A mismatch between the configured and the
                    // active name means a rename waits for a reboot.
                    object computerName = reg1.GetValue("ComputerName");
                    object activeComputerName = reg2.GetValue("ComputerName");

                    // Check for Computer Rename Pending Reboot.
                    if (!computerName.Equals(activeComputerName))
                    {
                        return true;
                    }
                }
            }

            return false;
        }

        /// <summary>
        /// Gets the configuration setting value.
        /// </summary>
        /// <param name="configFile">Configuration file path.</param>
        /// <param name="settingName">Setting name to get.</param>
        /// <returns>The value of setting in the configuration file.</returns>
        public static string GetConfigurationSettingValue(string configFile, string settingName)
        {
            ExeConfigurationFileMap fileMap = new ExeConfigurationFileMap();
            fileMap.ExeConfigFilename = configFile;

            Configuration configuration = ConfigurationManager.OpenMappedExeConfiguration(fileMap, ConfigurationUserLevel.None);
            KeyValueConfigurationElement setting = configuration.AppSettings.Settings[settingName];

            if (setting != null)
            {
                return setting.Value;
            }

            return null;
        }

        /// <summary>
        /// Sets the configuration setting value.
        /// </summary>
        /// <param name="configFile">Configuration file path.</param>
        /// <param name="settingName">Setting name to set.</param>
        /// <param name="settingValue">Setting value value.</param>
        public static void SetConfigurationSettingValue(string configFile, string settingName, string settingValue)
        {
            ExeConfigurationFileMap fileMap = new ExeConfigurationFileMap();
            fileMap.ExeConfigFilename = configFile;

            Configuration configuration = ConfigurationManager.OpenMappedExeConfiguration(fileMap, ConfigurationUserLevel.None);
            KeyValueConfigurationElement setting = configuration.AppSettings.Settings[settingName];
            if (setting == null)
            {
                configuration.AppSettings.Settings.Add(settingName, settingValue);
            }
            else
            {
                setting.Value = settingValue;
            }

            configuration.Save();
        }

        /// <summary>
        /// Returns the Source database name from the connection string.
        /// </summary>
        /// <param name="configFile">A file name the connection string is defined in.</param>
        /// <returns>Source database to be used for installation.</returns>
        public static string GetDataSourceFromConfiguration(string configFile)
        {
            // Sanity check: we must use the same connection string using which the runtime works
            System.Configuration.ExeConfigurationFileMap configurationFileMap = new ExeConfigurationFileMap();
            configurationFileMap.ExeConfigFilename = configFile;
            string connectionString = ConfigurationManager
                .OpenMappedExeConfiguration(configurationFileMap, ConfigurationUserLevel.None)
                .ConnectionStrings
                .ConnectionStrings
                .OfType<ConnectionStringSettings>()
                .Single(c => configFile.EqualsIgnoringCase(c.ElementInformation.Source))
                .ConnectionString;

            SqlConnectionStringBuilder connectionStringBuilder = new SqlConnectionStringBuilder(connectionString);
            return connectionStringBuilder.DataSource;
        }

        /// <summary>
        /// Calculates MD5 checksum for given file.
        /// </summary>
        /// <param name="file">Input file.</param>
        /// <returns>MD5 checksum of the given input file.</returns>
        public static string CalculateMD5Checksum(string file)
        {
            string retVal = null;
            if (File.Exists(file))
            {
                using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
                {
                    using (FileStream stream = File.OpenRead(file))
                    {
                        // The hash appears as 32 uppercase hex digits with no separators. A
                        // missing file gives null.
                        retVal = BitConverter.ToString(md5.ComputeHash(stream)).RemoveSubstrings("-").ToUpperInvariant(); 
                    }
                }
            }
            return retVal;
        }

        /// <summary>
        /// Extracts ManagerService configuration file path from the registry.
        /// </summary>
        /// <returns>A physical path to ManagerService configuration file.</returns>
        public static string ExtractManagerServiceConfigPathFromRegistry()
        {
            return ExtractConfigPathFromRegistry(
                @"SOFTWARE\Wow6432Node\EvteTo, Inc.\EvteTo vCloud Automation Center Server\ManagerService",
                "ManagerService.exe.config",
                Strings.ManagerServiceInstallationPathRegistryEntryNotFound,
                Strings.ManagerServiceConfigFileNotFound);
        }

        /// <summary>
        /// Extracts ModelManagerWeb configuration file path from the registry.
        /// </summary>
        /// <returns>A physical path to ModelManagerWeb configuration file.</returns>
        public static string ExtractModelManagerWebConfigPathFromRegistry()
        {
            return ExtractConfigPathFromRegistry(
                @"SOFTWARE\Wow6432Node\EvteTo, Inc.\EvteTo vCloud Automation Center Server\ModelManagerWeb",
                "web.config",
                Strings.ModelManagerWebInstallationPathRegistryEntryNotFound,
                Strings.ModelManagerWebConfigFileNotFound);
        }

        /// <summary>
        /// Gets the value of FailoverModeEnabled configuration setting.
        /// </summary>
        /// <returns>The value of FailoverModeEnabled configuration setting or null if it wasn't configured.</returns>
        /// <param name="configurationFile">Configuration file.</param>
        public static bool? GetManagerServiceFailoverModeConfigSetting(string configurationFile)
        {
            string failoverModeEnabledValueString = CommonUtilityHelper.GetConfigurationSettingValue(configurationFile, "FailoverModeEnabled");

            // A missing or empty setting means failover was never configured and is reported as
            // null rather than false.
            if (string.IsNullOrEmpty(failoverModeEnabledValueString))
            {
                return null;
            }

            bool failoverModeEnabledValue;
            // bool.TryParse ignores case, so "TRUE", "true" and "True" all parse. Any other
            // non-empty value throws instead of defaulting.
            if (bool.TryParse(failoverModeEnabledValueString.ToUpperInvariant(), out failoverModeEnabledValue))
            {
                return failoverModeEnabledValue;
            }

            throw new InvalidOperationException(
                    Strings.InvalidConfigValueMessage.FormatString(failoverModeEnabledValueString, "FailoverModeEnabled", configurationFile));
        }

        /// <summary>
        /// Enables manager service failover mode.
        /// </summary>
        /// <param name="nodeIsActive">'True' when current node hosts repository services.</param>
        /// <param name="force">Forces update of the failover mode parameter in the configuration file.</param>
        /// <param name="executionOutput">A StringBuilder that will contain execution trace on exit.</param>
        public static void EnableManagerServiceFailoverMode(bool nodeIsActive, bool force, StringBuilder executionOutput)
        {
            string managerServiceConfigFilePath = CommonUtilityHelper.ExtractManagerServiceConfigPathFromRegistry();
            bool? currentFailoverModeSetting = CommonUtilityHelper.GetManagerServiceFailoverModeConfigSetting(managerServiceConfigFilePath);
            if (executionOutput == null)
            {
                executionOutput = new StringBuilder();
            }

            // A missing setting, or false with force set, falls through to rewriting the file.
            // True always stops early without any service change.
            if (currentFailoverModeSetting.HasValue)
            {
                if (currentFailoverModeSetting.Value)
                {
                    executionOutput.AppendLine(Strings.ManagerServiceFailoverModeAlreadyEnabled);
                    return;
                }
                else if (!force)
                {
                    executionOutput.AppendLine(Strings.ManagerServiceFailoverModeWillNotBeEnabled);
                    return;
                }
            }

            try
            {
                executionOutput.AppendLine(Strings.UpdatingManagerServiceConfigMessage);
                foreach (string key in CommonUtilityHelper.managerServiceFailoverDefaultConfigSettings.Keys)
                {
                    // Every default setting is written on each enable. FailoverNodeState is the
                    // only one derived from the caller's role.
                    string value =
                        key.Equals("FailoverNodeState") ?
                        (nodeIsActive ? "active" : "passive") :
                        CommonUtilityHelper.managerServiceFailoverDefaultConfigSettings[key];

                    CommonUtilityHelper.SetConfigurationSettingValue(managerServiceConfigFilePath, key, value);
                }

                executionOutput.AppendLine(Strings.ManagerServiceConfigUpdatedMessage);
            }
            catch (Exception exception)
            {
                string exceptionMessage = Strings.FailedToUpdateManagerServiceConfigMessage.FormatString(exception.Message);
                executionOutput.AppendLine(exceptionMessage);

                throw new InvalidOperationException(exceptionMessage, exception);
            }

            // The startup type is set to Automatic before the restart, so the service also comes
            // back after a reboot. A failure here throws before any restart is attempted.
            CommonUtilityHelper.ChangeManagerServiceStartupType(ServiceStartMode.Automatic, executionOutput);

            executionOutput.AppendLine(Strings.RestartingManagerServiceAfterConfigChangeMessage);
            ServiceHelper.ChangeServiceState(
                RestartOption.Restart,
                "EvteTo vCloud Automation Center Service",
                executionOutput,
                Constants.DefaultServiceStartStopTimeoutSeconds,
                true);

            executionOutput.AppendLine(Strings.ManagerServiceFailoverModeEnabled);
        }

        /// <summary>
        /// Disables manager service failover mode.
        /// </summary>
        /// <param name="nodeIsActive">'True' when current node hosts repository services.</param>
        /// <param name="executionOutput">A StringBuilder that will contain execution trace on exit.</param>
        public static void DisableManagerServiceFailoverMode(bool nodeIsActive, StringBuilder executionOutput)
        {
            string managerServiceConfigFilePath = CommonUtilityHelper.ExtractManagerServiceConfigPathFromRegistry();
            bool? currentFailoverModeSetting = CommonUtilityHelper.GetManagerServiceFailoverModeConfigSetting(managerServiceConfigFilePath);
            // Returns without a trace when failover is absent or already off. In that case
            // executionOutput is left unchanged.
            if (!currentFailoverModeSetting.HasValue || !currentFailoverModeSetting.Value)
            {
                return;
            }

            if (executionOutput == null)
            {
                executionOutput = new StringBuilder();
            }

            executionOutput.AppendLine(Strings.UpdatingManagerServiceConfigMessage);
            CommonUtilityHelper.SetConfigurationSettingValue(managerServiceConfigFilePath, "FailoverModeEnabled", bool.FalseString);
            executionOutput.AppendLine(Strings.ManagerServiceConfigUpdatedMessage);

            // An active node keeps its service and only restarts it. A passive node is set to
            // Manual and stopped, so it stays down after a reboot.
            if (nodeIsActive)
            {
                executionOutput.AppendLine(Strings.RestartingManagerServiceAfterConfigChangeMessage);
                ServiceHelper.ChangeServiceState(
                    RestartOption.Restart,
                    "EvteTo vCloud Automation Center Service",
                    executionOutput,
                    Constants.DefaultServiceStartStopTimeoutSeconds,
                    true);
            }
            else
            {
                CommonUtilityHelper.ChangeManagerServiceStartupType(ServiceStartMode.Manual, executionOutput);

                ServiceHelper.ChangeServiceState(
                    RestartOption.Stop,
                    "EvteTo vCloud Automation Center Service",
                    executionOutput,
                    Constants.DefaultServiceStartStopTimeoutSeconds,
                    true);
            }

            executionOutput.AppendLine(Strings.ManagerServiceFailoverModeDisabled);
        }

        /// <summary>
        /// Changes the startup type for the 'EvteTo vCloud Automation Center Service'.
        /// </summary>
        /// <param name="startMode">The new startup type of the manager service.</param>
        /// <param name="executionOutput">A StringBuilder that will contain execution trace on exit.</param>
        public static void ChangeManagerServiceStartupType(ServiceStartMode startMode, StringBuilder executionOutput)
        {
            if (executionOutput == null)
            {
                executionOutput = new StringBuilder();
            }

            try
            {
                ServiceStartMode currentMode;
                using (var service = new ServiceController("EvteTo vCloud Automation Center Service"))
                {
                    currentMode = service.StartType;
                }

                executionOutput.AppendLine(Strings.ChangingManagerServiceStartupTypeMessage.FormatString(currentMode, startMode));
                ServiceHelper.ChangeServiceStartupType("EvteTo vCloud Automation Center Service", startMode);
                executionOutput.AppendLine(Strings.ManagerServiceStartupTypeChangedMessage.FormatString(currentMode, startMode));
            }
            catch (Exception exception)
            {
                string exceptionMessage = Strings.FailedToChangeManagerServiceStartupTypeMessage.FormatString(startMode, exception.Message);
                executionOutput.AppendLine(exceptionMessage);

                throw new InvalidOperationException(exceptionMessage, exception);
            }
        }

        /// <summary>
        /// Toggles RaldaVik maintenance mode.
        /// </summary>
        /// <param name="newState">New maintenance mode value. The default is 'Enabled'.</param>
        public static void ToggleRaldavikMaintenanceMode(MaintenanceModeState newState)
        {
            // Stores 1 or 0 as a REG_SZ value, so the registry holds the strings "1" and "0". Any
            // state other than Enabled writes 0. The boolean result of the write is ignored.
            int value = newState.Equals(MaintenanceModeState.Enabled) ? 1 : 0;
            CommonUtilityHelper.SetRegistryValue(
                RegistryHive.LocalMachine,
                string.Empty,
                @"SOFTWARE\Wow6432Node\EvteTo, Inc.\EvteTo vCloud Automation Center Management Agent",
                "RaldaVikMaintenanceMode",
                RegistryValueKind.String,
                value.ToString(CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// Extracts the path to the executable used to start the specified service.
        /// </summary>
        /// <param name="serviceName">Service name.</param>
        /// <returns>A path to the executable file.</returns>
        public static string GetExecutablePathForService(string serviceName)
        {
            string serviceRegistryPath = @"SYSTEM\CurrentControlSet\Services\" + serviceName;
            string imagePath = null;
            GetRegistryValue<string>(
                    RegistryHive.LocalMachine,
                    string.Empty,
                    serviceRegistryPath,
                    "ImagePath",
                    RegistryValueKind.ExpandString,
                    out imagePath);

            if (!string.IsNullOrEmpty(imagePath))
            {
                // Quotes are trimmed only at the ends and environment variables are expanded.
                // Command-line arguments after the executable path stay in the returned string.
                return Environment.ExpandEnvironmentVariables(imagePath.Trim("\"".ToArray()));
            }

            return null;
        }

        /// <summary>
        /// Extracts the target version to upgrade to, previously stored in the registry.
        /// </summary>
        /// <returns>Version or null.</returns>
        public static string ExtractUpgradeTargetVersionFromRegistry()
        {
            string managementAgentVersion;
            CommonUtilityHelper.GetRegistryValue<string>(
                RegistryHive.LocalMachine,
                string.Empty,
                @"SOFTWARE\Wow6432Node\EvteTo, Inc.\EvteTo vCloud Automation Center Management Agent",
                "TargetVersion",
                RegistryValueKind.String,
                out managementAgentVersion);

            return managementAgentVersion;
        }

        /// <summary>
        /// Sets the propery in the registry.
        /// </summary>
        /// <param name="propertyName">Property name.</param>
        /// <param name="propertyValue">Property value.</param>
        public static void SetManagementAgentPropertyInRegistry(string propertyName, string propertyValue)
        {
            CommonUtilityHelper.SetRegistryValue(
                RegistryHive.LocalMachine,
                string.Empty,
                @"SOFTWARE\Wow6432Node\EvteTo, Inc.\EvteTo vCloud Automation Center Management Agent",
                propertyName,
                RegistryValueKind.String,
                propertyValue);
        }

        /// <summary>
        /// Clears the target version value to upgrade to, previously stored in the registry.
        /// </summary>
        public static void ClearUpgradeTargetVersionFromRegistry()
        {
            CommonUtilityHelper.RemoveRegistryValue(
                RegistryHive.LocalMachine,
                string.Empty,
                @"SOFTWARE\Wow6432Node\EvteTo, Inc.\EvteTo vCloud Automation Center Management Agent",
                "TargetVersion");
        }

        /// <summary>
        /// Extracts the current Management Agent version based on the Management Agent location 
        /// stored in the registry. If the service is missing it takes the current assembly 
        /// location.
        /// </summary>
        /// <returns>Version of the Management Agent.</returns>
        public static string ExtractManagementAgentVersion()
        {
            // try to use the installation path from the service, there are scenarios where the process is started from other places
            // when this happens the version number would be the one from the vCAC version.
            string managementAgentExePath = GetExecutablePathForService("EvteTo vCloud Automation Center Management Agent") ?? 
                Assembly.GetExecutingAssembly().Location;

            // use the file as the information can be different in the debugging environment
            string managementAgentVersion = FileVersionInfo.GetVersionInfo(managementAgentExePath).FileVersion;

            return managementAgentVersion;
        }

        /// <summary>
        /// Retrieves configuration setting of the Management Agent.
        /// </summary>
        /// <param name="settingName">Name of the setting to retrieve.</param>
        /// <returns>String setting value.</returns>
        public static string RetrieveManagementAgentConfigurationSetting(string settingName)
        {
            XmlDocument config = new XmlDocument();
            config.XmlResolver = null;
            string configFilePath = ExtractConfigPathFromRegistry(
                    @"SOFTWARE\Wow6432Node\EvteTo, Inc.\EvteTo vCloud Automation Center Management Agent",
                    "EvteTo.RaldaVik.Management.Agent.exe.Config",
                    Strings.ManagementAgentInstallationPathRegistryEntryNotFound,
                    Strings.ManagementAgentConfigFileNotFound);

            // The XML resolver is null, so external entities and DTDs in the file are not fetched.
            config.Load(configFilePath);

            XmlElement section = config.DocumentElement["agentConfiguration"];
            if (section != null && section.Attributes[settingName] != null)
            {
                return section.Attributes[settingName].Value;
            }

            throw new InvalidOperationException(
                Strings.CouldNotFindAttributeInConfigrationMessage.FormatString(settingName, configFilePath));
        }

        /// <summary>
        /// Checks whether it is possible to establish a trusted connection to a resource.
        /// </summary>
        /// <param name="address">Resource address.</param>
        /// <param name="thumbprint">Serve or CA certificate to check agaist.</param>
        /// <returns>True if the connection is trusted, false otherwise.</returns>
        public static bool IsConnectionTrusted(Uri address, string thumbprint)
        {
            try
            {
                using (WebRequestHandler webRequestHandler = new WebRequestHandler())
                {
                    // Trust is decided only by matching the hash of the presented certificate or
                    // of a certificate in its chain against the thumbprint; a chain certificate
                    // counts only when no signature in the chain is invalid. Other chain and name
                    // errors are ignored. Colons are stripped, so "AB:CD:..." and "ABCD..." both match.
                    webRequestHandler.ServerCertificateValidationCallback += (object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors) =>
                    {
                        string expectedThumbprint = thumbprint.RemoveSubstrings(":");
                        return certificate.GetCertHashString().Equals(expectedThumbprint, StringComparison.OrdinalIgnoreCase)
                            || (chain != null && chain.ChainStatus.All(status => (status.Status & X509ChainStatusFlags.NotSignatureValid) == 0)
                                && chain.ChainElements.Cast<X509ChainElement>().Any(element => element.Certificate.GetCertHashString().Equals(expectedThumbprint, StringComparison.OrdinalIgnoreCase)));
                    };

                    using (HttpClient httpClient = new HttpClient(webRequestHandler))
                    {
                        HttpStatusCode resourceStatusCode = 0;
                        // The timeout is generous, so an unresponsive host can hold the caller
                        // here for up to ten minutes.
                        httpClient.Timeout = TimeSpan.FromMinutes(10);

                        using (HttpRequestMessage httpRequest = new HttpRequestMessage(HttpMethod.Get, address))
                        {
                            // Blocks on the async send. A timeout or a failed TLS handshake comes
                            // back wrapped in AggregateException and yields false.
                            using (HttpResponseMessage httpResponse = httpClient.SendAsync(httpRequest).Result)
                            {
                                resourceStatusCode = httpResponse.StatusCode;
                            }
                        }

                        bool canConnectionToTheResource = false;

                        // Only the listed 2xx codes count as success. Redirects and error codes
                        // return false even though the certificate was accepted.
                        switch (resourceStatusCode)
                        {
                            case HttpStatusCode.OK:
                            case HttpStatusCode.Created:
                            case HttpStatusCode.Accepted:
                            case HttpStatusCode.NonAuthoritativeInformation:
                            case HttpStatusCode.NoContent:
                            case HttpStatusCode.ResetContent:
                            case HttpStatusCode.PartialContent:
                                canConnectionToTheResource = true;
                                break;
                            default:
                                break;
                        }

                        return canConnectionToTheResource;
                    }
                }
            }
            catch (InvalidOperationException)
            {
                return false;
            }
            catch (AggregateException)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns true if the local machine is part of a Windows domain, false otherwise.
        /// </summary>
        /// <returns>True if the local machine is part of a Windows domain, false otherwise.</returns>
        public static bool IsMachineInDomain()
        {
            NativeMethods.NetJoinStatus status = NativeMethods.NetJoinStatus.NetSetupUnknownStatus;
            IntPtr pDomain = IntPtr.Zero;

            // The buffer returned in pDomain must be freed with NetApiBufferFree whatever the
            // outcome. That free overwrites result, so the success check below tests the free call
            // whenever a buffer was returned.
            int result = NativeMethods.NetGetJoinInformation(null, out pDomain, out status);

            if (pDomain != IntPtr.Zero)
            {
                result = NativeMethods.NetApiBufferFree(pDomain);
            }

            if (result == 0)
            {
                // Only a domain join counts. Workgroup and unjoined states return false.
                return status == NativeMethods.NetJoinStatus.NetSetupDomainName;
            }

            throw new InvalidOperationException(Strings.FailedToGetDomainInfoMessage, new Win32Exception());
        }

        /// <summary>
        /// Retrieves the file version.
        /// </summary>
        /// <param name="filePath">The path to the file.</param>
        /// <returns>A version from the file's version resource or null if resource wasn't found.</returns>
        public static Version GetFileVersion(string filePath)
        {
            if (File.Exists(filePath))
            {
                string versionValue;
                if (IsWindowsInstallerFile(filePath))
                {
                    versionValue = GetWindowsInstallerPropertyValue(filePath, "ProductVersion");
                }
                else
                {
                    FileVersionInfo versionInfo = FileVersionInfo.GetVersionInfo(filePath);
                    versionValue = versionInfo == null ? null : versionInfo.FileVersion;
                }

                Version version;
                if (!Version.TryParse(versionValue, out version))
                {
                    // A file whose version cannot be parsed yields 0.0 rather than null. Null
                    // means only that the file does not exist.
                    return new Version();
                }

                return version;
            }

            return null;
        }

        /// <summary>
        /// Tries to delete the file if its exists.
        /// </summary>
        /// <param name="fileName">Path to the file to be deleted.</param>
        /// <param name="errorMessage">Error message when deletion fails.</param>
        /// <returns>True if deleteion succeeds or file doest not exist, false otherwise.</returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public static bool TryDeleteFile(string fileName, out string errorMessage)
        {
            errorMessage = string.Empty;
            if (string.IsNullOrWhiteSpace(fileName))
            {
                errorMessage = Strings.DeleteFileNameEmptyMessage;
                return false;
            }

            try
            {
                FileInfo fileInfo = new FileInfo(fileName);
                if (fileInfo.Exists)
                {
                    fileInfo.Delete();
                }

                return true;
            }
            catch (Exception e)
            {
                errorMessage = e.ToString();
                return false;
            }
        }

        /// <summary>
        /// Returns the path to the Management Agent.
        /// </summary>
        /// <returns>Path to CommandOutput.log.</returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public static string ExtractManagementAgentCommandOutputLogFile()
        {
            string pathToLog = null;
            try
            {
                // A missing service path makes GetDirectoryName return null and Combine throw. The
                // catch then leaves the result null.
                string managementAgentDirectory = Path.GetDirectoryName(GetExecutablePathForService("EvteTo vCloud Automation Center Management Agent"));
                pathToLog = Path.Combine(managementAgentDirectory, "Logs", "CommandOutput.log");
            }
            catch
            {
                // nothing else to do
            }

            return pathToLog;
        }

        /// <summary>
        /// Logs the command output in the specified log file.
        /// </summary>
        /// <param name="message">Output message.</param>
        /// <param name="commandName">Command name.</param>
        /// <returns>True if logging succeeded, fals ein othe case.</returns>
        public static bool LogCommandOutput(string message, string commandName)
        {
            return LogCommandOutput(message, commandName, null);
        }

        /// <summary>
        /// Logs the command output in the specified log file.
        /// </summary>
        /// <param name="message">Output message.</param>
        /// <param name="commandName">Command name.</param>
        /// <param name="output">StringBuilder that accumulates the command output.</param>
        /// <returns>True if logging succeeded, fals ein othe case.</returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public static bool LogCommandOutput(string message, string commandName, StringBuilder output)
        {
            // The same timestamp goes to the output buffer and to the log file. The buffer is
            // appended even when the file write fails.
            string loggingTime = DateTime.Now.ToLogTimestamp();
            if (output != null)
            {
                output.AppendLine("{0} {1}".FormatString(loggingTime, message));
            }

            try
            {
                string commandOutputLogFilePath = ExtractManagementAgentCommandOutputLogFile();

                File.AppendAllText(
                    commandOutputLogFilePath,
                    "{0} [{1}] {2}{3}".FormatString(loggingTime, commandName, message, Environment.NewLine));
            }
            catch
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Gets a thumbprint of a certificate bound to a specified port.
        /// </summary>
        /// <param name="port">Listener port.</param>
        /// <returns>Thumbprint string or null.</returns>
        [SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", MessageId = "1#")]
        public static string GetCertificateBoundToPort(string port)
        {
            int portNumber;
            // NumberStyles.None accepts plain digits only, so signs, spaces and separators make
            // the port invalid and yield an empty string rather than running netsh.
            if (!int.TryParse(port, NumberStyles.None, CultureInfo.InvariantCulture, out portNumber))
            {
                return string.Empty;
            }

            using (Process netshTool = new Process())
            {
                netshTool.StartInfo = new ProcessStartInfo(
                    "netsh",
                    "http show sslcert ipport=0.0.0.0:{0}".FormatString(port))
                    {
                        ErrorDialog = false,
                        CreateNoWindow = true,
                        UseShellExecute = false,
                        RedirectStandardOutput = true,
                        WindowStyle = ProcessWindowStyle.Hidden
                    };

                netshTool.Start();
                // The process is waited on before its output is read. A redirected output large
                // enough to fill the pipe buffer would keep netsh from exiting.
                netshTool.WaitForExit();

                string readOutputToEnd = netshTool.StandardOutput.ReadToEnd();
                if (netshTool.ExitCode == 0)
                {
                    // Takes the 40 hex digits at the end of the "Certificate Hash" line, which is
                    // the SHA-1 thumbprint length. Only lowercase hex matches.
                    Match installationPathMatch = Regex.Match(readOutputToEnd, @"Certificate Hash.*(?<thumbprint>[0-9a-f]{40})");

                    Group thumbprintGroup = installationPathMatch.Groups["thumbprint"];
                    if (thumbprintGroup.Success)
                    {
                        return thumbprintGroup.Value;
                    }
                }
                else
                {
                    // When no binding exists for that port, netsh exits non-zero with this text.
                    // That case is treated as "no certificate" rather than an error.
                    if (readOutputToEnd.Contains("The system cannot find the file specified."))
                    {
                        return string.Empty;
                    }

                    throw new InvalidOperationException(
                        Strings.CommandExecutionFailedWithExitCodeMessage.FormatString(
                        Environment.NewLine,
                        "netsh",
                        netshTool.ExitCode,
                        readOutputToEnd));
                }
            }

            return string.Empty;
        }

        /// <summary>
        /// Gets the text from a resourece file.
        /// </summary>
        /// <param name="resourceFileName">File name of the resource.</param>
        /// <param name="assembly">Assembly the resource belongs to.</param>
        /// <returns>String containing resource text.</returns>
        public static string GetTextResource(string resourceFileName, Assembly assembly)
        {
            string resourceFullName = GetResourceFullName(resourceFileName, assembly);
            using (StreamReader reader = new StreamReader(assembly.GetManifestResourceStream(resourceFullName)))
            {
                return reader.ReadToEnd();
            }
        }

        /// <summary>
        /// Gets a full name of a resource specified by the file name.
        /// </summary>
        /// <param name="resourceFileName">Resource name.</param>
        /// <param name="assembly">Assembly containing the resource.</param>
        /// <returns>A string containing a full resource name.</returns>
        [SuppressMessage("Microsoft.Globalization", "CA1307:SpecifyStringComparison", MessageId = "System.String.EndsWith(System.String)")]
        public static string GetResourceFullName(string resourceFileName, Assembly assembly)
        {
            foreach (string resourceName in assembly.GetManifestResourceNames())
            {
                // Matches on the suffix only, so the first resource whose name ends in ".name" is
                // returned when several share a file name.
                if (resourceName.EndsWith("." + resourceFileName))
                {
                    return resourceName;
                }
            }

            throw new ArgumentException("Resource '{0}' not find in assembly '{1}'".FormatString(
                resourceFileName,
                Assembly.GetExecutingAssembly().FullName));
        }

        /// <summary>
        /// Extracts ManagerService configuration file path from the registry.
        /// </summary>
        /// <param name="componentRegistryPath">Registry path to the component installation path entry.</param>
        /// <param name="configFileName">Configuration file name.</param>
        /// <param name="registryPathNotFoundMessage">Error message in case the registry path was not found.</param>
        /// <param name="configFileNotFoundMessage">Error message in case the file was not found.</param>
        /// <returns>A physical path to ManagerService configuration file.</returns>
        private static string ExtractConfigPathFromRegistry(string componentRegistryPath, string configFileName, string registryPathNotFoundMessage, string configFileNotFoundMessage)
        {
            string installationPath = null;
            GetRegistryValue<string>(
                RegistryHive.LocalMachine,
                string.Empty,
                componentRegistryPath,
                "InstallRootPath",
                RegistryValueKind.String,
                out installationPath);

            // Throws when the install path value is missing or is not a string value. The file's
            // existence is checked only after that.
            if ((string.IsNullOrEmpty(installationPath)))
            {
                throw new InvalidOperationException(registryPathNotFoundMessage);
            }

            string configFile = Path.Combine(installationPath, configFileName);
            if (!File.Exists(configFile))
            {
                throw new FileNotFoundException(configFileNotFoundMessage.FormatString(configFile));
            }

            return configFile;
        }

        /// <summary>
        /// Determines if the file is a Windows Installer file based on its extension.
        /// </summary>
        /// <param name="filePath">The file path.</param>
        /// <returns>True is the file has a MSI extension, false otherwise.</returns>
        private static bool IsWindowsInstallerFile(string filePath)
        {
            if (string.IsNullOrEmpty(filePath))
            {
                return false;
            }

            // Only the text after the last dot is compared. "setup.MSI " counts, and a name
            // without a dot is compared whole.
            return filePath.Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries).Last().Trim().Equals("msi", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Checks Java version.
        /// </summary>
        /// <returns>True for Java of correct version, false otherwise.</returns>
        public static bool CheckJava()
        {
            return CheckJava(
                currentJavaMinVersion,
                currentJavaMinBuild);
        }

        /// <summary>
        /// Checks Java version.
        /// </summary>
        /// <param name="javaMinVersion">Minimal version.</param>
        /// <param name="javaMinBuild">Minimal build.</param>
        /// <returns>True for Java of correct version, false otherwise.</returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public static bool CheckJava(int javaMinVersion, int javaMinBuild)
        {
            // Stores the minimum so that JavaMissingMessage reports the same numbers as the last
            // check. These are static fields, so every later caller of the parameterless overload
            // inherits them.
            currentJavaMinVersion = javaMinVersion;
            currentJavaMinBuild = javaMinBuild;

            try
            {
                string javaHome = Environment.GetEnvironmentVariable(CommonUtilityHelper.JavaHome);
                if (IsCorrectJavaInstalled(javaHome, javaMinVersion, javaMinBuild))
                {
                    return true;
                }

                // Try to read JAVA_HOME from the registry, for cases when the token can not be refreshed.
                javaHome = ReadJavaHomeFromRegistry();
                // Falls back to the stored machine or user value. When the running process still
                // holds an older environment block, a variable set after it started shows up here
                // but not in GetEnvironmentVariable.
                if (IsCorrectJavaInstalled(javaHome, javaMinVersion, javaMinBuild))
                {
                    // Copies the registry value into the process environment, so later checks and
                    // child processes started from here see JAVA_HOME.
                    Environment.SetEnvironmentVariable(CommonUtilityHelper.JavaHome, javaHome);
                    return true;
                }

                return false;
            }
            catch (Exception exception)
            {
                // Any failure here, including one from a missing registry key, is turned into a
                // false result, and its details are kept in JavaError.
                JavaError = String.Format(
                    CultureInfo.InvariantCulture,
                    JavaCheckExceptionMessageTemplate,
                    Environment.NewLine,
                    exception);

                return false;
            }
        }

        private static string ReadJavaHomeFromRegistry()
        {
            string javaHome;
            using (RegistryKey localMachineKey = Registry.LocalMachine.OpenSubKey(
                @"SYSTEM\CurrentControlSet\Control\Session Manager\Environment"))
            {
                // Machine-wide value first. A user-level JAVA_HOME is only read when the machine
                // value is missing or blank.
                javaHome = (string)localMachineKey.GetValue(JavaHome);
            }

            if (String.IsNullOrWhiteSpace(javaHome))
            {
                using (RegistryKey currentUserKey = Registry.CurrentUser.OpenSubKey(@"Environment"))
                {
                    javaHome = (string)currentUserKey.GetValue(JavaHome);
                }
            }

            return javaHome;
        }

        /// <summary>
        /// Checks Java installation.
        /// </summary>
        /// <param name="javaHome">Absolute path to JAVA_HOME or home directory of the JDK installation.</param>
        /// <param name="javaMinVersion">Minimal Java version.</param>
        /// <param name="javaMinBuild">Minimal Java build number for the specified minimal version.</param>
        /// <returns>True for Java of correct version, false otherwise.</returns>
        private static bool IsCorrectJavaInstalled(string javaHome, int javaMinVersion, int javaMinBuild)
        {
            if (String.IsNullOrWhiteSpace(javaHome))
            {
                JavaError = JavaHomeNotSetMessageTemplate;
                return false;
            }

            string javaExecutable = Path.Combine(javaHome, JavaBin, JavaExecutableName);

            if (!File.Exists(javaExecutable))
            {
                JavaError = String.Format(CultureInfo.InvariantCulture, JavaExeNotFoundMessageTemplate, javaExecutable);
                return false;
            }

            FileVersionInfo executableInformation = FileVersionInfo.GetVersionInfo(javaExecutable);
            // Checks the version resource's original file name, so a renamed executable placed at
            // bin\java.exe is rejected.
            if (executableInformation.OriginalFilename.ToUpperInvariant() != JavaExecutableName.ToUpperInvariant())
            {
                JavaError = String.Format(
                    CultureInfo.InvariantCulture,
                    JavaExeFileInvalidNameMessageTemplate,
                    javaExecutable,
                    executableInformation.OriginalFilename);
                return false;
            }

            MachineType machineType = GetMachineType(javaExecutable);
            if (machineType != MachineType.X64)
            {
                JavaError = String.Format(CultureInfo.InvariantCulture, JavaExeIsNot64BitMessageTemplate, javaExecutable);
                return false;
            }

            int javaVersionNumber;
            int javaUpdateNumber;
            if (!TryExtractJavaVersion(
                javaExecutable,
                out javaVersionNumber,
                out javaUpdateNumber))
            {
                return false;
            }

            // Compares version first and update second. Example: with minimum 8 and 201, 8u191
            // fails, 8u201 passes, and any version 9 or above passes whatever its update number.
            if (javaVersionNumber < javaMinVersion || (javaVersionNumber == javaMinVersion && javaUpdateNumber < javaMinBuild))
            {
                JavaError = String.Format(CultureInfo.InvariantCulture, JavaExeVersionMismatchMessageTemplate, javaExecutable);
                return false;
            }

            // Cleared on success so that JavaMissingMessage does not carry an error left over from
            // an earlier failed attempt.
            JavaError = String.Empty;
            return true;
        }

        /// <summary>
        /// Returns the Java version and update build information from the specified Java executable.
        /// </summary>
        /// <param name="javaExecutable">Java executable path.</param>
        /// <param name="versionNumber">Outputs the version number.</param>
        /// <param name="updateNumber">Outputs the update number.</param>
        /// <returns>True if the information extraction succeeds, false otherwise.</returns>
        private static bool TryExtractJavaVersion(string javaExecutable, out int versionNumber, out int updateNumber)
        {
            versionNumber = 0;
            updateNumber = 0;

            string javaVersionInformation = GetJavaVersionInformation(javaExecutable);
            if (String.IsNullOrEmpty(javaVersionInformation))
            {
                return false;
            }

            // The regex takes the second dotted number as the version and the digits after the
            // underscore as the update. Example: 'version "1.8.0_201"' gives version 8 and update
            // 201. Output without an underscore, such as 'version "11.0.2"', gives version 11 and
            // update 0.
            var javaVersionMatch = Regex.Match(javaVersionInformation, JavaVersionRegexTemplate);
            if (!javaVersionMatch.Success)
            {
                JavaError = FailedToGetJavaVersionInfoMessageTemplate;
                return false;
            }

            string version = javaVersionMatch.Groups[VersionGroupName].Value;
            string update = javaVersionMatch.Groups[UpdateGroupName].Value;
            versionNumber = Int32.Parse(version, CultureInfo.InvariantCulture);
            updateNumber = javaVersionMatch.Groups[UpdateGroupName].Success ? Int32.Parse(update, CultureInfo.InvariantCulture) : 0;

            return true;
        }

        /// <summary>
        /// Gets Java version information.
        /// </summary>
        /// <param name="javaExecutable">Java executable path.</param>
        /// <returns>Java version information.</returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private static string GetJavaVersionInformation(string javaExecutable)
        {
            try
            {
                using (Process javaVersionProcess = new Process())
                {
                    javaVersionProcess.StartInfo.FileName = javaExecutable;
                    javaVersionProcess.StartInfo.Arguments = JavaVersionCommandArgument;
                    javaVersionProcess.StartInfo.LoadUserProfile = true;
                    javaVersionProcess.StartInfo.UseShellExecute = false;
                    javaVersionProcess.StartInfo.CreateNoWindow = true;
                    javaVersionProcess.StartInfo.RedirectStandardError = true;

                    javaVersionProcess.Start();
                    // java -version writes its banner to standard error, so only that stream is
                    // redirected and read. ReadToEnd returns once the process closes the stream.
                    return javaVersionProcess.StandardError.ReadToEnd();
                }
            }
            catch (Exception exception)
            {
                JavaError = String.Format(
                    CultureInfo.InvariantCulture,
                    JavaVersionCommandFailedMessageTemplate,
                    Environment.NewLine,
                    exception);

                return String.Empty;
            }
        }

        /// <summary>
        /// Gets the machine type.
        /// </summary>
        /// <param name="fileName">A string containing the file name.</param>
        /// <returns>An enumeration value.</returns>        
        [SuppressMessage("StyleCop.CSharp.NamingRules", "SA1306:FieldNamesMustBeginWithLowerCaseLetter", Justification = "Reviewed.")]
        public static MachineType GetMachineType(string fileName)
        {
            // Reads the PE machine field: the DOS header holds the PE header offset at byte 60,
            // and the machine word sits 4 bytes past the "PE\0\0" signature. The value read there
            // is cast straight to MachineType.
            const int PE_POINTER_OFFSET = 60;
            const int MACHINE_OFFSET = 4;
            byte[] data = new byte[4096];

            using (Stream s = new FileStream(fileName, FileMode.Open, FileAccess.Read))
            {
                // dos header is 64 bytes, last element, long (4 bytes) is the address of the PE header
                s.Read(data, 0, 4096);
            }

            int PE_HEADER_ADDR = BitConverter.ToInt32(data, PE_POINTER_OFFSET);
            // The header offset comes from the file itself, so this read stays inside the
            // 4096-byte buffer only while that offset is at most 4090. Example: an offset of 0xF8
            // reads the machine word at bytes 252 and 253.
            int machineUint = BitConverter.ToUInt16(data, PE_HEADER_ADDR + MACHINE_OFFSET);

            return (MachineType)machineUint;
        }
    }
}
