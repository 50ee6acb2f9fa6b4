namespace EvteTo.RaldaVik.Management.Commands.CertificateManagement
{
    /// <summary>
    /// Holds the output keys shared by the commands and their callers.
    /// </summary>
    public static class CertificateCommandConstants
    {
        /// <summary>
        /// Key for manager service address output.
        /// </summary>
        public const string ManagerServiceAddressKey = "ManagerServiceAddress";
    }
}
