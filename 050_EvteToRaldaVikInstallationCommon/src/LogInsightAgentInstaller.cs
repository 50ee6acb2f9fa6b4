/*
 * Installs the Log Insight agent from the command line. Parameters are validated first, and
 * validation mode stops right after that check. Otherwise the MSI is downloaded, a dictionary of
 * installer folder, log location, server settings and optional service account is built, and the
 * values are applied to a template that the command-line installer runs. Messages and failures go
 * to the three supplied handlers.
 */
using System.Collections.Generic;
using EvteTo.RaldaVik.Utilities;

namespace EvteTo.RaldaVik.Installation.Common
{
    public static class LogInsightAgentInstaller
    {
        public static void Install(LogInsightAgentInstallParameters parameters, NotifyUserEventHandler notifyUserEvent, NotifyDebuggerEventHandler notifyDebuggerEvent, NotifyInstallationFailedEventHandler notifyInstallationFailedEvent)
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
            InstallationHelper.DownloadInstaller(parameters, "EvteTo-Log-Insight-Agent.msi", notifyUserEvent, notifyDebuggerEvent);

            // The resolved log folder and the log name below tell the installer where to write
            // "Log-Insight-Agent-Setup.log".
            string installLogsPath = Embed.GetInstallLogsFullPath(parameters.InstallLogsFolder, notifyDebuggerEvent);

            // A blank server port is passed as an empty string instead of null or whitespace.
            var parameterList = new Dictionary<string, object>()
            {
                { CommandConstants.InstallerConfigMasterFolder, parameters.InstallerFolder },
                { CommandConstants.InstallerConfigLogFolder, installLogsPath },
                { CommandConstants.InstallerConfigLogName, "Log-Insight-Agent-Setup.log" },
                { CommandConstants.InstallerConfigServerHost, parameters.ServerHost },
                { CommandConstants.InstallerConfigServerProtocol, parameters.ServerProtocol },
                { CommandConstants.InstallerConfigServerPort, string.IsNullOrWhiteSpace(parameters.ServerPort) ? string.Empty : parameters.ServerPort }
            };

            // The LocalSystem template is the default; a non-blank service user switches to the
            // template that also receives the user name and password.
            string template = "LogInsight-Agent-Setup.LocalSystem.Template.txt";
            if (!string.IsNullOrWhiteSpace(parameters.ServiceUserName))
            {
                parameterList.Add("SERVICE_USER_NAME", parameters.ServiceUserName);
                parameterList.Add("SERVICE_USER_PASSWORD", parameters.ServicePassword);
                template = "LogInsight-Agent-Setup.Template.txt";
            }

            var installer = new CommandLineInstallerBaseClass(false, "LogInsight-Agent-Setup", template, "LogInsight-Agent-Setup.Comment.txt");

            // Values must be added before ProcessTemplateAndInstall fills the template with them.
            installer.Add(parameterList);

            installer.PopupErrorMessage = CommonStrings.ErrorInstallingLogInsightAgentSetupCommandLineInstaller.FormatString("Log-Insight-Agent-Setup.log");
            installer.SetEventHandler(notifyUserEvent, notifyDebuggerEvent, notifyInstallationFailedEvent);
            installer.ProcessTemplateAndInstall();
        }
    }
}
