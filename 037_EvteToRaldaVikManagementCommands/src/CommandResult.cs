namespace EvteTo.RaldaVik.Management.Commands.AddInViews
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;

    /// <summary>
    /// Prescribes the command result.
    /// </summary>
    public class CommandResult : ICommandResult
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CommandResult"/> class.
        /// </summary>
        public CommandResult()
        {
            // Both lists start empty, so a new result counts as successful until an error is
            // added.
            Outputs = new List<ICommandParameter>();
            Errors = new List<ICommandError>();
        }

        /// <summary>
        /// Gets a value indicating whether this result is considered successful.
        /// </summary>
        /// <value>
        /// If set to <c>true</c> the result was considered successful.
        /// </value>
        public bool IsSuccessful
        {
            get
            {
                // Success depends only on errors; messages and outputs never affect it.
                return Errors.Count == 0;
            }
        }

        /// <summary>
        /// Gets the message.
        /// </summary>
        /// <value>
        /// The message.
        /// </value>
        public string Message { get; private set; }

        /// <summary>
        /// Gets or sets the execution output.
        /// </summary>
        /// <value>
        /// The execution output.
        /// </value>
        public string ExecutionOutput { get; set; }

        /// <summary>
        /// Gets the outputs.
        /// </summary>
        /// <value>
        /// The outputs.
        /// </value>
        public IList<ICommandParameter> Outputs { get; private set; }

        /// <summary>
        /// Gets the errors.
        /// </summary>
        /// <value>
        /// The errors.
        /// </value>
        public IList<ICommandError> Errors { get; private set; }

        /// <summary>
        /// Gets the binary outputs. The result contract carries outputs only, so these are the
        /// same list as <see cref="Outputs"/>.
        /// </summary>
        public IList<ICommandParameter> BinaryOutputs
        {
            get { return this.Outputs; }
        }

        /// <summary>
        /// Adds a command output.
        /// </summary>
        /// <param name="key">The key.</param>
        /// <param name="value">The value.</param>
        public void AddOutput(string key, string value)
        {
            // Duplicate keys are kept, and GetValue on Outputs returns the first of them.
            this.Outputs.Add(new CommandParameter { Key = key, Value = value });
        }

        /// <summary>
        /// Adds a command error.
        /// </summary>
        /// <param name="code">The error code.</param>
        /// <param name="message">The error message.</param>
        /// <param name="technicalInformation">The error technical information.</param>
        public void AddCommandError(string code, string message, string technicalInformation)
        {
            this.Errors.Add(new CommandError { Code = code, Message = message, TechnicalInformation = technicalInformation });
        }

        /// <summary>
        /// Adds a command error.
        /// </summary>
        /// <param name="code">The error code.</param>
        /// <param name="exception">The error exception.</param>
        public void AddCommandError(string code, Exception exception)
        {
            // Message keeps the short text, while ToString adds the exception type, inner
            // exceptions and stack trace.
            this.AddCommandError(code, exception.Message, exception.ToString());
        }

        /// <summary>
        /// Adds the command error.
        /// </summary>
        /// <param name="code">The error code.</param>
        /// <param name="message">The error message.</param>
        public void AddCommandError(CommandErrorCode code, string message)
        {
            // Enum codes are stored as invariant decimal text, so PowerShellSecurityException
            // becomes "3". The technical information is empty here.
            this.AddCommandError(((int)code).ToString(CultureInfo.InvariantCulture), message, string.Empty);
        }

        /// <summary>
        /// Adds a command error.
        /// </summary>
        /// <param name="code">The error code.</param>
        /// <param name="message">The error message.</param>
        /// <param name="technicalInformation">The error technical information.</param>
        public void AddCommandError(CommandErrorCode code, string message, string technicalInformation)
        {
            this.AddCommandError(((int)code).ToString(CultureInfo.InvariantCulture), message, technicalInformation);
        }

        /// <summary>
        /// Adds a command error.
        /// </summary>
        /// <param name="code">The error code.</param>
        /// <param name="exception">The error exception.</param>
        public void AddCommandError(CommandErrorCode code, Exception exception)
        {
            this.AddCommandError(code, exception.Message, exception.ToString());
        }

        /// <summary>
        /// Adds a command error.
        /// </summary>
        /// <param name="code">The error code.</param>
        /// <param name="message">The error message.</param>
        /// <param name="technicalInformation">The error technical information.</param>
        public void AddCommandError(int code, string message, string technicalInformation)
        {
            // Invariant culture keeps the code text independent of the thread culture.
            this.AddCommandError(code.ToString(CultureInfo.InvariantCulture), message, technicalInformation);
        }

        /// <summary>
        /// Adds a command message.
        /// </summary>
        /// <param name="message">The message.</param>
        public void AddCommandMessage(string message)
        {
            // While Message is null or blank, the new text is appended without a separator, so a
            // whitespace-only prefix stays in front. After that each message goes on a new line,
            // so "a" then "b" gives "a", NewLine, "b".
            this.Message += string.IsNullOrWhiteSpace(this.Message) ? message : Environment.NewLine + message;
        }
    }
}
