using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.ServiceProcess;
using EvteTo.RaldaVik.Management.Commands.AddInViews;
using EvteTo.RaldaVik.Management.Commands.HotfixInstall.Helper;

namespace EvteTo.RaldaVik.Management.Commands.HotfixInstall.VRAServicesOperations
{
    /// <summary>
    /// This class provides operations to start the services matching a name.
    /// </summary>
    [System.AddIn.AddIn("start-service", Version = "0.0.0.0")]
    public class StartRaldavikServiceCommand : ICommand
    {
        /// <summary>
        ///  Execute method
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

                // Start all windows services with name which starts with serviceName
                // For eg if componentServiceName = EvteTo vCloud Automation Center Proxy Agent
                // it will start EvteTo vCloud Automation Center Proxy Agent_* services
                foreach (ServiceController serviceController in allServices)
                {
                    // An empty name matches every service on the machine.
                    if (serviceController.ServiceName.StartsWith(serviceName, StringComparison.OrdinalIgnoreCase))
                    {
                        // StartService scans all services again per match, so cost grows with
                        // matches times total services.
                        ServiceHelper.StartService(serviceController.ServiceName);
                    }
                }

                // Reports success as soon as start requests are sent, not when services are
                // running.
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
