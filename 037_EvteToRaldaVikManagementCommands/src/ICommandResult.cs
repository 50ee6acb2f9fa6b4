namespace EvteTo.RaldaVik.Management.Commands.AddInViews
{
    using System.Collections.Generic;

    /// <summary>
    /// Prescribes the command result.
    /// </summary>
    public interface ICommandResult
    {
        /// <summary>
        /// Gets a value indicating whether this result is considered successful.
        /// </summary>
        /// <value>
        /// If set to <c>true</c> the result was considered successful.
        /// </value>
        bool IsSuccessful { get; }

        /// <summary>
        /// Gets the message.
        /// </summary>
        /// <value>
        /// The message.
        /// </value>
        string Message { get; }

        /// <summary>
        /// Gets or sets the execution output.
        /// </summary>
        /// <value>
        /// The execution output.
        /// </value>
        string ExecutionOutput { get; set; }

        /// <summary>
        /// Gets the outputs.
        /// </summary>
        /// <value>
        /// The outputs.
        /// </value>
        IList<ICommandParameter> Outputs { get; }

        /// <summary>
        /// Gets the errors.
        /// </summary>
        /// <value>
        /// The errors.
        /// </value>
        IList<ICommandError> Errors { get; }
    }
}
