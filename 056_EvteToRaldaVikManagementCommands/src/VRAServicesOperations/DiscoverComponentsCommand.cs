/*
 * Lists the components installed on this machine, drops null entries and those
 * IsThirdPartyComponent reports as third-party, and returns the rest serialised as JSON in
 * ExecutionOutput. Any exception while reading or serialising is caught and recorded as an
 * OperationFailed error on the result. The command therefore always returns a result rather than
 * throwing, and in that case ExecutionOutput stays unset.
 */
namespace EvteTo.RaldaVik.Management.Commands.HotfixInstall.VRAServicesOperations
{
    using System;
    using System.AddIn;
    using System.Collections.Generic;
    using System.Linq;
    using EvteTo.RaldaVik.ComponentHelper;
    using EvteTo.RaldaVik.Management.Commands.AddInViews;
    using EvteTo.RaldaVik.Management.Commands.HotfixInstall.Helper;

    [AddIn("discover-components", Version = "0.0.0.0")]
    public class DiscoverComponentsCommand : ICommand
    {
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public ICommandResult Execute(IExecutionContext context, IList<ICommandParameter> parameters)
        {
            var result = new CommandResult();
            string response = string.Empty;

            try
            {
                ICollection<ComponentInfo> installedComponents = Utility.GetInstalledComponents();

                ICollection<ComponentInfo> filteredComponents =
                installedComponents.Where(
                    delegate(ComponentInfo cmp)
                    {
                        return cmp != null && cmp.IsThirdPartyComponent() == false;
                    }).ToList();

                response = JsonHelper.JsonObjectToString(filteredComponents);
                result.ExecutionOutput = response;
            }
            catch (Exception ex)
            {
                result.AddCommandError(CommandErrorCode.OperationFailed, ex);
            }

            return result;
        }
    }
}
