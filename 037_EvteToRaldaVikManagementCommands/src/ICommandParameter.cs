namespace EvteTo.RaldaVik.Management.Commands.AddInViews
{
    /// <summary>
    /// Prescribes the management command parameter.
    /// </summary>
    public interface ICommandParameter
    {
        /// <summary>
        /// Gets the command parameter key.
        /// </summary>
        /// <value>
        /// The command parameter key.
        /// </value>
        string Key { get; }

        /// <summary>
        /// Gets the command parameter value.
        /// </summary>
        /// <value>
        /// The command parameter value.
        /// </value>
        string Value { get; }
    }
}
