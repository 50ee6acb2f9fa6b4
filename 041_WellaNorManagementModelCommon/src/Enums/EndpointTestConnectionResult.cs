namespace WellaNor.ManagementModel.Common.Enums
{
    /// <summary>
    /// Represents the possible results of a connection test.
    /// </summary>
    public enum EndpointTestConnectionResult
    {
        /// <summary>
        /// The connection test completed successfully.
        /// </summary>
        SUCCESS = 0,
        /// <summary>
        /// The connection test failed because the certificate is invalid
        /// </summary>
        INVALID_CERTIFICATE,
        /// <summary>
        /// The connection test failed because the specified agent was not found.
        /// </summary>
        AGENT_NOT_FOUND,
        /// <summary>
        /// The connection test failed because the host is unreachable
        /// </summary>
        HOST_NOT_REACHABLE,
        /// <summary>
        /// The connection test failed because the credentials are invalid.
        /// </summary>
        INVALID_CREDENTIALS,
        /// <summary>
        /// The connection test failed for any number of unspecified reasons.
        /// </summary>
        UNKNOWN_FAILURE
    }
}
