using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.ServiceProcess;
using EvteTo.RaldaVik.Management.Commands.AddInViews;
using EvteTo.RaldaVik.Management.Commands.HotfixInstall.Helper;

namespace EvteTo.RaldaVik.Management.Commands.HotfixInstall.VRAServicesOperations
{
    /// <summary>
    /// This class provides operations to stop the services matching a name.
    /// </summary>
    [System.AddIn.AddIn("stop-service", Version = "0.0.0.0")]
    public class StopRaldavikServiceCommand : ICommand
    {
        /// <summary>
        /// Execute method
        /// </summary>
        /// <param name="context"></param>
        /// <param name="parameters"></param>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public ICommandResult Execute(IExecutionContext context, IList<ICommandParameter> parameters)
        {
            CommandResult result = new CommandResult();
            // A missing parameter makes StartsWith throw, which is reported as a general error.
            string serviceName = parameters.GetValue("componentServiceName");
            try
            {
                ServiceController[] allServices = ServiceHelper.ListAllServices();

                // Stop all windows services with name which starts with serviceName
                // For eg if serviceName=EvteToAgent it will stop all services that start 
                // with this name.
                foreach (ServiceController serviceController in allServices)
                {
                    // Prefix match is case-insensitive, while StopService then matches the exact
                    // name it is given.
                    if (serviceController.ServiceName.StartsWith(serviceName, StringComparison.OrdinalIgnoreCase))
                    {
                        ServiceHelper.StopService(serviceController.ServiceName);
                    }
                }

                // Stops are only requested, so success does not mean the services have stopped.
                result.ExecutionOutput = "Success";
            }
            catch (Exception ex)
            {
                result.AddCommandError(CommandErrorCode.GeneralError, ex);
            }

            return result;
        }
    }
}
