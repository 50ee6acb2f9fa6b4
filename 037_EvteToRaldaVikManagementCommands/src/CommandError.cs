namespace EvteTo.RaldaVik.Management.Commands.AddInViews
{
    /// <summary>
    /// Prescribes the command error.
    /// </summary>
    public class CommandError : ICommandError
    {
        /// <summary>
        /// Gets or sets the command error code.
        /// </summary>
        /// <value>
        /// The error code.
        /// </value>
        public string Code { get; set; }

        /// <summary>
        /// Gets or sets the command error message.
        /// </summary>
        /// <value>
        /// The error message.
        /// </value>
        public string Message { get; set; }

        /// <summary>
        /// Gets or sets the command error technical information.
        /// </summary>
        /// <value>
        /// The error technical information.
        /// </value>
        public string TechnicalInformation { get; set; }
    }
}
