/*
 * Talks to a token service over HTTP to get a bearer session token from a user name and password,
 * OAuth access tokens by client-credentials or password grant, and a tenant's public key. The
 * constructor makes sure the endpoint URI ends in "/" and builds an HttpClient that sends a JSON
 * Accept header and has a base address of scheme and authority only. Each public method builds a
 * tenant route, calls the inherited JSON helpers and wraps any failure in an
 * AuthenticationException that names the base address. The OAuth methods set the client's default
 * Authorization header, which then stays on every later request, and keep the last UserAccess.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.Serialization.Json;
using System.Security;
using System.Security.Authentication;
using System.Security.Cryptography.X509Certificates;
using System.Threading;
using System.Threading.Tasks;
using WellaNor.Common;
using WellaNor.Common.Client;
using Newtonsoft.Json;

namespace EvteTo.Cafe
{
    public class HorizonSecurityTokenServiceClient : JsonRestClient, ISecurityTokenServiceClient
    {
        /// <summary>
        /// Throws InvalidOperationException before anything is built if the endpoint has no Uri.
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope")]
        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "sts")]
        public HorizonSecurityTokenServiceClient(ComponentRegistryTypes.Endpoint stsEndpoint, TrustedCertificatePredicate isTrustedCertificate)
            : base(null)
        {
            if (stsEndpoint.Uri == null)
            {
                throw new InvalidOperationException("Uri not defined");
            }

            if (!stsEndpoint.Uri.PathAndQuery.EndsWith("/", StringComparison.OrdinalIgnoreCase))
            {
                stsEndpoint.Uri = new Uri(stsEndpoint.Uri.OriginalString + "/");
            }

            this.Endpoint = stsEndpoint;

            // The handler gets the endpoint and the trust predicate; cookies are off, so no cookie
            // is carried from one request to the next.
            var handler = new ServerAuthenticationMessageHandler(stsEndpoint, isTrustedCertificate);
            handler.UseCookies = false;
            this.HttpClient = new HttpClient(handler);
            this.HttpClient.BaseAddress = this.Uri;
            this.HttpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
        }

        /// <summary>
        /// Uri is rebuilt from Endpoint on each read, but HttpClient.BaseAddress was fixed in the
        /// constructor, so changing Endpoint later does not change where requests go.
        /// </summary>
        public ComponentRegistryTypes.Endpoint Endpoint { get; set; }

        /// <summary>
        /// Set only by the two holder-of-key methods, and only after a token response is received.
        /// </summary>
        public UserAccess UserAccess { get; private set; }

        public Uri Uri 
        { 
            get 
            {
                return new Uri(string.Format(CultureInfo.InvariantCulture, "{0}{1}{2}", this.Endpoint.Uri.Scheme, Uri.SchemeDelimiter, this.Endpoint.Uri.Authority));
            }
        }

        /// <summary>
        /// Blocks until the login finishes, including the helper's optional second attempt. Any
        /// exception, whatever its type, is rethrown as an AuthenticationException with the
        /// original as its inner exception.
        /// </summary>
        public SecurityContext RequestBearerToken(string tenant, string userName, string password)
        {
            var route = string.Format(CultureInfo.InvariantCulture, "SAAS/t/{0}/API/1.0/REST/auth/system/login", tenant);
            var relativeUri = new Uri(route, UriKind.Relative);

            try
            {
                var userSession = this.RequesBearerTokenLogin(userName, password, relativeUri);
                return new SecurityContext(
                    tenant,
                    userSession.SessionToken,
                    AuthorizationType.OAuth2);
            }
            catch (Exception ex)
            {
                // The message shows only the base address, not the tenant route, and a fixed
                // service label.
                var errMsg = string.Format(CultureInfo.InvariantCulture, "Token request failed. URL: {0} SERVICE: {1}", this.HttpClient.BaseAddress.ToString(), "endpoints/types/sso");
                throw new AuthenticationException(errMsg, ex);
            }
        }

        /// <summary>
        /// Sends a client-credentials grant with no body. The expiry is counted from now, so an
        /// ExpiresIn of 3600 gives UtcNow plus one hour.
        /// </summary>
        public async Task<SecurityContext> RequestHolderOfKeyTokenAsync(string tenant, X509Certificate2 certificate)
        {
            try
            {
                string encodedClientIdAndSecret = Certificates.GetBase64ClientIdAndSecretFromCertificate(certificate);
                string route = string.Format(CultureInfo.InvariantCulture, "SAAS/t/{0}/auth/oauthtoken?grant_type=client_credentials", tenant);
                var relativeUri = new Uri(route, UriKind.Relative);
                // This header stays on the shared client after the call returns, even when the
                // call fails.
                this.HttpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", encodedClientIdAndSecret);
                var userAccess = await this.PostResource<object, UserAccess>(relativeUri, null);
                this.UserAccess = userAccess;
                return new SecurityContext(
                    tenant, 
                    this.UserAccess.AccessToken, 
                    certificate,
                    false,
                    false,
                    DateTime.UtcNow.AddSeconds(this.UserAccess.ExpiresIn),
                    AuthorizationType.OAuth2);
            }
            catch (Exception ex)
            {
                var errMsg = string.Format(CultureInfo.InvariantCulture, "OAuth token request failed. URL: {0} SERVICE: {1}", this.HttpClient.BaseAddress.ToString(), "endpoints/types/sso");
                throw new AuthenticationException(errMsg, ex);
            }
        }

        public async Task<SecurityContext> RequestHolderOfKeyTokenFromCredentialsAsync(string tenant, string userName, string password, X509Certificate2 certificate)
        {
            SecurityContext securityContext = null;
            var success = false;
            // Two attempts in total, so at most one 15 second pause; if both hit the warm-up error
            // the last failure is thrown as an AuthenticationException.
            var remainingAttempts = 2;
            // These steps run outside the try, so a failure while reading the certificate is not
            // wrapped as an AuthenticationException.
            string encodedClientIdAndSecret = Certificates.GetBase64ClientIdAndSecretFromCertificate(certificate);
            string route = string.Format(CultureInfo.InvariantCulture, "SAAS/t/{0}/auth/oauthtoken?grant_type=password", tenant);
            var relativeUri = new Uri(route, UriKind.Relative);
            this.HttpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", encodedClientIdAndSecret);
            do
            {
                try
                {
                    var userAccess = await this.RequestHolderOfKeyTokenFromCredentialsLogin(userName, password, relativeUri);
                    this.UserAccess = userAccess;
                    securityContext = new SecurityContext(
                        tenant,
                        this.UserAccess.AccessToken,
                        certificate,
                        false,
                        false,
                        DateTime.UtcNow.AddSeconds(this.UserAccess.ExpiresIn),
                        AuthorizationType.OAuth2);
                    success = true;
                }
                catch (Exception ex)
                {
                    // Treats a 401 as a warm-up only by matching message text: an
                    // HtmlResponseException starting "Unauthorized (401)" that contains the JSON
                    // error_description "Client is not found.".
                    var isTokenServiceWarmingUp = (ex is HtmlResponseException && ex.Message.StartsWith("Unauthorized (401)", StringComparison.OrdinalIgnoreCase) && ex.Message.Contains("\"error_description\": \"Client is not found.\""));
                    // Any other error is thrown at once. A first warm-up leaves one attempt and
                    // sleeps; a second leaves zero and throws.
                    remainingAttempts--;
                    if (isTokenServiceWarmingUp && remainingAttempts > 0)
                    {
                        // Thread.Sleep blocks the calling thread for 15 seconds inside this async
                        // method instead of awaiting.
                        Thread.Sleep(15000);
                    }
                    else
                    {
                        var errMsg = string.Format(CultureInfo.InvariantCulture, "OAuth token request failed. URL: {0} SERVICE: {1}", this.HttpClient.BaseAddress.ToString(), "endpoints/types/sso");
                        throw new AuthenticationException(errMsg, ex);
                    }
                }
            }
            while (!success && remainingAttempts > 0);

            // The loop ends only on success or by throwing, so securityContext has been set here.
            return securityContext;
        }

        public JwkPublicKey DownloadPublicCertificates(string tenantId)
        {
            try
            {
                string route = string.Format(CultureInfo.InvariantCulture, "SAAS/t/{0}/API/1.0/REST/auth/token?attribute=publicKey&tenant={0}", tenantId);
                var relativeUri = new Uri(route, UriKind.Relative);
                var resource = this.GetResource<JwkPublicKey>(relativeUri);

                return resource.Result;
            }
            catch (Exception ex)
            {
                var errMsg = string.Format(CultureInfo.InvariantCulture, "Public key request failed. URL: {0} SERVICE: {1}", this.HttpClient.BaseAddress.ToString(), "endpoints/types/sso");
                throw new AuthenticationException(errMsg, ex);
            }
        }

        /// <summary>
        /// Tries the part before "@" first, and then the full name only after a 400 "Invalid
        /// username or password".
        /// </summary>
        private UserSession RequesBearerTokenLogin(string fullUserName, string password, Uri resource)
        {
            // "user@domain" gives "user"; a name with no "@", or one starting with "@", gives an
            // empty string, so the full name is sent and no retry is made.
            var domainUser = fullUserName.Contains("@") ? fullUserName.Split('@')[0] : string.Empty;

            var login = new Login
            {
                // first we'll try with the domain part
                UserName = !string.IsNullOrEmpty(domainUser) ? domainUser : fullUserName,
                Password = password
            };

            try
            {
                var result = this.PostResource<Login, UserSession>(resource, login);
                                
                // Result wraps request failures in AggregateException, which is why the catch
                // below takes that type and flattens it.
                return result.Result;
            }
            catch (AggregateException ex)
            {
                // retry using full user name if invalid username and password with domain part
                if (ex != null && ex.Flatten().InnerExceptions.Any(ie => ie is HtmlResponseException && ie.Message.StartsWith("Bad Request (400)", StringComparison.OrdinalIgnoreCase) && ie.Message.Contains("Invalid username or password")) && !string.IsNullOrEmpty(domainUser))
                {
                    // The retry keeps the same password; a second failure escapes as an
                    // AggregateException to RequestBearerToken.
                    login.UserName = fullUserName;
                    var result = this.PostResource<Login, UserSession>(resource, login);

                    return result.Result;
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Awaits the helper, so exceptions arrive unwrapped and are matched directly, not through
        /// AggregateException.
        /// </summary>
        private async Task<UserAccess> RequestHolderOfKeyTokenFromCredentialsLogin(string fullUserName, string password, Uri resource)
        {
            UserAccess userAccess = null;
            // The flag moves the retry out of the catch block and into a second await below.
            bool retryTfc30 = false;
            var domainUser = fullUserName.Contains("@") ? fullUserName.Split('@')[0] : string.Empty;
            var login = new Dictionary<string, string>
            {
                { "username", string.Empty },
                { "password", password },
            };

            // first we'll try with the domain part
            login["username"] = !string.IsNullOrEmpty(domainUser) ? domainUser : fullUserName;

            try
            {
                userAccess = await this.PostResource<UserAccess>(resource, login, CancellationToken.None);
            }
            catch (Exception ex)
            {
                // Requires the JSON error_description text exactly and a non-empty part before
                // "@"; every other failure is rethrown unchanged.
                if (ex is HtmlResponseException && ex.Message.StartsWith("Bad Request (400)", StringComparison.OrdinalIgnoreCase) && ex.Message.Contains("\"error_description\": \"Invalid username or password\"") && !string.IsNullOrEmpty(domainUser))
                {
                    retryTfc30 = true;
                }
                else
                {
                    throw;
                }
            }

            if (retryTfc30)
            {
                login["username"] = fullUserName;
                // If this second post fails, the exception goes to the caller's loop, which throws
                // it as an AuthenticationException unless it matches the warm-up test.
                userAccess = await this.PostResource<UserAccess>(resource, login, CancellationToken.None);
            }

            return userAccess;
        }
    }
}
