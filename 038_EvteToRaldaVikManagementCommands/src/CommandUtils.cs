namespace EvteTo.RaldaVik.Management.Commands.LogBundling
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.IO;
    using System.IO.Compression;
    using System.Linq;
    using System.Runtime.Remoting.Metadata.W3cXsd2001;
    using System.Security.Cryptography.X509Certificates;
    using System.Text;
    using System.Threading;
    using System.Threading.Tasks;
    using System.Xml.Linq;
    using Microsoft.Win32;
    using EvteTo.Cafe;
    using EvteTo.Cafe.Client;
    using EvteTo.RaldaVik.ComponentHelper;
    using EvteTo.RaldaVik.Management.Commands.AddInViews;
    using EvteTo.RaldaVik.Utilities;
    using ExtensionMethods = EvteTo.RaldaVik.Utilities.ExtensionMethods;
    using Constants = EvteTo.RaldaVik.Utilities.Constants;

    /// <summary>
    /// Utility to facilitate the gathering and transmittal of log bundles.
    /// </summary>
    public static class CommandUtils
    {
        // A limit to the size of a event log file to be collected.
        // Note that this is not the maximum event log file size itself but indicates how much log is to be collected.
        // Adjust config file to change value.
        private static int maxByteSizeOfEventLogFiles = Config.MaxByteSizeOfEventLogFiles;

        // A limit to the size of a IIS log file to be collected.
        // Note that this is not the maximum log file size itself but indicates how much log is to be collected.
        // Adjust config file to change value.
        private static int maxByteSizeOfIisLogFiles = Config.MaxByteSizeOfIisLogFiles;

        // The registry key to the event log and its location properties
        private const string EventLogRegistryKey = @"SYSTEM\CurrentControlSet\Services\eventlog\";

        // The registry location property to the where the event log is
        private const string FileRegistryKeyValue = "File";

        // The event logs to be collected.
        private static List<string> eventSourcesToCollect = new List<string> { "Application", "Security", "System" };

        private static Dictionary<LogBundleType, ICollection<string>> bundleMapExtensionsByType = new Dictionary<LogBundleType, ICollection<string>>
        {
            {
                LogBundleType.Support,
                new List<string> { "*.log", "*.log*.zip", "*.config", "error-*.xml" }
            },
            {
                LogBundleType.Telemetry,
                new List<string> { "*_Metrics.*.log.zip", "*history.log" }
            }
        };

        // Installed directory logs.
        private static Dictionary<ComponentTypes, int> componentInstallLogDepth = new Dictionary<ComponentTypes, int>
        {
            { ComponentTypes.DemWorker, 2 },
            { ComponentTypes.DemOrchestrator, 2 },
            { ComponentTypes.ModelManagerData, 2 },
            { ComponentTypes.Database, 2 },
            { ComponentTypes.ManagerService, 3 },
            { ComponentTypes.ManagementAgent, 2 },
            { ComponentTypes.vSphereAgent, 3 },
            { ComponentTypes.HyperVAgent, 2 },
            { ComponentTypes.Website, 3 }
        };

        /// <summary>
        /// Gather log bundle files based on input type.
        /// </summary>
        /// <param name="type">The target log bundle type to collect</param>
        /// <returns>Map with component name of component logs as key.</returns>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        public static IDictionary<string, ISet<string>> EnumerateLogBundleFilesToCollect(LogBundleType type)
        {
            HashSet<string> allInstallLogFileNames = new HashSet<string>();
            var supportBundleFileNames = new Dictionary<string, ISet<string>>();
            var allComponents = EvteTo.RaldaVik.ComponentHelper.Utility.GetInstalledComponents();
            foreach (var c in allComponents)
            {
                AddComponentLogs(c, bundleMapExtensionsByType[type], supportBundleFileNames, allInstallLogFileNames);
            }

            if (type == LogBundleType.Support)
            {
                if (allComponents.Any(c => c.ComponentType == ComponentTypes.Website))
                {
                    if (IisServerCheckHelper.IsIis7Installed())
                    {
                        supportBundleFileNames.Add("IISLogs", GetIISLogs(bundleMapExtensionsByType.First(t => t.Key == type).Value));
                    }
                }

                supportBundleFileNames.Add("EventLogs", GetEventLogs());
            }

            AddDefaultDirectoryInstallLog(allInstallLogFileNames);

            if (allInstallLogFileNames.Count > 0)
            {
                supportBundleFileNames.Add("InstallLogs", allInstallLogFileNames);
            }

            return supportBundleFileNames;
        }

        /// <summary>
        /// A function to produce a VA client that trusts a valid certificate or one whose thumbprint
        /// the agent's configuration gives for its management endpoints
        /// </summary>
        /// <param name="hostName">The host name to create the client for</param>
        /// <returns>Management client with certificate validation</returns>
        public static ManagementEndpointClient GenerateManagementEndpointClient(string hostName)
        {
            var ManagementEndpoint = BuildVirtualApplianceManagementInterfaceUri(hostName);
            var endpointId = CommonUtilityHelper.RetrieveManagementAgentConfigurationSetting("id");
            var securityContext = new ManagementEndpointSecurityContext(endpointId, Registration.GetManagementEndpointCertificate(endpointId));
            string agentInstallPath;
            CommonUtilityHelper.GetRegistryValue(RegistryHive.LocalMachine, string.Empty, EvteTo.RaldaVik.ComponentHelper.Utility.ManagementAgentRootRegKey, "InstallRootPath", RegistryValueKind.String, out agentInstallPath);
            var trustedHashes = XDocument.Load(Path.Combine(agentInstallPath, "EvteTo.RaldaVik.Management.Agent.exe.Config")).Root.Element("agentConfiguration").Descendants()
                .Select(endpoint => (string)endpoint.Attribute("thumbprint")).Where(thumbprint => !string.IsNullOrEmpty(thumbprint))
                .Select(thumbprint => SoapHexBinary.Parse(thumbprint).Value).ToList();
            TrustedCertificatePredicate trustedCertificatePredicate = (X509Certificate certificate) => WellaNor.Common.Certificates.CertificateMatchesHashList(certificate, trustedHashes);
            return new ManagementEndpointClient(ManagementEndpoint, securityContext, trustedCertificatePredicate);
        }

        /// <summary>
        /// Collects the log bundle
        /// </summary>
        /// <returns>File path to where the zip file is</returns>
        public static async Task<string> CollectLogBundle()
        {
            string bundleFile = GetTempFileName();
            await CreateLogBundleStream(CommandUtils.EnumerateLogBundleFilesToCollect(LogBundleType.Support), bundleFile);
            return bundleFile;
        }

        /// <summary>
        /// Collects the support bundle for the log-bundle command.
        /// </summary>
        /// <returns>The zip bundle, base64 encoded (command outputs carry text)</returns>
        public static async Task<string> ExecuteSupportBundleCommand()
        {
            string bundleFile = await CollectLogBundle().ConfigureAwait(false);
            try
            {
                return Convert.ToBase64String(File.ReadAllBytes(bundleFile));
            }
            finally
            {
                File.Delete(bundleFile);
            }
        }

        /// <summary>
        /// Collects the telemetry bundle
        /// </summary>
        /// <returns>File path to where the zip file is</returns>
        public static async Task<string> CollectTelemetryBundle()
        {
            string bundleFile = GetTempFileName();
            await CreateLogBundleStream(CommandUtils.EnumerateLogBundleFilesToCollect(LogBundleType.Telemetry), bundleFile);
            return bundleFile;
        }

        /// <summary>
        /// Get the location where the vAs is supposed to be
        /// </summary>
        /// <param name="hostNameOrAddress">The target VA host name or IP address</param>
        /// <returns>Uri pointing to the target endpoint</returns>
        public static Uri BuildVirtualApplianceManagementInterfaceUri(string hostNameOrAddress)
        {
            var hostName = hostNameOrAddress.RemoveSubstrings(
                        "http://",
                        "https://",
                        ":",
                        5480.ToString(CultureInfo.InvariantCulture));
            return new UriBuilder(Uri.UriSchemeHttps, hostName, 5480).Uri;
        }

        /// <summary>
        /// Gathers the file and uploads it
        /// </summary>
        /// <param name="bundleParameters">The bundle parameters used for informing control</param>
        /// <param name="destinationFilePath">The path in the VA where the file is to be uploaded. It has the correct casing provided by the server.</param>
        /// <param name="bundleFile">The bundle file path in the current host</param>
        /// <returns>True if successful; False otherwise</returns>
        public static bool SendBundle(CollectBundleParameters bundleParameters, string destinationFilePath, string bundleFile)
        {
            using (var managementEndpointClient = GenerateManagementEndpointClient(bundleParameters.Requestor))
            {
                using (Stream source = File.OpenRead(bundleFile))
                {
                    return managementEndpointClient.PostBinaryFile(destinationFilePath, source, CancellationToken.None).Result;
                }
            }
        }

        /// <summary>
        /// Prepares the destination file path for the VA to find where the bundle is to be uploaded to
        /// </summary>
        /// <param name="context">The correlation id used to decorate the file name with</param>
        /// <param name="bundleParameters">The bundle parameters including the path in the VA</param>
        /// <returns>The string for resource uri</returns>
        public static string GetDestinationFilePath(IExecutionContext context, CollectBundleParameters bundleParameters)
        {
            return String.Join(
                "/",
                bundleParameters.UploadPath.TrimEnd("/".ToCharArray()),
                "{0}_{1}-RALDAVIK.zip".FormatString(CommonUtilityHelper.GetFQDNHostName(), context.Identifier));
        }

        private static async Task CreateLogBundleStream(IDictionary<string, ISet<string>> logBundleFilesToCollect, string filePath)
        {
            using (var bundle = Stream.Synchronized(new FileStream(filePath, FileMode.Create, FileAccess.ReadWrite, FileShare.Inheritable)))
            {
                foreach (var componentNameAndFiles in logBundleFilesToCollect)
                {
                    await MakeZipFolder(bundle, componentNameAndFiles.Key, componentNameAndFiles.Value);
                }
            }
        }

        private static string GetTempFileName()
        {
            string fileName = Path.GetRandomFileName();
            return Path.Combine(Path.GetTempPath(), fileName);
        }

        /// <summary>
        /// Get the component install directory and its install logs.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private static void AddComponentLogs(
            ComponentInfo component,
            ICollection<string> fileExtensionsToCollect,
            IDictionary<string, ISet<string>> supportBundleFileNames,
            HashSet<string> allInstallLogFileNames)
        {
            try
            {
                GetFileNames(component.InstallDirectory, supportBundleFileNames, component.Name, fileExtensionsToCollect);
                GetInstallLogs(GetComponentInstallLogDir(component), fileExtensionsToCollect, allInstallLogFileNames);
                if (component.ComponentType == ComponentTypes.ManagementAgent)
                {
                    GetInstallLogs(Path.Combine(component.InstallDirectory, "Logs"), fileExtensionsToCollect, allInstallLogFileNames);
                }
            }
            catch (Exception e)
            {
                allInstallLogFileNames.Add(string.Format(CultureInfo.InvariantCulture, Resources.ErrorWhileReadingLogFile, e.ToString()));
            }
        }

        /// <summary>
        /// Get the logs in the default installation directory. Although our components now install logs in their own, specified location
        /// there is no guarantee that these other components will not be installed in the default directory, therefore resulting in a
        /// support bundle that does not contain critical install log files. We should always check the default installation directory.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private static void AddDefaultDirectoryInstallLog(HashSet<string> allInstallLogFileNames)
        {
            try
            {
                foreach (string defaultInstallLogDir in GetAllInstallLogDirectoies(Constants.VcacInstallationFolder))
                {
                    foreach (string file in Directory.GetFiles(defaultInstallLogDir))
                    {
                        if (!allInstallLogFileNames.Contains(file))
                        {
                            allInstallLogFileNames.Add(file);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                allInstallLogFileNames.Add(string.Format(CultureInfo.InvariantCulture, Resources.ErrorWhileReadingLogFile, e.ToString()));
            }
        }

        /// <summary>
        /// Gets all the IIS logs present in the current system
        /// </summary>
        /// <returns>Path to all the IIS logs</returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private static HashSet<string> GetIISLogs(ICollection<string> logBundleFileExtensionsToCollect)
        {
            var logBundleFiles = new HashSet<string>();
            using (var serverManager = new Microsoft.Web.Administration.ServerManager())
            {
                foreach (var site in serverManager.Sites)
                {
                    if (site.LogFile == null)
                    {
                        continue;
                    }

                    var siteLogDirectory = Environment.ExpandEnvironmentVariables(site.LogFile.Directory);
                    if (!Directory.Exists(siteLogDirectory))
                    {
                        continue;
                    }

                    try
                    {
                        var siteLogDirectoryInfo = new DirectoryInfo(siteLogDirectory);
                        long bundleSizeInBytes = 0;
                        foreach (string fileExtension in logBundleFileExtensionsToCollect)
                        {
                            try
                            {
                                var recentlyCreatedFiles = siteLogDirectoryInfo.GetFiles(fileExtension, SearchOption.AllDirectories).OrderByDescending(f => f.CreationTime);
                                foreach (var file in recentlyCreatedFiles)
                                {
                                    bundleSizeInBytes += file.Length;

                                    // when log bundle size is reached skip file collection.
                                    if (bundleSizeInBytes > maxByteSizeOfIisLogFiles)
                                    {
                                        break;
                                    }

                                    logBundleFiles.Add(file.FullName);
                                }
                            }
                            catch (Exception e)
                            {
                                logBundleFiles.Add(e.ToString());
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        logBundleFiles.Add(e.ToString());
                    }
                }
            }

            return logBundleFiles;
        }

        /// <summary>
        /// Gets all the event logs present in the current system.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private static ISet<string> GetEventLogs()
        {
            var logBundleFiles = new HashSet<string>();

            foreach (string applicationName in eventSourcesToCollect)
            {
                try
                {
                    RegistryKey key = Registry.LocalMachine.OpenSubKey(Path.Combine(EventLogRegistryKey, applicationName), RegistryKeyPermissionCheck.ReadSubTree);
                    using (key)
                    {
                        if (key == null)
                        {
                            logBundleFiles.Add(string.Format(CultureInfo.InvariantCulture, Resources.ErrorWhileReachingLogFile, applicationName));
                            continue;
                        }

                        object value = key.GetValue(FileRegistryKeyValue);
                        if (value == null)
                        {
                            logBundleFiles.Add(string.Format(CultureInfo.InvariantCulture, Resources.ErrorWhileReachingLogFile, applicationName));
                            continue;
                        }

                        string eventLogLocation = Convert.ToString(value, CultureInfo.InvariantCulture);
                        if (!string.IsNullOrEmpty(eventLogLocation))
                        {
                            var eventLogFileInfo = new FileInfo(eventLogLocation);

                            if (eventLogFileInfo.Length < maxByteSizeOfEventLogFiles)
                            {
                                logBundleFiles.Add(eventLogLocation);
                            }
                            else
                            {
                                logBundleFiles.Add(string.Format(CultureInfo.InvariantCulture, Resources.FileTooLongError, applicationName));
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    logBundleFiles.Add(string.Format(CultureInfo.InvariantCulture, Resources.ErrorWhileReadingEventSourceLogFile, applicationName, e.ToString()));
                }
            }

            return logBundleFiles;
        }

        private static string GetParentDirectory(string path, int depth)
        {
            if (depth <= 0 || !Directory.Exists(path))
            {
                return path; // If directory don't exist or this looks like a file, dont go the the next step
            }

            if (String.IsNullOrEmpty(path))
            {
                return string.Empty;
            }

            var parentDir = Directory.GetParent(path).FullName;
            return GetParentDirectory(parentDir, depth -= 1);
        }

        private static string GetComponentInstallLogDir(ComponentInfo component)
        {
            if (string.IsNullOrEmpty(component.InstallDirectory))
            {
                return null;
            }

            int depth = 1;
            if (componentInstallLogDepth.ContainsKey(component.ComponentType))
            {
                depth = componentInstallLogDepth[component.ComponentType];
            }

            return GetParentDirectory(component.InstallDirectory, depth);
        }

        /// <summary>
        /// Obtains the files from the provided install directory.
        /// </summary>
        /// <param name="installDir">Install directory of the component.</param>
        /// <param name="supportBundleFileNames">The file names of past and current logs of different components.</param>
        /// <param name="componentName">The name of the component.</param>
        /// <param name="fileExtensionsToCollect">The log file extensions to collect.</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private static void GetFileNames(string installDir, IDictionary<string, ISet<string>> supportBundleFileNames, string componentName, ICollection<string> fileExtensionsToCollect)
        {
            HashSet<string> logBundleFileNames = new HashSet<string>();
            HashSet<string> fileCollectionErrors = new HashSet<string>();
            if (Directory.Exists(installDir))
            {
                foreach (string fileExtension in fileExtensionsToCollect)
                {
                    try
                    {
                        logBundleFileNames.UnionWith(Directory.EnumerateFiles(installDir, fileExtension, SearchOption.AllDirectories));
                    }
                    catch (System.Security.SecurityException securityException)
                    {
                        fileCollectionErrors.Add(securityException.ToString());
                    }
                    catch (UnauthorizedAccessException unauthorizedAccessException)
                    {
                        fileCollectionErrors.Add(unauthorizedAccessException.ToString());
                    }
                }
            }

            if (logBundleFileNames.Count > 0)
            {
                foreach (KeyValuePair<string, ISet<string>> pastComponentLogFileNames in supportBundleFileNames)
                {
                    if (logBundleFileNames.Intersect(pastComponentLogFileNames.Value).Count() > 0)
                    {
                        logBundleFileNames.RemoveWhere(x => pastComponentLogFileNames.Value.Contains(x));
                    }
                }

                if (supportBundleFileNames.ContainsKey(componentName))
                {
                    supportBundleFileNames[componentName].UnionWith(logBundleFileNames);
                }
                else
                {
                    supportBundleFileNames.Add(componentName, logBundleFileNames);
                }
            }

            if (fileCollectionErrors.Count > 0)
            {
                if (supportBundleFileNames.ContainsKey(componentName))
                {
                    supportBundleFileNames[componentName].UnionWith(fileCollectionErrors);
                }
                else
                {
                    supportBundleFileNames.Add(componentName, fileCollectionErrors);
                }
            }
        }

        private static void GetInstallLogs(string logsPath, ICollection<string> installFileExtension, HashSet<string> allInstallLogFileNames)
        {
            if (!string.IsNullOrEmpty(logsPath))
            {
                try
                {
                    IEnumerable<string> logDirectories = GetAllInstallLogDirectoies(logsPath);

                    foreach (string logPath in logDirectories)
                    {
                        try
                        {
                            // check all file extension for both .log and .xml
                            foreach (string fileExtension in installFileExtension)
                            {
                                allInstallLogFileNames.UnionWith(Directory.EnumerateFiles(logPath, fileExtension));
                            }
                        }
                        catch (System.Security.SecurityException securityException)
                        {
                            allInstallLogFileNames.Add(securityException.ToString());
                        }
                        catch (UnauthorizedAccessException unauthorizedAccessException)
                        {
                            allInstallLogFileNames.Add(unauthorizedAccessException.ToString());
                        }
                    }
                }
                catch (System.Security.SecurityException securityException)
                {
                    allInstallLogFileNames.Add(securityException.ToString());
                }
                catch (UnauthorizedAccessException unauthorizedAccessException)
                {
                    allInstallLogFileNames.Add(unauthorizedAccessException.ToString());
                }
            }
        }

        private static IEnumerable<string> GetAllInstallLogDirectoies(string logsPath)
        {
            IEnumerable<string> logDirectories = Directory.EnumerateDirectories(logsPath, "InstallLogs*");
            return logDirectories;
        }

        private static async Task MakeZipFolder(Stream target, string folderName, IEnumerable<string> files)
        {
            using (var zip = new ZipArchive(target, ZipArchiveMode.Update, true))
            {
                var errors = new StringBuilder();

                // Attempt to narrow the amount of seeking while writing
                var zipEntry = zip.GetEntry(folderName + "/");

                if (zipEntry == null)
                {
                    zipEntry = zip.CreateEntry(folderName + "/");
                }

                foreach (string fileName in files)
                {
                    if (!File.Exists(fileName))
                    {
                        // When file list is not complete or has stale items, we insert them as errors to report back
                        // however, we do not fail here.
                        errors.AppendLine(fileName);
                        continue;
                    }

                    // Open the file as read-only in case of locked files
                    try
                    {
                        using (FileStream filestream = File.Open(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                        {
                            string zippedFileName = fileName;
                            if (Path.IsPathRooted(zippedFileName))
                            {
                                zippedFileName = zippedFileName.Substring(Path.GetPathRoot(zippedFileName).Length);
                            }

                            // Remove from the zipped path the leading drive letter
                            zippedFileName = Path.Combine(folderName, zippedFileName).Replace("\\", "/");
                            var zippedFileEntry = zip.GetEntry(zippedFileName);
                            if (zippedFileEntry == null)
                            {
                                zippedFileEntry = zip.CreateEntry(zippedFileName, CompressionLevel.Optimal);
                            }

                            using (Stream zippedFile = zippedFileEntry.Open())
                            {
                                // Rewind stream
                                filestream.Position = 0;

                                await filestream.CopyToAsync(zippedFile).ConfigureAwait(false);
                            }
                        }
                    }
                    catch (Exception e)
                    {
                        errors.AppendLine(e.ToString());
                    }
                }

                if (errors.Length > 0)
                {
                    var zippedFileEntry = zip.GetEntry(Resources.LogCollectionErrorsFileName);
                    if (zippedFileEntry == null)
                    {
                        zippedFileEntry = zip.CreateEntry(Resources.LogCollectionErrorsFileName);
                    }

                    using (Stream zippedFile = zippedFileEntry.Open())
                    {
                        // Ensure appending at the end of the stream
                        zippedFile.Seek(0, SeekOrigin.End);

                        using (var streamWriter = new StreamWriter(zippedFile))
                        {
                            streamWriter.WriteLine(errors.ToString());
                        }
                    }
                }
            }
        }
    }
}
