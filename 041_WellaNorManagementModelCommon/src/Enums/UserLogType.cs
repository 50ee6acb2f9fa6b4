namespace WellaNor.ManagementModel.Common.Enums
{
    /// <summary>
    /// Specifies the type of record that is being logged
    /// </summary>
    /// <remarks>
    /// DO NOT CHANGE THIS ENUM. This enum copied from the database. It has to be the same.
    /// </remarks>
    public enum UserLogType : byte
    {
        /// <summary>
        /// Informational log type
        /// </summary>
        Info = 0,

        /// <summary>
        /// Warning log type
        /// </summary>
        Warning = 1,

        /// <summary>
        /// Error log type
        /// </summary>
        Error = 2,

        /// <summary>
        /// Used to obtain all log type
        /// </summary>
        All = 3,

        /// <summary>
        /// Used to obtain all errors and warnings
        /// </summary>
        ErrorOrWarning = 4,
    }
}
