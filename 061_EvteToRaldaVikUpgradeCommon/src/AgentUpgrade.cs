/*
 * Upgrades every installed agent whose version is below the management agent version, using one
 * downloaded agents installer whose file version must equal that management agent version.
 * `Upgrade` validates the parameters, collects the agents, checks service name lengths and the
 * installer version, stops third-party components and hands off to `UpgradeAgents`. For each
 * agent, `UpgradeAgents` backs up the configuration file, then either runs an in-place upgrade or
 * does an uninstall followed by a fresh install. It then backs up the new file, merges the old
 * settings into it and restarts the services. Each installer run fills a named template set with a
 * key/value dictionary and throws `UpgradeFailedException` when the run reports failure.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading;
using EvteTo.RaldaVik.ComponentHelper;
using EvteTo.RaldaVik.Installation.Common;
using EvteTo.RaldaVik.Utilities;
using ServiceHelper = EvteTo.RaldaVik.Utilities.ServiceHelper;

namespace EvteTo.RaldaVik.Upgrade.Common
{
    /// <summary>
    /// Stateless entry point for the agent upgrade; the only shared state it sets is
    /// `Embed.VcacAssemblyTempFolder`, and it reads `UpgradeHelper.ManagementAgentVersion` as the
    /// target version throughout.
    /// </summary>
    public static class AgentUpgrade
    {
        /// <summary>
        /// Each agent type has three names: the install template base name, its template file and
        /// its comment file. `InstallAgent` picks one triple by `agent.Type`.
        /// </summary>
        private const string AgentTestInstallName = "vCAC-TestAgent-Setup";
        private const string AgentTestInstallTemplateFileName = "vCAC-testAgent-Setup.Template.txt";
        private const string AgentTestInstallTemplateCommentFileName = "vCAC-testAgent-Setup.Comment.txt";

        private const string AgentWmiInstallName = "vCAC-WmiAgent-Setup";
        private const string AgentWmiInstallTemplateFileName = "vCAC-wmiAgent-Setup.Template.txt";
        private const string AgentWmiInstallTemplateCommentFileName = "vCAC-wmiAgent-Setup.Comment.txt";

        private const string AgentVsphereInstallName = "vCAC-VSphereAgent-Setup";
        private const string AgentVsphereInstallTemplateFileName = "vCAC-vSphereAgent-Setup.Template.txt";
        private const string AgentVsphereInstallTemplateCommentFileName = "vCAC-vSphereAgent-Setup.Comment.txt";

        private const string AgentEpiInstallName = "vCAC-EpiPowerShellAgent-Setup";
        private const string AgentEpiInstallTemplateFileName = "vCAC-epiAgent-Setup.Template.txt";
        private const string AgentEpiInstallTemplateCommentFileName = "vCAC-epiAgent-Setup.Comment.txt";

        private const string AgentVdiInstallName = "vCAC-VdiPowerShellAgent-Setup";
        private const string AgentVdiInstallTemplateFileName = "vCAC-vdiAgent-Setup.Template.txt";
        private const string AgentVdiInstallTemplateCommentFileName = "vCAC-vdiAgent-Setup.Comment.txt";

        private const string AgentXenInstallName = "vCAC-XenAgent-Setup";
        private const string AgentXenInstallTemplateFileName = "vCAC-xenAgent-Setup.Template.txt";
        private const string AgentXenInstallTemplateCommentFileName = "vCAC-xenAgent-Setup.Comment.txt";

        private const string AgentHyperVInstallName = "vCAC-HyperVAgent-Setup";
        private const string AgentHyperVInstallTemplateFileName = "vCAC-hyperVAgent-Setup.Template.txt";
        private const string AgentHyperVInstallTemplateCommentFileName = "vCAC-hyperVAgent-Setup.Comment.txt";

        /// <summary>
        /// Runs the whole upgrade; it returns early in validation mode, when no agent qualifies or
        /// when the installer version differs from the management agent version.
        /// </summary>
        public static void Upgrade(AgentUpgradeParameters parameters, NotifyUserEventHandler notifyUserEvent, NotifyDebuggerEventHandler notifyDebuggerEvent, NotifyInstallErrorEventHandler notifyInstallErrorEvent, NotifyInstallationFailedEventHandler notifyInstallationFailedEvent)
        {
            // The validation message is sent before `Validate` runs, so the user sees which mode
            // is active even if validation throws.
            if (parameters.ValidationMode)
            {
                notifyUserEvent.Call(Strings.ValidationModeMessage);
            }

            parameters.Validate();

            // In validation mode only the parameter checks run; nothing is downloaded, stopped or
            // installed.
            if (parameters.ValidationMode)
            {
                return;
            }

            // The folder of the running assembly is stored so later helper calls can locate files
            // next to this assembly.
            Embed.VcacAssemblyTempFolder = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);

            // Only agents older than the management agent version are returned, already loaded
            // with their configuration settings and the service credentials given here.
            var agents = GetAgentListForUpgrade(parameters.ServiceUser, parameters.ServiceUserPassword);
            if (agents.Count == 0)
            {
                if (notifyUserEvent != null)
                {
                    notifyUserEvent(CommonStrings.NoAgentsForUpgrade);
                }

                return;
            }

            // Collects one formatted message per agent whose service name exceeds the Windows
            // limit. Agents within the limit add nothing, so an empty string means every name
            // fits.
            var serviceNames = string.Empty;
            foreach (var agent in agents)
            {
                if (agent.ServiceName.Length > CommandConstants.WindowsServiceNameMaxLength)
                {
                    serviceNames += CommonStrings.WindowsServiceNameTooLongMessage.FormatString(agent.ServiceName, CommandConstants.WindowsServiceNameMaxLength);
                }
            }

            // This check only reports. After the error event is raised, the upgrade continues with
            // the same agents.
            if (!string.IsNullOrEmpty(serviceNames) && notifyInstallErrorEvent != null)
            {
                notifyInstallErrorEvent(CommonStrings.AgentServiceNameTooLongMessage.FormatString(serviceNames, Environment.NewLine, CommandConstants.WindowsServiceNameMaxLength));
            }

            // The agents setup file is downloaded once and reused for every agent.
            var installerDownloadFile = InstallationHelper.DownloadInstaller(parameters, CommandConstants.AgentsSetupFileName, null, null);

            var installerVersion = CommonUtilityHelper.GetFileVersion(installerDownloadFile);
            // The installer's file version must equal the management agent version exactly; a
            // mismatch either way stops the upgrade before any agent or third-party component is
            // touched.
            if (UpgradeHelper.ManagementAgentVersion != installerVersion)
            {
                if (notifyInstallErrorEvent != null)
                {
                    notifyInstallErrorEvent(CommonStrings.AgentVersionNotMatchManagementAgentVersion.FormatString(installerVersion, UpgradeHelper.ManagementAgentVersion));
                }

                return;
            }

            // Adapts the nullable user handler to the plain string callback that
            // `ComponentStateManager` expects.
            Action<string> handleComponentStateMessage = message =>
            {
                if (notifyUserEvent != null)
                {
                    notifyUserEvent(message);
                }
            };

            // Third-party components are stopped before any agent changes. The manager is disposed
            // when the block ends, whether `UpgradeAgents` returns or throws.
            using (var componentStateManager = new ComponentStateManager(handleComponentStateMessage))
            {
                componentStateManager.StopThirdPartyComponents();
                UpgradeAgents(agents, installerDownloadFile, parameters, notifyUserEvent, notifyDebuggerEvent, notifyInstallationFailedEvent);
            }
        }

        /// <summary>
        /// Does the per-agent work in separate passes: it backs up every configuration file,
        /// changes every agent, backs up every new configuration, merges every configuration and
        /// restarts every service. A failure in a pass aborts the remaining passes. `agents` is
        /// enumerated several times, so it must yield the same agents each time.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
        private static void UpgradeAgents(IEnumerable<AgentInstallSettings> agents, string installerDownloadFile, AgentUpgradeParameters parameters, NotifyUserEventHandler notifyUserEvent, NotifyDebuggerEventHandler notifyDebuggerEvent, NotifyInstallationFailedEventHandler notifyInstallationFailedEvent)
        {
            string errorMessage = string.Empty;
            // Every configuration file is backed up under the agent's current version before any
            // installer runs. A failing backup throws before any agent has been changed.
            // `errorMessage` carries the helper's reason into the exception text.
            foreach (var agent in agents)
            {
                if (!FileOperationsHelper.CreateFileBackup(agent.ConfigurationFile, agent.Version.ToString(), true, out errorMessage))
                {
                    throw new UpgradeFailedException(CommonStrings.ErrorCreateBackupFile.FormatString(agent.ConfigurationFile, errorMessage), UpgradeErrorCode.General);
                }
            }

            // When optional parameters were supplied, every agent is uninstalled first and only
            // then reinstalled with its own install directory and instance name. Otherwise each
            // agent gets an in-place upgrade.
            if (parameters.OptionalParametersProvided)
            {
                foreach (var agent in agents)
                {
                    UninstallAgent(agent, installerDownloadFile, notifyUserEvent, notifyDebuggerEvent, notifyInstallationFailedEvent);
                }

                foreach (var agent in agents)
                {
                   // `installerDownloadFile` is reduced to its folder here, because `InstallAgent`
                   // expects the folder that holds the installer.
                   InstallAgent(agent, agent.InstallDirectory, Path.GetDirectoryName(installerDownloadFile), agent.InstanceName, notifyUserEvent, notifyDebuggerEvent, notifyInstallationFailedEvent);
                }
            }
            else
            {
                foreach (var agent in agents)
                {
                    UpgradeAgent(agent, installerDownloadFile, notifyUserEvent, notifyDebuggerEvent, notifyInstallationFailedEvent);
                }
            }

            // A second backup of each configuration file, now the file written by the new
            // installer, is taken under the management agent version. It gives the merge below a
            // copy of the product's new settings.
            var managementAgentVersion = UpgradeHelper.ManagementAgentVersion;
            foreach (var agent in agents)
            {
                if (!FileOperationsHelper.CreateFileBackup(agent.ConfigurationFile, managementAgentVersion.ToString(), true, out errorMessage))
                {
                    throw new UpgradeFailedException(CommonStrings.ErrorCreateBackupFile.FormatString(agent.ConfigurationFile, errorMessage), UpgradeErrorCode.General);
                }
            }

            foreach (var agent in agents)
            {
                string customBackupFileName = string.Format(
                    CultureInfo.InvariantCulture,
                    "{0}.bak-{1}",
                    agent.ConfigurationFile,
                    agent.Version);

                string productBackupFileName = string.Format(
                    CultureInfo.InvariantCulture,
                    "{0}.bak-{1}",
                    agent.ConfigurationFile,
                    managementAgentVersion);

                var versionPattern = @"Version={0}.{1}.0.0";
                string customVersion = string.Format(
                    CultureInfo.InvariantCulture,
                    versionPattern,
                    agent.Version.Major,
                    agent.Version.Minor);

                string productVersion = string.Format(
                    CultureInfo.InvariantCulture,
                    versionPattern,
                    managementAgentVersion.Major,
                    managementAgentVersion.Minor);
                // Merges the customized settings from the old backup with the product backup into
                // the live configuration file. Any exception becomes an `UpgradeFailedException`
                // that names the file and keeps only the original message.
                try
                {
                    ConfigFileUpgrader.UpgradeAgentConfigFileToLatest(
                        customBackupFileName,
                        productBackupFileName,
                        agent.ConfigurationFile,
                        customVersion,
                        productVersion);
                }
                catch (Exception ex)
                {
                    throw new UpgradeFailedException(
                        CommonStrings.ErrorUpgradingBackupFile.FormatString(agent.ConfigurationFile, ex.Message),
                        UpgradeErrorCode.General);
                }
            }

            // Forwards each service status message to both the user handler and the debugger
            // handler.
            Action<string> handleWindowsServiceStatus = message =>
            {
                notifyUserEvent.Call(message);
                notifyDebuggerEvent.Call(message);
            };

            // Services are restarted only after every configuration file has been merged, so no
            // agent starts on an unmerged configuration.
            foreach (var agent in agents)
            {
                ServiceHelper.RestartWindowsService(agent.ServiceName, true, handleWindowsServiceStatus);
            }
        }

        /// <summary>
        /// Upgrades one agent in place: it stops the agent's service and runs the upgrade template
        /// with the agent's hosts, service account and product GUID. It throws
        /// `UpgradeFailedException` when the installer reports failure. The service is not
        /// restarted here; `UpgradeAgents` restarts it later.
        /// </summary>
        private static void UpgradeAgent(
            AgentInstallSettings agent,
            string installerDownloadFile,
            NotifyUserEventHandler notifyUserEvent,
            NotifyDebuggerEventHandler notifyDebuggerEvent,
            NotifyInstallationFailedEventHandler notifyInstallationFailedEvent)
        {
            // The service is stopped before the installer runs, so the installer replaces files of
            // a stopped agent.
            StopService(agent.ServiceName, notifyUserEvent, notifyDebuggerEvent);

            // The account is read from the existing Windows service rather than from the
            // parameters, so the upgraded agent keeps running under the same logon.
            var serviceUserName = WindowsServiceHelper.GetServiceUserName(agent.ServiceName);

            var installDestinationFolder = agent.InstallDirectory;
            var installerFolder = Path.GetDirectoryName(installerDownloadFile);
            // The full log path combines the install logs folder with `Install-<agent
            // name>-Agent.log`. The template dictionary below gets only the bare file name and the
            // folder separately.
            var installFilename = Path.Combine(Embed.GetInstallLogsFullPath(null), string.Format(CultureInfo.CurrentCulture, "Install-{0}-Agent.log", agent.Name));

            const string templateFileName = "vCAC-Agent-Upgrade";
            const string upgradeTemplateFileName = "vCAC-Agent-Upgrade.Template.txt";
            const string upgradeCommentFileName = "vCAC-Agent-Upgrade.Comment.txt";
            string errorText = CommonStrings.ErrorInstallingAgent.FormatString(agent.Name);

            var commandSuccessful = InstallationHelper.RunCommandLineInstaller(
                installDestinationFolder,
                installerFolder,
                installFilename,
                null,
                templateFileName,
                upgradeTemplateFileName,
                upgradeCommentFileName,
                errorText,
                UpgradeAgentTextDictionary(
                    agent.RepositoryServiceHost,
                    agent.ManagerServiceHost,
                    serviceUserName,
                    string.Format(CultureInfo.CurrentCulture, "Install-{0}-Agent.log", agent.Name),
                    agent.ProductGuid),
                notifyUserEvent,
                notifyDebuggerEvent,
                notifyInstallationFailedEvent);
           
            // A false result is turned into an exception, which aborts the pass and every later
            // pass in `UpgradeAgents`.
            if (commandSuccessful == false)
            {
                throw new UpgradeFailedException(CommonStrings.ErrorInstallingAgent.FormatString(agent.Name), UpgradeErrorCode.General);
            }
        }

        /// <summary>
        /// Stops one Windows service and reports each status message to both the user handler and
        /// the debugger handler.
        /// </summary>
        private static void StopService(string serviceName, NotifyUserEventHandler notifyUserEvent, NotifyDebuggerEventHandler notifyDebuggerEvent)
        {
            Action<string> handleWindowsServiceStatus = message =>
            {
                notifyUserEvent.Call(message);
                notifyDebuggerEvent.Call(message);
            };
            ServiceHelper.StopWindowsService(serviceName, true, handleWindowsServiceStatus);
        }

        /// <summary>
        /// Returns a new list, which is empty when nothing qualifies. It holds installed components
        /// that are agents, have both a Type and a ProductGuid, and have a version strictly below
        /// the management agent version. An agent already at that version, or above it, is skipped.
        /// </summary>
        private static List<AgentInstallSettings> GetAgentListForUpgrade(string userName, string password)
        {
            var agentList = new List<AgentInstallSettings>();
            var version = UpgradeHelper.ManagementAgentVersion;
            foreach (var product in InstalledComponentsHelper.InstalledComponentList())
            {
                var agent = product as AgentInstallSettings;
                if (agent != null &&
                    agent.Type != null &&
                    agent.ProductGuid != null &&
                    agent.Version.CompareTo(version) < 0)
                {
                    // The supplied service credentials are stored on each agent before its
                    // settings load. `InstallAgent` later passes them to the installer.
                    agent.UserName = userName;
                    agent.Password = password;
                    agent.LoadConfigurationSettings();

                    agentList.Add(agent);
                }
            }

            return agentList;
        }
        
        /// <summary>
        /// Removes one agent by product GUID with the remove template. `installerFolder` actually
        /// receives the installer file path and is reduced to its folder here. The install
        /// destination is passed as an empty string because removal needs no target folder.
        /// </summary>
        private static void UninstallAgent(
            AgentInstallSettings agent,
            string installerFolder,
            NotifyUserEventHandler notifyUserEvent,
            NotifyDebuggerEventHandler notifyDebuggerEvent,
            NotifyInstallationFailedEventHandler notifyInstallationFailedEvent)
        {
            var installDestinationFolder = string.Empty;
            var installerDirectory = Path.GetDirectoryName(installerFolder);

            // The log is named `Uninstall-Agent-<agent name>.log`, which keeps it apart from the
            // install log of the same agent.
            var installFilename = Path.Combine(Embed.GetInstallLogsFullPath(null), string.Format(CultureInfo.CurrentCulture, "Uninstall-Agent-{0}.log", agent.Name));

            const string templateFileName = "vCAC-Agent-Remove";
            const string unistallTemplateFileName = "vCAC-Agent-Remove.Template.txt";
            const string unistallCommentFileName = "vCAC-Agent-Remove.Comment.txt";
            string errorText = CommonStrings.ErrorUninstallingAgent.FormatString(agent.Name);

            var commandSuccessful = InstallationHelper.RunCommandLineInstaller(
                installDestinationFolder,
                installerDirectory,
                installFilename,
                null,
                templateFileName,
                unistallTemplateFileName,
                unistallCommentFileName,
                errorText,
                new Dictionary<string, object>
                {
                    { "AGENT_NAME", agent.Name },
                    { "PRODUCT_GUID", agent.ProductGuid },
                    { "LOG_PATH", Embed.GetInstallLogsFullPath(null) },
                    { "LOG_FILE_PATH", string.Format(CultureInfo.CurrentCulture, "Uninstall-Agent-{0}.log", agent.Name) }
                },
                notifyUserEvent,
                notifyDebuggerEvent,
                notifyInstallationFailedEvent);
           
            // A failed removal throws before any agent is reinstalled, because all uninstalls run
            // before the first install.
            if (commandSuccessful == false)
            {
                throw new UpgradeFailedException(CommonStrings.ErrorUninstallingAgent.FormatString(agent.Name), UpgradeErrorCode.General);
            }
        }

        /// <summary>
        /// Installs one agent fresh, filling the common keys and then the keys specific to
        /// `agent.Type`. For Xen and HyperV it masks the password written to the install log, and
        /// it throws when the installer reports failure.
        /// </summary>
        private static void InstallAgent(
            AgentInstallSettings agent,
            string installDestinationFolder,
            string installerFolder,
            string instanceName,
            NotifyUserEventHandler notifyUserEvent,
            NotifyDebuggerEventHandler notifyDebuggerEvent,
            NotifyInstallationFailedEventHandler notifyInstallationFailedEvent)
        {
            // Both `AGENT_INSTALLPATH` and `AGENT_APPSERVERPATH` get the same destination folder.
            // The service credentials come from the values set in `GetAgentListForUpgrade`.
            var dictionary = new Dictionary<string, object>
                {
                    { "AGENT_INSTALLPATH", installDestinationFolder },
                    { "AGENT_APPSERVERPATH", installDestinationFolder },
                    { "AGENT_APPSERVERNAME", agent.RepositoryServiceHost },
                    { "AGENT_MANAGERSERVICENAME", agent.ManagerServiceHost },
                    { "AGENT_SERVERUSERDOMAIN", agent.UserName },
                    { "AGENT_SERVERUSERPASSWORD", agent.Password },
                    { "AGENT_NAME", agent.Name },
                    { "AGENT_INSTANCENAME", instanceName },
                    { "LOG_PATH", Embed.GetInstallLogsFullPath(null) },
                    { "LOG_FILE_PATH", string.Format(CultureInfo.CurrentCulture, "Install-{0}-Agent.log", agent.Name) }
                };

            string templateFileName = null;
            string installTemplateFileName = null;
            string installCommentFileName = null;

            // Each case adds keys not present in the common set, so the `Add` calls cannot hit a
            // duplicate key. A type matching no case leaves all three template names null.
            switch (agent.Type)
            {
                case "Test":
                    templateFileName = AgentTestInstallName;
                    installTemplateFileName = AgentTestInstallTemplateFileName;
                    installCommentFileName = AgentTestInstallTemplateCommentFileName;
                    break;
                case "WMI":
                    templateFileName = AgentWmiInstallName;
                    installTemplateFileName = AgentWmiInstallTemplateFileName;
                    installCommentFileName = AgentWmiInstallTemplateCommentFileName;
                    break;
                case "vSphere":
                    dictionary.Add("VSPHERE_AGENT_ENDPOINT", agent.Endpoint);
                    templateFileName = AgentVsphereInstallName;
                    installTemplateFileName = AgentVsphereInstallTemplateFileName;
                    installCommentFileName = AgentVsphereInstallTemplateCommentFileName;
                    break;
                case "EpiPowerShell":
                    dictionary.Add("EPI_AGENT_TYPE", agent.EpiType);
                    dictionary.Add("EPI_AGENT_SERVER", agent.EpiServer);
                    templateFileName = AgentEpiInstallName;
                    installTemplateFileName = AgentEpiInstallTemplateFileName;
                    installCommentFileName = AgentEpiInstallTemplateCommentFileName;
                    break;
                case "VdiPowerShell":
                    dictionary.Add("VDI_AGENT_TYPE", agent.VdiType);
                    dictionary.Add("VDI_AGENT_SERVER", agent.VdiServer);
                    dictionary.Add("VDI_XENDESKTOP_VERSION", agent.VdiVersion);
                    templateFileName = AgentVdiInstallName;
                    installTemplateFileName = AgentVdiInstallTemplateFileName;
                    installCommentFileName = AgentVdiInstallTemplateCommentFileName;
                    break;

                case "Xen":
                    dictionary.Add("XEN_AGENT_USERNAME", agent.XenUser);
                    dictionary.Add("XEN_AGENT_PASSWORD", agent.XenPassword);
                    templateFileName = AgentXenInstallName;
                    installTemplateFileName = AgentXenInstallTemplateFileName;
                    installCommentFileName = AgentXenInstallTemplateCommentFileName;
                    break;

                case "HyperV":
                    dictionary.Add("HYPERV_AGENT_USERNAME", agent.HyperVUser);
                    dictionary.Add("HYPERV_AGENT_PASSWORD", agent.HyperVPassword);
                    templateFileName = AgentHyperVInstallName;
                    installTemplateFileName = AgentHyperVInstallTemplateFileName;
                    installCommentFileName = AgentHyperVInstallTemplateCommentFileName;
                    break;
            }

            // The install log uses the same `Install-<agent name>-Agent.log` name as the in-place
            // upgrade path, under the same logs folder.
            var installFilename = Path.Combine(Embed.GetInstallLogsFullPath(null), string.Format(CultureInfo.CurrentCulture, "Install-{0}-Agent.log", agent.Name));

            var commandSuccessful = InstallationHelper.RunCommandLineInstaller(
                installDestinationFolder,
                installerFolder,
                installFilename,
                null,
                templateFileName,
                installTemplateFileName,
                installCommentFileName,
                CommonStrings.ErrorInstallingAgent.FormatString(agent.Name),
                dictionary,
                notifyUserEvent,
                notifyDebuggerEvent,
                notifyInstallationFailedEvent);

            // Masking runs before the success check, so the password is masked even when
            // installation failed. `agent.Type` is non-null here because `GetAgentListForUpgrade`
            // drops agents without a type.
            if (agent.Type.Equals("Xen") || agent.Type.Equals("HyperV"))
            {
                // The log is read 200 ms after the installer call returns.
                Thread.Sleep(200);
                var searchPattern = "@password.*/";
                var replaceText = "@password******/";
                MaskProxyAgentInstallLoggedPassword(installFilename, searchPattern, replaceText);
            }

            if (commandSuccessful == false)
            {
                throw new UpgradeFailedException(CommonStrings.ErrorInstallingAgent.FormatString(agent.Name), UpgradeErrorCode.General);
            }
        }

        /// <summary>
        /// Builds the keys for the upgrade template. `LOG_FILE_PATH` is only the file name, and its
        /// folder goes in `LOG_PATH`.
        /// </summary>
        private static Dictionary<string, object> UpgradeAgentTextDictionary(string repositoryHostAddress, string managerServiceMachineName, string userName, string logFileName, string productGuid)
        {
            return new Dictionary<string, object>
                {
                    { "REPOSITORY_HOST_NAME", repositoryHostAddress },
                    { "AGENT_SERVERUSERDOMAIN", userName },
                    { "MANAGER_SERVICE_HOST_NAME", managerServiceMachineName },
                    { "LOG_PATH", Embed.GetInstallLogsFullPath(null) },
                    { "LOG_FILE_PATH", logFileName },
                    { "PRODUCT_GUID", productGuid }
                };
        }

        /// <summary>
        /// Rewrites a log file with every regex match replaced. It does nothing when the file is
        /// missing, and it swallows every exception, so masking can never stop the installation.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private static void MaskProxyAgentInstallLoggedPassword(string logPathFileName, string searchPattern, string replaceText)
        {
            try
            {
                // Open the log file
                if (File.Exists(logPathFileName))
                {
                    // The whole file is read into memory and the reader is closed before the
                    // writer opens the same path. The writer then overwrites the file with the
                    // replaced text.
                    var logContext = string.Empty;
                    using (var logReader = new StreamReader(logPathFileName))
                    {
                        logContext = logReader.ReadToEnd();
                    }

                    logContext = Regex.Replace(logContext, searchPattern, replaceText);

                    using (var logWriter = new StreamWriter(logPathFileName))
                    {
                        logWriter.Write(logContext);
                    }
                }
            }
            catch (Exception)
            {
                // No operation should occur here, the installation should go on.
            }
        }
    }
}
