namespace WellaNor.Common.Constants
{

    // class with constants for CAFE
    public static class CafeConstants
    {
        /// <summary>
        /// Callers locate the solution clients' certificate by this name.
        /// </summary>
        public const string SolutionClientsCertificateName = "sso.usr";
    }

}
