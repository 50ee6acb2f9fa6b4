/*
 * Reports the manager service address read from configuration in two ways: as a formatted message,
 * and as a named output under CertificateCommandConstants.ManagerServiceAddressKey so callers can
 * read the value directly. It takes no parameters and sets no execution output, and any failure
 * becomes a single UnexpectedError.
 */
using System;
using System.AddIn;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

using EvteTo.RaldaVik.Management.Commands.AddInViews;
using EvteTo.RaldaVik.Installation.Common;
using EvteTo.RaldaVik.Utilities;

namespace EvteTo.RaldaVik.Management.Commands.CertificateManagement
{
    [AddIn("get-manager-service-address", Version = "7.6.0.16195")]
    public class GetManagerServiceAddressCommand : ICommand
    {
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public ICommandResult Execute(IExecutionContext context, IList<ICommandParameter> parameters)
        {
            CommandResult commandResult = new CommandResult();
            try
            {
                string managerServiceAddress = ManagerServiceHelper.GetManagerServiceAddressFromConfig();
                commandResult.AddCommandMessage(CertificateManagementStrings.ManagerServiceAddressMessage.FormatString(
                                               new object[] { managerServiceAddress }));
                // Added after the message, so an exception while formatting the message leaves
                // this output unset.
                commandResult.AddOutput(CertificateCommandConstants.ManagerServiceAddressKey,
                                              managerServiceAddress);
            }
            catch (Exception ex)
            {
                commandResult.AddCommandError(CommandErrorCode.UnexpectedError, ex);
            }
            return commandResult;
        }
    }
}
