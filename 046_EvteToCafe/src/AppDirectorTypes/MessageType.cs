namespace EvteTo.Cafe.AppDirectorTypes
{
    /// <summary>
    /// Describes the different capabilities of log messages.
    /// </summary>
    public enum MessageType
    {
        /// <summary>
        /// Lowest severity; the order runs up to Fatal.
        /// </summary>
        Info,
        Warn,
        Error,
        Fatal
    }
}
