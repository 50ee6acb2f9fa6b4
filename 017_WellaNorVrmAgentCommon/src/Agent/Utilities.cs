/*
 * Retries calls to a hypervisor after network failures and sets how server certificates are
 * checked. RetryRequestWrapper runs the call, catches only WebException, and calls it again only
 * for the statuses IsNetworkFailure lists, sleeping between tries. EndpointCertValidator either
 * sets the AlwaysSucceed strategy or installs a predicate that hands each certificate to
 * TrustedCertificateValidator. That validator compares thumbprints after both sides are
 * normalized.
 */
using System;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using WellaNor.Common;
using WellaNor.Repository.Tracking;
using WellaNor.Vrm.Agent.Common.Configuration;

namespace WellaNor.Vrm.Agent
{
    /// <summary>
    /// Runs a call to a hypervisor again after a network failure, as often and as far apart as the
    /// service configuration says (networkFailureRetryCount, networkFailureRetryTimeInterval).
    /// Other failures are passed on at once.
    /// </summary>
    public static class RetryRequestWrapper
    {
        public static T Execute<T>(Func<T> request)
        {
            var core = CommonSettings.Core;
            // Without core settings, retries is 0, so the first WebException is rethrown with no
            // wait.
            var retries = core == null ? 0 : core.NetworkFailureRetryCount;
            var interval = core == null ? TimeSpan.Zero : core.NetworkFailureRetryTimeInterval;
            for (int attempt = 0; ; attempt++)
            {
                try
                {
                    return request();
                }
                catch (WebException e)
                {
                    // With retries set to 2, attempts 0 and 1 sleep and try again, and attempt 2
                    // rethrows, so there are at most three calls. A status such as ProtocolError
                    // is rethrown on the first try. Exceptions other than WebException are never
                    // caught here.
                    if (attempt >= retries || !IsNetworkFailure(e.Status))
                    {
                        throw;
                    }
                    // The logged retry number is attempt + 1, so the retries read 1 of 2, then 2
                    // of 2.
                    Logs.WriteWarningFormatted("Network failure ({0}), retry {1} of {2} after {3}: {4}", e.Status, attempt + 1, retries, interval, e.Message);
                    Thread.Sleep(interval);
                }
            }
        }

        public static void Execute(Action request)
        {
            // The action is wrapped as a function so it shares the generic retry loop; the null
            // result is thrown away.
            Execute<object>(() =>
            {
                request();
                return null;
            });
        }

        private static bool IsNetworkFailure(WebExceptionStatus status)
        {
            switch (status)
            {
                case WebExceptionStatus.ConnectFailure:
                case WebExceptionStatus.ConnectionClosed:
                case WebExceptionStatus.KeepAliveFailure:
                case WebExceptionStatus.NameResolutionFailure:
                case WebExceptionStatus.ReceiveFailure:
                case WebExceptionStatus.SendFailure:
                case WebExceptionStatus.Timeout:
                    return true;
                default:
                    return false;
            }
        }
    }

    /// <summary>Trusts a certificate whose thumbprint is one of the expected ones.</summary>
    public static class TrustedCertificateValidator
    {
        public static bool ValidateWithThumbprints(X509Certificate certificate, string[] expectedThumbprints)
        {
            // A missing certificate or thumbprint list rejects the certificate.
            if (certificate == null || expectedThumbprints == null)
            {
                return false;
            }
            var thumbprint = Normalize(certificate.GetCertHashString());
            return expectedThumbprints.Any(expected => Normalize(expected) == thumbprint);
        }

        /// <summary>Thumbprints are compared without separators and case.</summary>
        private static string Normalize(string thumbprint)
        {
            // Every non-hex character is dropped before upper-casing, so "ab:cd 12" becomes
            // "ABCD12" and null becomes an empty string.
            return new string((thumbprint ?? string.Empty).Where(Uri.IsHexDigit).ToArray()).ToUpperInvariant();
        }
    }

    /// <summary>
    /// Sets how the endpoint's server certificate is checked for the process's connections: any
    /// certificate when all are trusted, else a certificate whose thumbprint is the endpoint's.
    /// </summary>
    public class EndpointCertValidator
    {
        private readonly string thumbprint;
        private readonly bool trustAllCertificates;

        public EndpointCertValidator(string thumbprint, bool trustAllCertificates)
        {
            this.thumbprint = thumbprint;
            this.trustAllCertificates = trustAllCertificates;
        }

        public void InitializeServerPointCallback()
        {
            if (trustAllCertificates)
            {
                GlobalCertificateValidationManager.Strategy = AuthenticationStrategy.AlwaysSucceed;
                return;
            }
            // The stored thumbprint may be a comma-separated list. When it is blank the array is
            // empty, Any finds no match, and every certificate is rejected.
            var expectedThumbprints = string.IsNullOrWhiteSpace(thumbprint) ? new string[0] : thumbprint.Split(',');
            // The array is split once here and captured, so later certificate checks reuse it.
            GlobalCertificateValidationManager.CertificatePredicate = certificate => TrustedCertificateValidator.ValidateWithThumbprints(certificate, expectedThumbprints);
            GlobalCertificateValidationManager.Strategy = AuthenticationStrategy.AcceptThumbprint;
        }
    }
}
