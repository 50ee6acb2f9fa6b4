namespace EvteTo.SSOAuthentication
{
    /// <summary>
    /// Defaults and claim names of the SSO authentication module.
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Largest number of nonces remembered when appSetting NonceCacheSize is not set.
        /// </summary>
        public const int NonceCacheSizeDefault = 100000;

        /// <summary>
        /// How far (ms) a nonce time may lie from the server time when appSetting NonceTolerance is not set.
        /// </summary>
        public const long NonceToleranceMillisDefault = 5 * 60 * 1000;

        /// <summary>
        /// Claim holding the tenant, added by the SSO2 module from the token issuer.
        /// </summary>
        public const string TenantClaimType = "CSP Tenant";
    }
}
