/*
 * Runs only the validation step: parameters are parsed into a ValidationParameters object through
 * metadata and checked with Validate, with no installer involved. Nothing is written to the output
 * buffer on this path. The outcome therefore lives entirely in the result's errors, and success is
 * a result with none.
 */
using System;
using System.AddIn;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Text;
using EvteTo.RaldaVik.Installation.Common;
using EvteTo.RaldaVik.Management.Commands.AddInViews;
using EvteTo.RaldaVik.Utilities;

namespace EvteTo.RaldaVik.Management.Commands.Installation
{
    [AddIn("run-validations", Version = "7.6.0.16195")]
    public class RunValidationsCommand : ICommand
    {
        #region ICommand Members

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public ICommandResult Execute(IExecutionContext context, IList<ICommandParameter> parameters)
        {
            var output = new StringBuilder();
            var result = new CommandResult();

            try
            {
                var commandParameters = new ValidationParameters();
                var metadata = MetadataHelper.GetCommandMetadata("run-validations");
                MetadataHelper.ParseInputParameters(metadata, commandParameters, (parameterName) => parameters.GetValue(parameterName));
                // Problems raised here as a ValidationException become one error per contained
                // result in the catch below.
                commandParameters.Validate();
            }
            catch (ValidationException ex)
            {
                foreach (ValidationResult validationResult in ex.ValidationResults)
                {
                    result.AddCommandError((int)validationResult.StatusCode, validationResult.Message, validationResult.TechnicalInformation);
                }
            }
            catch (Exception ex)
            {
                // Any other exception is reported as a single unrecoverable error carrying the
                // exception.
                result.AddCommandError(CommandErrorCode.UnrecoverableCommandException, ex);
            }

            result.ExecutionOutput = output.ToString();
            return result;
        }

        #endregion
    }
}
