/*
 * Authenticates an HTTP request signed with a SAML 2.0 token carried in its Authorization header.
 * AuthenticateRequest first checks the nonce timestamp and replay cache, throwing
 * AuthenticationException on failure, then verifies the request signature with the certificate
 * inside the SAML token, compares the body hash, and finally validates the SAML token against its
 * tenant's certificates and sets the request's user. Tenant certificate validators are downloaded
 * once and cached in a static dictionary, and the nonce tolerance and cache are built lazily from
 * AppSettings on first use. Every check except the final token validation can be switched off by
 * an AppSettings flag set to true.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Concurrent;
using System.Configuration;
using System.Globalization;
using System.IdentityModel.Selectors;
using System.IdentityModel.Tokens;
using System.IO;
using System.Linq;
using System.Security.Claims;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Threading.Tasks;
using System.Web;
using System.Xml;
using EvteTo.Cafe;
using System.Diagnostics.CodeAnalysis;
using System.Xml.Linq;

namespace EvteTo.SSOAuthentication
{
    /// <summary>
    /// A module that supports SSO 2.0 authentication.
    /// </summary>
    public class SSO2AuthenticationModule : IxneTorBase
    {
        /// <summary>
        /// Maps tenant id to a validator holding that tenant's issuer subject, thumbprint and
        /// signing certificate; an entry is removed when token validation fails, so the next
        /// request for that tenant downloads the certificates again.
        /// </summary>
        static private ConcurrentDictionary<string, SsoX509CertificateValidator> validators = new ConcurrentDictionary<string, SsoX509CertificateValidator>();

        /// <summary>
        /// Lazy reads AppSettings once per process on first use, and its default mode runs the
        /// initializer on only one thread; later changes to the setting are not seen.
        /// </summary>
        static private Lazy<long> nonceToleranceMillis = new Lazy<long>(InitializeNonceToleranceMillis);
        static private Lazy<NonceCache> nonceCache = new Lazy<NonceCache>(InitializeNonceCache);

        /// <summary>
        /// Null until ReadIdentityFromToken copies the token's ValidTo here; this field is per
        /// instance while the caches are static.
        /// </summary>
        private DateTime? cookieExpires = null;

        /// <summary>
        /// Bounds how old or new a nonce can be.  A nonce should be received within a small time window of the server receiving the request.
        /// </summary>
        public static long NonceToleranceMillis
        {
            get
            {
                return nonceToleranceMillis.Value;
            }
        }

        /// <summary>
        /// Gets or sets the expiration date for the cookie.
        /// </summary>
        protected DateTime CookieExpires
        {
            get
            {
                // Without a stored value each read returns a new time 30 minutes from now, so two
                // reads can differ.
                return cookieExpires ?? DateTime.UtcNow.AddMinutes(30);
            }
            set
            {
                cookieExpires = value;
            }
        }

        /// <summary>
        /// Authenticates HTTP requests to verify header values.
        /// </summary>
        /// <returns>True, if the request can be authenticated.</returns>
        public override bool AuthenticateRequest()
        {
            AuthorizationHeaderParameters parameters = AuthorizationHeaderFactory.ExtractHeaderParameters(AuthorizationHeader);

            // Throws rather than returning false, and registers the nonce before the later checks
            // run, so a nonce is used up even if the request then fails.
            ValidateNonce(HttpContext.Current.Request, parameters);

            // Feeds the normalized request that the message signature covers; the header's own
            // body hash is checked separately by ValidateBodyHash.
            byte[] bodyHashValue = HttpContext.Current.Request.GetBodyHashValue();

            // && stops at the first false, so the request user is set only after the signature and
            // body hash both pass.
            return 
                ValidateMessageSignature(bodyHashValue, parameters) && 
                ValidateBodyHash(HttpContext.Current.Request, parameters) &&
                AuthenticateSamlUser(parameters);
        }

        /// <summary>
        /// Populates validation keys from remote SSO service.
        /// </summary>
        public override void CreateValidationKeys()
        {
            CreateSsoCertificateValidator();
        }

        /// <summary>
        /// Parses the Tenant part of the SAML token string
        /// </summary>
        /// <param name="tokenString">SAML token string</param>
        /// <returns>Tenant id | null</returns>
        static private string ResolveTenant(string tokenString)
        {
            // Takes the value of the first descendant element as the issuer URL; no element raises
            // InvalidOperationException, and a value that is not an absolute URI raises
            // UriFormatException.
            var xmlToken = XElement.Parse(tokenString);
            var samlIssuer = xmlToken.Descendants().First().Value;
            if (samlIssuer == null)
                return null;

            var uri = new Uri(samlIssuer);
            var absolutePath = uri.AbsolutePath;
            if (absolutePath == null)
                return null;

            var subTenant = absolutePath.IndexOf("/websso/SAML2/Metadata", StringComparison.Ordinal);
            if (subTenant == -1)
            {
                return null;
            }
            // tenant string starts after '/websso/SAML2/Metadata/'
            return absolutePath.Substring(subTenant + "/websso/SAML2/Metadata".Length + 1);
        }

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes", Justification = "Any exception in signature validation should just result in access denied")]
        static private bool ValidateSAMLTokenSignature(string samlToken, SsoX509CertificateValidator ssoCertValidator)
        {
            // Registers the RSA-SHA256 and RSA-SHA512 signature descriptions under their XML
            // signature URIs on every call, so SignedXml can resolve either algorithm.
            CryptoConfig.AddAlgorithm(typeof(System.Deployment.Internal.CodeSigning.RSAPKCS1SHA256SignatureDescription), "http://www.w3.org/2001/04/xmldsig-more#rsa-sha256");
            CryptoConfig.AddAlgorithm(typeof(RSAPKCS1SHA512SignatureDescription), "http://www.w3.org/2001/04/xmldsig-more#rsa-sha512");
            XmlDocument xmlDoc = new XmlDocument();
            // With no resolver, loading the token does not fetch external DTDs or entities.
            xmlDoc.XmlResolver = null;
            using (var stringReader = new StringReader(samlToken))
            {
                xmlDoc.Load(stringReader);

                var signedXml = new SignedXml(xmlDoc);
                // Picks the first element with the literal tag name ds:Signature, so a signature
                // under another prefix is not found; with none, nodeList[0] is null and LoadXml
                // throws.
                XmlNodeList nodeList = xmlDoc.GetElementsByTagName("ds:Signature");
                signedXml.LoadXml((XmlElement)nodeList[0]);
                // The true flag checks only the signature against the certificate's key, without
                // building or checking the certificate chain.
                return signedXml.CheckSignature(ssoCertValidator.SigningCertificate, true);
            }
        }

        static private bool ValidateMessageSignature(byte[] bodyHashValue, AuthorizationHeaderParameters parameters)
        {
            bool disableMessageSignatureCheck = false;
            // The check runs unless the setting parses as true; a missing or unparsable value
            // leaves it on.
            if (!Boolean.TryParse(ConfigurationManager.AppSettings["DisableMessageSignatureCheck"], out disableMessageSignatureCheck) || !disableMessageSignatureCheck)
            {
                byte[] normalizedRequest = AuthorizationHeaderFactory.GenerateNormalizedRequest(
                    parameters.Nonce,
                    HttpContext.Current.Request.HttpMethod,
                    HttpContext.Current.Request.Url,
                    HttpContext.Current.Request.RawUrl,
                    bodyHashValue);
                // The verifying certificate comes from the SAML token in the same header, and a
                // malformed Base64 signature raises FormatException here.
                return AuthorizationHeaderFactory.VerifyMessageSignature(
                    EvteToSaml2SecurityTokenHandler.ReadUserCertificate(AuthorizationHeaderFactory.ReadSamlTokenFromAuthHeader(parameters)),
                    parameters.SignatureAlgorithm,
                    Convert.FromBase64String(parameters.Signature),
                    normalizedRequest);
            }
            return true;
        }

        static private void ValidateNonce(HttpRequest request, AuthorizationHeaderParameters parameters)
        {
            bool disableNonceCheck = false;
            if (Boolean.TryParse(ConfigurationManager.AppSettings["DisableNonceCheck"], out disableNonceCheck) && disableNonceCheck)
            {
                return;
            }
            string nonce = parameters.Nonce;
            if (nonce == null)
            {
                var exception = new AuthenticationException("Nonce not provided");
                IxneTor.LogAuthenticationFailure(exception);
                throw exception;
            }
            // Exactly one colon is required: "123:abc" splits into two parts, while "123" or
            // "1:2:3" is rejected.
            string[] nonceParts = nonce.Split(':');
            if (nonceParts.Length != 2)
            {
                var exception = new AuthenticationException("Nonce not formatted correctly");
                IxneTor.LogAuthenticationFailure(exception);
                throw exception;
            }

            // Nonce is formatted like [millisecond timestamp]:[nonce data]; parse millisecond time from first part
            long nonceOffset = 0;
            try
            {
                // Only FormatException is converted; a number too large for long raises
                // OverflowException, which propagates as is.
                nonceOffset = long.Parse(nonceParts[0], CultureInfo.InvariantCulture);
            }
            catch (FormatException ex)
            {
                var exception = new AuthenticationException("Nonce not formatted correctly", ex);
                IxneTor.LogAuthenticationFailure(exception);
                throw exception;
            }

            // Verify that the time is inside the time tolerance window
            long currentTimeMillis = (long)DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalMilliseconds;
            // Both bounds are inclusive: with a tolerance of 300000 and a current time of
            // 1000000000, timestamps from 999700000 to 1000300000 pass.
            if (nonceOffset < (currentTimeMillis - NonceToleranceMillis))
            {
                var exception = new AuthenticationException("Nonce time out of range (too old)");
                IxneTor.LogAuthenticationFailure(exception);
                throw exception;
            }

            if (nonceOffset > (currentTimeMillis + NonceToleranceMillis))
            {
                var exception = new AuthenticationException("Nonce time out of range (too new)");
                IxneTor.LogAuthenticationFailure(exception);
                throw exception;
            }

            // Register the nonce in the nonce cache to make sure it hasn't ever been used before
            if (nonceCache.Value.ValidateAndFlush(nonceOffset, nonce, request.UserHostAddress, currentTimeMillis - NonceToleranceMillis))
            {
                // Reached when the cache, given the nonce, client address and oldest acceptable
                // time, reports the nonce as already recorded.
                var exception = new AuthenticationException("Nonce already seen");
                IxneTor.LogAuthenticationFailure(exception);
                throw exception;
            }
        }

        static private bool ValidateBodyHash(HttpRequest request, AuthorizationHeaderParameters parameters)
        {
            bool disableBodyHashCheck = false;
            // Disabled only when the setting parses as true; otherwise a request without a body
            // hash in its header fails.
            if (Boolean.TryParse(ConfigurationManager.AppSettings["DisableBodyHashCheck"], out disableBodyHashCheck) && disableBodyHashCheck)
            {
                return true;
            }
            string authorizationHeaderBodyhash = parameters.BodyHash;
            if (authorizationHeaderBodyhash == null)
            {
                return false;
            }

            // Save the current position
            long oldPosition = request.InputStream.Position;
            try
            {
                // The reader is not disposed, since disposing it would close the InputStream that
                // the finally block seeks back.
                StreamReader sr = new StreamReader(request.InputStream);
                // The body is decoded as text by the reader and re-encoded with the request's
                // ContentEncoding before hashing; an empty body passes null to the hash generator.
                byte[] buffer = request.ContentLength == 0 ? null : request.ContentEncoding.GetBytes(sr.ReadToEnd());
                byte[] computedBodyHash = AuthorizationHeaderFactory.GenerateAuthorizationHeaderBodyhashValue(buffer);
                // String == compares the Base64 text ordinally and case-sensitively.
                return Convert.ToBase64String(computedBodyHash) == authorizationHeaderBodyhash;
            }
            finally
            {
                // Return back to the original position
                request.InputStream.Seek(oldPosition, SeekOrigin.Begin);
            }
        }

        static private SsoX509CertificateValidator CreateSsoCertificateValidator()
        {
            return CreateSsoCertificateValidator(tenantId: null);
        }

        [SuppressMessage("Microsoft.Naming", "CA2204:Literals should be spelled correctly", MessageId = "ComponentRegistryClientFactory")]
        static private SsoX509CertificateValidator CreateSsoCertificateValidator(string tenantId)
        {
            if (IxneTor.ComponentRegistryClientFactory == null)
            {
                throw new InvalidOperationException("EvteTo SSO Authentication Module ComponentRegistryClientFactory is not initialized.");
            }
            if (tenantId == null)
            {
                tenantId = IxneTor.ComponentRegistryClientFactory.Factory.DefaultUserTenant;
            }
            if (validators.ContainsKey(tenantId))
            {
                return validators[tenantId];
            }

            if (validators.ContainsKey(tenantId))
            {
                return validators[tenantId];
            }

            // Blocks on the asynchronous lookup; failures surface as AggregateException and
            // propagate to the caller.
            var certCollection = Task.Run(async () =>
            {
                var securityTokenService = (SSO2SecurityTokenServiceClient)(
                    await IxneTor.ComponentRegistryClientFactory.GetSecurityTokenServiceAsync());

                return securityTokenService.DownloadPublicCertificates(tenantId);
            }).Result;
            // The last certificate in the collection is taken as the issuer and the first as the
            // signing certificate, so with a single certificate it fills both roles; Export with
            // X509ContentType.Cert copies only the public certificate.
            var issuerCert = new X509Certificate2(certCollection[certCollection.Count - 1].Export(X509ContentType.Cert));
            var signingCert = new X509Certificate2(certCollection[0].Export(X509ContentType.Cert));
            var result = new SsoX509CertificateValidator() 
            {
                IssuerSubject = issuerCert.Subject, IssuerThumbprint = issuerCert.Thumbprint, SigningCertificate = signingCert 
            };
            // TryAdd keeps the first validator stored for a tenant if two requests raced to
            // download; this caller still returns its own.
            validators.TryAdd(tenantId, result);
            return result;
        }

        static private long InitializeNonceToleranceMillis()
        {
            long result;
            // A missing or unparsable setting falls back to the default; any parsable value,
            // including zero or a negative one, is used as is.
            if (!Int64.TryParse(ConfigurationManager.AppSettings["NonceTolerance"], out result))
            {
                result = Constants.NonceToleranceMillisDefault;
            }
            return result;
        }

        static private NonceCache InitializeNonceCache()
        {
            NonceCache result = new NonceCache();
            int cacheSize;
            if (!Int32.TryParse(ConfigurationManager.AppSettings["NonceCacheSize"], out cacheSize))
            {
                cacheSize = Constants.NonceCacheSizeDefault;
            }
            result.MaximumCacheSize = cacheSize;
            return result;
        }

        private bool AuthenticateSamlUser(AuthorizationHeaderParameters parameters)
        {
            string subjectToken = AuthorizationHeaderFactory.ReadSamlTokenFromAuthHeader(parameters);
            // A header without a SAML token fails authentication without logging.
            if (string.IsNullOrEmpty(subjectToken))
            {
                return false;
            }
            ClaimsIdentity identity = ReadIdentityFromToken(subjectToken);
            if (identity == null)
            {
                return false;
            }

            // The identity becomes the request's user only here, after all earlier checks have
            // passed.
            ClaimsPrincipal principal = new ClaimsPrincipal(identity);
            HttpContext.Current.User = principal;
            return true;
        }

        private ClaimsIdentity ReadIdentityFromToken(string tokenString)
        {
            EvteToSaml2SecurityTokenHandler tokenHandler = new EvteToSaml2SecurityTokenHandler();
            tokenHandler.Configuration = new SecurityTokenHandlerConfiguration();
            // Audience restriction is never enforced for these tokens.
            tokenHandler.Configuration.AudienceRestriction.AudienceMode = AudienceUriMode.Never;

            // A token that reads as something other than Saml2SecurityToken leaves token null, so
            // token.ValidTo below throws.
            Saml2SecurityToken token = tokenHandler.ReadToken(tokenString) as Saml2SecurityToken;

            // What tenant do we want?
            var tenant = ResolveTenant(tokenString);
            SsoX509CertificateValidator ssoCertValidator;
            // No tenant in the issuer URL means the default tenant's certificates are used.
            if (String.IsNullOrEmpty(tenant))
            {
                ssoCertValidator = CreateSsoCertificateValidator();
            }
            else
            {
                ssoCertValidator = CreateSsoCertificateValidator(tenant);
            }
            tokenHandler.CertificateValidator = ssoCertValidator;

            ConfigurationBasedIssuerNameRegistry issuerNameRegistry = new ConfigurationBasedIssuerNameRegistry();
            // Trusts only the issuer whose thumbprint was downloaded, mapping it to that issuer's
            // subject.
            issuerNameRegistry.AddTrustedIssuer(ssoCertValidator.IssuerThumbprint, ssoCertValidator.IssuerSubject);
            tokenHandler.Configuration.IssuerNameRegistry = issuerNameRegistry;
            // Set before any signature or validation check, so it holds the token's end time even
            // when authentication later fails.
            CookieExpires = token.ValidTo;
            
            // Check token signature
            bool bDisableSAMLTokenSignatureCheck = false;
            if (!Boolean.TryParse(ConfigurationManager.AppSettings["DisableSAMLTokenSignatureCheck"], out bDisableSAMLTokenSignatureCheck) || !bDisableSAMLTokenSignatureCheck)
            {
                if (!ValidateSAMLTokenSignature(tokenString, ssoCertValidator))
                    return null;
            }

            ReadOnlyCollection<ClaimsIdentity> identities;
            try
            {
                identities = tokenHandler.ValidateToken(token);
            }
            catch (SecurityTokenException)
            {
                // Dropping the tenant's cached validator, or the default tenant's when none was
                // named, makes the next request download fresh certificates.
                SsoX509CertificateValidator unusedValidator;

                // invalidate cached ssoCertValidator
                validators.TryRemove(String.IsNullOrEmpty(tenant) ? IxneTor.ComponentRegistryClientFactory.Factory.DefaultUserTenant : tenant, out unusedValidator);

                return null;
            }

            // Single throws unless the token yields exactly one identity.
            ClaimsIdentity result = identities.Single();

            // With SAML2, DoD CAC certs, Name is not present in the case of NameIdentifier format being anything besides Unspecified.  However, a perfectly
            // valid "UPN" is in the NameIdentifier.  This will populate the Name if it is null from the NameIdentifier value
            if (String.IsNullOrEmpty(result.Name))
            {
                var nameIdentifier = result.FindFirst(ClaimTypes.NameIdentifier);
                if (nameIdentifier != null)
                {
                    // The copied claim uses the identity's own NameClaimType, so result.Name
                    // returns it afterwards.
                    result.AddClaim(new Claim(result.NameClaimType, nameIdentifier.Value));
                }
            }

            // If there was a tenant passed then add a "CSP Tenant" claim so we can enforce that matching on a per endpoint basis with attribute security handler
            if (!String.IsNullOrWhiteSpace(tenant))
            {
                // Only a tenant taken from the issuer URL adds this claim; tokens resolved to the
                // default tenant get none.
                result.AddClaim(new Claim("CSP Tenant", tenant));
            }

            return result;
        }
    }
}
