namespace EvteTo.RaldaVik.Management.Commands.CertificateManagement
{
    /// <summary>
    ///  Installation status code.
    /// </summary>
    public enum CertificateManagementStatusCode
    {
        /// <summary>
        /// Operation executed successfully.
        /// </summary>
        Success = 0,

        /// <summary>
        /// vraconfig command execution failure.
        /// </summary>
        ErrVraConfigExecutionFailure = 20001,
    }
}
