/*
 * Moves the Source file to Destination through FileOperationsHelper.MoveFile, passing true as its
 * third argument, and reports the boolean outcome as fixed success or failure text in
 * ExecutionOutput. A false return leaves the result without errors, and only an exception thrown
 * by the move is recorded as an OperationFailed error. Callers therefore tell failure apart by the
 * text.
 */
namespace EvteTo.RaldaVik.Management.Commands.HotfixInstall.VRAServicesOperations
{
    using System;
    using System.AddIn;
    using System.Collections.Generic;
    using EvteTo.RaldaVik.Installation.Common;
    using EvteTo.RaldaVik.Management.Commands.AddInViews;

    [AddIn("move", Version = "0.0.0.0")]
    public class HotfixMoveCommand : ICommand
    {
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public ICommandResult Execute(IExecutionContext context, IList<ICommandParameter> parameters)
        {
            CommandResult result = new CommandResult();
            string moveMessage = string.Empty;
            string sourceFileToMove = parameters.GetValue("Source");
            string destinationFile = parameters.GetValue("Destination");
            try
            {
                bool returnValue = FileOperationsHelper.MoveFile(sourceFileToMove, destinationFile, true, out moveMessage);
                if (returnValue)
                {
                    result.ExecutionOutput = "Move command has successfully completed";    
                }
                else
                {
                    result.ExecutionOutput = "Move command was unsuccessfull";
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
