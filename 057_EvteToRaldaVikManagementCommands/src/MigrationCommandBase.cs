/*
 * Shared Execute for migration commands: each subclass supplies a command name, used to look up
 * parameter metadata, and the migration sequence to run. Execute fills MigrationParameters from
 * the raw parameters through that metadata, copies context values in, runs the sequence and
 * collects its messages into one output text. Failures become command errors instead of
 * exceptions.
 */
namespace EvteTo.RaldaVik.Management.Commands.Installation
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Text;
    using AddInViews;
    using EvteTo.RaldaVik.Installation.Common;
    using EvteTo.RaldaVik.Utilities;

    public abstract class MigrationCommandBase : ICommand
    {
        private readonly string commandName;
        private readonly MigrationSequence sequence;

        protected MigrationCommandBase(string commandName, MigrationSequence sequence)
        {
            this.commandName = commandName;
            this.sequence = sequence;
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "API defines exceptions that can be thrown")]
        public ICommandResult Execute(IExecutionContext context, IList<ICommandParameter> parameters)
        {
            CommandResult result = new CommandResult();
            StringBuilder output = new StringBuilder();
            try
            {
                MigrationParameters inputParameters = new MigrationParameters();
                CommandMetadata metadata = MetadataHelper.GetCommandMetadata(this.commandName);
                // The metadata decides which parameter names are read; each one is fetched on
                // demand through the lambda over the raw list.
                MetadataHelper.ParseInputParameters(metadata, inputParameters, (string parameterName) => parameters.GetValue(parameterName));
                ParameterHelper.SetContextParameters(context, inputParameters);
                // Both callbacks append to the same builder, so the sequence's two message streams
                // are merged in call order.
                Migration.InvokeSequence(
                    this.sequence,
                    inputParameters,
                    (string message) => output.AppendLine(message),
                    (string message) => output.AppendLine(message));
            }
            catch (ValidationException ex)
            {
                foreach (ValidationResult validationResult in ex.ValidationResults)
                {
                    result.AddCommandError((int)validationResult.StatusCode, validationResult.Message, validationResult.TechnicalInformation);
                }
            }
            catch (AggregateException ex)
            {
                // Each inner exception becomes its own error, so several failures are reported
                // separately rather than as one wrapped error.
                foreach (Exception innerEx in ex.InnerExceptions)
                {
                    result.AddCommandError(CommandErrorCode.UnhandledException, innerEx);
                }
            }
            catch (Exception ex)
            {
                result.AddCommandError(CommandErrorCode.UnhandledException, ex);
            }

            // Set after the catches, so messages written before a failure are still returned
            // alongside the errors.
            result.ExecutionOutput = output.ToString();

            return result;
        }
    }
}
