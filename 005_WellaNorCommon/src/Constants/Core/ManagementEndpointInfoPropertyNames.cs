namespace WellaNor.Common.Constants.Core
{
    /// <remarks> Note: These values are used to map db field names to Json property names,
    /// the json names must match the names in the ServiceCache management Info property
    /// It is the responsibility of the calling assembly to define a mapping to these
    /// property names.
    ///
    ///  Cannot use enums because these use keywords for their string names.
    /// </remarks>
    public static class ManagementEndpointInfoPropertyNames
    {
        /// <summary>
        /// Each value equals its constant name. Changing one breaks the mapping that callers define
        /// from db field names to Json property names.
        /// </summary>
        public const string ProductName = "ProductName";
        public const string Version = "Version";
        public const string LicenseName = "LicenseName";
    }
}
