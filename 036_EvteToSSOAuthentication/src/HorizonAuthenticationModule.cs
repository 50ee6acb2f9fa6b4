/*
 * Authenticates an HTTP request from an OAuth JWT in its Authorization header and, on success,
 * sets the request's user. AuthenticateOAuthUser reads the token, ResolveTenant takes a tenant
 * from its prn claim, and GetTenantPublicKey finds that tenant's RSA key, falling back to the
 * default tenant's key. Keys are downloaded once per tenant through CreateValidationKeys, rebuilt
 * from decimal modulus and exponent strings, and kept in a static dictionary shared by all
 * instances and requests. IxneTor.ComponentRegistryClientFactory must be set before any key is
 * fetched.
 */
using System;
using System.Collections.Concurrent;
using System.Globalization;
using System.IdentityModel.Tokens;
using System.IdentityModel.Tokens.Jwt;
using RsaSecurityKey = Microsoft.IdentityModel.Tokens.RsaSecurityKey;
using SecurityToken = Microsoft.IdentityModel.Tokens.SecurityToken;
using SecurityTokenException = Microsoft.IdentityModel.Tokens.SecurityTokenException;
using TokenValidationParameters = Microsoft.IdentityModel.Tokens.TokenValidationParameters;
using System.Linq;
using System.Numerics;
using System.Security.Claims;
using System.Threading.Tasks;
using System.Web;
using EvteTo.Cafe;
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography;

namespace EvteTo.SSOAuthentication
{
    /// <summary>
    /// A module that supports Horizon authentication.
    /// </summary>
    public class HorizonAuthenticationModule : IxneTorBase
    {
        /// <summary>
        /// Per-tenant signing keys keyed by tenant id; entries are added here and never removed in
        /// this class, so a key downloaded once is used for the life of the process.
        /// </summary>
        static private ConcurrentDictionary<string, RsaSecurityKey> validators = new ConcurrentDictionary<string, RsaSecurityKey>();

        /// <summary>
        /// Authenticates HTTP requests to verify header values.
        /// </summary>
        /// <returns>True, if the request can be authenticated.</returns>
        public override bool AuthenticateRequest()
        {
            return AuthenticateOAuthUser();
        }

        /// <summary>
        /// Populates validation keys from remote SSO service.
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        public override void CreateValidationKeys()
        {
            // A null tenant makes the private overload use the default tenant, so this preloads
            // that tenant's key; download failures propagate to the caller.
            CreateValidationKeys(null);
        }

        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        [SuppressMessage("Microsoft.Naming", "CA2204:Literals should be spelled correctly", MessageId = "ComponentRegistryClientFactory")]
        static private RsaSecurityKey CreateValidationKeys(string tenantId)
        {
            if (IxneTor.ComponentRegistryClientFactory == null)
            {
                throw new InvalidOperationException("EvteTo SSO Authentication Module ComponentRegistryClientFactory is not initialized.");
            }
            if (tenantId == null)
            {
                tenantId = IxneTor.ComponentRegistryClientFactory.Factory.DefaultUserTenant;
            }
            // This check and the later TryAdd are separate steps, so two requests for a new tenant
            // can both download; TryAdd keeps the first key stored, and the other caller still
            // returns its own copy.
            if (validators.ContainsKey(tenantId))
            {
                return validators[tenantId];
            }

            // Runs the asynchronous lookup on the thread pool and blocks on Result, so a failure
            // surfaces as an AggregateException.
            var jwkKey = Task.Run(async () =>
            {
                var securityTokenService = (HorizonSecurityTokenServiceClient)(
                    await IxneTor.ComponentRegistryClientFactory.GetSecurityTokenServiceAsync());

                return securityTokenService.DownloadPublicCertificates(tenantId);
            }).Result;
            // PROV_RSA_AES: the token library checks RS256 with this provider as it is (Mono cannot reopen another one on its container).
            var rsaKey = new RSACryptoServiceProvider(new CspParameters(24));
            // Modulus and exponent arrive as decimal strings, parsed with the invariant culture;
            // RSAParameters needs them as unsigned big-endian bytes.
            var x = BigInteger.Parse(jwkKey.Modulus, CultureInfo.InvariantCulture);
            var y = BigInteger.Parse(jwkKey.Exponent, CultureInfo.InvariantCulture);
            rsaKey.ImportParameters(
                new RSAParameters()
                {
                    Modulus = ConvertBigIntToBigEndianArray(x),
                    Exponent = ConvertBigIntToBigEndianArray(y)
                });
            var result = new RsaSecurityKey(rsaKey);
            validators.TryAdd(tenantId, result);
            return result;
        }

        /// <summary>
        /// Attempts to authenticate HTTP requests using OAuth.
        /// </summary>
        /// <returns>True, if the user signed with OAuth dedcares their identity successfully.</returns>
        static private bool AuthenticateOAuthUser()
        {
            // Only SecurityTokenException is caught and logged as a failure; other exceptions from
            // reading the header or validating the token reach the caller.
            try
            {
                EvteToJwtSecurityTokenHandler tokenHandler = new EvteToJwtSecurityTokenHandler();
                var oauthToken = AuthorizationHeaderFactory.ReadOAuthTokenFromAuthHeader(AuthorizationHeader);
                if (string.IsNullOrEmpty(oauthToken))
                {
                    return false;
                }
                // Tenant is null when the token cannot be read or has no prn claim;
                // GetTenantPublicKey then returns null and the request fails.
                var tenant = ResolveTenant(oauthToken, tokenHandler);
                // Only the signing key is set; audience and issuer are not checked.
                var tokenValidationParameters = new TokenValidationParameters()
                {
                    IssuerSigningKey = GetTenantPublicKey(tenant),
                    ValidateAudience = false,
                    ValidateIssuer = false,
                };
                if (tokenValidationParameters.IssuerSigningKey == null)
                {
                    return false;
                }
                SecurityToken outToken;
                var principal = tokenHandler.ValidateToken(
                    oauthToken,
                    tokenValidationParameters,
                    out outToken);
                if (principal == null || principal.Identity == null)
                {
                    return false;
                }
                // The validated principal becomes the user seen by later code handling this
                // request.
                HttpContext.Current.User = principal;
                return true;
            }
            catch(SecurityTokenException ex)
            {
                IxneTor.LogAuthenticationFailure(ex);
                return false;
            }
        }

        /// <summary>
        /// Parses the Tenant part of the JWT token string
        /// </summary>
        /// <param name="tokenString">JWT token string</param>
        /// <returns>Tenant id | null</returns>
        static private string ResolveTenant(string tokenString, EvteToJwtSecurityTokenHandler tokenHandler)
        {
            JwtSecurityToken tokenSaml2;
            try
            {
                tokenSaml2 = tokenHandler.ReadToken(tokenString) as JwtSecurityToken;
            }
            catch (ArgumentException)
            {
                return null;
            }
            if (tokenSaml2 == null)
            {
                return null;
            }
            var prn = tokenSaml2.Claims.Where(c => c.Type == "prn").LastOrDefault();
            return prn == null ? null : prn.Value.Split('@').LastOrDefault();
        }

        /// <summary>
        /// Fetches the public key for the tenant
        /// </summary>
        /// <param name="tenant">Tenant name</param>
        /// <returns>Validation key</returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        static private RsaSecurityKey GetTenantPublicKey(string tenant)
        {
            try
            {
                // A null tenant makes ContainsKey throw ArgumentNullException, which the outer
                // catch turns into a null key.
                if (validators.ContainsKey(tenant))
                {
                    return validators[tenant];
                }
                try
                {
                    // Fills the cache for this tenant if its key can be downloaded; any failure,
                    // including a missing client factory, is ignored here.
                    CreateValidationKeys(tenant);
                }
                catch (Exception)
                {
                    // No key of the tenant's own: the default tenant's key is tried below.
                }
                if (validators.ContainsKey(tenant))
                {
                    return validators[tenant];
                }
                // When the tenant has no key, the default tenant's key is used only if it is
                // already cached; it is not downloaded here.
                var tenantSSPS = IxneTor.ComponentRegistryClientFactory.Factory.DefaultUserTenant;
                if(validators.ContainsKey(tenantSSPS))
                {
                    return validators[tenantSSPS];
                }
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Converts a big integer to big endian represetnation.
        /// </summary>
        static private byte[] ConvertBigIntToBigEndianArray(BigInteger value)
        {
            // ToByteArray gives little-endian two's complement, which for a positive value whose
            // top bit is set ends in an extra 0x00 sign byte; after reversing, that byte leads and
            // is dropped.
            var result = value.ToByteArray();
            Array.Reverse(result);
            // Counts down from the full length once per leading zero byte; for 255 the bytes are
            // {0xFF,0x00}, reversed {0x00,0xFF}, so this ends at 1 and the copy yields {0xFF}.
            // Zero yields an empty array.
            var indexOfFirstNonZeroByte = result.Length;
            foreach (var b in result)
            {
                if (b != 0)
                {
                    break;
                }
                --indexOfFirstNonZeroByte;
            }
            var rsaParamsValue2 = new byte[indexOfFirstNonZeroByte];
            Array.Copy(
                result,
                result.Length - indexOfFirstNonZeroByte,
                rsaParamsValue2,
                0,
                indexOfFirstNonZeroByte);
            return rsaParamsValue2;
        }
    }
}
