/*
 * Backs up the file named by the FileName parameter through FileOperationsHelper.CreateFileBackup
 * when that file exists. A missing file is not an error: ExecutionOutput gets the default
 * FileNotFoundException message, and the result carries no error. Exceptions from the backup
 * become an OperationFailed error on the result instead of propagating.
 */
namespace EvteTo.RaldaVik.Management.Commands.HotfixInstall.VRAServicesOperations
{
    using System;
    using System.AddIn;
    using System.Collections.Generic;
    using System.IO;
    using EvteTo.RaldaVik.Installation.Common;
    using EvteTo.RaldaVik.Management.Commands.AddInViews;

    [AddIn("backup", Version = "0.0.0.0")]
    public class HotfixBackupCommand : ICommand
    {
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public ICommandResult Execute(IExecutionContext context, IList<ICommandParameter> parameters)
        {
            CommandResult result = new CommandResult();
            string backupMessage = string.Empty;
            string sourceFileToBack = parameters.GetValue("FileName");
            try
            {
                if (File.Exists(sourceFileToBack))
                {
                    FileOperationsHelper.CreateFileBackup(sourceFileToBack, true, out backupMessage);
                }
                else
                {
                    result.ExecutionOutput = new FileNotFoundException().Message;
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
