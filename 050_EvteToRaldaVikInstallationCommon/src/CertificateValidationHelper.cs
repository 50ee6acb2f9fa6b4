namespace EvteTo.RaldaVik.Installation.Common
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Diagnostics.CodeAnalysis;
    using System.Net.Security;
    using System.Security.Cryptography.X509Certificates;
    using System.Text;
    using EvteTo.RaldaVik.Utilities;
    using System.Security.Cryptography;

    /// <summary>
    /// Contains helper methods for certificate validation
    /// </summary>
    public class CertificateValidationHelper
    {
        /// <summary>
        /// String that contains the thumbprint of the certificate.
        /// </summary>
        private string trustedThumbprint;

        /// <summary>
        /// Initializes a new instance of the <see cref="CertificateValidationHelper" /> class.
        /// </summary>
        /// <param name="thumbprint">Thumbprint of the certificate</param>
        public CertificateValidationHelper(string thumbprint)
        {
            // remove the separators of the thumbprint
            this.trustedThumbprint = thumbprint.RemoveSubstrings(":");
        }

        /// <summary>
        /// Verifies the validity period of the certificate
        /// </summary>
        /// <param name="certificate">Certificate</param>
        /// <returns>Always Success for a null certificate</returns>
        public static ValidationResult VerifyCertificateValidityPeriod(X509Certificate2 certificate)
        {
            // A null certificate is treated as nothing to check and passes.
            if (certificate != null)
            {
                // check the validity period from certificate
                if (certificate.NotAfter < certificate.NotBefore)
                {
                    // A certificate whose end date is before its start date is rejected first,
                    // before any comparison against the current time.
                    return new ValidationResult(ValidationStatusCode.CertificatePeriodInvalid, CommonStrings.CertificatePeriodInvalidMessage);
                }
                else if (certificate.NotBefore > DateTime.Now)
                {
                    return new ValidationResult(ValidationStatusCode.CertificateNotYetValid, CommonStrings.CertificateNotYetValidMessage);
                }
                else if (certificate.NotAfter < DateTime.Now)
                {
                    return new ValidationResult(ValidationStatusCode.CertificateExpired, CommonStrings.CertificateExpiredMessage);
                }
            }

            return ValidationResult.Success;
        }

        /// <summary>
        /// Verifies the validity of the certificate chain
        /// </summary>
        /// <param name="certificate">Certificate</param>
        /// <param name="certificatesInChain">List of certificates in the chain</param>
        /// <returns>Always Success for a null certificate or certificate chain</returns>
        public static ValidationResult VerifyCertificateChain(X509Certificate2 certificate, IList<Org.BouncyCastle.X509.X509Certificate> certificatesInChain)
        {
            // The chain is constructed before the null check on the certificate. A null list is
            // therefore handled by ConstructChain itself.
            var chain = certificatesInChain.ConstructChain();
            if (certificate != null && chain != null)
            {
                // Unknown root authorities and unknown revocation status are tolerated. Other
                // chain errors, such as an expired link or a bad signature, still fail the build.
                chain.ChainPolicy.VerificationFlags = X509VerificationFlags.AllowUnknownCertificateAuthority |
                                                      X509VerificationFlags.IgnoreEndRevocationUnknown |
                                                      X509VerificationFlags.IgnoreCtlSignerRevocationUnknown |
                                                      X509VerificationFlags.IgnoreCertificateAuthorityRevocationUnknown |
                                                      X509VerificationFlags.IgnoreRootRevocationUnknown;
                try
                {
                    if (!chain.Build(certificate))
                    {
                        // The failure message embeds the chain build errors so the user sees why
                        // the build failed.
                        return new ValidationResult(ValidationStatusCode.CertificateChainErrors, CommonStrings.CertificateChainErrorsMessage.FormatString(chain.BuildChainErrorsMessage()));
                    }
                }
                catch (ArgumentException argEx)
                {
                    return new ValidationResult(ValidationStatusCode.CertificateIsInvalid, CommonStrings.CertificateIsInvalidMessage, argEx.ToString());
                }
                catch (CryptographicException cryptoEx)
                {
                    return new ValidationResult(ValidationStatusCode.CertificateIsUnreadable, CommonStrings.CertificateIsUnreadableMessage, cryptoEx.ToString());
                }
            }

            return ValidationResult.Success;
        }

        /// <summary>
        /// Verifies the validity of the private key
        /// </summary>
        /// <param name="certificate">Certificate</param>
        /// <param name="privateKeyInput">String that represents the PEM encoding of the key</param>
        /// <param name="password">Password if the key is encrypted</param>
        /// <returns>Always Success for a null certificate or private key</returns>
        public static ValidationResult VerifyCertificateKeyIsValid(X509Certificate2 certificate, string privateKeyInput, string password)
        {
            if (certificate != null && !string.IsNullOrEmpty(privateKeyInput))
            {
                try
                {
                    RSACryptoServiceProvider privateKey = privateKeyInput.DecodePemPrivateKey(password);

                    // The private key must be the one of the certificate's public key.
                    using (RSA publicKey = certificate.GetRSAPublicKey())
                    {
                        if (publicKey == null || !publicKey.ExportParameters(false).Modulus.SequenceEqual(privateKey.ExportParameters(false).Modulus))
                        {
                            return new ValidationResult(ValidationStatusCode.CertificateKeysMismatch, CommonStrings.CertificateKeysMismatchMessage);
                        }
                    }
                }
                catch (CryptographicException cryptoEx)
                {
                    return new ValidationResult(ValidationStatusCode.CertificatePrivateKeyInvalid, CommonStrings.CertificatePrivateKeyInvalidMessage.FormatString(CommonStrings.PrivateKeyAlgorithmNotSupportedOrUnreadableMessage), cryptoEx.ToString());
                }
                catch (NotSupportedException notSupportedEx)
                {
                    return new ValidationResult(ValidationStatusCode.CertificatePrivateKeyInvalid, CommonStrings.CertificatePrivateKeyInvalidMessage.FormatString(CommonStrings.PrivateKeyAlgorithmNotSupportedMessage), notSupportedEx.ToString());
                }
                catch (InvalidOperationException ex)
                {
                    return new ValidationResult(ValidationStatusCode.CertificatePrivateKeyInvalid, CommonStrings.CertificatePrivateKeyInvalidMessage.FormatString(ex.Message), ex.ToString());
                }
            }

            return ValidationResult.Success;
        }

        /// <summary>
        /// Verifies whether the certificate uses an unsupported signature algorithm.
        /// </summary>
        /// <param name="certificate">Certificate</param>
        /// <returns>Success when the signature algorithm is supported; otherwise - error message</returns>
        public static ValidationResult VerifyCertificateSignatureAlgorithm(X509Certificate2 certificate)
        {
            // A null certificate is not guarded here, unlike the other verifiers.
            if (certificate.IsCertificateSignatureAlgorithmSupported())
            {
                return ValidationResult.Success;
            }
            else
            {
                // The status code and message name SHA-512 specifically, for any algorithm that is
                // not supported.
                return new ValidationResult(ValidationStatusCode.CertificateSignatureAlgorithmNotSupported, CommonStrings.CertificateSha512NotSupported);
            }
        }

        /// <summary>
        /// Verifies whether the certificate is installed on the machine with the same thumbprint and checks the validity dates.
        /// </summary>
        /// <param name="thumbprint">Thumbprint of the certificate</param>
        /// <returns>Success for certificate installed on the machine with the same thumbprint and a valid validity period, otherwise corresponding error message</returns>
        public static ValidationResult VerifyCertificateIsInstalled(string thumbprint)
        {
            try
            {
                // Information is only about local machine checkup - no credential needed
                X509Certificate2 installedCertificate = CertificatesHelper.GetCertificateFromStore(thumbprint, StoreName.My);
                if (installedCertificate == null)
                {
                    return new ValidationResult(ValidationStatusCode.CertificateNotFound, CommonStrings.CertificateNotFound.FormatString(thumbprint));
                }
                else if (!installedCertificate.HasPrivateKey)
                {
                    // A certificate without a private key is rejected before its dates are
                    // checked.
                    return new ValidationResult(ValidationStatusCode.CertificatePrivateKeyNotFound, CommonStrings.CertificatePrivateKeyNotFound.FormatString(thumbprint));
                }
                else
                {
                    return VerifyCertificateValidityPeriod(installedCertificate);
                }
            }
            catch (CryptographicException cex)
            {
                return new ValidationResult(ValidationStatusCode.ErrorLoadingCertificate, cex.Message, cex.ToString());
            }
            catch (System.Security.SecurityException sex)
            {
                return new ValidationResult(ValidationStatusCode.ErrorLoadingCertificate, sex.Message, sex.ToString());
            }
            catch (ArgumentException argEx)
            {
                return new ValidationResult(ValidationStatusCode.ErrorLoadingCertificate, argEx.Message, argEx.ToString());
            }
        }

        /// <summary>
        /// Verifies if port does not have a certificate bound to it
        /// </summary>
        /// <param name="port">Port that is being verified</param>
        /// <returns>Returns Success when port does not have a certificate bound to. Otherwise corresponding error code is returned.</returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "All exceptions will be converted to ValidationResult")]
        public static ValidationResult VerifyCertificateIsNotBoundToPort(string port)
        {
            try
            {
                StringBuilder validationResult = new StringBuilder();
                // The helper's messages are collected and attached as details to the failure
                // result.
                bool isPortAvailable = CertificatesHelper.IsCertificateBoundToPort(null, port, delegate(string message)
                {
                    validationResult.Append(message);
                });

                // The helper result is named as availability, but a true value is reported as the
                // port being in use.
                if (isPortAvailable)
                {
                    return new ValidationResult(ValidationStatusCode.TcpPortInUse, CommonStrings.TcpPortInUse.FormatString(port), validationResult.ToString());
                }

                return ValidationResult.Success;
            }
            catch (Exception ex)
            {
                return new ValidationResult(ValidationStatusCode.ValidationExecutionFailed, ex.Message, ex.ToString());
            }
        }

        /// <summary>
        /// Checks if the certificate passes the specified thumbprint validation
        /// </summary>
        /// <param name="sender">Sender</param>
        /// <param name="certificate">Certificate</param>
        /// <param name="chain">Chain</param>
        /// <param name="sslPolicyErrors">Ssl policy errors</param>
        /// <returns>Validation result</returns>
        public bool SslValidateCertThumbprintMatch(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            // without a trusted thumbprint the standard validation applies
            if (string.IsNullOrEmpty(this.trustedThumbprint))
            {
                // Any SSL policy error fails when no thumbprint is pinned.
                return sslPolicyErrors == SslPolicyErrors.None;
            }

            // When a thumbprint is pinned, the match replaces all chain and name checks, so policy
            // errors are ignored. Colons were removed from it in the constructor to match the bare
            // hex hash.
            return certificate.GetCertHashString().Equals(this.trustedThumbprint, System.StringComparison.OrdinalIgnoreCase);
        }
    }
}
