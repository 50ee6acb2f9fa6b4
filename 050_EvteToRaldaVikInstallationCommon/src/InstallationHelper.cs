namespace EvteTo.RaldaVik.Installation.Common
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Management.Automation;
    using System.Net;
    using System.Net.Cache;
    using System.Net.NetworkInformation;
    using System.Net.Security;
    using System.Reflection;
    using System.Runtime.ExceptionServices;
    using System.Runtime.InteropServices;
    using System.Security.Cryptography.X509Certificates;
    using System.Security.Principal;
    using System.ServiceProcess;
    using System.Text;
    using System.Text.RegularExpressions;
    using System.Threading.Tasks;
    using WellaNor.Common.Utils;
    using Microsoft.Win32;
    using Newtonsoft.Json;
    using EvteTo.RaldaVik.Utilities;
    using System.Data.SqlClient;
    using System.Net.Http;
    using System.Net.Http.Headers;

    /// <summary>
    ///     A set of generic functions to help install various components onto the host.
    /// </summary>
    public static class InstallationHelper
    {
        // SQL select query to get repository runtime information
        private const string RepositoryRuntimeFullNameSQLQuery = "SELECT [FullyQualifiedName] FROM " +
                                "[WellaNor.RepositoryModel].[Assemblies] where FileName = 'WellaNor.Repository.Runtime.dll'";

        /// <summary>
        /// The Wow6432Node segment reads the 32-bit registry view from a 64-bit process.
        /// </summary>
        private const string ServerRegistryLocation =
            @"SOFTWARE\Wow6432Node\EvteTo, Inc.\EvteTo vCloud Automation Center Server";

        private const string ModelManagerWebRegistryLocation = ServerRegistryLocation + @"\ModelManagerWeb";

        private const string ModelManagerDataRegistryLocation = ServerRegistryLocation + @"\ModelManagerData";

        private const string RootPathRegistryValueName = "InstallRootPath";

        public const string LogFolderPathPropertyName = CommandVariables.LogFolder;

        /// <summary>
        /// Returns "host" when the machine has no domain and the host plus domain through the
        /// template otherwise, for example "srv01" and "corp.local".
        /// </summary>
        public static string FullHostName
        {
            get
            {
                IPGlobalProperties globalProperties = IPGlobalProperties.GetIPGlobalProperties();
                if (!string.IsNullOrEmpty(globalProperties.DomainName))
                {
                    return CommonStrings.FullMachineNameTemplate.FormatString(globalProperties.HostName,
                        globalProperties.DomainName);
                }
                return globalProperties.HostName;
            }
        }

        public static string GetModelManagerWebInstallPath
        {
            get
            {
                string modelManagerWebInstallRootPath;
                // The return value is ignored, so a missing key yields whatever the helper leaves
                // in the out value.
                CommonUtilityHelper.GetLocalRegistryValue(ModelManagerWebRegistryLocation,
                    RootPathRegistryValueName, RegistryValueKind.String,
                    out modelManagerWebInstallRootPath);
                return modelManagerWebInstallRootPath;
            }
        }

        public static string GetModelManagerWebHttpsPort
        {
            get
            {
                string httpsPort;
                string modelManagerWebHttpsPortRegistryValue = "HttpsPort";
                CommonUtilityHelper.GetLocalRegistryValue(ModelManagerWebRegistryLocation,
                    modelManagerWebHttpsPortRegistryValue, RegistryValueKind.String, out httpsPort);
                return httpsPort;
            }
        }

        public static string GetModelManagerDataInstallPath
        {
            get
            {
                string modelManagerDataInstallPath;
                CommonUtilityHelper.GetLocalRegistryValue(ModelManagerDataRegistryLocation,
                    RootPathRegistryValueName, RegistryValueKind.String,
                    out modelManagerDataInstallPath);
                return modelManagerDataInstallPath;
            }
        }

        public static string GetModelManagerWebWebsiteName
        {
            get
            {
                string modelManagerWebWebsiteName;
                CommonUtilityHelper.GetLocalRegistryValue(ModelManagerWebRegistryLocation,
                    "WebsiteName", RegistryValueKind.String,
                    out modelManagerWebWebsiteName);
                return modelManagerWebWebsiteName;
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1055:UriReturnValuesShouldNotBeStrings")]
        [SuppressMessage("Microsoft.Design", "CA1054:UriParametersShouldNotBeStrings", MessageId = "0#")]
        public static string ParseServerFromUrl(string url)
        {
            if (string.IsNullOrEmpty(url))
            {
                // Null and empty come back unchanged instead of throwing.
                return url;
            }

            var uri = new Uri(url);
            return String.Format(CultureInfo.InvariantCulture, "{0}:{1}", uri.Host, uri.Port);
        }

        /// <summary>
        ///     Downloads the given installer(DEM/Agent/DEO). Will download the installed directly from the
        ///     VirtualApplianceManagement Host after parsing it from the passed in parameters.
        ///     Uses Thumbprint and ServerValidationCallback to validate the certificates used while downloading
        ///     the installer.
        /// </summary>
        /// <param name="parameters">Parameters parsed as a part of the input command line</param>
        /// <param name="installerFileName">The name of the installer file to download.</param>
        /// <param name="notifyUserEvent">UserEvent Handler</param>
        /// <param name="notifyDebuggerEvent">DebugLog Event Handler</param>
        /// <returns>The full path of the downloaded installer. Null in case there is a problem with the download.</returns>
        public static string DownloadInstaller(InstallParameters parameters, string installerFileName,
                                               NotifyUserEventHandler notifyUserEvent,
                                               NotifyDebuggerEventHandler notifyDebuggerEvent)
        {
            // The download URL is built from the appliance host plus a fixed relative resource
            // path for the given installer file name.
            var uri = SyntaxHelper.GetValidUri(parameters.VirtualApplianceManagementInterfaceHost);

            var relativeFileUri = new Uri(CommandConstants.VirtualAppResourceDownloadLocation.FormatString(installerFileName), UriKind.Relative);
            // Combining with a relative Uri replaces the host path, so any path on the host value
            // is overridden by the resource path.
            var absoluteFileUri =  new Uri(uri, relativeFileUri);

            // The certificate must match the given thumbprint, binding the HTTPS download to one
            // known appliance certificate.
            var httpsCertificateValidator = new CertificateValidationHelper(parameters.VirtualApplianceManagementInterfaceThumbprint);
            string fileName = DownloadFile(absoluteFileUri, parameters.InstallerFolder,notifyUserEvent,notifyDebuggerEvent,httpsCertificateValidator);

            // DownloadFile reports failure by returning an empty string; this turns it into an
            // exception, so callers never get an empty path.
            if (string.IsNullOrEmpty(fileName))
            {
                throw new CommandLineInstallerException(CommonStrings.DownloadInstallerFailedMessage);
            }

            return fileName;
        }

        /// <summary>
        ///     This method is used by the ccdm to quickly home grown installer utility. At this point the
        ///     only component that we use the installer for is the vCAC Server
        /// </summary>
        public static bool RunCommandLineInstaller(string installationFolder, string installerFolder,
                                                   string logFullFileName, string installFeatureList,
                                                   string commandName,
                                                   string commandTemplateFileName, string commandCommentFileName,
                                                   string errorMessageIncaseOfFailure, Dictionary<string, object> parameters,
                                                   NotifyUserEventHandler notifyUserEvent,
                                                   NotifyDebuggerEventHandler notifyDebuggerEvent,
                                                   NotifyInstallationFailedEventHandler notifyInstallationFailedEvent)
        {
            // Generic entry point: the caller supplies the command name, template, comment file
            // and features that the runner turns into a setup command.
            var runner = new CommandLineInstallerBaseClass(false, commandName, commandTemplateFileName,
                                                           commandCommentFileName, installFeatureList,
                                                           installationFolder);

            // installerFolder is a mandatory parameter in the CommonInstaller, hence adding 
            // it to the parameters collection here
            if (installerFolder != null)
            {
                parameters = parameters ?? new Dictionary<string, object>();
                parameters["INSTALL_FOLDER"] = installerFolder;
            }

            // A null dictionary is skipped only when installerFolder is also null.
            if (parameters != null)
            {
                runner.Add(parameters);
            }
            runner.SetEventHandler(notifyUserEvent, notifyDebuggerEvent, notifyInstallationFailedEvent);
            runner.PopupErrorMessage = errorMessageIncaseOfFailure;
            runner.InstallLogFileName = logFullFileName;

            // Unlike RunServerInstaller, this processes the template before installing.
            return runner.ProcessTemplateAndInstall();
        }

        public static bool RunServerInstaller(InstallParameters parameters, string installFeatureList,
                                              NotifyUserEventHandler notifyUserEvent,
                                              NotifyDebuggerEventHandler notifyDebuggerEvent,
                                              NotifyInstallationFailedEventHandler notifyInstallationFailedEvent)
        {
            var runner = new CommandLineInstallerBaseClass(false, "vCAC Server Custom Setup",
                                                           "vCAC-Server-Custom-Setup.Template.txt",
                                                           "vCAC-Server-Custom-Setup.Comment.txt", installFeatureList,
                                                           parameters.InstallationPath);
            runner.SetEventHandler(notifyUserEvent, notifyDebuggerEvent, notifyInstallationFailedEvent);

            // The first call in the process fixes the log folder; later calls reuse it whatever
            // folder is passed.
            string installLogsFullPath = Embed.GetInstallLogsFullPath(parameters.InstallLogsFolder,notifyDebuggerEvent);

            var commandLineOptions = new Dictionary<string, object>
                                         {
                                             {CommandVariables.InstallFolder, parameters.InstallerFolder},
                                             {CommandVariables.LogFolder, installLogsFullPath},
                                             {CommandVariables.LogFileName, Embed.VcacServerSetupLogFileName}
                                         };

            runner.Add(commandLineOptions);
            runner.PopupErrorMessage = CommonStrings.ErrorInstallingVcacServerSetupCommandLineInstaller;
            // Calls Install directly without ProcessTemplateAndInstall.
            return runner.Install();
        }

        [SuppressMessage("Microsoft.Design", "CA1026:DefaultParametersShouldNotBeUsed")]
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public static Process ExecuteProgram(string program, string commandLine,
                                             NotifyDebuggerEventHandler notifyDebuggerEvent,
                                             bool minimize = true, bool wait = false,
                                             bool redirectStandardOutput = true, bool createNoWindow = true)
        {
            try
            {
                string workingDirectory = Path.GetDirectoryName(program);
                // UseShellExecute false is required for stream redirection; with it, the runas
                // verb has no effect, so the child runs with the caller's rights.
                var startInfo = new ProcessStartInfo(program, commandLine)
                                    {
                                        UseShellExecute = false,
                                        RedirectStandardError = true,
                                        RedirectStandardInput = true,
                                        RedirectStandardOutput = redirectStandardOutput,
                                        CreateNoWindow = createNoWindow,
                                        ErrorDialog = false,
                                        WindowStyle = minimize ? ProcessWindowStyle.Minimized : ProcessWindowStyle.Normal,
                                        WorkingDirectory = workingDirectory,
                                        Verb = "runas"
                                    };
                var process = new Process { StartInfo = startInfo };
                // Without wait the caller owns the returned process and must dispose of it and
                // read its standard output. The error stream is drained here, so a child writing
                // much to it cannot stall.
                process.Start();
                process.BeginErrorReadLine();
                if (wait)
                {
                    // Output is read on a task while the child runs, so a child that fills the
                    // redirected output buffer cannot stall.
                    Task<string> output = redirectStandardOutput ? process.StandardOutput.ReadToEndAsync() : null;
                    process.WaitForExit();
                    if (notifyDebuggerEvent != null)
                    {
                        notifyDebuggerEvent(output.Result);
                    }
                }
                return process;
            }
            catch (Exception ex)
            {
                if (notifyDebuggerEvent != null)
                {
                    notifyDebuggerEvent(ex.ToString());
                }
                // Any start failure, such as a missing file, is logged and reported as null rather
                // than thrown.
                return null;
            }
        }

        public static Collection<string> GetInstalledDemAgentInstanceKeys(string componentRegistryPath)
        {
            var resultCollection = new Collection<string>();

            // ReSharper disable once AssignNullToNotNullAttribute
            using (RegistryKey registryRoot = Registry.LocalMachine.OpenSubKey(componentRegistryPath, true))
            {
                // A missing key gives an empty collection, not an error.
                if (registryRoot != null)
                {
                    string[] keys = registryRoot.GetSubKeyNames();
                    foreach (string key in keys)
                    {
                        resultCollection.Add(key);
                    }
                }
            }

            return resultCollection;
        }

        /// <summary>
        /// Checks if the ModelManager Data Database deployed already.
        /// A valid existing modelmanagerdata database should contain a table [WellaNor.RepositoryModel].[Assemblies] 
        /// with a record [FileName = 'WellaNor.Repository.Runtime.dll'].
        /// </summary>
        /// <param name="connectionString">SQL connection string</param>
        /// <returns>True if the repository runtime version could be read</returns>
        public static bool IsModelManagerDataDeployed(string connectionString)
        {
            string queryMessage;
            // Any SQL failure or missing row gives a null version, which counts as not deployed;
            // the error message is dropped.
            var version = InstallationHelper.GetRepositoryRuntimeVersion(connectionString, out queryMessage);
            
            return version == null ? false : true; 
        }

        public static async Task<CafeRegistrationStatus> RegisterCatalogTypes(string installDestinationFolder)
        {
            // The relative path under the install folder locates the tool that performs the
            // catalog registration.
            return await CafeRegistrationAsync(Path.Combine(installDestinationFolder, @"Server\Model Manager Data\Cafe"), @"RegisterCatalogTypes -v");
        }

        public static bool IsComponentDeployed(string componentRegistryKey)
        {
            string installRootPath;
            bool result = CommonUtilityHelper.GetLocalRegistryValue(componentRegistryKey,
                RootPathRegistryValueName, RegistryValueKind.String, out installRootPath);

            // Deployed means the root-path value was read and is non-empty.
            return result && !string.IsNullOrEmpty(installRootPath);
        }

        public static string GetConfigToolDestinationPath(string installDestinationFolder)
        {
            string configToolInstallRootPath;
            bool configToolPathExists = CommonUtilityHelper.GetLocalRegistryValue(ServerRegistryLocation,
                "ConfigToolInstallRootPath", RegistryValueKind.String, out configToolInstallRootPath);

            // Falls back to the install destination when the registry value cannot be read.
            if (!configToolPathExists)
            {
                configToolInstallRootPath = installDestinationFolder;
            }

            return configToolInstallRootPath;
        }

        public static string GetDemInstallPath(string instanceName)
        {
            string demInstallPath = null;

            // An empty instance name reads the DEM root key itself.
            CommonUtilityHelper.GetLocalRegistryValue(CommandConstants.DemRegistryPath + @"\" + instanceName,
                                                                    "InstallDir",
                                                                    RegistryValueKind.String, out demInstallPath);
            return demInstallPath;
        }

        /// <summary>
        /// Updates a string registry value at the specified registry path. Returns true if value update succeeded.
        /// </summary>
        /// <param name="hive">Registry hive that holds the key</param>
        /// <param name="key">Key where value is to be preserved</param>
        /// <param name="keyValue">Key Name/value item's name under the key</param>
        /// <param name="value">New value to be set</param>
        /// <param name="kind">Type of registry value</param>
        public static bool ChangeRegistryValue<T>(RegistryHive hive, string key, string keyValue, T value, RegistryValueKind kind)
        {
            bool result = false;
            using (RegistryKey localKey = RegistryKey.OpenBaseKey(hive, RegistryView.Default))
            {
                if (localKey != null)
                {
                    using (RegistryKey registyKey = localKey.OpenSubKey(key, RegistryKeyPermissionCheck.ReadWriteSubTree))
                    {
                        if (registyKey != null)
                        {
                            try
                            {
                                // Only an existing value of the same kind is overwritten; a
                                // missing value makes GetValueKind throw IOException, caught
                                // below, so this never creates values.
                                if (registyKey.GetValueKind(keyValue) == kind)
                                {
                                    // The write happens only when the kinds match, so result is
                                    // true only after a real update.
                                    registyKey.SetValue(keyValue, (T)Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture), kind);
                                    result = true;
                                }
                            }
                            catch (IOException)
                            {
                            }
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Converts a path that is possibly relative or universal naming convention url to a fully qualified 
        /// disk based path.
        /// </summary>
        /// <param name="path">Path to validate and convert to qualified name</param>
        /// <returns>Return disk based fully qualified path</returns>
        public static string NormalizePath(string path)
        {
            // Environment variables are expanded first; Uri then turns a file or UNC URL into a
            // local path, a relative path is taken from the current folder, and trailing
            // separators are removed, so "C:\Temp\" becomes "C:\Temp".
            string expandedPath = Environment.ExpandEnvironmentVariables(path);
            return Path.GetFullPath(Uri.TryCreate(expandedPath, UriKind.Absolute, out Uri uri) ? uri.LocalPath : expandedPath)
                       .TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
        }

        /// <summary>
        /// Returns the repository runtime version
        /// </summary>
        /// <param name="connectionString">SQL connection string</param>
        /// <param name="queryMessage">SQL error message</param>
        /// <returns>repository runtime version</returns>
        [SuppressMessage("Microsoft.Design", "CA1021:AvoidOutParameters", MessageId = "1#")]
        public static Version GetRepositoryRuntimeVersion(string connectionString, out string queryMessage)
        {
            queryMessage = string.Empty;
            try
            {
                // Only SqlException is caught; a malformed connection string or unreadable
                // assembly name still throws.
                using (var connection = new SqlConnection(connectionString))
                {
                    connection.Open();
                    using (var command = new SqlCommand(RepositoryRuntimeFullNameSQLQuery, connection))
                    {
                        var fullNameRes = command.ExecuteScalar();
                        // No matching row means not deployed; a DBNull result turns into a null
                        // name and makes AssemblyName throw.
                        if (fullNameRes == null)
                        {
                            return null;
                        }

                        var fullName = new AssemblyName(ConvertFromDBValue<string>(fullNameRes));
                        return fullName.Version;
                    }
                }
            }
            catch (SqlException ex)
            {
                queryMessage = ex.Message;
            }

            return null;
        }

        public static T ConvertFromDBValue<T>(this object value)
        {
            // Treats both null and DBNull as absent and returns default(T); any other value must
            // already be T or the cast throws.
            if (value == null || value == DBNull.Value)
            {
                return default(T);
            }
            else
            {
                return (T)value;
            }
        }

        /// <summary>
        /// Function to  enable asynchronous execution of the ModelManagerData Cafe catalog registration process via a separate CafeRegister process.
        /// </summary>
        /// <param name="cafeVcacToolPath">Path to the vCAC Cafe tool directory.</param>
        /// <param name="cmdArgs">The Vcac-Config.exe arguments.</param>
        /// <returns>The registration status, successful if the process exits with a success code.</returns>
        public static Task<CafeRegistrationStatus> CafeRegistrationAsync(string cafeVcacToolPath, string cmdArgs)
        {
            // Runs on a thread-pool thread so the caller can await the registration without
            // blocking.
            return Task.Run(() =>
                {
                    var result = new CafeRegistrationStatus();
                    result.ExecuteWithSuccess = true;
                    result.ExecuteStatusInfo = string.Empty;
                    try
                    {
                        using (var pr = new Process())
                        {
                            pr.StartInfo.FileName = Path.Combine(cafeVcacToolPath, "Vcac-Config.exe");
                            // LoadUserProfile loads the caller's profile for the child, which
                            // per-user settings such as DPAPI CurrentUser data depend on.
                            pr.StartInfo.LoadUserProfile = true;
                            pr.StartInfo.UseShellExecute = false;
                            pr.StartInfo.CreateNoWindow = true;
                            pr.StartInfo.RedirectStandardOutput = true;
                            pr.StartInfo.Arguments = cmdArgs;
                            pr.StartInfo.Verb = "runas";
                            pr.Start();

                            StringBuilder executeStatus = new StringBuilder();
                            string passwordCleanedArgs = cmdArgs;
                            executeStatus.AppendLine(
                                string.Format(CultureInfo.CurrentCulture, "Executing:{0} {1}", pr.StartInfo.FileName, passwordCleanedArgs));
                            // Standard output is drained before ExitCode is read, which keeps the
                            // child from blocking on a full output buffer; the exit is waited for
                            // before ExitCode is read.
                            while (!pr.StandardOutput.EndOfStream)
                            {
                                string line = pr.StandardOutput.ReadLine();
                                executeStatus.AppendLine(line);
                            }

                            // Do some cleanup on the output to remove passwords passed in clear text to Cafe
                            string filteredExecStatus = executeStatus.ToString();
                            // Masks the value after -cp or -sp options, for example -sp "secret"
                            // becomes -sp "******", before the text is stored in the result.
                            filteredExecStatus = Regex.Replace(filteredExecStatus, @"-([c,s])p\s*"".*?""", @"-$1p ""******""",
                                                                          RegexOptions.Singleline);

                            result.ExecuteStatusInfo = filteredExecStatus;
                            pr.WaitForExit();
                            var exitCode = pr.ExitCode;
                            // Success depends only on a zero exit code, not on the output.
                            if (exitCode != 0)
                            {
                                result.ExecuteWithSuccess = false;
                                return result;
                            }
                            else
                            {
                                result.ExecuteWithSuccess = true;
                                return result;
                            }
                        }
                    }
                    catch (Win32Exception ex)
                    {
                        // Catch this exception to return a result object with exception attached.
                        result.ExecuteStatusInfo = ex.ToString();
                    }
                    result.ExecuteWithSuccess = false;
                    return result;
                });
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public static ComponentState GetServiceComponentState(string serviceName)
        {
            try
            {
                // "." is the local machine; an unknown service name throws and is reported as
                // Unknown below.
                using (var sc = new ServiceController(serviceName, "."))
                {
                    switch (sc.Status)
                    {
                        // Every transitional or paused state counts as stopped; only Running
                        // counts as started.
                        case ServiceControllerStatus.Stopped:
                        case ServiceControllerStatus.StartPending:
                        case ServiceControllerStatus.StopPending:
                        case ServiceControllerStatus.ContinuePending:
                        case ServiceControllerStatus.PausePending:
                        case ServiceControllerStatus.Paused:
                            return ComponentState.Stopped;
                        case ServiceControllerStatus.Running:
                            return ComponentState.Started;
                        default:
                            return ComponentState.Unknown;
                    }
                }
            }
            catch (Exception)
            {
                return ComponentState.Unknown;
            }
        }

        /// <summary>
        ///     This function resolved https urls and writes the return to a file.
        /// </summary>
        /// <param name="url">Url which is to be resolved by the function</param>
        /// <param name="destinationFolder">Destination of where the url resource must be written to</param>
        /// <param name="notifyUserEvent">Use notification callback</param>
        /// <param name="notifyDebugger">Debug notification callback</param>
        /// <param name="certificateValidator">Validator for the server certificate</param>
        /// <returns>Full path to the file that was downloaded from the metadata</returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private static string DownloadFile(Uri url, string destinationFolder,
                                   NotifyUserEventHandler notifyUserEvent,
                                   NotifyDebuggerEventHandler notifyDebugger,
                                   CertificateValidationHelper certificateValidator)
        {
            // Creates the destination folder so the download can be written even on a first run.
            if (!Directory.Exists(destinationFolder))
            {
                Directory.CreateDirectory(destinationFolder);
            }

            // The local file name is the last segment of the URL, so downloads with the same name
            // overwrite each other.
            String destinationFileName = Path.Combine(destinationFolder, Path.GetFileName(url.AbsoluteUri));
            var destinationFile = new FileInfo(destinationFileName);
            if (destinationFile.Exists)
            {
                try
                {
                    // An existing file is reused only when it matches the server copy, checked
                    // with the same thumbprint callback.
                    var s = FileOperationsHelper.CheckRemoteFileForConsistency(url, destinationFile, certificateValidator.SslValidateCertThumbprintMatch);
        
                    if (s)
                    {

                        // Files match, no need to download again.
                        return destinationFileName;
                    }
                    else
                    {
                        // File exists but does not match with the server's file.
                        destinationFile.Delete();

                    }
                }
                catch (Exception ex)
                {
                    // In case of exception, we download the file again.
                    if (notifyDebugger != null)
                    {
                        notifyDebugger(CommonStrings.ErrorValidatingDownloadFile.FormatString(destinationFileName, ex.ToString()));
                    }
                }
            }

            // The timer covers the download only, not the consistency check above.
            Stopwatch downloadTimer = Stopwatch.StartNew();
            if (notifyDebugger != null)
            {
                notifyDebugger(CommonStrings.DownloadStartedMessage);
            }

            var request = WebRequest.Create(url) as HttpWebRequest;
            // The callback is set per request, so this download alone is bound to the thumbprint
            // check.
            request.ServerCertificateValidationCallback = certificateValidator.SslValidateCertThumbprintMatch;

            // Connection and certificate failures in GetResponse are not caught here and reach the
            // caller as exceptions.
            using (WebResponse webResponse = request.GetResponse())
            {
                try
                {
                    // Deletes any leftover file because OpenWrite does not truncate; a shorter
                    // download would otherwise keep stale bytes at the end.
                    if (destinationFile.Exists)
                    {
                        destinationFile.Delete();
                    }

                    using (Stream response = webResponse.GetResponseStream())
                    using (var download = destinationFile.OpenWrite())
                    {
                        response.CopyTo(download);
                    }
                }
                catch (Exception ex)
                {
                    string deleteErrorMessage;
                    // A partial file is removed so a later run does not find and reuse it.
                    bool result = CommonUtilityHelper.TryDeleteFile(destinationFile.FullName, out deleteErrorMessage);
                    // An empty name is the failure signal that DownloadInstaller checks for.
                    destinationFileName = string.Empty;
                    string logErrorMessage = string.IsNullOrEmpty(deleteErrorMessage)
                                                 ? CommonStrings.DownloadFailedMessage.FormatString(ex.Message)
                                                 : CommonStrings.DownloadFailedWithInnerExceptionMessage.FormatString(
                                                     ex.Message, deleteErrorMessage);

                    if (notifyUserEvent != null)
                    {
                        notifyUserEvent(logErrorMessage);
                    }
                    if (notifyDebugger != null)
                    {
                        notifyDebugger(logErrorMessage);
                    }
                }
                finally
                {
                    if (notifyDebugger != null)
                    {
                        downloadTimer.Stop();
                        notifyDebugger(CommonStrings.ExecutionTimeMessage.FormatString(downloadTimer.Elapsed));

                        // Success is reported only while the name is still set, meaning the copy
                        // finished.
                        if (!string.IsNullOrEmpty(destinationFileName))
                        {
                            notifyDebugger(CommonStrings.DownloadSucceededMessage);
                        }
                    }
                }
            }

            return destinationFileName;
        }
    }
}
