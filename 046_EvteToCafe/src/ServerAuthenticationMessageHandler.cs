#if !REFERERENCE_STC_NO_COMPILE
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Configuration;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Net.Http;
using System.Net.Security;
using System.Reflection;
using System.Security;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using WellaNor.Common;
using WellaNor.Common.Client;
using WellaNor.Common.Tracking;
#if !WITHOUT_VMW_WEBSOCKET
using EvteTo.Cafe.ComponentRegistryTypes;
#endif

namespace EvteTo.Cafe
{
    public class ServerAuthenticationMessageHandler : WebRequestHandler
    {
        private TrustedCertificatePredicate isTrustedCertificate = null;

        public ServerAuthenticationMessageHandler(TrustedCertificatePredicate isTrustedCertificate)
        {
            this.isTrustedCertificate = isTrustedCertificate;
            this.ServerCertificateValidationCallback = ServerCertificateValidation;
        }

        
#if !WITHOUT_VMW_WEBSOCKET
        public ServerAuthenticationMessageHandler(Endpoint endpoint, TrustedCertificatePredicate isTrustedCertificate)
        {
            this.isTrustedCertificate = null;
            this.ServerCertificateValidationCallback = ServerCertificateValidation;

            if (endpoint.SslTrusts != null && endpoint.SslTrusts.Count > 0)
            {
                List<byte[]> hashedSslTrusts = new List<byte[]>();

                Regex hexStringOnly = new Regex("[a-fA-f0-9]{2}(:[a-fA-f0-9]{2})+");
                foreach (var trust in endpoint.SslTrusts)
                {
                    if (hexStringOnly.IsMatch(trust))
                    {
                        var hashString = Regex.Replace(trust, "[^0-9A-Fa-f]", string.Empty);
                        var hashData = System.Runtime.Remoting.Metadata.W3cXsd2001.SoapHexBinary.Parse(hashString).Value;
                        hashedSslTrusts.Add(hashData);
                    }
                    else
                    {
                        try
                        {
                            var cert = new X509Certificate2(Convert.FromBase64String(trust));
                            using (var hashProvider = new SHA256CryptoServiceProvider())
                            {
                                var hash = hashProvider.ComputeHash(cert.GetRawCertData());
                                hashedSslTrusts.Add(hash);
                                continue;
                            }
                        }
                        catch (FormatException)
                        { }
                        catch (CryptographicException)
                        { }

                        Logs.WriteFormatted(System.Diagnostics.TraceEventType.Warning, "EvteTo.Cafe", "Invalid SSL Trust value '{0}' in endpoint {1}", trust, endpoint.Id);
                    }
                }

                if (hashedSslTrusts.Count > 0)
                {
                    this.isTrustedCertificate = certificate => Certificates.CertificateMatchesHashList(certificate, hashedSslTrusts);
                }
            }

            // If no trusted certificate predicate was built from the endpoint, use the one that was provided.
            if (this.isTrustedCertificate == null)
            {
                this.isTrustedCertificate = isTrustedCertificate;
            }
        }
#endif

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity", Justification = "Code is readable and documented.")]
        public bool ServerCertificateValidation(object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors)
        {
            var authenticationConfig = GetAuthenticationConfig();

            if (authenticationConfig == AuthenticationStrategy.AlwaysFail)
            {
                return false;
            }
            else if (sslPolicyErrors == SslPolicyErrors.None && authenticationConfig != AuthenticationStrategy.RequireThumbprint && isTrustedCertificate != null)
            {
                // Valid certificate, and the thumbprint wasn't required.
                return true;
            }
            else if (authenticationConfig == AuthenticationStrategy.AlwaysSucceed)
            {
                string subject = certificate != null ? certificate.Subject : null;
                Logs.WriteFormatted(TraceEventType.Warning, "EvteTo.Cafe", "Approved certificate with errors: {0} ({1:X})", subject, sslPolicyErrors);
                return true;
            }
            else if ((sslPolicyErrors & SslPolicyErrors.RemoteCertificateNotAvailable) != 0)
            {
                // Log failure type specific message.
                Logs.WriteFormatted(TraceEventType.Warning, "EvteTo.Cafe", "No remote certificate available");
                throw new UntrustedCertificateException(sslPolicyErrors, string.Empty);
            }
            else if (
                (authenticationConfig == AuthenticationStrategy.SecureThumbprintMatch) &&
                ((sslPolicyErrors & SslPolicyErrors.RemoteCertificateNameMismatch) != 0))
            {
                // Name mismatches are not accepted in secure mode.
                Logs.WriteFormatted(
                    TraceEventType.Warning,
                    "EvteTo.Cafe",
                    "Invalid certificate found: {0}, remote name mismatch",
                    certificate.Subject);
                throw new UntrustedCertificateException(sslPolicyErrors, certificate);
            }
            else if ((authenticationConfig == AuthenticationStrategy.AcceptThumbprint ||
                (authenticationConfig == AuthenticationStrategy.RequireThumbprint && sslPolicyErrors == SslPolicyErrors.None)) &&
                (isTrustedCertificate != null) &&
                isTrustedCertificate(certificate))
            {
                Logs.WriteDebugFormatted("Thumbprint matches.");
                return true;
            }
            else if (((sslPolicyErrors & SslPolicyErrors.RemoteCertificateNameMismatch) != 0) &&
                (isTrustedCertificate != null) &&
                isTrustedCertificate(certificate))
            {
                // Self-signed certs are OK for thumbprint checking.
                string subject = certificate != null ? certificate.Subject : null;
                Logs.WriteWarningFormatted("Approved certificate with errors: {0} ({1})", subject, sslPolicyErrors.ToString());
                return true;
            }
            else if ((sslPolicyErrors & SslPolicyErrors.RemoteCertificateChainErrors) != 0 && chain != null)
            {
                // Ignore the following status values:
                // X509ChainStatusFlags.UntrustedRoot
                // X509ChainStatusFlags.PartialChain
                // X509ChainStatusFlags.RevocationStatusUnknown
                // X509ChainStatusFlags.OfflineRevocation
                // However, any other status should result in an interrupt.
                // Note that in Windows (at least to version 8.1) the chain status is only set to the first issue
                // encountered not to all of the issues.
                if (chain.ChainStatus != null)
                {
                    foreach (var status in chain.ChainStatus)
                    {
                        if ((status.Status != X509ChainStatusFlags.UntrustedRoot) &&
                            (status.Status != X509ChainStatusFlags.PartialChain) &&
                            (status.Status != X509ChainStatusFlags.RevocationStatusUnknown) &&
                            (status.Status != X509ChainStatusFlags.OfflineRevocation) &&
                            (status.Status != X509ChainStatusFlags.NoError))
                        {
                            Logs.WriteFormatted(TraceEventType.Warning, "EvteTo.Cafe", "Invalid certificate chain element found: Subject={0}, X509ChainStatus={1}", certificate.Subject, status.StatusInformation);
                            Logs.WriteFormatted(TraceEventType.Information, "EvteTo.Cafe", GetChainDiagnosticString(chain));
                            throw new UntrustedCertificateException(sslPolicyErrors, certificate);
                        }
                    }
                }

                if (isTrustedCertificate != null)
                {
                    foreach (var element in chain.ChainElements)
                    {
                        if (isTrustedCertificate(element.Certificate))
                        {
                            return true;
                        }
                    }
                }
            }

            if ((authenticationConfig == AuthenticationStrategy.AnyValidCertificate))
            {
                // Allow any certificate.
                Logs.WriteFormatted(TraceEventType.Warning, "EvteTo.Cafe", "Approved untrusted certificate: {0}", certificate.Subject);
                return true;
            }

            Logs.WriteFormatted(TraceEventType.Warning, "EvteTo.Cafe", "Invalid certificate found: {0}, Untrusted certificate chain", certificate.Subject);
            if (chain != null)
            {
                Logs.WriteFormatted(TraceEventType.Information, "EvteTo.Cafe", GetChainDiagnosticString(chain));
            }
            throw new UntrustedCertificateException(sslPolicyErrors, certificate);
        }

        private static AuthenticationStrategy GetAuthenticationConfig() {
            // by order of preference, use a secure approach by default
            AuthenticationStrategy authConfig = AuthenticationStrategy.ThumbprintMatch;

            // load from config to allow per-deployment overrides
            string configValue = ConfigurationManager.AppSettings["CafeRemoteCertificateValidation"];
            if (configValue != null) {
                // iterate over all entries in the AuthenticationStrategy enum
                foreach (FieldInfo field in typeof(AuthenticationStrategy).GetFields()) {
                    // find description attribute on each enum entry
                    DescriptionAttribute descriptionAttribute = Attribute.GetCustomAttribute(field, typeof(DescriptionAttribute)) as DescriptionAttribute;
                    // compare with the configuration from disk
                    if (descriptionAttribute != null && String.Compare(configValue, descriptionAttribute.Description, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        // the configuration value matched the enum value so assign to configuration object
                        return authConfig = (AuthenticationStrategy)field.GetRawConstantValue();
                    }
                }
            }

            // use the default strategy
            return authConfig;
        }
        
        private enum AuthenticationStrategy {
            [Description("fail")]
            AlwaysFail,
            [Description("strict")]
            RequireThumbprint,
            [Description("secure")]
            SecureThumbprintMatch,
            [Description("thumbprint")]
            ThumbprintMatch,
            [Description("accept")]
            AcceptThumbprint,
            [Description("valid")]
            AnyValidCertificate,
            [Description("always")]
            AlwaysSucceed,
        }

        private static string GetChainDiagnosticString(X509Chain chain)
        {
            if (chain == null)
            {
                return null;
            }

            var chainStatus = new StringBuilder();

            chainStatus.AppendLine("Certificate chain:");

            foreach (X509ChainElement element in chain.ChainElements)
            {
                chainStatus.AppendFormat(CultureInfo.InvariantCulture, "Certificate, Subject={0}", element.Certificate.Subject);
                chainStatus.AppendLine();
                chainStatus.AppendFormat(CultureInfo.InvariantCulture, "  Information={0}", element.Information);

                foreach (X509ChainStatus status in element.ChainElementStatus)
                {
                    chainStatus.AppendFormat(CultureInfo.InvariantCulture, ", X509ChainStatus={0}", status.StatusInformation);
                }
                chainStatus.AppendLine();
            }

            return chainStatus.ToString();
        }
    }
}
#endif
