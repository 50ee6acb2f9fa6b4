/*
 * Runs a PowerShell script file named by a subclass and turns what it produces into a
 * CommandResult. Execute first checks that the file exists. It then runs the file in a new shell,
 * passing each command parameter as a named script parameter. Output objects that carry Key and
 * Value properties become Outputs, and every output object is also written as text into
 * ExecutionOutput. Each error-stream record goes through ProcessErrorRecord, which chooses its
 * error code, while any exception thrown along the way becomes a General error.
 */
namespace EvteTo.RaldaVik.Management.Commands.AddInViews
{
    using System;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Management.Automation;
    using System.Text.RegularExpressions;

    /// <summary>
    /// Prescribes the base class for PowerShell commands.
    /// </summary>
    public abstract class PowerShellCommandBase : ICommand
    {
        /// <summary>
        /// The recommended action command error key designating an error with a valid code.
        /// </summary>
        private const string RecommendedActionCommandErrorKey = "CommandError";

        /// <summary>
        /// Gets the PowerShell script file path.
        /// </summary>
        /// <value>
        /// The PowerShell script file path.
        /// </value>
        public abstract string ScriptFilePath { get; }

        /// <summary>
        /// Executes a command using the provided context and parameters.
        /// </summary>
        /// <param name="context">The PowerShell execution context.</param>
        /// <param name="parameters">The PowerShell execution parameters.</param>
        /// <returns>
        /// Returns the result of the execution.
        /// </returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public ICommandResult Execute(IExecutionContext context, System.Collections.Generic.IList<ICommandParameter> parameters)
        {
            var result = new CommandResult();

            try
            {
                // A missing file returns at once with code 2, so the shell is never created and
                // ExecutionPipelineClosed is not called.
                if (!File.Exists(this.ScriptFilePath))
                {
                    result.AddCommandError(CommandErrorCode.PowerShellScriptFileNotAccessible, AddInViewsResources.PowerShellScriptFileNotAccessibleMessage, string.Format(CultureInfo.InvariantCulture, AddInViewsResources.PowerShellScriptFileNotAccessibleTechnicalInformation, this.ScriptFilePath));
                    return result;
                }

                using (var shell = PowerShell.Create())
                {
                    // The process-scope AllSigned policy is added ahead of the script, so an
                    // unsigned script is refused rather than run.
                    shell.AddScript("Set-ExecutionPolicy -Scope Process -ExecutionPolicy AllSigned -Force");
                    shell.AddCommand(this.ScriptFilePath);
                    foreach (var parameter in parameters)
                    {
                        // Keys and values are passed as strings, in list order; a duplicate key is
                        // added twice.
                        shell.AddParameter(parameter.Key, parameter.Value);
                    }

                    var invocationResultCollection = shell.Invoke();

                    // Only non-null objects are read; each adds "Name: Value" lines for its
                    // properties and then a blank line to ExecutionOutput.
                    foreach (var dictionaryObject in invocationResultCollection)
                    {
                        if (dictionaryObject != null)
                        {
                            // An object counts as an output only when it has both a property named
                            // exactly Key and one named Value.
                            if (dictionaryObject.Properties.Any(p => p.Name.Equals("Key")))
                            {
                                if (dictionaryObject.Properties.Any(p => p.Name.Equals("Value")))
                                {
                                    result.AddOutput(dictionaryObject.Properties["Key"].Value.ToString(), dictionaryObject.Properties["Value"].Value.ToString());
                                }
                            }

                            foreach (var dictionaryProperty in dictionaryObject.Properties)
                            {
                                if (dictionaryProperty != null)
                                {
                                    result.ExecutionOutput += dictionaryProperty.Name + ": " + dictionaryProperty.Value + Environment.NewLine;
                                }
                            }

                            result.ExecutionOutput += Environment.NewLine;
                        }
                    }

                    // Non-terminating errors land in this stream rather than being thrown, so they
                    // are read here after Invoke returns.
                    if (shell.Streams.Error.Count > 0)
                    {
                        foreach (var errorRecord in shell.Streams.Error)
                        {
                            ProcessErrorRecord(result, errorRecord);
                        }
                    }
                }

                // Runs after the shell has been disposed, and only when nothing above threw.
                this.ExecutionPipelineClosed();
            }
            catch (Exception shellExecutionException)
            {
                // Terminating script errors and failures such as a missing parameter reach this
                // handler and are all recorded as General.
                result.AddCommandError(CommandErrorCode.General, shellExecutionException);
            }

            return result;
        }

        /// <summary>
        /// Processes the provided error record and populates the result object accordingly.
        /// </summary>
        /// <param name="result">The command result.</param>
        /// <param name="error">The error record.</param>
        private static void ProcessErrorRecord(CommandResult result, ErrorRecord error)
        {
            // A record with no exception is skipped, so it leaves IsSuccessful unchanged.
            if (error.Exception != null)
            {
                // A script marks its own error code by setting RecommendedAction to
                // "CommandError", compared without regard to case.
                if (error.ErrorDetails != null && string.Equals(error.ErrorDetails.RecommendedAction, RecommendedActionCommandErrorKey, StringComparison.OrdinalIgnoreCase))
                {
                    // The first run of digits becomes the code, so an id of "Fail42,Script" yields
                    // "42"; an id with no digits falls back to General.
                    var matchedErrorCode = Regex.Match(error.FullyQualifiedErrorId, "\\d+");
                    if (matchedErrorCode.Success)
                    {
                        result.AddCommandError(matchedErrorCode.Value, error.Exception);
                    }
                    else
                    {
                        result.AddCommandError(CommandErrorCode.General, error.Exception);
                    }
                }
                else if (error.Exception is PSSecurityException)
                {
                    // Security exceptions, which include a script refused by the execution policy,
                    // are reported with code 3.
                    result.AddCommandError(CommandErrorCode.PowerShellSecurityException, error.Exception);
                }
                else
                {
                    result.AddCommandError(CommandErrorCode.General, error.Exception);
                }
            }
        }

        /// <summary>
        /// Called after the command finished its execution and closed its execution pipeline.
        /// </summary>
        protected abstract void ExecutionPipelineClosed();
    }
}
