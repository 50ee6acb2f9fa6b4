/*
 * Installs a DEM by downloading its setup package, building template values from the parameters
 * and running a command-line installer. Validate always runs first, and in validation mode the
 * method returns true before downloading anything. The DEM role decides whether the command is
 * named and commented as an orchestrator. Both roles share one template file. The installer's
 * success flag is returned to the caller.
 */
namespace EvteTo.RaldaVik.Installation.Common
{
    using Utilities;

    /// <summary>
    /// RaldaVik Dem Installer
    /// </summary>
    public static class DemInstaller
    {
        /// <summary>
        /// Install state - performs all the necessary tasks for installing the
        /// RaldaVik DEM server
        /// </summary>
        /// <param name="parameters">Parameters for the Install state</param>
        /// <param name="notifyUserEvent">Notify user events</param>
        /// <param name="notifyDebuggerEvent">Notify debugger events</param>
        /// <param name="notifyInstallationFailedEvent">Notify a failed installation</param>
        /// <returns>Success of operation</returns>
        public static bool Install(
            DemInstallParameters parameters,
            NotifyUserEventHandler notifyUserEvent,
            NotifyDebuggerEventHandler notifyDebuggerEvent,
            NotifyInstallationFailedEventHandler notifyInstallationFailedEvent)
        {
            if (parameters.ValidationMode)
            {
                notifyUserEvent.Call(Strings.ValidationModeMessage);
            }

            // Validate parameters
            parameters.Validate();

            if (parameters.ValidationMode)
            {
                // In validation mode Validate has still run, and true is returned without
                // downloading or installing.
                return true;
            }

            // Download installer
            InstallationHelper.DownloadInstaller(
                parameters,
                CommandConstants.DemsSetupFileName,
                notifyUserEvent,
                notifyDebuggerEvent);

            // Get installation log path
            string installLogsFolder = Embed.GetInstallLogsFullPath(
                parameters.InstallLogsFolder,
                notifyDebuggerEvent);

            string installerFolder = parameters.InstallerFolder;
            string installationPath = parameters.InstallationPath;
            string hostWithPort = CommandConstants.HostWithPortTemplate.FormatString(
                parameters.RaldaVikWebAddress,
                parameters.HttpsPort);
            string webUsername = parameters.WebUserName;
            string webUserPassword = parameters.WebUserPassword;
            string serviceUserName = parameters.ServiceUser;
            string serviceUserPassword = parameters.ServiceUserPassword;
            string demName = parameters.DemName;
            // The friendly name is the DEM name passed through CleanFileName. The raw name is kept
            // in demName and in the log file name below.
            string demFriendlyName = FileOperationsHelper.CleanFileName(parameters.DemName);
            string demDescription = parameters.DemDescription;
            string demRole = parameters.DemRole;
            string instanceName = parameters.InstanceName;
            // The manager service address reuses the same HttpsPort as the web address.
            string managerServiceAddress = CommandConstants.HostWithPortTemplate.FormatString(
                parameters.ManagerServiceAddress,
                parameters.HttpsPort);
            // Fifteen positional values become the template dictionary, so their order must match
            // the DemTemplateValues constructor. For example, DemName Alpha yields the log name
            // Install-DEM-Alpha.log.
            var dict = new DemTemplateValues<string, string, string, string, string,
                    string, string, string, string, string,
                    string, string, string, string, string>(
                            installerFolder,
                            installationPath,
                            hostWithPort,
                            webUsername,
                            webUserPassword,
                            serviceUserName,
                            serviceUserPassword,
                            demName,
                            demFriendlyName,
                            demDescription,
                            demRole,
                            instanceName,
                            managerServiceAddress,
                            installLogsFolder,
                            "Install-DEM-{0}.log".FormatString(parameters.DemName)).Dictionary();

            // Execute installer
            var orchestratorRole = parameters.DemRole == CommandConstants.DemRoleOrchestrator;
            // The role check is an exact string comparison. A role that differs from
            // DemRoleOrchestrator only in case counts as non-orchestrator and gets the
            // vCAC-Dem-Setup name and comment file.
            var shortName = orchestratorRole ? "vCAC-Deo-Setup" : "vCAC-Dem-Setup";
            // Both roles use this same template; only the command name and the comment file change
            // with the role.
            var templateFileName = "vCAC-Dem-Setup.Template.txt";
            var commentFileName = orchestratorRole ? "vCAC-Deo-Setup.Comment.txt" : "vCAC-Dem-Setup.Comment.txt";

            CommandLineInstallerBaseClass command = new CommandLineInstallerBaseClass(
                simulateInstall: false,
                name: shortName,
                templateFileName: templateFileName,
                commentFileName: commentFileName);

            command.Add(dict);

            // The error message names both the role and the DEM, so a failure popup shows which
            // DEM failed.
            command.PopupErrorMessage = CommonStrings.ErrorInstallingVcacDEMSetupCommandLineInstaller.FormatString(
                parameters.DemRole,
                parameters.DemName);
            // Handlers must be set before ProcessTemplateAndInstall to receive its notifications.
            command.SetEventHandler(notifyUserEvent, notifyDebuggerEvent, notifyInstallationFailedEvent);

            bool result = command.ProcessTemplateAndInstall();

            return result;
        }
    }
}
