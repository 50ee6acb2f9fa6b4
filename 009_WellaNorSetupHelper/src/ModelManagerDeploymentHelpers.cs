/*
 * Runs the Model Manager repository setup steps by launching MSBuild against DeployRepository.xml
 * in the repository data folder, and checks or removes repository content through the repository
 * web service and RepoUtil.exe. The three deployment methods share one flow. Each reads the
 * ModelManagerData ConfiguredStatus DWORD under HKLM and continues only for NOT_CONFIGURED or that
 * step's own error code. It then locates MSBuild, builds the command line, streams masked output
 * to the logger and optional status helper, and maps the exit code to a boolean.
 * IsRepositoryAssemblyInstalled sets the process-wide certificate callback that later HTTPS
 * requests also use.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Net;
using System.Text;
using System.Security.Cryptography.X509Certificates;
using System.Net.Security;
using System.Windows.Forms;
using System.Diagnostics;
using System.Globalization;
using System.Configuration;
using Microsoft.Win32;
using WellaNor.Common.Utils;
using WellaNor.Repository;
using WellaNor.Repository.RepositoryModel;
using WellaNor.Setup.Exceptions;
using WellaNor.Setup.Helper;
using WellaNor.Setup.Logger;
using System.Linq;
using System.IO;
using System.Data.Services.Client;
using System.Security;
using System.Text.RegularExpressions;

namespace WellaNor.Setup.Helper
{
    public class ModelManagerDeploymentHelpers
    {
        /// <summary>
        /// Matches "-p" followed by a space and the next run of non-whitespace, which is the form
        /// of the password in the " -u user -p pass" fragments built below, so an echo of that
        /// fragment in tool output is hidden. The first two methods pass case-sensitive options, so
        /// only a lowercase "-p" matches there; the workflow method adds IgnoreCase, so the "-P" of
        /// its sqlcmd fragment is masked too.
        /// </summary>
        const string SearchPattern = @"-p \S+";
        /// <summary>
        /// Replacement for a SearchPattern match. For example, "-p pw1 -v" becomes "-p ******  -v"
        /// with two spaces, because the match stops before the space while the replacement ends
        /// with one.
        /// </summary>
        const string ReplacedString = "-p ****** ";

        /// <summary>
        /// Private constructor, so the class is never instantiated; every member is static.
        /// </summary>
        private ModelManagerDeploymentHelpers()
        {          
        }

        /// <summary>
        /// Runs the InitializeRepo target, or UpdateRepo when deployMode is Upgrade. Returns true
        /// when the status read succeeded and the step was skipped, or when MSBuild exited with 0.
        /// Returns false on a failed registry read, a missing framework folder, a nonzero exit code
        /// or a caught exception. Unlike the other two deployment methods, it takes the registry
        /// root key as a parameter and pushes a registry-read failure to configHelper.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        public static bool InitializeModelManager(string vcacRegRootKey, string repoDataInstallPath, string databaseInstance, string databaseName, string databaseUser, string databaseUserPassword, bool trustedConnectionFlag, string azmanStoreType, string azmanConnectionString, ConfigurationMode deployMode, out string deployMessage, VcacLogger logger, ConfigurationStatusHelpers configHelper, bool verbose = false)
        {
            try
            {
                // Assigned first so every return inside the try has set the out parameter; the
                // catch blocks overwrite it with the exception message.
                deployMessage = string.Empty;
                int configStatus;

                // Reads the DWORD value ConfiguredStatus from HKLM under vcacRegRootKey plus the
                // subkey "ModelManagerData", the literal name Enum.GetName returns for that
                // member.
                bool isReadRegConfigStatus = CommonUtilities.GetRegistryValue<int>(RegistryHive.LocalMachine,
                                 Path.Combine(vcacRegRootKey, Enum.GetName(typeof(FEATURE), FEATURE.ModelManagerData)), "ConfiguredStatus",
                                 RegistryValueKind.DWord, out configStatus);

                // On a failed read the method returns false with the key path in the message; this
                // path writes nothing to the logger and skips the failure handling used after the
                // catch blocks.
                if(!isReadRegConfigStatus)
                {
                    deployMessage = string.Format(CultureInfo.InvariantCulture, ConfigurationHelperResource.ConfigurationToolApplicationUnableToReadRegistryKeyTemplate,
                                                                Path.Combine(vcacRegRootKey, Enum.GetName(typeof(FEATURE), FEATURE.ModelManagerData)));
                    
                    if (configHelper != null)
                        configHelper.PushMessage(deployMessage);

                    return isReadRegConfigStatus;
                }

                // Any integer casts to the enum without a check, so a stored value that matches no
                // named code falls to the default branch below.
                CONFIG_STATUS_CODE configStatusCode = (CONFIG_STATUS_CODE)configStatus;

                // Only a fresh install or an earlier initialization failure lets this step run.
                // Any other status, including errors of later steps, skips it and returns true,
                // since isReadRegConfigStatus is true here, with the skip text in deployMessage.
                // For example, MM_REPOSITORY_MODEL_INSTALL_ERROR returns true here without running
                // MSBuild, while DeployModelManagerModels does run for that same status.
                switch (configStatusCode)
                {
                    case CONFIG_STATUS_CODE.NOT_CONFIGURED:
                    case CONFIG_STATUS_CODE.MM_REPOSITORY_INIT_ERROR:
                        break;
                    default:                        
                        deployMessage = ConfigurationHelperResource.ConfigurationToolApplicationInfoSkipModelManagerDataInstallText;                        
                        return isReadRegConfigStatus;
                }

                // MSBuild target name; it is "UpdateRepo" only in Upgrade mode. The mode's own
                // enum name is passed separately as InstallType.
                string dataInstallType = "InitializeRepo";
                if (deployMode == ConfigurationMode.Upgrade)
                    dataInstallType = "UpdateRepo";

                string dataDeployMSBuildXmlFile = Path.Combine(repoDataInstallPath, "DeployRepository.xml");

                // Takes the .NET 4 folder from the DotNet4FrameworkPathFull setting and falls back
                // to DotNet4FrameworkPathClient. If both give null or empty, the method returns
                // false with the framework-not-found text, without pushing or logging it.
                string msbuildExePath = CommonUtilities.GetNetFrameworkPath(ConfigurationManager.AppSettings["DotNet4FrameworkPathFull"]);

                if (String.IsNullOrEmpty(msbuildExePath))
                {
                    msbuildExePath = CommonUtilities.GetNetFrameworkPath(ConfigurationManager.AppSettings["DotNet4FrameworkPathClient"]);
                    if (String.IsNullOrEmpty(msbuildExePath))
                    {
                        deployMessage = ConfigurationHelperResource.ConfigurationToolApplicationDotNetFrameworkNotFoundText;
                        return false;
                    }
                }

                // MsBuild.exe is expected in the framework folder found above. A missing file only
                // shows up at Start, as a Win32Exception that the catch turns into the message.
                string dataDeployExePath = Path.Combine(msbuildExePath, "MsBuild.exe");

                string azmanStore;
                string azmanUserDb;

                // Equals is called on azmanStoreType, so a null value throws
                // NullReferenceException, which none of the catch blocks handles. For MSSQL no
                // store argument is passed. Otherwise the connection string is written as "
                // --store \"X\"" with backslash-escaped quotes, so the quotes survive inside the
                // outer /p:AuthStoreParam="..." value.
                if (azmanStoreType.Equals("MSSQL", StringComparison.OrdinalIgnoreCase))
                {
                    azmanStore = string.Empty;
                }
                else
                {
                    //AuthorizationStore ConnectionString should be inside Escape quotes, if contain any DB password.
                    azmanStore = String.Format(CultureInfo.InvariantCulture, " --store \\\"{0}\\\"", azmanConnectionString);
                }

                // A trusted connection passes no credentials. Otherwise the fragment looks like "
                // -u dbuser -p pw1", which SearchPattern masks when it reappears in the output.
                if (trustedConnectionFlag)
                {
                    azmanUserDb = string.Empty;
                }
                else
                {
                    // -U For login id | -P For password (will be sent as clear text).
                    azmanUserDb = String.Format(CultureInfo.InvariantCulture, " -u {0} -p {1}",
                                                                    databaseUser, databaseUserPassword);
                }

                // Console tools write redirected output in the OEM code page, so decoding with the
                // current culture's OEM page keeps non-ASCII characters readable in the logged
                // lines.
                Encoding redirectStandardOutputCharset = System.Text.Encoding.GetEncoding(CultureInfo.CurrentCulture.TextInfo.OEMCodePage);

                if (configHelper != null)
                    configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationStartedRepositoryInitializationText);              

                // The using block disposes the process on every path, including the early return
                // on a nonzero exit code.
                using (Process createAzmanNInitDBProcess = new Process())
                {
                    createAzmanNInitDBProcess.StartInfo.FileName = dataDeployExePath;
                    createAzmanNInitDBProcess.StartInfo.LoadUserProfile = true;
                    // UseShellExecute must be false before RedirectStandardOutput and
                    // StandardOutputEncoding can take effect; otherwise Start throws
                    // InvalidOperationException, which the catch reports.
                    createAzmanNInitDBProcess.StartInfo.UseShellExecute = false;
                    createAzmanNInitDBProcess.StartInfo.CreateNoWindow = true;
                    createAzmanNInitDBProcess.StartInfo.RedirectStandardOutput = true;
                    createAzmanNInitDBProcess.StartInfo.StandardOutputEncoding = redirectStandardOutputCharset;

                    // For example, with repoDataInstallPath "C:\Repo\", Upgrade mode and a trusted
                    // connection, this gives "C:\Repo\DeployRepository.xml" /t:UpdateRepo
                    // /p:RepoUtilDir="C:\Repo";AssemblyDir="C:\Repo" ... /p:DBConnectParam="" ...
                    // /p:InstallType="Upgrade". The trailing backslash is removed because a
                    // backslash before a closing quote would be read as an escaped quote when the
                    // command line is parsed.
                    createAzmanNInitDBProcess.StartInfo.Arguments = String.Format(CultureInfo.InvariantCulture, "\"{0}\" /t:{1} /p:RepoUtilDir=\"{2}\";AssemblyDir=\"{3}\" /p:DBServer=\"{4}\";DBName=\"{5}\" /p:DBConnectParam=\"{6}\" /p:AuthStoreParam=\"{7}\" /p:InstallType=\"{8}\"",
                                                                        dataDeployMSBuildXmlFile, dataInstallType, CommonUtilities.RemoveBackSlashAtEnd(repoDataInstallPath), CommonUtilities.RemoveBackSlashAtEnd(repoDataInstallPath), databaseInstance, databaseName, azmanUserDb, azmanStore, Enum.GetName(typeof(ConfigurationMode), deployMode));

                    // NotifyTroubleshooter receives the fully configured process, arguments
                    // included, before Start.
                    CommonUtilities.NotifyTroubleshooter(createAzmanNInitDBProcess, logger);                    
                    createAzmanNInitDBProcess.Start();                    
                    
                    // All of standard output is drained before WaitForExit. Waiting first could
                    // stall once the child fills the pipe buffer and blocks on writing. Standard
                    // error is not redirected.
                    while (!createAzmanNInitDBProcess.StandardOutput.EndOfStream)
                    {
                        string stdOutline = createAzmanNInitDBProcess.StandardOutput.ReadLine();

                        // Each line is masked before either sink sees it. The status helper gets
                        // lines only in verbose mode, while the logger gets every line.
                        CommonUtilities.SearchAndReplace(SearchPattern, ref stdOutline, ReplacedString, RegexOptions.Singleline);

                        if (verbose && (configHelper != null))
                            configHelper.PushMessage(stdOutline);
                        logger.LogConfigurationMessage(stdOutline);
                    }

                    // After EndOfStream, WaitForExit makes sure the process has ended; reading
                    // ExitCode of a running process throws InvalidOperationException.
                    createAzmanNInitDBProcess.WaitForExit();
                    int processExitCode = createAzmanNInitDBProcess.ExitCode;

                    // A nonzero exit returns false with deployMessage still empty and no ERROR log
                    // entry. The details are only in the output lines already logged above.
                    if (processExitCode != 0)
                    {
                        //Process Error
                        if (configHelper != null)
                            configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationFailedRepositoryInitializationText);

                        return false;
                    }

                    if (configHelper != null)
                        configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationCompleteRepositoryInitializationText);

                    // dataInstallType is "UpdateRepo" exactly when deployMode is Upgrade, so every
                    // successful upgrade ends with the IIS reset warning.
                    if (deployMode == ConfigurationMode.Upgrade &&
                        dataInstallType == "UpdateRepo")
                    {
                        CommonUtilities.WarnUser(ConfigurationHelperResource.ConfigurationToolApplicationPleaseExecuteIISReset, logger);
                    }

                    return true;
                }
            }
            catch (VcacConfigurationException vcacConfigExcep)
            {
                // Only these four exception types are caught; any other, such as
                // NullReferenceException or ArgumentNullException, leaves the method. Each caught
                // case sets the message and then falls through to the shared failure push and
                // ERROR log below.
                deployMessage = vcacConfigExcep.Message;                
            }
            catch (InvalidOperationException invOpExcep)
            {
                deployMessage = invOpExcep.Message;
            }
            catch (IOException ioExcep)
            {
                deployMessage = ioExcep.Message;
            }
            catch (Win32Exception w32Excep)
            {
                deployMessage = w32Excep.Message;
            }

            // Reached only from a catch block, because every path that completes inside the try
            // returns.
            if (configHelper != null)
            {
                configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationFailedRepositoryInitializationText);
            }

            logger.LogConfigurationMessage(deployMessage, CONFIG_OUTPUT_TYPE.ERROR);

            return false;
        }

        /// <summary>
        /// Runs the InstallRepoModel target of DeployRepository.xml, with the same MSBuild lookup,
        /// credential fragment and masked output loop as InitializeModelManager but no
        /// authorization store argument. The registry root key comes from the VcacInstallRootKey
        /// app setting rather than a parameter. It proceeds only for NOT_CONFIGURED or
        /// MM_REPOSITORY_MODEL_INSTALL_ERROR; other statuses return true with the skip text.
        /// </summary>
        public static bool DeployModelManagerModels(string repoDataInstallPath, string databaseInstance, string databaseName, string databaseUser, string databaseUserPassword, bool trustedConnectionFlag, ConfigurationMode deployMode, out string deployMessage, VcacLogger logger, ConfigurationStatusHelpers configHelper, bool verbose = false)
        {
            try
            {
                // If the VcacInstallRootKey setting is missing this is null, and Path.Combine
                // below then throws ArgumentNullException, which is not caught here.
                string vcacRegRootKey =  ConfigurationManager.AppSettings["VcacInstallRootKey"];

                deployMessage = string.Empty;
                int configStatus;

                bool isReadRegConfigStatus = CommonUtilities.GetRegistryValue<int>(RegistryHive.LocalMachine,
                                 Path.Combine(vcacRegRootKey, Enum.GetName(typeof(FEATURE), FEATURE.ModelManagerData)), "ConfiguredStatus",
                                 RegistryValueKind.DWord, out configStatus);

                // Unlike InitializeModelManager, a failed read here is not pushed to configHelper;
                // the caller only gets false and the message.
                if (!isReadRegConfigStatus)
                {
                    deployMessage = string.Format(
                        CultureInfo.CurrentCulture,
                        ConfigurationHelperResource.ConfigurationToolApplicationUnableToReadRegistryKeyTemplate,
                        Path.Combine(vcacRegRootKey, Enum.GetName(typeof(FEATURE), FEATURE.ModelManagerData)));

                    return false;
                }

                CONFIG_STATUS_CODE configStatusCode = (CONFIG_STATUS_CODE)configStatus;

                // An initialization error or a workflow install error counts as already handled
                // here and skips model deployment with a true result.
                switch (configStatusCode)
                {
                    case CONFIG_STATUS_CODE.NOT_CONFIGURED:
                    case CONFIG_STATUS_CODE.MM_REPOSITORY_MODEL_INSTALL_ERROR:
                        break;
                    default:
                        deployMessage = ConfigurationHelperResource.ConfigurationToolApplicationInfoSkipModelManagerDataModelInstallText;
                        return isReadRegConfigStatus;
                }

                string installType = "InstallRepoModel";

                deployMessage = string.Empty;
                string msbuildXmlFile = Path.Combine(repoDataInstallPath, "DeployRepository.xml");

                string msbuildExePath = CommonUtilities.GetNetFrameworkPath(ConfigurationManager.AppSettings["DotNet4FrameworkPathFull"]);

                if (String.IsNullOrEmpty(msbuildExePath))
                {
                    msbuildExePath = CommonUtilities.GetNetFrameworkPath(ConfigurationManager.AppSettings["DotNet4FrameworkPathClient"]);
                    if (String.IsNullOrEmpty(msbuildExePath))
                    {
                        deployMessage = ConfigurationHelperResource.ConfigurationToolApplicationDotNetFrameworkNotFoundText;
                        return false;
                    }
                }

                string dataDeployExePath = Path.Combine(msbuildExePath, "MsBuild.exe");

                string azmanUserDb;

                if (trustedConnectionFlag)
                {
                    azmanUserDb = string.Empty;
                }
                else
                {
                    // -U For login id | -P For password (will be sent as clear text).
                    azmanUserDb = String.Format(CultureInfo.InvariantCulture, " -u {0} -p {1}",
                                                                    databaseUser, databaseUserPassword);
                }

                Encoding redirectStandardOutputCharset = System.Text.Encoding.GetEncoding(CultureInfo.CurrentCulture.TextInfo.OEMCodePage);

                if (configHelper != null)
                    configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationStartedRepositoryModelDeploymentText);
                
                using (Process repositoryAssemblyModelInstallerProcess = new Process())
                {                    
                    repositoryAssemblyModelInstallerProcess.StartInfo.FileName = dataDeployExePath;
                    repositoryAssemblyModelInstallerProcess.StartInfo.LoadUserProfile = true;
                    repositoryAssemblyModelInstallerProcess.StartInfo.UseShellExecute = false;
                    repositoryAssemblyModelInstallerProcess.StartInfo.CreateNoWindow = true;
                    repositoryAssemblyModelInstallerProcess.StartInfo.RedirectStandardOutput = true;
                    repositoryAssemblyModelInstallerProcess.StartInfo.StandardOutputEncoding = redirectStandardOutputCharset;

                    // Same layout as the initialization command without AuthStoreParam.
                    // InstallType still carries the deployMode name, even though the target is
                    // always InstallRepoModel.
                    repositoryAssemblyModelInstallerProcess.StartInfo.Arguments = String.Format(CultureInfo.InvariantCulture, "\"{0}\" /t:{1} /p:RepoUtilDir=\"{2}\";AssemblyDir=\"{3}\" /p:DBServer=\"{4}\";DBName=\"{5}\" /p:DBConnectParam=\"{6}\" /p:InstallType=\"{7}\"",
                                                                        msbuildXmlFile, installType, CommonUtilities.RemoveBackSlashAtEnd(repoDataInstallPath), CommonUtilities.RemoveBackSlashAtEnd(repoDataInstallPath), databaseInstance, databaseName, azmanUserDb, Enum.GetName(typeof(ConfigurationMode), deployMode));

                    CommonUtilities.NotifyTroubleshooter(repositoryAssemblyModelInstallerProcess, logger);
                    repositoryAssemblyModelInstallerProcess.Start();                    
                    
                    while (!repositoryAssemblyModelInstallerProcess.StandardOutput.EndOfStream)
                    {
                        string stdOutline = repositoryAssemblyModelInstallerProcess.StandardOutput.ReadLine();

                        // Masking here is case-sensitive, which covers the lowercase "-p" of the
                        // DBConnectParam fragment.
                        CommonUtilities.SearchAndReplace(SearchPattern, ref stdOutline, ReplacedString, RegexOptions.Singleline);
                        if (verbose && (configHelper != null))
                            configHelper.PushMessage(stdOutline);

                        logger.LogConfigurationMessage(stdOutline);
                    }

                    repositoryAssemblyModelInstallerProcess.WaitForExit();
                    int processExitCode = repositoryAssemblyModelInstallerProcess.ExitCode;

                    // As in InitializeModelManager, a nonzero exit returns false with an empty
                    // deployMessage and nothing logged as ERROR.
                    if (processExitCode != 0)
                    {
                        if (configHelper != null)
                            configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationFailedRepositoryModelDeploymentText);

                        return false;
                    }

                    if (configHelper != null)
                        configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationCompleteRepositoryModelDeploymentText);
                    
                    return true;
                }
            }
            catch (VcacConfigurationException vcacConfigExcep)
            {
                // Only these four exception types are handled; each falls through to the failure
                // push and ERROR log below.
                deployMessage = vcacConfigExcep.Message;                
            }
            catch (InvalidOperationException invOpExcep)
            {
                deployMessage = invOpExcep.Message;
            }
            catch (IOException ioExcep)
            {
                deployMessage = ioExcep.Message;
            }
            catch (Win32Exception w32Excep)
            {
                deployMessage = w32Excep.Message;
            }            

            // Reached only after one of the catch blocks above.
            if (configHelper != null)
            {
                configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationFailedRepositoryModelDeploymentText);
            }

            logger.LogConfigurationMessage(deployMessage, CONFIG_OUTPUT_TYPE.ERROR);

            return false;
        }

        /// <summary>
        /// Runs the InstallRepoAWSE target. It adds a second, sqlcmd-style credential fragment and
        /// the SMTP and console host settings read from the install properties to the command line.
        /// It proceeds only for NOT_CONFIGURED or MM_REPOSITORY_AWSE_INSTALL_ERROR; other statuses
        /// return true with the skip text.
        /// </summary>
        public static bool DeployModelManagerAssemblyWorkflow(string repoDataInstallPath, string databaseInstance, string databaseName, string databaseUser, string databaseUserPassword, bool trustedConnectionFlag, ConfigurationMode deployMode, out string deployMessage, VcacLogger logger, ConfigurationStatusHelpers configHelper, bool verbose = false)
        {
            try
            {
                string vcacRegRootKey = ConfigurationManager.AppSettings["VcacInstallRootKey"];

                deployMessage = string.Empty;
                int configStatus;

                bool isReadRegConfigStatus = CommonUtilities.GetRegistryValue<int>(RegistryHive.LocalMachine,
                                 Path.Combine(vcacRegRootKey, Enum.GetName(typeof(FEATURE), FEATURE.ModelManagerData)), "ConfiguredStatus",
                                 RegistryValueKind.DWord, out configStatus);

                if (!isReadRegConfigStatus)
                {
                    deployMessage = string.Format(
                        CultureInfo.CurrentCulture,
                        ConfigurationHelperResource.ConfigurationToolApplicationUnableToReadRegistryKeyTemplate,
                        Path.Combine(vcacRegRootKey, Enum.GetName(typeof(FEATURE), FEATURE.ModelManagerData)));
                    
                    return false;
                }

                CONFIG_STATUS_CODE configStatusCode = (CONFIG_STATUS_CODE)configStatus;

                switch (configStatusCode)
                {
                    case CONFIG_STATUS_CODE.NOT_CONFIGURED:
                    case CONFIG_STATUS_CODE.MM_REPOSITORY_AWSE_INSTALL_ERROR:
                        break;
                    default:
                        deployMessage = ConfigurationHelperResource.ConfigurationToolApplicationInfoSkipModelManagerDataAssemblyInstallText;
                        return isReadRegConfigStatus;
                }

                string installType = "InstallRepoAWSE";

                deployMessage = string.Empty;
                string msbuildXmlFile = Path.Combine(repoDataInstallPath, "DeployRepository.xml");

                string msbuildExePath = CommonUtilities.GetNetFrameworkPath(ConfigurationManager.AppSettings["DotNet4FrameworkPathFull"]);

                if (String.IsNullOrEmpty(msbuildExePath))
                {
                    msbuildExePath = CommonUtilities.GetNetFrameworkPath(ConfigurationManager.AppSettings["DotNet4FrameworkPathClient"]);
                    if (String.IsNullOrEmpty(msbuildExePath))
                    {
                        deployMessage = ConfigurationHelperResource.ConfigurationToolApplicationDotNetFrameworkNotFoundText;
                        return false;
                    }
                }

                string dataDeployExePath = Path.Combine(msbuildExePath, "MsBuild.exe");

                string azmanUserDb;
                string sqlcmdUserDb;

                if (trustedConnectionFlag)
                {
                    azmanUserDb = string.Empty;
                    sqlcmdUserDb = string.Empty;
                }
                else
                {
                    // -U For login id | -P For password (will be sent as clear text).
                    azmanUserDb = String.Format(CultureInfo.InvariantCulture, " -u {0} -p {1}",
                                                                    databaseUser, databaseUserPassword);

                    // Two fragments are built from the same user and password: lowercase -u/-p for
                    // DBConnectParam and uppercase -U/-P for SqlCmdConnectParam. For example, " -u
                    // dbuser -p pw1" and " -U dbuser -P pw1".
                    sqlcmdUserDb = String.Format(CultureInfo.InvariantCulture, " -U {0} -P {1}",
                                                                    databaseUser, databaseUserPassword);
                }

                /*
                 * Get e-mail settings
                 */
                
                string smtpServer = VcacConfigurationProperties.GetInstallPropertyValue(PROPERTY.SMTP_SERVER);
                // The SMTP values are placed as they are into quoted /p: properties of the command
                // line.
                string smtpFromAddress = VcacConfigurationProperties.GetInstallPropertyValue(PROPERTY.SMTP_FROM_ADDRESS);;
                string smtpEnableSSLFlag = VcacConfigurationProperties.GetInstallPropertyValue(PROPERTY.SMTP_ENABLE_SSL_FLAG);
                
                string smtpUser = string.Empty;
                string smtpUserPass = string.Empty;
                string anonymousAuthenticationFlag = VcacConfigurationProperties.GetInstallPropertyValue(PROPERTY.SMTP_ANONYMOUS_AUTHEN_FLAG);

                // Convert.ToBoolean returns false for null, so a missing flag counts as not
                // anonymous and the SMTP user and password are read. A value other than "True" or
                // "False", ignoring case and surrounding whitespace, throws FormatException, which
                // is not caught here.
                if (!Convert.ToBoolean(anonymousAuthenticationFlag, CultureInfo.InvariantCulture))
                {
                    // Anonymouse not enabled, so get user info.
                    smtpUser = VcacConfigurationProperties.GetInstallPropertyValue(PROPERTY.SMTP_USER);
                    smtpUserPass = VcacConfigurationProperties.GetInstallPropertyValue(PROPERTY.SMTP_USER_PASSWORD);
                }
                                
                // Always "https"; it is passed as TransportProtocol together with the console host
                // name.
                string websiteTransportProtocol = "https";
                string websiteHostName = VcacConfigurationProperties.GetInstallPropertyValue(PROPERTY.SMTP_WEBSITE_CONSOLE_HOSTNAME);                
                
                Encoding redirectStandardOutputCharset = System.Text.Encoding.GetEncoding(CultureInfo.CurrentCulture.TextInfo.OEMCodePage);

                if (configHelper != null)
                    configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationStartedRepositoryDeploymentText);
                
                using (Process repositoryAssemblyWorkflowInstallerProcess = new Process())
                {                    
                    repositoryAssemblyWorkflowInstallerProcess.StartInfo.FileName = dataDeployExePath;
                    repositoryAssemblyWorkflowInstallerProcess.StartInfo.LoadUserProfile = true;
                    repositoryAssemblyWorkflowInstallerProcess.StartInfo.UseShellExecute = false;
                    repositoryAssemblyWorkflowInstallerProcess.StartInfo.CreateNoWindow = true;
                    repositoryAssemblyWorkflowInstallerProcess.StartInfo.RedirectStandardOutput = true;
                    repositoryAssemblyWorkflowInstallerProcess.StartInfo.StandardOutputEncoding = redirectStandardOutputCharset;

                    // Seventeen slots, 0 to 16. With anonymous authentication "True", SmtpUserName
                    // and SmtpPassword are passed as empty quoted values, and SmtpAnonymousAuthen
                    // receives the raw flag string.
                    repositoryAssemblyWorkflowInstallerProcess.StartInfo.Arguments = String.Format(CultureInfo.InvariantCulture, 
                                                                        "\"{0}\" /t:{1} /p:RepoUtilDir=\"{2}\";AssemblyDir=\"{3}\" /p:DBServer=\"{4}\";DBName=\"{5}\" /p:DBConnectParam=\"{6}\" /p:SqlCmdConnectParam=\"{7}\" /p:InstallType=\"{8}\" /p:SmtpServerName=\"{9}\" /p:SmtpFromAddress=\"{10}\" /p:SmtpEnableSsl=\"{11}\" /p:SmtpUserName=\"{12}\" /p:SmtpPassword=\"{13}\" /p:TransportProtocol=\"{14}\" /p:DCACWebsiteHostName=\"{15}\" /p:SmtpAnonymousAuthen=\"{16}\"",
                                                                        msbuildXmlFile, 
                                                                        installType, CommonUtilities.RemoveBackSlashAtEnd(repoDataInstallPath),
                                                                        CommonUtilities.RemoveBackSlashAtEnd(repoDataInstallPath), 
                                                                        databaseInstance, 
                                                                        databaseName,
                                                                        azmanUserDb, 
                                                                        sqlcmdUserDb,
                                                                        Enum.GetName(typeof(ConfigurationMode), deployMode),
                                                                        smtpServer,
                                                                        smtpFromAddress,
                                                                        smtpEnableSSLFlag,
                                                                        smtpUser,
                                                                        smtpUserPass,
                                                                        websiteTransportProtocol,
                                                                        websiteHostName,
                                                                        anonymousAuthenticationFlag);
                    
                    CommonUtilities.NotifyTroubleshooter(repositoryAssemblyWorkflowInstallerProcess, logger);
                    repositoryAssemblyWorkflowInstallerProcess.Start();
                    
                    while (!repositoryAssemblyWorkflowInstallerProcess.StandardOutput.EndOfStream)
                    {
                        string stdOutline = repositoryAssemblyWorkflowInstallerProcess.StandardOutput.ReadLine();

                        // Searches and replace database password
                        CommonUtilities.SearchAndReplace(SearchPattern, ref stdOutline, ReplacedString, RegexOptions.Singleline | RegexOptions.IgnoreCase);

                        // With IgnoreCase, both " -p pw1" and " -P pw1" in an output line become
                        // "-p ****** ", so the uppercase form is also written back in lowercase.
                        if (verbose && (configHelper != null))
                            configHelper.PushMessage(stdOutline);

                        logger.LogConfigurationMessage(stdOutline);
                    }

                    repositoryAssemblyWorkflowInstallerProcess.WaitForExit();
                    int processExitCode = repositoryAssemblyWorkflowInstallerProcess.ExitCode;

                    // A nonzero exit returns false with an empty deployMessage; only the catch
                    // path logs an ERROR entry.
                    if (processExitCode != 0)
                    {
                        if (configHelper != null)
                            configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationFailedRepositoryDeploymentText);

                        return false;
                    }

                    if (configHelper != null)
                        configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationCompleteRepositoryDeploymentText);

                    return true;
                }
            }
            catch (VcacConfigurationException vcacConfigExcep)
            {
                // Only these four exception types are handled; FormatException from the flag
                // conversion above is not among them.
                deployMessage = vcacConfigExcep.Message;                
            }
            catch (InvalidOperationException invOpExcep)
            {
                deployMessage = invOpExcep.Message;
            }
            catch (IOException ioExcep)
            {
                deployMessage = ioExcep.Message;
            }
            catch (Win32Exception w32Excep)
            {
                deployMessage = w32Excep.Message;
            }            

            // Reached only after one of the catch blocks above.
            if (configHelper != null)
            {
                configHelper.PushMessage(ConfigurationHelperResource.ConfigurationToolApplicationFailedRepositoryDeploymentText);
            }

            logger.LogConfigurationMessage(deployMessage, CONFIG_OUTPUT_TYPE.ERROR);

            return false;
        }
        
        public static bool ValidateModelManagerWebHost(string hostNamePort, out string validateMessage)
        {
            validateMessage = string.Empty;

            if (string.IsNullOrEmpty(hostNamePort))
            {
                validateMessage = ConfigurationHelperResource.ConfigurationToolApplicationEmptyHostNameText;
                return false;
            }

            // Validate with metamodel.svc
            string requestUrl = string.Format(CultureInfo.InvariantCulture, "https://{0}/repository/Data/MetaModel.svc", hostNamePort);

            try
            {
                // A malformed host makes WebRequest.Create throw UriFormatException, which is
                // caught below and returned as the validation message.
                HttpWebRequest webRequest = WebRequest.Create(requestUrl) as HttpWebRequest;
                webRequest.Method = WebRequestMethods.Http.Get;
                // The request authenticates as the account running the setup process.
                webRequest.Credentials = CredentialCache.DefaultCredentials;

                // HttpWebRequest throws WebException for error statuses such as 403 or 500, so
                // those reach the catch below rather than the status check.
                HttpWebResponse webResponse = webRequest.GetResponse() as HttpWebResponse;

                if (webResponse.StatusCode == HttpStatusCode.OK)
                {
                    validateMessage = string.Format(
                        CultureInfo.CurrentCulture,
                        ConfigurationHelperResource.ConfigurationToolApplicationSucceededValidatedModelManagerWebHostTemplate,
                        hostNamePort);
                    
                    return true;
                }
                else
                {                    
                    // Reached for non-200 statuses that GetResponse returns without throwing; the
                    // template receives the host and the status code.
                    validateMessage = string.Format(
                        CultureInfo.CurrentCulture,
                        ConfigurationHelperResource.ConfigurationToolApplicationUnableValidatedModelManagerWebHostTemplate,
                        hostNamePort,
                        webResponse.StatusCode);

                    return false;
                }
            }
            catch (WebException webExcep)
            {
                // ProtocolError means the server sent an HTTP error response, so webExcep.Response
                // is an HttpWebResponse. Other statuses, such as a name-resolution failure or a
                // rejected certificate, fall to the plain message below.
                if (webExcep.Status == WebExceptionStatus.ProtocolError)
                {
                    // A 500 from the service path still returns true with the success template,
                    // since the host answered there.
                    if (((HttpWebResponse)(webExcep.Response)).StatusCode == HttpStatusCode.InternalServerError)
                    {
                        validateMessage = string.Format(
                       CultureInfo.CurrentCulture,
                       ConfigurationHelperResource.ConfigurationToolApplicationSucceededValidatedModelManagerWebHostTemplate,
                       hostNamePort);

                        return true;
                    }
                    else if (((HttpWebResponse)(webExcep.Response)).StatusCode == HttpStatusCode.Forbidden)
                    {
                        // A 403 gets the not-running template, with Forbidden as its status
                        // argument.
                        validateMessage = string.Format(
                       CultureInfo.CurrentCulture,
                       ConfigurationHelperResource.ConfigurationToolApplicationNotRunningModelManagerWebServiceTemplate,
                       hostNamePort,
                       HttpStatusCode.Forbidden);

                        return false;
                    }

                    // Other HTTP error statuses, for example 404 or 401, return false with the
                    // WebException message.
                    validateMessage = webExcep.Message;                    
                    return false;
                }

                validateMessage = webExcep.Message;
                return false;
            }
            catch (UriFormatException uriExcep)
            {
                validateMessage = uriExcep.Message;
                return false;
            }
            catch(VcacConfigurationException vcacConfigExcep)
            {
                validateMessage = vcacConfigExcep.Message;
                return false;
            }
            catch (InvalidOperationException invOpExcep)
            {
                validateMessage = invOpExcep.Message;
                return false;
            }            
            catch (IOException ioExcep)
            {
                validateMessage = ioExcep.Message;
                return false;
            }
            catch (Win32Exception w32Excep)
            {
                validateMessage = w32Excep.Message;
                return false;
            }                       
        }

        /// <summary>
        /// Sends a request with any method to any URL using the process's default credentials. It
        /// puts the response body, or the full text of a caught exception, into validateMessage.
        /// There is no success flag, so callers can only inspect the message. A null URL makes new
        /// Uri throw ArgumentNullException, which is not caught.
        /// </summary>
        public static void ValidateModelManagerWebHostDebug(string requestUrl, string requestMethod, out string validateMessage)
        {
            validateMessage = string.Empty;

            try
            {
                // Unlike ValidateModelManagerWebHost, the URL is used as given, so the scheme and
                // path come from the caller.
                HttpWebRequest webRequest = WebRequest.Create(new Uri(requestUrl)) as HttpWebRequest;
                // The method string is used as given; a null, empty or malformed value makes the
                // setter throw ArgumentException, which is not caught.
                webRequest.Method = requestMethod;
                webRequest.Credentials = CredentialCache.DefaultCredentials;

                HttpWebResponse webResponse = webRequest.GetResponse() as HttpWebResponse;

                // The whole body is read as text with StreamReader's default UTF-8 handling. Error
                // statuses never get here, because they surface through the WebException branch.
                using (StreamReader readResponse = new StreamReader(webResponse.GetResponseStream()))
                {
                    validateMessage = readResponse.ReadToEnd();
                }
            }
            catch (WebException webExcep)
            {
                // ToString includes the type, message and stack trace, unlike the message-only
                // text of ValidateModelManagerWebHost.
                validateMessage = webExcep.ToString();
            }
            catch (UriFormatException uriExcep)
            {
                validateMessage = uriExcep.ToString();
            }
            catch (VcacConfigurationException vcacConfigExcep)
            {
                validateMessage = vcacConfigExcep.ToString();
            }
            catch (InvalidOperationException invOpExcep)
            {
                validateMessage = invOpExcep.ToString();
            }
            catch (IOException ioExcep)
            {
                validateMessage = ioExcep.ToString();
            }
            catch (Win32Exception w32Excep)
            {
                validateMessage = w32Excep.ToString();
            }
        }        

        /// <summary>
        /// Asks the repository data service at repoMetaModelUri whether a RepositoryAssembly whose
        /// FileName equals assemblyName exists, returning true when one is found. Any exception is
        /// rethrown as a plain Exception carrying only the original message, so the caller no
        /// longer gets the original type, inner exception or stack trace. The SuppressMessage
        /// attribute covers raising that plain Exception type.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        public static bool IsRepositoryAssemblyInstalled(string repoMetaModelUri, string assemblyName, string repoAdminDomainUser, string repoAdminDomainUserPassword)
        {
            try
            {                
                // ServerCertificateValidationCallback is static and process-wide, so this
                // assignment also governs every later HTTPS request in the process,
                // ValidateModelManagerWebHost included.
                ServicePointManager.ServerCertificateValidationCallback = AcceptAllCertifications;

                // CommonUtilities splits repoAdminDomainUser into user and domain for the
                // NetworkCredential, while the Identity header below is built from the whole
                // unsplit string.
                NetworkCredential credential = new NetworkCredential(CommonUtilities.GetDomainUser(repoAdminDomainUser), repoAdminDomainUserPassword, CommonUtilities.GetDomainName(repoAdminDomainUser));                                               
                RepositoryModelEntities repositoryEntities = new RepositoryModelEntities(new Uri(repoMetaModelUri))
                    { Credentials = credential };

                // Runs before each request the context sends, adding an "Identity" header whose
                // value Base64Utils.EncodeStringToBase64 produces from repoAdminDomainUser.
                repositoryEntities.SendingRequest += delegate(object sender, SendingRequestEventArgs arguments)
                {
                    string encodedString = Base64Utils.EncodeStringToBase64(repoAdminDomainUser);
                    arguments.Request.Headers.Add("Identity", encodedString);
                };

                // The filter is sent to the service and evaluated there when FirstOrDefault runs;
                // a null result means no assembly with that file name was found.
                RepositoryAssembly assembly = (from f in repositoryEntities.RepositoryAssemblies where f.FileName == assemblyName select f).FirstOrDefault();

                if (assembly == null)
                    return false;
                else
                    return true;
                
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message);
            }
        }
        
        /// <summary>
        /// Uninstalls dllName from the repository by running RepoUtil.exe from repoRootPath under
        /// the given domain account. Every output line is logged, and completion or failure is
        /// reported through configHelper and the logger. Returns true only on exit code 0. A
        /// Win32Exception, such as a failed logon or a missing executable, is reported and returns
        /// false; other exceptions propagate.
        /// </summary>
        public static bool RemoveRepositoryAssembly(string repoRootPath, string dllName, string repoAdminDomainUser, string repoAdminDomainUserPassword, VcacLogger logger, ConfigurationStatusHelpers configHelper, bool verbose = false)
        {
            try
            {
                using (Process removeRepositoryAssembly = new Process())
                {
                    removeRepositoryAssembly.StartInfo.FileName = Path.Combine(repoRootPath, "RepoUtil.exe");
                    removeRepositoryAssembly.StartInfo.LoadUserProfile = true;
                    removeRepositoryAssembly.StartInfo.UseShellExecute = false;
                    removeRepositoryAssembly.StartInfo.CreateNoWindow = true;
                    removeRepositoryAssembly.StartInfo.RedirectStandardOutput = true;
                    // Domain, UserName and Password start the process as repoAdminDomainUser
                    // rather than as the setup account. With a user name set, LoadUserProfile
                    // loads that account's profile.
                    removeRepositoryAssembly.StartInfo.Domain = CommonUtilities.GetDomainName(repoAdminDomainUser);
                    removeRepositoryAssembly.StartInfo.UserName = CommonUtilities.GetDomainUser(repoAdminDomainUser);
                    removeRepositoryAssembly.StartInfo.Password = CommonUtilities.StringToSecureString(repoAdminDomainUserPassword);

                    // For example, dllName "X.dll" gives: Assembly-Uninstall -f "X.dll" -v.
                    removeRepositoryAssembly.StartInfo.Arguments = String.Format(CultureInfo.InvariantCulture, "Assembly-Uninstall -f \"{0}\" -v", dllName);

                    // The pattern is unanchored and its dots match any character, so any dllName
                    // that contains WellaNor.ProfileModel.dll in any case, including a full path,
                    // switches the command. For example, "C:\bin\wellanor.profilemodel.dll" gives:
                    // Model-Uninstall -f "C:\bin\wellanor.profilemodel.dll" -v.
                    Match profileModelMatch = Regex.Match(dllName, "WellaNor.ProfileModel.dll", RegexOptions.IgnoreCase);
                    if (profileModelMatch.Success)
                        removeRepositoryAssembly.StartInfo.Arguments = String.Format(CultureInfo.InvariantCulture, "Model-Uninstall -f \"{0}\" -v", dllName);

                    CommonUtilities.NotifyTroubleshooter(removeRepositoryAssembly, logger);
                    removeRepositoryAssembly.Start();

                    // Lines are not masked here, because the credentials go through StartInfo
                    // rather than the command line. Output is decoded with the default encoding,
                    // since no OEM code page is set.
                    while (!removeRepositoryAssembly.StandardOutput.EndOfStream)
                    {
                        string stdOutline = removeRepositoryAssembly.StandardOutput.ReadLine();

                        if (verbose && (configHelper != null))
                            configHelper.PushMessage(stdOutline);

                        logger.LogConfigurationMessage(stdOutline);
                    }

                    removeRepositoryAssembly.WaitForExit();
                    int processExitCode = removeRepositoryAssembly.ExitCode;

                    // Unlike the MSBuild methods, a nonzero exit here is both pushed and logged as
                    // ERROR, with the dll name in the text.
                    if (processExitCode != 0)
                    {
                        string error = String.Format(CultureInfo.InvariantCulture, ConfigurationHelperResource.ConfigurationToolApplicationConfigurationFailedUninstallingRepositoryAssemblyTemplate, dllName);

                        if (configHelper != null)
                            configHelper.PushMessage(error);

                        logger.LogConfigurationMessage(error, CONFIG_OUTPUT_TYPE.ERROR);
                        return false;
                    }

                    string completion = String.Format(CultureInfo.InvariantCulture, ConfigurationHelperResource.ConfigurationToolApplicationConfigurationCompleteUninstallingRepositoryAssemblyTemplate, dllName);

                    if (configHelper != null)
                        configHelper.PushMessage(completion);

                    logger.LogConfigurationMessage(completion);

                    return true;
                }
            }
            catch (Win32Exception w32Excep)
            {
                // The exception message is pushed and logged as ERROR, and the method then falls
                // through to return false.
                if (configHelper != null)
                    configHelper.PushMessage(w32Excep.Message);

                logger.LogConfigurationMessage(w32Excep.Message, CONFIG_OUTPUT_TYPE.ERROR);
            }

            return false;
        } 


        #region Certificate Signing

        /// <summary>
        /// Certificate validation callback installed by IsRepositoryAssemblyInstalled. It returns
        /// true only when sslPolicyErrors is None, so a certificate with a name mismatch, an
        /// untrusted chain or no certificate at all is rejected, the same outcome as with no
        /// callback set.
        /// </summary>
        public static bool AcceptAllCertifications(Object sender, X509Certificate certification, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            return sslPolicyErrors == SslPolicyErrors.None;
        }

        #endregion
    }
}
