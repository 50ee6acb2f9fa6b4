namespace EvteTo.RaldaVik.Installation.Common
{
    using System;
    using System.Linq;
    using System.Security.Cryptography.X509Certificates;

    /// <summary>
    /// Checks on certificates offered for the server components.
    /// </summary>
    public static class CertificateExtensions
    {
        /// <summary>
        /// OIDs of the SHA-512 signature algorithms (sha512RSA, sha512ECDSA), which the components
        /// do not support.
        /// </summary>
        private static readonly string[] UnsupportedSignatureAlgorithms = { "1.2.840.113549.1.1.13", "1.2.840.10045.4.3.4" };

        public static bool IsCertificateSignatureAlgorithmSupported(this X509Certificate2 certificate)
        {
            if (certificate == null)
            {
                throw new ArgumentNullException("certificate");
            }

            return !UnsupportedSignatureAlgorithms.Contains(certificate.SignatureAlgorithm.Value);
        }
    }
}
