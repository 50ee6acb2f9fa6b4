namespace WellaNor.Repository.Core
{
    /// <summary>
    /// Class that exposes APIs to query if a feature is enabled in the system
    /// </summary>
    public static class FeatureSwitch
    {
        /// <summary>
        /// Checks whether a feature is enabled in the system
        /// </summary>
        /// <param name="feature">name of the feature to be checked</param>
        /// <returns>true if the feature is enabled, otherwise false</returns>
        public static bool IsFeatureEnabled(string feature)
        {
            bool isFeatureEnabled;

            // GlobalPropertyHelper values other than "true" or "false" (case-insensitive),
            // including null, count as disabled.
            return bool.TryParse(GlobalPropertyHelper.GetValue(feature), out isFeatureEnabled) ? isFeatureEnabled : false;
        }
    }
}
