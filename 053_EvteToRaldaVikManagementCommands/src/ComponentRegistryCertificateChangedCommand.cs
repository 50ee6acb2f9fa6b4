/*
 * Restarts the web and manager services, and takes no parameters. It resets IIS when the website
 * component's registry key is present. Then, when the manager service component is present and the
 * service is active, it waits 32 seconds and restarts that service. Both helpers write progress
 * into one StringBuilder that is returned as the execution output. Because both steps share one
 * try block, an exception during the IIS reset skips the manager service step.
 */
using System;
using System.AddIn;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using System.Threading;

using EvteTo.RaldaVik.Management.Commands.AddInViews;
using EvteTo.RaldaVik.Installation.Common;
using EvteTo.RaldaVik.Utilities;
using RestartOption = EvteTo.RaldaVik.Installation.Common.RestartOption;

namespace EvteTo.RaldaVik.Management.Commands.CertificateManagement
{
    [AddIn("component-registry-certificate-changed", Version = "7.6.0.16195")]
    public class ComponentRegistryCertificateChangedCommand : ICommand
    {
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public ICommandResult Execute(IExecutionContext context, IList<ICommandParameter> parameters)
        {
            CommandResult commandResult = new CommandResult();
            StringBuilder output = new StringBuilder();

            try
            {
                // Deployment is checked by a registry key path under the 32-bit view of the
                // software hive; when the key is absent, the IIS reset is skipped.
                if (InstallationHelper.IsComponentDeployed("SOFTWARE\\Wow6432Node\\EvteTo, Inc.\\EvteTo vCloud Automation Center Server\\Website"))
                {
                    InternetInformationServiceHelper.IisReset(RestartOption.Restart,
                                                (message) =>
                                                {
                                                    output.AppendLine(message);
                                                });
                }

                if (InstallationHelper.IsComponentDeployed("SOFTWARE\\Wow6432Node\\EvteTo, Inc.\\EvteTo vCloud Automation Center Server\\ManagerService"))
                {
                    //restart raldavik manager service
                    using (var managerServiceHelper = new ManagerServiceHelper(
                                                        (message) =>
                                                        {
                                                            output.AppendLine(message);
                                                        }))
                    {
                        // When IsActive returns false the service is left as it is, so this
                        // command never starts a stopped service.
                        if (managerServiceHelper.IsActive())
                        {
                            // Blocks the calling thread for a fixed 32 seconds between the IIS
                            // step and the restart, so the command takes at least that long
                            // whenever the service is active.
                            Thread.Sleep(TimeSpan.FromSeconds(32));
                            managerServiceHelper.Restart(RestartOption.Restart);
                        }
                    }
                }
            }
            catch (ValidationException ve)
            {
                foreach (ValidationResult result in ve.ValidationResults)
                {
                    commandResult.AddCommandError((int)result.StatusCode, result.Message,
                                                    result.TechnicalInformation);
                }
            }
            catch (Exception ex)
            {
                // Any failure from IisReset, the helper or the restart becomes a single
                // UnexpectedError, and the messages gathered so far are still returned.
                commandResult.AddCommandError(CommandErrorCode.UnexpectedError, ex);
            }
            commandResult.ExecutionOutput = output.ToString();
            return commandResult;
        }
    }
}
