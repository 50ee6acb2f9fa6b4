/*
 * Installs the manager service in two stages. After validation and the download of the server
 * setup package, it runs the server installer with the manager service feature. Only if that
 * succeeds does it run a config tool command fed by a template dictionary. The passphrase and
 * passwords pass through DataProtectionWrapper.Protect before entering the dictionary. When
 * failover mode is on, a follow-up step runs after configuration and sends its instructions to the
 * user. Validation mode returns true before any of this.
 */
namespace EvteTo.RaldaVik.Installation.Common
{
    using System;
    using System.Reflection;
    using System.Text;
    using Utilities;

    /// <summary>
    /// RaldaVik Manager Service Installer
    /// </summary>
    public static class ManagerServiceInstaller
    {
        /// <summary>
        /// Install state - performs all the necessary tasks for installing the
        /// RaldaVik Manager Service
        /// </summary>
        /// <param name="parameters">Parameters for the Install state</param>
        /// <param name="notifyUserEvent">Notify user events</param>
        /// <param name="notifyDebuggerEvent">Notify debugger events</param>
        /// <param name="notifyRepoutilCountEvent">Notify repoutil calls count events</param>
        /// <param name="notifyInstallationFailedEvent">Notify a failed installation</param>
        /// <returns>Success of operation</returns>
        public static bool Install(
            ManagerServiceInstallParameters parameters,
            NotifyUserEventHandler notifyUserEvent,
            NotifyDebuggerEventHandler notifyDebuggerEvent,
            NotifyRepoutilCallsCountEventHandler notifyRepoutilCountEvent,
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
                // Validation mode stops after Validate and reports success without downloading.
                return true;
            }

            // Download installer
            InstallationHelper.DownloadInstaller(
                parameters,
                CommandConstants.ServerSetupFileName,
                notifyUserEvent,
                notifyDebuggerEvent);

            // Run installer
            bool result = InstallationHelper.RunServerInstaller(
                parameters,
                CommandConstants.CustomInstallFeatureManagerService,
                notifyUserEvent,
                notifyDebuggerEvent,
                notifyInstallationFailedEvent);

            if (!result)
            {
                // A failed server install ends here with false, so the config tool never runs
                // after it.
                return false;
            }

            // Execute web config tool
            string installLogsFolder = Embed.GetInstallLogsFullPath(parameters.InstallLogsFolder, notifyDebuggerEvent);
            string installerFolder = parameters.InstallerFolder;
            // The passphrase and service password are protected before they are placed in the
            // template values. The SQL password is protected inline below.
            string protectedSecurityPassphrase = DataProtectionWrapper.Protect(parameters.SecurityPassphrase);
            string websiteName = parameters.WebsiteName;
            string httpsPort = parameters.HttpsPort;
            // Colons are stripped from the thumbprint, so AB:CD:EF becomes ABCDEF.
            string certificate = parameters.SslCertificateThumbprint.RemoveSubstrings(new string[] { ":" });
            string serviceUserName = parameters.ServiceUser;
            string protectedServiceUserPassword = DataProtectionWrapper.Protect(parameters.ServiceUserPassword);
            string hostName = InstallationHelper.FullHostName;
            string ssoUrl = CommandConstants.HttpsApacheHostWithPort.FormatString(parameters.VraAddress);

            // Of the 23 values, three are bool (UseEncryption and the two startup flags) and the
            // rest are strings, in the order the ManagerServiceTemplateValues constructor expects.
            // The startup flags never both hold. With failover off and StartAutomatically true
            // they are true and false. With failover off and StartAutomatically false they are
            // false and true. With failover on both are false, and StartAutomatically is instead
            // passed to the failover step below. The literal true becomes TRUE, and
            // UseWindowsAuthentication likewise becomes TRUE or FALSE.
            var dict = new ManagerServiceTemplateValues<string, string, string, string, string,
                    string, string, string, string, string,
                    string, string, bool, string, string,
                    string, string, string, bool, bool,
                    string, string, string>(
                            installerFolder,
                            protectedSecurityPassphrase,
                            websiteName,
                            httpsPort,
                            certificate,
                            serviceUserName,
                            protectedServiceUserPassword,
                            hostName,
                            ssoUrl,
                            parameters.RaldaVikWebAddress,
                            parameters.SqlServer,
                            parameters.DatabaseName.Trim(), // If there are spaces this may break things
                            parameters.UseEncryption,
                            parameters.InstallationPath,
                            true.ToString().ToUpperInvariant(),
                            parameters.UseWindowsAuthentication.ToString().ToUpperInvariant(),
                            parameters.SqlUser,
                            DataProtectionWrapper.Protect(parameters.SqlUserPassword),
                            !parameters.ManagerServiceFailoverModeEnabled && parameters.ManagerServiceStartAutomatically,
                            !parameters.ManagerServiceFailoverModeEnabled && !parameters.ManagerServiceStartAutomatically,
                            installLogsFolder,
                            "vCAC-Config.log",
                            InstallationHelper.GetConfigToolDestinationPath(parameters.InstallationPath)).Dictionary();

            CommandLineInstallerBaseClass command = new CommandLineInstallerBaseClass(
                simulateInstall: false,
                name: "vCAC-Server-Custom-ManagerService-ConfigTool",
                templateFileName: "vCAC-Server-Custom-ManagerService-ConfigTool.Template.txt",
                commentFileName: "vCAC-Server-Custom-ManagerService-ConfigTool.Comment.txt");

            command.Add(dict);

            command.PopupErrorMessage = CommonStrings.ErrorInstallingVcacServerConfigToolCommandLineInstaller;
            command.SetEventHandler(notifyUserEvent, notifyDebuggerEvent, notifyInstallationFailedEvent);
            // The repoutil count handler is passed to SetLogFileToMonitor, so the caller is told
            // about repoutil calls while the config tool runs.
            command.SetLogFileToMonitor(notifyRepoutilCountEvent);

            // The config tool result replaces the server installer's true. This command runs
            // through Config with an XML name and the executing assembly, not through
            // ProcessTemplateAndInstall.
            result = command.Config("ConfigToolProperties.vCAC-Server-ManagerService-ConfigTool.xml", Assembly.GetExecutingAssembly());

            // The failover step runs whether or not Config succeeded, and the value returned is
            // still the Config result.
            if (parameters.ManagerServiceFailoverModeEnabled)
            {
                StringBuilder autoStartupFollowUpInstructions = new StringBuilder();
                // The helper fills this builder with follow-up instructions, which are then sent
                // to the user as one message.
                CommonUtilityHelper.EnableManagerServiceFailoverMode(parameters.ManagerServiceStartAutomatically, false, autoStartupFollowUpInstructions);
                if (notifyUserEvent != null)
                {
                    notifyUserEvent.Invoke(autoStartupFollowUpInstructions.ToString());
                }
            }

            return result;
        }
    }
}
