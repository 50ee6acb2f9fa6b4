/*
 * Upgrades installed agents to a new version, either by an in-place upgrade of each agent or, when
 * optional parameters are provided, by uninstalling every agent and installing it again.
 * Initialize must run first: it builds a deferred list of the agents that qualify, filling each
 * one with the service account from the parameters and its loaded configuration. UpgradeComponents
 * first uninstalls every agent if the optional-parameter flag is set, and UpgradeComponent uses
 * the same flag to choose between install and upgrade. Each path runs a command-line installer
 * with a dictionary of named values, reports progress, and aborts the upgrade on failure.
 */
namespace EvteTo.RaldaVik.Upgrade.Common
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using EvteTo.RaldaVik.Installation.Common;
    using EvteTo.RaldaVik.Utilities;

    /// <summary>The class that is responsible for the default agent upgrade.</summary>
    public class AgentUpgradeV2 : WorkerUpgrade<AgentUpgradeParameters, AgentInstallSettings>
    {
        /// <summary>
        /// Assigned only in Initialize, so reading Components before Initialize has run throws a
        /// NullReferenceException.
        /// </summary>
        private Lazy<IReadOnlyCollection<AgentInstallSettings>> components;

        /// <summary>Initializes a new instance of the AgentUpgradeV2 class.</summary>
        /// <param name="parameters">The parameters.</param>
        /// <param name="notifyUserEvent">The event to notify the upgrade for user events.</param>
        /// <param name="notifyDebuggerEvent">The event to notify the upgrade for debugger events.</param>
        /// <param name="notifyInstallErrorEvent">The event to notify the upgrade for installation errors.</param>
        /// <param name="notifyInstallationFailedEvent">The event to notify the calling code in case installation has failed.</param>
        public AgentUpgradeV2(AgentUpgradeParameters parameters, NotifyUserEventHandler notifyUserEvent, NotifyDebuggerEventHandler notifyDebuggerEvent, NotifyInstallErrorEventHandler notifyInstallErrorEvent, NotifyInstallationFailedEventHandler notifyInstallationFailedEvent)
            : base(parameters, notifyUserEvent, notifyDebuggerEvent, notifyInstallErrorEvent, notifyInstallationFailedEvent)
        {
        }

        /// <inheritdoc />
        protected override string Prefix
        {
            get
            {
                // Used in the failure message built in UninstallComponents.
                return "Agent";
            }
        }

        /// <inheritdoc />
        protected override string InstallerFileName
        {
            get
            {
                return CommandConstants.AgentsSetupFileName;
            }
        }

        /// <inheritdoc />
        protected override IReadOnlyCollection<AgentInstallSettings> Components
        {
            get
            {
                // The first read runs the filter-and-fill pipeline from Initialize, and later
                // reads return the same list.
                return this.components.Value;
            }
        }

        /// <inheritdoc />
        protected override void Initialize()
        {
            base.Initialize();
            // Points the shared temp folder at the directory of the running assembly, before any
            // agent is read.
            Embed.VcacAssemblyTempFolder = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);

            // With a new version of 7.0, an agent at 6.2 qualifies, an agent at 7.0 qualifies only
            // if its condition is neither NotPresent nor Disabled, and one at 7.1 is excluded;
            // Type and ProductGuid must also be non-null.
            var specification = new AgentSpecification(this.NewVersion);

            // Deferred until Components is first read; ToList materializes the result, so the
            // credentials are set and the configuration is loaded once per agent rather than on
            // every enumeration.
            this.components = new Lazy<IReadOnlyCollection<AgentInstallSettings>>(
                () => base.Components
                          .Where(a => specification.IsSatisfiedBy(a))
                          .Select(
                              a =>
                              {
                                  // Changes the agent object itself; InstallAgent later sends
                                  // these values as SERVICEACCOUNT and SERVICEPASSWORD, while
                                  // UpgradeAgent reads the account from the installed service
                                  // instead.
                                  a.UserName = this.Parameters.ServiceUser;
                                  a.Password = this.Parameters.ServiceUserPassword;
                                  a.LoadConfigurationSettings();
                                  return a;
                              })
                          .ToList());
        }

        /// <inheritdoc />
        protected override void UpgradeComponents()
        {
            // Every agent is removed before the base upgrade runs, so the install branch in
            // UpgradeComponent works against agents that are already gone.
            if (this.Parameters.OptionalParametersProvided)
            {
                this.UninstallComponents();
            }

            base.UpgradeComponents();
        }

        /// <inheritdoc />
        protected override void UpgradeComponent(AgentInstallSettings component)
        {
            // Must follow the same flag as UpgradeComponents; installing over an agent that was
            // not uninstalled, or upgrading one that was, would not match the earlier step.
            if (this.Parameters.OptionalParametersProvided)
            {
                this.InstallAgent(component);
            }
            else
            {
                this.UpgradeAgent(component);
            }
        }

        /// <summary>Validates the agent upgrade.</summary>
        /// <returns>True if valid; false otherwise.</returns>
        [Progress("Agent upgrade validation", 1)]
        protected override bool Validate()
        {
            // Because of the short-circuit, service names are checked only when the base
            // validation passes; both checks count as one progress step.
            return this.InvokeWithProgress(() => base.Validate() && this.ValidateServiceNames(CommonStrings.AgentServiceNameTooLongMessage), this.Progress);
        }

        /// <inheritdoc />
        [Progress("Update agent configuration", 1, "ComponentsCount")]
        protected override void UpdateConfiguration(AgentInstallSettings component)
        {
            try
            {
                // Arguments in order: the backup file named for the agent's current version, the
                // backup file named for the new version, the live configuration file, and both
                // versions as strings.
                ConfigFileUpgrader.UpgradeAgentConfigFileToLatest(
                    this.GetBackupFileName(component.ConfigurationFile, component.Version), 
                    this.GetBackupFileName(component.ConfigurationFile, this.NewVersion), 
                    component.ConfigurationFile, 
                    component.Version.ToVersionString(),
                    this.NewVersion.ToVersionString());
            }
            catch (Exception e)
            {
                // Failure is reported before throwing, so the progress step is still accounted
                // for; the wrapped exception keeps the file name and the original message.
                this.ReportProgress(this.Progress, false);
                throw new UpgradeFailedException(CommonStrings.ErrorUpgradingBackupFile.FormatString(component.ConfigurationFile, e.Message), e);
            }

            this.ReportProgress(this.Progress, true);
        }

        /// <summary>Uninstalls the agent.</summary>
        /// <param name="component">The agent to uninstall.</param>
        [Progress("Uninstall agent", 1, "ComponentsCount, OptionalParameterProvided")]
        protected virtual void UninstallAgent(AgentInstallSettings component)
        {
            // The agent's service is stopped before its uninstaller runs.
            this.StopService(component.ServiceName);
            string iss = string.Empty;
            string ctlFilePath = Path.GetDirectoryName(this.InstallerDownloadFile);
            // For an agent named Ag1 this gives Uninstall-Agent-Ag1.log in the install logs
            // folder; CAFELOGFILENAME below builds the same name, so the two must change together.
            string logPathFileName = Path.Combine(Embed.GetInstallLogsFullPath(null), string.Format(CultureInfo.CurrentCulture, "Uninstall-Agent-{0}.log", component.Name));
            string setupName = "vCAC-Agent-Remove";
            string templateName = "vCAC-Agent-Remove.Template.txt";
            string commentName = "vCAC-Agent-Remove.Comment.txt";
            string errorMessage = CommonStrings.ErrorUninstallingAgent.FormatString(component.Name);

            // The anonymous object's property names become the keys passed to the removal
            // template, identifying the agent by name and product GUID.
            bool success = InstallationHelper.RunCommandLineInstaller(
                iss,
                ctlFilePath,
                logPathFileName,
                null,
                setupName,
                templateName,
                commentName,
                errorMessage,
                SyntaxHelper.Dictionary(
                    new
                    {
                        AGENTNAME =
                        component.Name,
                        AGENTGUID =
                        component.ProductGuid,
                        CAFELOGSPATH =
                        Embed.GetInstallLogsFullPath(null),
                        CAFELOGFILENAME =
                        string
                        .Format(
                        CultureInfo
                        .CurrentCulture,
                        "Uninstall-Agent-{0}.log",
                        component
                        .Name)
                    }),
                this.NotifyUserEvent,
                this.NotifyDebuggerEvent,
                this.NotifyInstallationFailedEvent);

            // Progress is reported on both outcomes; only a failure aborts.
            this.ReportProgress(this.Progress, success);
            if (!success)
            {
                this.AbortUpgrade(CommonStrings.ErrorUninstallingAgent.FormatString(component.Name));
            }
        }

        /// <summary>Installs the agent.</summary>
        /// <param name="component">The agent to install.</param>
        [Progress("Install agent", 1, "ComponentsCount, OptionalParameterProvided")]
        protected virtual void InstallAgent(AgentInstallSettings component)
        {
            string ctlFilePath = Path.GetDirectoryName(this.InstallerDownloadFile);
            // Holds the values shared by every agent type; the switch below adds type-specific
            // entries to this same dictionary.
            var additionals =
                SyntaxHelper.Dictionary(
                    new
                    {
                        INSTALLDIR =
                        component
                        .InstallDirectory,
                        INSTALLATIONDIRECTORY =
                        component
                        .InstallDirectory,
                        REPOBASEADDRESS =
                        component
                        .RepositoryServiceHost,
                        MANAGERSERVICEADDRESS =
                        component
                        .ManagerServiceHost
                        ,
                        SERVICEACCOUNT =
                        component
                        .UserName,
                        SERVICEPASSWORD =
                        component
                        .Password
                        ,
                        AGENTNAME =
                        component
                        .Name,
                        AGENTINSTANCENAME =
                        component
                        .InstanceName
                        ,
                        CAFELOGSPATH =
                        Embed
                        .GetInstallLogsFullPath(null),
                        CAFELOGFILENAME =
                        string
                        .Format(
                        CultureInfo
                        .CurrentCulture,
                        "Install-{0}-Agent.log",
                        component
                        .Name),
                    });
            // A Type that matches no case below leaves these null and adds no extra entries, and
            // they are passed to the installer unchanged.
            string setupName = null;
            string templateName = null;
            string commentName = null;

            // The match is exact and case-sensitive; for example, "vSphere" adds the endpoint,
            // while "VSphere" matches no case.
            switch (component.Type)
            {
                case "Test":
                    setupName = "vCAC-TestAgent-Setup";
                    templateName = "vCAC-testAgent-Setup.Template.txt";
                    commentName = "vCAC-testAgent-Setup.Comment.txt";
                    break;
                case "WMI":
                    setupName = "vCAC-WmiAgent-Setup";
                    templateName = "vCAC-wmiAgent-Setup.Template.txt";
                    commentName = "vCAC-wmiAgent-Setup.Comment.txt";
                    break;
                case "vSphere":
                    additionals.Add("VSPHERE_AGENT_ENDPOINT", component.Endpoint);
                    setupName = "vCAC-VSphereAgent-Setup";
                    templateName = "vCAC-vSphereAgent-Setup.Template.txt";
                    commentName = "vCAC-vSphereAgent-Setup.Comment.txt";
                    break;
                case "EpiPowerShell":
                    additionals.Add("EPI_AGENT_TYPE", component.EpiType);
                    additionals.Add("EPI_AGENT_SERVER", component.EpiServer);
                    setupName = "vCAC-EpiPowerShellAgent-Setup";
                    templateName = "vCAC-epiAgent-Setup.Template.txt";
                    commentName = "vCAC-epiAgent-Setup.Comment.txt";
                    break;
                case "VdiPowerShell":
                    additionals.Add("VDI_AGENT_TYPE", component.VdiType);
                    additionals.Add("VDI_AGENT_SERVER", component.VdiServer);
                    additionals.Add("VDI_XENDESKTOP_VERSION", component.VdiVersion);
                    setupName = "vCAC-VdiPowerShellAgent-Setup";
                    templateName = "vCAC-vdiAgent-Setup.Template.txt";
                    commentName = "vCAC-vdiAgent-Setup.Comment.txt";
                    break;
                case "Xen":
                    additionals.Add("XEN_AGENT_USERNAME", component.XenUser);
                    additionals.Add("XEN_AGENT_PASSWORD", component.XenPassword);
                    setupName = "vCAC-XenAgent-Setup";
                    templateName = "vCAC-xenAgent-Setup.Template.txt";
                    commentName = "vCAC-xenAgent-Setup.Comment.txt";
                    break;
                case "HyperV":
                    additionals.Add("HYPERV_AGENT_USERNAME", component.HyperVUser);
                    additionals.Add("HYPERV_AGENT_PASSWORD", component.HyperVPassword);
                    setupName = "vCAC-HyperVAgent-Setup";
                    templateName = "vCAC-hyperVAgent-Setup.Template.txt";
                    commentName = "vCAC-hyperVAgent-Setup.Comment.txt";
                    break;
            }

            // Identical to the CAFELOGFILENAME value, for example Install-Xen1-Agent.log for an
            // agent named Xen1, so the masking step reads the file the installer wrote.
            var logPathFileName = Path.Combine(Embed.GetInstallLogsFullPath(null), string.Format(CultureInfo.CurrentCulture, "Install-{0}-Agent.log", component.Name));
            var success = InstallationHelper.RunCommandLineInstaller(
                component.InstallDirectory,
                ctlFilePath,
                logPathFileName,
                null,
                setupName,
                templateName,
                commentName,
                CommonStrings.ErrorInstallingAgent.FormatString(component.Name),
                additionals,
                this.NotifyUserEvent,
                this.NotifyDebuggerEvent,
                this.NotifyInstallationFailedEvent);

            // Only these two types add user name and password entries; Type is non-null here
            // because AgentSpecification admits only agents with a Type.
            if (component.Type.Equals("Xen") || component.Type.Equals("HyperV"))
            {
                // Waits 200 milliseconds before the log file is read and rewritten.
                System.Threading.Thread.Sleep(200);
                MaskProxyAgentInstallLoggedPassword(logPathFileName);
            }

            // Progress is reported after any masking, then a failure aborts.
            this.ReportProgress(this.Progress, success);
            if (!success)
            {
                this.AbortUpgrade(CommonStrings.ErrorInstallingAgent.FormatString(component.Name));
            }
        }

        /// <summary>Upgrades the agent.</summary>
        /// <param name="component">The agent to upgrade.</param>
        [Progress("Upgrade agent", 2, "ComponentsCount, OptionalParameterNotProvided")]
        protected virtual void UpgradeAgent(AgentInstallSettings component)
        {
            // The service is stopped before the in-place upgrade.
            this.StopService(component.ServiceName);
            // Unlike the install and uninstall paths, the first installer argument here is the
            // agent's install directory and the second is the folder of the downloaded installer.
            string ctlFilePath = component.InstallDirectory;
            string tempDir = Path.GetDirectoryName(this.InstallerDownloadFile);
            var logPathFileName = Path.Combine(Embed.GetInstallLogsFullPath(null), string.Format(CultureInfo.CurrentCulture, "Install-{0}-Agent.log", component.Name));

            // Every agent type uses the same upgrade setup and template names; the values come
            // from the agent and its installed service.
            bool success = InstallationHelper.RunCommandLineInstaller(
                ctlFilePath,
                tempDir,
                logPathFileName,
                null,
                "vCAC-Agent-Upgrade",
                "vCAC-Agent-Upgrade.Template.txt",
                "vCAC-Agent-Upgrade.Comment.txt",
                CommonStrings.ErrorInstallingAgent.FormatString(component.Name),
                UpgradeAgentTextDictionary(component),
                this.NotifyUserEvent,
                this.NotifyDebuggerEvent,
                this.NotifyInstallationFailedEvent);

            this.ReportProgress(this.Progress, success);
            if (!success)
            {
                this.AbortUpgrade(CommonStrings.ErrorInstallingAgent.FormatString(component.Name));
            }
        }

        /// <summary>Uninstalls the components.</summary>
        protected virtual void UninstallComponents()
        {
            // Runs only when the optional-parameter flag is set; the first exception stops the
            // loop, so later agents keep their files and installation.
            foreach (var component in this.Components)
            {
                try
                {
                    // The configuration file is backed up under the agent's current version before
                    // the agent is removed.
                    this.BackupFile(component.ConfigurationFile, component.Version, true);
                    this.UninstallAgent(component);
                }
                catch (Exception e)
                {
                    // Already true on the path from UpgradeComponents; the check still limits the
                    // abort message to that mode when the method is called elsewhere.
                    if (this.Parameters.OptionalParametersProvided)
                    {
                        // The message names the upgrade prefix and the error; the bare throw then
                        // rethrows the original exception with its stack trace.
                        this.AbortUpgrade(CommonStrings.WorkerComponentUpgradeFailedAfterUninstall.FormatString(this.Prefix, e.Message), e, false);
                    }

                    throw;
                }
            }
        }

        /// <summary>
        /// Builds the upgrade template values; the service account comes from the installed Windows
        /// service, so the upgrade keeps the current account and sends no password.
        /// </summary>
        private static Dictionary<string, object> UpgradeAgentTextDictionary(AgentInstallSettings agent)
        {
            string serviceAccount = WindowsServiceHelper.GetServiceUserName(agent.ServiceName);
            var dict = SyntaxHelper.Dictionary(
                    new
                    {
                        REPOBASEADDRESS = agent.RepositoryServiceHost,
                        SERVICEACCOUNT = serviceAccount,
                        MANAGERSERVICEADDRESS = agent.ManagerServiceHost,
                        CAFELOGSPATH = Embed.GetInstallLogsFullPath(null),
                        CAFELOGFILENAME = string.Format(CultureInfo.CurrentCulture, "Install-{0}-Agent.log", agent.Name),
                        AGENTPRODUCTGUID = agent.ProductGuid
                    });
            return dict;
        }

        /// <summary>
        /// The function appends masking pattern to hide the actual password used
        /// in MSI installation for Xen and HyperV proxy agents only!!
        /// </summary>
        /// <param name="logPathFileName">The log file name to match</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private static void MaskProxyAgentInstallLoggedPassword(string logPathFileName)
        {
            // masking pattern should always come
            // after username pattern and is continual string
            // search for
            // [log date] _7740: ;@username...;@password**********/
            // replace with
            // [log date] _7740: ;@username...;@password******/
            string regexMatchPattern = "@password.*/";
            string replacementString = "@password******/";
            try
            {
                // A missing log is skipped without error.
                if (File.Exists(logPathFileName))
                {
                    string fileContent = string.Empty;
                    using (StreamReader readFromStream = new StreamReader(logPathFileName))
                    {
                        // The whole file is read, and the reader is closed before the same path is
                        // opened for writing.
                        fileContent = readFromStream.ReadToEnd();
                    }

                    // Each matching line is replaced; a line with "@password" but no later "/" is
                    // left as it is.
                    fileContent = System.Text.RegularExpressions.Regex.Replace(fileContent, regexMatchPattern, replacementString);

                    // This StreamWriter constructor overwrites the file rather than appending, so
                    // the masked text replaces the original content.
                    using (StreamWriter writeToStream = new StreamWriter(logPathFileName))
                    {
                        // filter the content with the mask and save it
                        writeToStream.Write(fileContent);
                    }
                }
            }
            catch (Exception)
            {
                // Ignore non-essential failures in failing to mask the password
            }
        }
    }
}
