namespace WellaNor.Repository.CoreModel
{
    /// <summary>
    /// Constants shared between the Repository and the Core
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// The Installation Group Name that Repository and Common Core conventions can use.
        /// </summary>
        public const string InstallationGroupName = "Installation";

        /// <summary>
        /// The Cafe Group Name that Repository and Common Core conventions can use.
        /// </summary>
        public const string CafeGroupName = "Cafe";

        /// <summary>
        /// The Core Group Name that Repository and Common Core conventions can use.
        /// </summary>
        public const string CoreGroupName = "Core";
    }
}
