/*
 * Wraps the support-bundle routine as an add-in command: it stores that routine's output as a
 * binary output keyed "bundle" and reports failures as command errors instead of throwing.
 */
using System;
using System.Collections.Generic;
using System.AddIn;
using System.Diagnostics.CodeAnalysis;
using EvteTo.RaldaVik.Management.Commands.AddInViews;

#pragma warning disable 1591

namespace EvteTo.RaldaVik.Management.Commands.LogBundling
{
    [AddIn("log-bundle", Version = "7.3.1.13217")]
    public class SupportBundleCommand : ICommand
    {
        /// <summary>
        /// Executes command based on the specified context and parameters.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public ICommandResult Execute(IExecutionContext context, IList<ICommandParameter> parameters)
        {
            var result = new CommandResult();
            try
            {
                // Reading .Result waits here for the bundle call before the output is added.
                result.BinaryOutputs.Add(new CommandParameter()
                {
                    Key = "bundle",
                    Value = CommandUtils.ExecuteSupportBundleCommand().Result
                });
            }
            catch (Exception e)
            {
                // Any exception becomes an UnknownError entry, so the caller still gets a result.
                result.AddCommandError(CommandErrorCode.UnknownError, e);
            }
            // Runs on both the success and the error path.
            result.ExecutionOutput = string.Empty;
            return result;
        }
    }

}
