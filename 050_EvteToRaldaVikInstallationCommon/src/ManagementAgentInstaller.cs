using System.Collections.Generic;

using EvteTo.RaldaVik.Utilities;

namespace EvteTo.RaldaVik.Installation.Common
{
    public static class ManagementAgentInstaller
    {
        /// <summary>
        /// Upgrades only when the downloaded package's ProductVersion differs from the installed
        /// one; an equal version only notifies.
        /// </summary>
        public static void Upgrade(InstallParameters parameters, NotifyUserEventHandler notifyUserEvent, NotifyDebuggerEventHandler notifyDebuggerEvent, NotifyInstallationFailedEventHandler notifyInstallationFailedEvent)
        {
            if (parameters.ValidationMode)
            {
                notifyUserEvent.Call(Strings.ValidationModeMessage);
            }

            // The parameters validation is a pre-requisite for any operation.
            parameters.Validate();

            if (parameters.ValidationMode)
            {
                // nothing to do in the validation mode: the successful validation happens on the line above this condition.
                return;
            }

            // 1. Downloads the installer.
            var managementAgentInstallerPath = InstallationHelper.DownloadInstaller(parameters, CommandConstants.ManagementAgentSetupFileName, notifyUserEvent, notifyDebuggerEvent);

            // Determine the product version of the new agent
            var managementAgentSetupProductVersion = CommonUtilityHelper.GetWindowsInstallerPropertyValue(managementAgentInstallerPath, "ProductVersion");

            // Grab the version from the current management agent
            var managementAgentProductVersion = CommonUtilityHelper.ExtractManagementAgentVersion();

            // 2. Exit installer if the downloaded package is not an upgrade
            if (managementAgentSetupProductVersion.Equals(managementAgentProductVersion))
            {
                if (notifyUserEvent != null)
                {
                    notifyUserEvent(CommonStrings.ManagementAgentTargetVersionSameAsInstalledMessage.FormatString(managementAgentProductVersion));
                }

                return;
            }

            // 2. Build the install command per user input.
            string installLogsPath = Embed.GetInstallLogsFullPath(parameters.InstallLogsFolder, notifyDebuggerEvent);
            var parameterList = new Dictionary<string, object>()
            {
                { CommandConstants.InstallerConfigMasterFolder, parameters.InstallerFolder },
                { CommandConstants.InstallerConfigLogFolder, installLogsPath },
                { CommandConstants.InstallerConfigLogName, "ManagementAgent-Setup.log" }
            };

            // 3. Run the install command
            var installer = new CommandLineInstallerBaseClass(false, "vCAC-ManagementAgent-Setup", "vCAC-ManagementAgent-Setup.Upgrade.Template.txt", "vCAC-ManagementAgent-Setup.Upgrade.Comment.txt");

            installer.Add(parameterList);

            installer.PopupErrorMessage = CommonStrings.ErrorUpgradingManagementAgentSetupCommandLineInstaller;
            installer.SetEventHandler(notifyUserEvent, notifyDebuggerEvent, notifyInstallationFailedEvent);

            // Cache the target update version in the registry.
            CommonUtilityHelper.SetManagementAgentPropertyInRegistry("TargetVersion", managementAgentSetupProductVersion);

            installer.ProcessTemplateAndInstall();
        }
    }
}
