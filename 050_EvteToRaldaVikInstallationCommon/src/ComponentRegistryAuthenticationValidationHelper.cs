namespace EvteTo.RaldaVik.Installation.Common
{
    using WellaNor.Common;
    using System;
    using System.Security.Cryptography.X509Certificates;
    using System.Threading.Tasks;
    using EvteTo.Cafe;
    using EvteTo.Cafe.Client;
    using EvteTo.RaldaVik.Utilities;
    using TrustedCertificatePredicate = EvteTo.Cafe.TrustedCertificatePredicate;

    /// <summary>
    /// Validation helper for connecting to Authentication Service package (PSC SSO).
    /// </summary>
    public static class ComponentRegistryAuthenticationValidationHelper
    {
        /// <summary>
        /// Verifies the authentication service package status.
        /// </summary>
        /// <param name="serverUri">Uri of the server.</param>
        /// <param name="tenant">Tenant to use.</param>
        /// <param name="userName">Username of the user.</param>
        /// <param name="password">Password of the user.</param>
        /// <param name="certificateThumbprint">The SSL certificate thumbprint of the server.</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public static ValidationResult VerifyComponentRegistryAdministrator(Uri serverUri, string tenant, string userName, string password, string certificateThumbprint)
        {
            // Blocks on the async check with .Result, so any failure inside DoAuthentication
            // surfaces here as an AggregateException rather than as a failed ValidationResult.
            // Colons are stripped so a thumbprint typed as colon-separated hex pairs is passed on
            // as a single string.
            var validation = DoAuthentication(serverUri, tenant, userName, password, certificateThumbprint.RemoveSubstrings(":")).Result;
            if (validation)
            {
                return ValidationResult.Success;
            }
            else
            {
                // Any false from DoAuthentication lands here, whether the token request returned
                // null or the rights check said no, so the message blames missing admin rights in
                // both cases.
                return new ValidationResult(
                ValidationStatusCode.MissingComponentRegistryUserRights,
                CommonStrings.ComponentRegistryAuthenticationNoAdminRights.FormatString(userName));
            }
        }

        /// <summary>
        /// Sends an authentication request.
        /// </summary>
        /// <param name="serverUri">Uri of the server.</param>
        /// <param name="tenant">Tenant to use.</param>
        /// <param name="userName">Username of the user.</param>
        /// <param name="password">Password of the user.</param>
        /// <param name="certificateThumbprint">The SSL certificate thumbprint of the server.</param>
        private static async Task<bool> DoAuthentication(Uri serverUri, string tenant, string userName, string password, string certificateThumbprint)
        {
            var registrationData = new RegistrationData();
            registrationData.SetComponentRegistryInfo(serverUri, tenant);
            // The single thumbprint becomes the whole trusted list, so the registry connection is
            // pinned to that certificate.
            registrationData.SetTrustedThumbprints(new string[] { certificateThumbprint });

            // The registration object is kept because its TrustedRemoteCertificateHashes feed the
            // certificate predicate below.
            var registration = new RegistrationClientFactoryFactory(registrationData);
            var client = await registration.Factory.GetSecurityTokenServiceAsync();
            // A null context means no bearer token was issued; the method then returns false
            // without contacting the registry client.
            var context = client.RequestBearerToken(tenant, userName, password);
            if (context != null)
            {
                // The registry client accepts a server certificate only if it matches one of the
                // hashes derived from the registration data.
                TrustedCertificatePredicate acceptCertificate = serverCert =>
                Certificates.CertificateMatchesHashList(serverCert, registration.TrustedRemoteCertificateHashes);

                // The client is disposed once the single admin-rights check completes.
                using (ComponentRegistryClient sdk = new ComponentRegistryClient(registrationData.ComponentRegistryUrl, context, acceptCertificate))
                {
                    return await sdk.CheckUserHasAdminRights();
                }
            }
            else
            {
                return false;
            }
        }
    }
}
