namespace WellaNor.Web.SelfService.Models
{
    using WellaNor.Web.Common.Models;
    using WellaNor.ManagementModel;
#pragma warning restore 1591

    /// <summary>
    /// Model for the machine power actions.
    /// </summary>
    public class MachinePowerActionsModel
    {
        /// <summary>
        /// Gets or sets the machine.
        /// </summary>
        public VirtualMachine Machine { get; set; }

        /// <summary>
        /// Gets or sets the machine power on action.
        /// </summary>
        public UserAction PowerOnAction { get; set; }

        /// <summary>
        /// Gets or sets the machine power off action.
        /// </summary>
        public UserAction PowerOffAction { get; set; }

        /// <summary>
        /// Gets a value indicating whether the power actions are visible.
        /// </summary>
        public bool IsVisible
        {
            get
            {
                // Shown when at least one of the two actions exists; the absence of an action
                // means the user cannot perform it.
                return PowerOnAction != null
                       || PowerOffAction != null;
            }
        }
    }
}
