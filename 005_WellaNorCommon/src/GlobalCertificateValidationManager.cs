/*
 * Holds a process-wide certificate validation policy for outgoing HTTPS calls made through
 * ServicePointManager. The first assignment of Strategy creates the single instance, and its
 * constructor registers ServerCertificateValidation as the global callback; before that, this
 * class installs nothing. The callback reads Strategy and CertificatePredicate at call time and
 * runs a fixed order of checks. It returns true to accept, returns false to reject, or throws
 * UntrustedCertificateException for certain rejections.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;

using WellaNor.Common.Client;
using WellaNor.Common.Tracking;

namespace WellaNor.Common
{
    /// <summary>
    /// Provides a singleton that manages certificate validation for outgoing HTTPS requests.
    /// </summary>
    public sealed class GlobalCertificateValidationManager
    {
        private static volatile GlobalCertificateValidationManager instance;
        private static object syncRoot = new Object();
        private static AuthenticationStrategy strategy = AuthenticationStrategy.SystemDefault;
        private const string TraceSourceName = "WellaNor.Tools.Common";

        private GlobalCertificateValidationManager()
        {
            // Registering in the constructor installs the callback once per process, on the first
            // Strategy assignment. It replaces any callback ServicePointManager held before.
            ServicePointManager.ServerCertificateValidationCallback = ServerCertificateValidation;
        }

        /// <summary>
        /// Gets or sets certificate validation strategy used when validating certificates for outgoing HTTPS requests.
        /// Set UseCustomCertificate = true to use predicate.
        /// </summary>
        public static AuthenticationStrategy Strategy
        {
            get
            {
                return strategy;
            }

            set
            {
                lock (syncRoot)
                {
                    // Once a non-default strategy has been set, going back to SystemDefault
                    // throws. Setting SystemDefault while still at SystemDefault is allowed, and
                    // still creates the instance.
                    if (value == AuthenticationStrategy.SystemDefault && strategy != AuthenticationStrategy.SystemDefault)
                    {
                        throw new InvalidOperationException();
                    }

                    // The instance is created inside the lock, so simultaneous first assignments
                    // register the callback only once.
                    if (instance == null)
                    {
                        instance = new GlobalCertificateValidationManager();
                    }

                    strategy = value;
                }
            }
        }

        /// <summary>
        /// Gets or sets the TrustedCertificatePredicate.
        /// </summary>
        public static TrustedCertificatePredicate CertificatePredicate { get; set; }

        /// <summary>
        /// Validates the certificate of the remote endpoint according to the current <c>Strategy</c> and <c>CertificatePredicate</c>.
        /// </summary>
        /// <param name="sender">An object that contains state information for this validation.</param>
        /// <param name="certificate">The certificate of the remote SSL party.</param>
        /// <param name="chain">A chain built with the remote's certificate.</param>
        /// <param name="sslPolicyErrors">The outcome of the remote certificate's validation.</param>
        /// <returns>true if validation succeeds; otherwise false to terminate the handshake.</returns>
        [SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters")]
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        public static bool ServerCertificateValidation(object sender, X509Certificate certificate, X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            // Both settings are copied once, so a concurrent change cannot mix two policies within
            // a single validation.
            var strategyCopy = strategy;
            var predicateCopy = CertificatePredicate;

            // Always fail
            if (strategyCopy == AuthenticationStrategy.AlwaysFail)
            {
                return false;
            }

            // No policy errors
            if (sslPolicyErrors == System.Net.Security.SslPolicyErrors.None &&
                (strategyCopy != AuthenticationStrategy.RequireThumbprint || predicateCopy == null))
            {
                // A handshake with no errors is accepted here unless RequireThumbprint is set with
                // a predicate; in that case the predicate must still approve it further down.
                return true;
            }

            // Always succeed
            if (strategyCopy == AuthenticationStrategy.AlwaysSucceed)
            {
                // certificate can be null here, for example when the remote side sent none, so its
                // subject is read conditionally.
                var certSubject = certificate == null ? null : certificate.Subject;
                Logs.WriteWarningFormatted("Approved certificate with errors: {0} ({1})", certSubject, sslPolicyErrors.ToString());
                return true;
            }

            // No certificate available
            if ((sslPolicyErrors & System.Net.Security.SslPolicyErrors.RemoteCertificateNotAvailable) != 0)
            {
                Logs.WriteWarningFormatted("No remote certificate available");
                // ThrowUntrustedCertificateException never returns. Its bool return type only lets
                // it sit in a return statement, so the handshake caller sees an exception rather
                // than false.
                return ThrowUntrustedCertificateException(sslPolicyErrors, null);
            }

            // Name mismatch, Thumbprint and name mismatch required
            if (strategyCopy == AuthenticationStrategy.SecureThumbprintMatch && (sslPolicyErrors & System.Net.Security.SslPolicyErrors.RemoteCertificateNameMismatch) != 0)
            {
                Logs.WriteWarningFormatted("Invalid certificate found: {0}, remote name mismatch", certificate.Subject);
                // SecureThumbprintMatch rejects any name mismatch outright, before the predicate
                // is ever asked.
                return ThrowUntrustedCertificateException(sslPolicyErrors, certificate);
            }

            // Accept thumbprint
            if ((strategyCopy == AuthenticationStrategy.AcceptThumbprint ||
                (strategyCopy == AuthenticationStrategy.RequireThumbprint && sslPolicyErrors == System.Net.Security.SslPolicyErrors.None)) &&
                predicateCopy != null && predicateCopy(certificate))
            {
                // AcceptThumbprint accepts whatever the predicate approves, regardless of errors.
                // RequireThumbprint does so only when there are no errors, so a RequireThumbprint
                // handshake with chain errors falls through to the checks below.
                Logs.WriteDebugFormatted("Thumbprint matches.");
                return true;
            }

            // Remote name mismatch, confirm with predicate
            if ((sslPolicyErrors & System.Net.Security.SslPolicyErrors.RemoteCertificateNameMismatch) != 0 && predicateCopy != null && predicateCopy(certificate))
            {
                // Under any strategy except SecureThumbprintMatch, a name mismatch can still be
                // approved here by the predicate.
                var certSubject = certificate == null ? null : certificate.Subject;
                Logs.WriteWarningFormatted("Approved certificate with errors: {0} ({1})", certSubject, sslPolicyErrors.ToString());
                return true;
            }

            // Remote certificate chain has errors
            if ((sslPolicyErrors & System.Net.Security.SslPolicyErrors.RemoteCertificateChainErrors) != 0)
            {
                if (chain != null && chain.ChainStatus != null)
                {
                    // The chain can have untrusted root, partial chain, or can't be verified error. This is due to using an untrusted certificate. We approve untrusted certificates that do not have errors independently of the strategy used.
                    // The CRL is checked as seperate step, so we ignore the revocation status as well.
                    foreach (var chainStatus in chain.ChainStatus)
                    {
                        // A single status outside the tolerated set rejects with false rather than
                        // an exception, after the whole chain is logged.
                        if (chainStatus.Status != X509ChainStatusFlags.UntrustedRoot &&
                            chainStatus.Status != X509ChainStatusFlags.PartialChain &&
                            chainStatus.Status != X509ChainStatusFlags.RevocationStatusUnknown &&
                            chainStatus.Status != X509ChainStatusFlags.OfflineRevocation &&
                            chainStatus.Status != X509ChainStatusFlags.NoError)
                        {
                            Logs.WriteWarningFormatted(
                                "Invalid certificate chain element found: Subject={0}, Status={1}",
                                certificate.Subject, chainStatus.StatusInformation);
                            Logs.WriteInfoFormatted(GetChainDiagnosticString(chain));
                            return false;
                        }
                    }
                }

                // Every chain element, including the leaf itself, is offered to the predicate, so
                // a match on an intermediate or root certificate approves the leaf.
                if (predicateCopy != null)
                {
                    // If we have a predicate, see if any thumbprint in the chain accepts it. This allows us to set the trust intermediate certificate authority in the trusted root certificate list but still approve custom certificate trust.
                    foreach (var element in chain.ChainElements)
                    {
                        if (predicateCopy(element.Certificate))
                        {
                            Logs.WriteDebugFormatted("Thumbprint matches.");
                            return true;
                        }
                    }
                }
            }

            // Any untrusted certificate, we have already approved it if it has chain errors
            if (strategyCopy == AuthenticationStrategy.AnyValidCertificate)
            {
                // Also reached with a name mismatch the predicate did not approve, or with no
                // predicate at all; this strategy accepts either case.
                Logs.WriteWarningFormatted("Approved untrusted certificate: {0}", certificate.Subject);
                return true;
            }

            // If we get here all we have left to fail with is an invalid thumbprint
            Logs.WriteWarningFormatted("Invalid certificate found: {0}, Untrusted certificate chain", certificate.Subject);
            return ThrowUntrustedCertificateException(sslPolicyErrors, certificate);
        }

        private static bool ThrowUntrustedCertificateException(System.Net.Security.SslPolicyErrors sslPolicyErrors, X509Certificate certificate)
        {
            throw new UntrustedCertificateException(sslPolicyErrors, certificate);
        }

        /// <summary>
        /// Returns null for a null chain. Otherwise it writes one line per element with its
        /// subject, then its information and every status text, for the info log.
        /// </summary>
        private static string GetChainDiagnosticString(X509Chain chain)
        {
            if (chain == null)
            {
                return null;
            }

            var builder = new StringBuilder();
            builder.AppendLine("Certificate chain:");

            foreach (var element in chain.ChainElements)
            {
                builder.AppendFormat(CultureInfo.InvariantCulture, "Certificate, Subject={0}", element.Certificate.Subject);
                builder.AppendLine();
                builder.AppendFormat(CultureInfo.InvariantCulture, "  Information={0}", element.Information);
                foreach (var status in element.ChainElementStatus)
                {
                    builder.AppendFormat(CultureInfo.InvariantCulture, ", X509ChainStatus={0}", status.StatusInformation);
                }

                builder.AppendLine();
            }

            return builder.ToString();
        }
    }
}
