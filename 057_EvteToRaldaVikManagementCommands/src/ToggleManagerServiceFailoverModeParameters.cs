namespace EvteTo.RaldaVik.Management.Commands.Installation
{
    using Utilities;

    /// <summary>
    /// Defines the parameters for the "toggle-manager-service-failover-mode" command
    /// </summary>
    public class ToggleManagerServiceFailoverModeParameters : RaldaVikCommandParameters
    {
        /// <summary>
        /// Gets or sets the manager service failover mode state (Enabled, Disabled)
        /// </summary>
        public string NewState { get; set; }

        /// <summary>
        /// Gets or sets whether the current (local) node is the active node, or not
        /// </summary>
        public bool NodeIsActive { get; set; }

        /// <summary>
        /// Gets or sets whether to force enable failover mode when the active node is up and running
        /// </summary>
        public bool Force { get; set; }

        /// <summary>
        /// Applies validation rules.
        /// </summary>
        protected override void ExecuteValidation()
        {
            // NewState is always required because this command has no read-only mode.
            ValidationOutput.Add(ParameterValidationHelper.VerifyRequiredParameter(this.GetMemberName(x => x.NewState), this.NewState, false));
            // Runs even when the required check fails, so a missing value can yield two errors.
            ValidationOutput.Add(ParameterValidationHelper.VerifyEnumValue(typeof(ManagerServiceFailoverModeState), this.NewState, this.GetMemberName(x => x.NewState)));
        }
    }
}
