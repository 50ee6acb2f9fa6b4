/*
 * Installs an agent of a chosen type by downloading the agent setup package, filling a dictionary
 * of template values and running a command-line installer built from a template file and a comment
 * file chosen for that type. Install always calls Validate first. In validation mode it reports
 * that mode and returns true before downloading anything. Otherwise the shared values go into the
 * dictionary, the agent type adds its own keys and picks the files, and the result of
 * ProcessTemplateAndInstall is returned.
 */
namespace EvteTo.RaldaVik.Installation.Common
{
    using System;
    using Utilities;

    /// <summary>
    /// RaldaVik Agent Installer
    /// </summary>
    public static class AgentInstaller
    {
        /// <summary>
        /// Install state - performs all the necessary tasks for installing the
        /// RaldaVik Agent server
        /// </summary>
        /// <param name="parameters">Parameters for the Install state</param>
        /// <param name="notifyUserEvent">Notify user events</param>
        /// <param name="notifyDebuggerEvent">Notify debugger events</param>
        /// <param name="notifyInstallationFailedEvent">Notify a failed installation</param>
        /// <returns>Success of operation</returns>
        public static bool Install(
            AgentInstallParameters parameters,
            NotifyUserEventHandler notifyUserEvent,
            NotifyDebuggerEventHandler notifyDebuggerEvent,
            NotifyInstallationFailedEventHandler notifyInstallationFailedEvent)
        {
            if (parameters.ValidationMode)
            {
                // The validation-mode message is sent before Validate, so the user sees it before
                // validation runs.
                notifyUserEvent.Call(Strings.ValidationModeMessage);
            }

            // Validate parameters
            parameters.Validate();

            if (parameters.ValidationMode)
            {
                // Validation mode ends here with true, so nothing is downloaded or installed, but
                // Validate has still run.
                return true;
            }

            // Download installer
            InstallationHelper.DownloadInstaller(
                parameters,
                CommandConstants.AgentsSetupFileName,
                notifyUserEvent,
                notifyDebuggerEvent);

            string installerFolder = parameters.InstallerFolder;
            string installationPath = parameters.InstallationPath;
            // The web address and the manager service address are both joined to the same
            // HttpsPort through HostWithPortTemplate, so no separate manager service port is used.
            string hostWithPort = CommandConstants.HostWithPortTemplate.FormatString(
                parameters.RaldaVikWebAddress,
                parameters.HttpsPort);
            string managerServiceAddress = CommandConstants.HostWithPortTemplate.FormatString(
                parameters.ManagerServiceAddress,
                parameters.HttpsPort);
            // The ten positional arguments become a dictionary that the type cases below extend
            // with extra keys, so their order must match the AgentTemplateValues constructor. The
            // log file name embeds the agent name: AgentName Alpha gives Install-Alpha-Agent.log.
            var dict = new AgentTemplateValues<string, string, string, string, string,
                    string, string, string, string, string>(
                            installerFolder,
                            installationPath,
                            hostWithPort,
                            managerServiceAddress,
                            parameters.ServiceUser,
                            parameters.ServiceUserPassword,
                            parameters.AgentName,
                            parameters.InstanceName,
                            Embed.GetInstallLogsFullPath(
                                parameters.InstallLogsFolder,
                                notifyDebuggerEvent),
                            "Install-{0}-Agent.log".FormatString(parameters.AgentName)).Dictionary();

            // Both names start empty and are set only by a matching case below.
            string templateFileName = String.Empty;
            string commentFileName = String.Empty;
            // Parsing ignores case, so vsphere or VSPHERE selects AgentType.VSphere. Text that
            // names no member makes Enum.Parse throw after the download but before any installer
            // command is built.
            var type = (AgentType)Enum.Parse(typeof(AgentType), parameters.AgentType, true);
            switch (type)
            {
                case AgentType.Test:
                    templateFileName = "vCAC-testAgent-Setup.Template.txt";
                    commentFileName = "vCAC-testAgent-Setup.Comment.txt";
                    break;
                case AgentType.Wmi:
                    templateFileName = "vCAC-wmiAgent-Setup.Template.txt";
                    commentFileName = "vCAC-wmiAgent-Setup.Comment.txt";
                    break;
                case AgentType.VSphere:
                    // vSphere agents also pass the endpoint name as an extra template value.
                    dict.Add("VSPHERE_AGENT_ENDPOINT", parameters.VSphereEndpointName);
                    templateFileName = "vCAC-vSphereAgent-Setup.Template.txt";
                    commentFileName = "vCAC-vSphereAgent-Setup.Comment.txt";
                    break;
                case AgentType.EPIPowerShell:
                    // The keys added in each case are the extra values only that agent type's
                    // command receives.
                    dict.Add("EPI_AGENT_TYPE", parameters.EPIServerType);
                    dict.Add("EPI_AGENT_SERVER", parameters.EPIServerName);
                    templateFileName = "vCAC-epiAgent-Setup.Template.txt";
                    commentFileName = "vCAC-epiAgent-Setup.Comment.txt";
                    break;
                case AgentType.VDIPowerShell:
                    dict.Add("VDI_AGENT_TYPE", parameters.VDIType);
                    dict.Add("VDI_AGENT_SERVER", parameters.VDIServerName);
                    dict.Add("VDI_XENDESKTOP_VERSION", parameters.VDIXenDesktopVersion);
                    templateFileName = "vCAC-vdiAgent-Setup.Template.txt";
                    commentFileName = "vCAC-vdiAgent-Setup.Comment.txt";
                    break;
                case AgentType.Xen:
                    // Xen and Hyper-V agents each add their own username and password pair under
                    // separate keys.
                    dict.Add("XEN_AGENT_USERNAME", parameters.XenUserName);
                    dict.Add("XEN_AGENT_PASSWORD", parameters.XenPassword);
                    templateFileName = "vCAC-xenAgent-Setup.Template.txt";
                    commentFileName = "vCAC-xenAgent-Setup.Comment.txt";
                    break;
                case AgentType.HyperV:
                    dict.Add("HYPERV_AGENT_USERNAME", parameters.HyperVUserName);
                    dict.Add("HYPERV_AGENT_PASSWORD", parameters.HyperVPassword);
                    templateFileName = "vCAC-hyperVAgent-Setup.Template.txt";
                    commentFileName = "vCAC-hyperVAgent-Setup.Comment.txt";
                    break;
            }

            // Execute installer
            CommandLineInstallerBaseClass command = new CommandLineInstallerBaseClass(
                simulateInstall: false,
                name: parameters.AgentType,
                templateFileName: templateFileName,
                commentFileName: commentFileName);

            command.Add(dict);

            command.PopupErrorMessage = CommonStrings.ErrorInstallingVcacAgentSetupCommandLineInstaller.FormatString(
                parameters.AgentType,
                parameters.AgentName);
            // Handlers are attached before ProcessTemplateAndInstall so progress and failure
            // notifications from the run reach the caller.
            command.SetEventHandler(notifyUserEvent, notifyDebuggerEvent, notifyInstallationFailedEvent);

            bool result = command.ProcessTemplateAndInstall();

            return result;
        }
    }
}
