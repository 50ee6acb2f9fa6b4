namespace EvteTo.RaldaVik.Management.Commands.AddInViews
{
    /// <summary>
    /// Prescribes the command parameter.
    /// </summary>
    public class CommandParameter : ICommandParameter
    {
        /// <summary>
        /// Gets or sets the command parameter key.
        /// </summary>
        /// <value>
        /// The command parameter key.
        /// </value>
        public string Key { get; set; }

        /// <summary>
        /// Gets or sets the command parameter value.
        /// </summary>
        /// <value>
        /// The command parameter value.
        /// </value>
        public string Value { get; set; }
    }
}
