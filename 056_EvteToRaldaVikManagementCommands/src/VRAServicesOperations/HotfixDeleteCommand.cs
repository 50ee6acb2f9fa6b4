/*
 * Deletes the file named by the FileName parameter through CommonUtilityHelper.TryDeleteFile.
 * Unlike the backup command, a missing file is thrown as FileNotFoundException and caught, so it
 * is reported as an OperationFailed error on the result.
 */
namespace EvteTo.RaldaVik.Management.Commands.HotfixInstall.VRAServicesOperations
{
    using System;
    using System.AddIn;
    using System.Collections.Generic;
    using System.IO;
    using EvteTo.RaldaVik.Installation.Common;
    using EvteTo.RaldaVik.Management.Commands.AddInViews;
    using EvteTo.RaldaVik.Utilities;

    [AddIn("delete", Version = "0.0.0.0")]
    public class HotfixDeleteCommand : ICommand
    {
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public ICommandResult Execute(IExecutionContext context, IList<ICommandParameter> parameters)
        {
            CommandResult result = new CommandResult();
            string deleteMessage = string.Empty;
            string sourceFileToBack = parameters.GetValue("FileName");
            try
            {
                if (File.Exists(sourceFileToBack))
                {
                    CommonUtilityHelper.TryDeleteFile(sourceFileToBack, out deleteMessage);
                }
                else
                {
                    throw new FileNotFoundException();
                }
            }
            catch (Exception ex)
            {
                result.AddCommandError(CommandErrorCode.OperationFailed, ex);
            }

            return result;
        }
    }
}
