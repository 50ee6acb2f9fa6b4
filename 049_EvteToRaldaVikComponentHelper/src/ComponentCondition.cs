namespace EvteTo.RaldaVik.ComponentHelper
{
    /// <summary>
    /// Possible values for the condition of a component
    /// </summary>
    public enum ComponentCondition
    {
        /// <summary>
        /// No condition, i.e. nothing said
        /// </summary>
        None = 0, 

        /// <summary>
        /// Initializing, etc.
        /// </summary>
        Processing = 1, 

        /// <summary>
        /// The processing has failed
        /// </summary>
        Failed = 2, 

        /// <summary>
        /// The processing has completed successfully
        /// </summary>
        Completed = 3,

        /// <summary>
        /// The component is disabled
        /// </summary>
        Disabled = 4,

        /// <summary>
        /// The component is not present on the machine
        /// </summary>
        NotPresent = 5,

        /// <summary>
        /// Same as None: the component is in its normal condition
        /// </summary>
        Normal = None,

        /// <summary>
        /// Same as None: the component is in its normal condition
        /// </summary>
        Ok = None,

        /// <summary>
        /// Same as Processing: the component is being installed
        /// </summary>
        Installing = Processing,

        /// <summary>
        /// Same as Completed: the component has been installed
        /// </summary>
        Installed = Completed
    }
}
