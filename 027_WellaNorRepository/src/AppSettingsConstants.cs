namespace WellaNor.Repository
{
    /// <summary>
    /// These are appSettings key names, not values. Renaming one changes which configuration key is
    /// read, so deployed config files must change with it.
    /// </summary>
    public static class AppSettingsConstants
    {
        /// <summary>
        /// Indicates whether Sso Authentication should be enabled in Repository Queries.
        /// </summary>
        /// <remarks>
        /// If Sso Authentication is enabled then it requires App.Config files to be deployed with 
        /// Solutions that use the Repository
        /// </remarks>
        public const string EnableSSOAuthenticationAppSetting = "EnableSSOAuthentication";

        /// <summary>
        /// Repository service to use to get certificates to authenticate Vcac REST requests
        /// </summary>
        public const string ComponentRegistryUrlAppSetting = "ComponentRegistryUrl";

        /// <summary>
        /// Solution Id
        /// </summary>
        public const string SolutionUserIdAppSetting = "SolutionUserId";

        /// <summary>
        /// Certificate Thumbprints to allow
        /// </summary>
        public const string TrustedRemoteCertificateHashesAppSetting = "TrustedRemoteCertificateHashes";
    }
}
