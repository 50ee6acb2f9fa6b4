/*
 * Runs the "upgrade-management-agent" add-in command. Basic install parameters are filled from the
 * context and the parameter list. When the local registry holds an install root path, that path
 * replaces the installation path. The management agent installer then performs the upgrade.
 * Messages and installer-reported errors go into one output buffer and the returned result, and
 * exceptions become result errors instead of escaping.
 */
using System;
using System.AddIn;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using Microsoft.Win32;
using EvteTo.RaldaVik.Installation.Common;
using EvteTo.RaldaVik.Management.Commands.AddInViews;
using EvteTo.RaldaVik.Utilities;
using RegistryHelper = EvteTo.RaldaVik.Utilities.CommonUtilityHelper;

namespace EvteTo.RaldaVik.Management.Commands.Installation
{
    [AddIn("upgrade-management-agent", Version = "7.6.0.16195")]
    public class UpgradeManagementAgentCommand : ICommand
    {
        #region ICommand Members

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public ICommandResult Execute(IExecutionContext context, IList<ICommandParameter> parameters)
        {
            StringBuilder output = new StringBuilder();
            CommandResult result = new CommandResult();

            try
            {
                InstallParameters pars = new InstallParameters();
                ParameterHelper.SetBasicInstallParameters(context, parameters, pars);

                // This is only applied when the lookup succeeds; otherwise InstallationPath keeps
                // the value it already had.
                string installPath;
                if (RegistryHelper.GetLocalRegistryValue("SOFTWARE\\Wow6432Node\\EvteTo, Inc.\\EvteTo vCloud Automation Center Management Agent",
                    "InstallRootPath", RegistryValueKind.String, out installPath))
                {
                    pars.InstallationPath = installPath;
                }

                // Unlike the install commands, Upgrade takes just two message callbacks and an
                // error callback, all writing to the same buffer.
                ManagementAgentInstaller.Upgrade(
                    pars,
                    (message) => CommonUtilityHelper.LogCommandOutput(message,
                        "upgrade-management-agent", output),
                    (message) => CommonUtilityHelper.LogCommandOutput(message,
                        "upgrade-management-agent", output),
                    (installer) =>
                    {
                        result.AddCommandError(CommandErrorCode.Error, installer.PopupErrorMessage);
                        CommonUtilityHelper.LogCommandOutput(installer.PopupErrorMessage,
                            "upgrade-management-agent", output);
                    });
            }
            catch (ValidationException e)
            {
                // Each validation result adds one error that keeps its status code, message and
                // technical detail.
                foreach (ValidationResult vr in e.ValidationResults)
                {
                    result.AddCommandError((int)vr.StatusCode, vr.Message, vr.TechnicalInformation);
                }
            }
            catch (Exception e)
            {
                result.AddCommandError(CommandErrorCode.Error, e);
            }

            // This is assigned after the catches, so messages logged before a failure are returned
            // too.
            result.ExecutionOutput = output.ToString();
            return result;
        }

        #endregion
    }
}
