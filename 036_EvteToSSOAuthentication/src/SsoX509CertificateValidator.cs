/*
 * Accepts a certificate only when both its thumbprint and subject equal the stored issuer values,
 * and otherwise throws SecurityTokenValidationException. SigningCertificate is not used by
 * Validate; it carries the key against which the SAML module checks the token's XML signature.
 */
using System.CodeDom.Compiler;
using System.IdentityModel.Selectors;
using System.IdentityModel.Tokens;
using System;
using System.Security.Cryptography.X509Certificates;

namespace EvteTo.SSOAuthentication
{
    /// <summary>
    /// Implements a certificate validate that tests for a subject and thumbprint.
    /// </summary>
    public class SsoX509CertificateValidator : X509CertificateValidator
    {
        /// <summary>
        /// Gets and sets the certificate thumbprint.
        /// </summary>
        public string IssuerThumbprint
        {
            get;
            set;
        }

        /// <summary>
        /// Gets and sets the certificate subject.
        /// </summary>
        public string IssuerSubject
        {
            get;
            set;
        }

        /// <summary>
        /// Gets and sets the signing certificate.
        /// </summary>
        public X509Certificate2 SigningCertificate
        {
            get;
            set;
        }

        /// <summary>
        /// Validates whether a certificate is issued by a trusted issuer, by comparing the certificate subject and/or thumbprint.
        /// </summary>
        /// <param name="certificate">Certificate to be validated.</param>
        public override void Validate(X509Certificate2 certificate)
        {
            if (certificate == null)
            {
                throw new ArgumentNullException("certificate");
            }
            // Comparison is ordinal and case-sensitive and both values must match; the stored
            // issuer values are read from X509Certificate2 in the same way as these, so their
            // formats agree.
            if (IssuerThumbprint != certificate.Thumbprint || IssuerSubject != certificate.Subject)
            {
                throw new SecurityTokenValidationException("Certificate was not issued by a trusted issuer");
            }
        }
    }
}
