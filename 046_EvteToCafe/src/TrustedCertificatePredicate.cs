using System.Security.Cryptography.X509Certificates;

namespace EvteTo.Cafe
{
    /// <summary>
    /// Utility function used to determine if a certificate is explicitly trusted by the caller or not.
    /// </summary>
    /// <param name="certificate">The certificate that is being validated</param>
    /// <returns>If true, the client will trust the cert. If false, the client will reject the SSL connection</returns>
    public delegate bool TrustedCertificatePredicate(X509Certificate certificate);
}
