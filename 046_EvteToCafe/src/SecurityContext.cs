/*
 * Holds the fixed outcome of a token request: the tenant, the token string, whether it is a bearer
 * or holder-of-key token, and for holder-of-key tokens the certificate, delegation and renewal
 * flags and expiry.
 */
namespace EvteTo.Cafe
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Security.Cryptography.X509Certificates;

    public class SecurityContext
    {
        /// <summary>
        /// Bearer constructors fix the key type to bearer, leave Certificate null, clear both flags
        /// and set Expiration to the current UTC time rather than to any time read from the token.
        /// </summary>
        public SecurityContext(string tenant, string bearerSamlToken)
        {
            this.AuthorizationType = AuthorizationType.SAML;
            this.Tenant = tenant;
            this.KeyType = KeyType.BearerToken;
            this.Token = bearerSamlToken;
            this.Delegable = false;
            this.Renewing = false;
            this.Expiration = DateTime.UtcNow;
        }

        /// <summary>
        /// Same as the two-argument form, except that the caller chooses the authorization type
        /// instead of SAML.
        /// </summary>
        public SecurityContext(string tenant, string bearerSamlToken,
            AuthorizationType authorizationType)
        {
            this.AuthorizationType = authorizationType;
            this.Tenant = tenant;
            this.KeyType = KeyType.BearerToken;
            this.Token = bearerSamlToken;
            this.Delegable = false;
            this.Renewing = false;
            this.Expiration = DateTime.UtcNow;
        }

        /// <summary>
        /// Holder-of-key constructors keep the certificate and take delegation, renewal and expiry
        /// from the caller; the renewable argument is stored in Renewing.
        /// </summary>
        public SecurityContext(string tenant, string holderOfKeyToken,
            X509Certificate2 certificate,
            bool delegable, bool renewable, DateTime expiration)
        {
            this.AuthorizationType = AuthorizationType.SAML;
            this.Tenant = tenant;
            this.KeyType = KeyType.HolderOfKeyToken;
            this.Token = holderOfKeyToken;
            this.Certificate = certificate;
            this.Delegable = delegable;
            this.Renewing = renewable;
            this.Expiration = expiration;
        }

        public SecurityContext(string tenant, string holderOfKeyToken,
            X509Certificate2 certificate,
            bool delegable, bool renewable, DateTime expiration,
            AuthorizationType authorizationType)
        {
            this.AuthorizationType = authorizationType;
            this.Tenant = tenant;
            this.KeyType = KeyType.HolderOfKeyToken;
            this.Token = holderOfKeyToken;
            this.Certificate = certificate;
            this.Delegable = delegable;
            this.Renewing = renewable;
            this.Expiration = expiration;
        }

        /// <summary>
        /// Leaves every property at its default; because the setters are private, subclasses cannot
        /// assign them either.
        /// </summary>
        protected SecurityContext()
        {
        }

        public string Tenant { get; private set; }

        public KeyType KeyType { get; private set; }

        public AuthorizationType AuthorizationType { get; private set; }

        public string Token { get; private set; }

        public X509Certificate2 Certificate { get; private set; }

        public bool Delegable { get; private set; }

        public bool Renewing { get; private set; }

        public DateTime Expiration { get; private set; }
    }
}
