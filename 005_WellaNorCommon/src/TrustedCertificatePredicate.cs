using System;
using System.Security.Cryptography.X509Certificates;

namespace WellaNor.Common
{
    /// <summary>
    /// Delegate used to determine where given certificate is trusted or not
    /// </summary>
    /// <param name="certificate">Certificate to check if it is trusted</param>
    public delegate bool TrustedCertificatePredicate(X509Certificate certificate);
}
