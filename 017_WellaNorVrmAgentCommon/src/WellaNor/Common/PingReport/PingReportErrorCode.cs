namespace WellaNor.Common.PingReport
{
    /// <summary>
    /// Why an agent's ping report carries no inventory; null on the report means no error.
    /// </summary>
    public enum PingReportErrorCode
    {
        EndpointNotFound,
        EndpointUntrustedCertificate
    }
}
