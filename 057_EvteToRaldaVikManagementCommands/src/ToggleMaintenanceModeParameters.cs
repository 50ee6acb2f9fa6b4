namespace EvteTo.RaldaVik.Management.Commands.Installation
{
    using Utilities;

    /// <summary>
    /// Defines the parameters for the "toggle-raldavik-maintenance-mode" command
    /// </summary>
    public class ToggleMaintenanceModeParameters : RaldaVikCommandParameters
    {
        /// <summary>
        /// Gets or sets the maintenance mode state (Enabled, Disabled)
        /// </summary>
        public string NewState { get; set; }
        
        /// <summary>
        /// Gets or sets whether to only get the maintenance mode status
        /// </summary>
        public bool GetStatusOnly { get; set; }

        /// <summary>
        /// Applies validation rules.
        /// </summary>
        protected override void ExecuteValidation()
        {
            // When NewState is empty and GetStatusOnly is true, nothing is added and the command
            // runs as a status query.
            if (string.IsNullOrWhiteSpace(this.NewState))
            {
                // The new_state is required only if the caller does not ask for status only
                if (!this.GetStatusOnly)
                {
                    // Adds the required-parameter failure, so a call that gives neither NewState
                    // nor GetStatusOnly fails validation.
                    ValidationOutput.Add(ParameterValidationHelper.VerifyRequiredParameter(this.GetMemberName(x => x.NewState), this.NewState));
                }
            }
            else
            {
                // the new_state parameter is optional, because to just verify the maintenance mode status such a parameter is not needed
                ValidationOutput.Add(ParameterValidationHelper.VerifyEnumValue(typeof(MaintenanceModeState), this.NewState, this.GetMemberName(x => x.NewState)));
            }
        }
    }
}
