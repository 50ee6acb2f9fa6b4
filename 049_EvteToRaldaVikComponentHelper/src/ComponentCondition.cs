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
        Completed = 3
    }
}
