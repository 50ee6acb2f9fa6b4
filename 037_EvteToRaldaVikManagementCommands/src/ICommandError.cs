namespace EvteTo.RaldaVik.Management.Commands.AddInViews
{
    /// <summary>
    /// Prescribes the command error.
    /// </summary>
    public interface ICommandError
    {
        /// <summary>
        /// Gets the command error code.
        /// </summary>
        /// <value>
        /// The error code.
        /// </value>
        string Code { get; }

        /// <summary>
        /// Gets the command error message.
        /// </summary>
        /// <value>
        /// The error message.
        /// </value>
        string Message { get; }

        /// <summary>
        /// Gets the command error technical information.
        /// </summary>
        /// <value>
        /// The technical information.
        /// </value>
        string TechnicalInformation { get; }
    }
}
