/*
 * Reports the database connection string of the installed WAPI component, or one value from it.
 * With no parameters, the whole string goes into the DBParameterName output; otherwise the
 * DBParameterName parameter selects a key.
 */
namespace EvteTo.RaldaVik.Management.Commands.HotfixInstall.VRAServicesOperations
{
    using System;
    using System.AddIn;
    using System.Collections.Generic;
    using EvteTo.RaldaVik.Management.Commands.AddInViews;
    using EvteTo.RaldaVik.Management.Commands.HotfixInstall.Helper;

    [AddIn("vra-hotfix-db-info", Version = "0.0.0.0")]
    public class HotfixDbInfoCommand : ICommand
    {
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public ICommandResult Execute(IExecutionContext context, IList<ICommandParameter> parameters)
        {
            CommandResult result = new CommandResult();

            string installedComponentConnectionString = HotfixRepositoryCommandsHelper.GetInstalledComponentConnectionString();
            if (parameters.Count == 0)
            {
                result.AddOutput("DBParameterName", installedComponentConnectionString);
            }
            else
            {
                Dictionary<string, string> dbParameters = HotfixRepositoryCommandsHelper.GetDatabaseDataFromConnectionString(installedComponentConnectionString);
                string parameterName = parameters.GetValue("DBParameterName");

                // The key must match the connection string text exactly, e.g. Initial Catalog. An
                // absent key throws KeyNotFoundException, which nothing here catches.
                result.ExecutionOutput = dbParameters[parameterName];
                result.AddOutput("DBParameterName", dbParameters[parameterName]);                
            }
            
            return result;
        }
    }
}
