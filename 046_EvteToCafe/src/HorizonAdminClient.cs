/*
 * Deletes OAuth2 client registrations for one tenant through a JSON REST admin API. The
 * constructor derives the admin base URL from the token service URI and the tenant, and builds an
 * HttpClient around a certificate-checking handler with cookies turned off. Login asks the token
 * service for a bearer token with the stored admin credentials and keeps it. DeleteLocalPrincipal
 * sends that token in the Authorization header, so Login has to run before it. Dispose releases
 * the handler and then lets the base class clean up.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Diagnostics.Tracing;
using System.Globalization;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading;
using System.Threading.Tasks;

namespace EvteTo.Cafe
{
    public class HorizonAdminClient : JsonRestClient, ISSOAdminClient
    {
        /// <summary>
        /// Sent as the Accept header on every request and passed as the media type when a client is
        /// deleted.
        /// </summary>
        private const string GetOAuth2ClientsMediaType = "application/vnd.evteto.horizon.manager.oauth2client+json";

        public const string LogCategory = "EvteTo.Cafe";

        private ServerAuthenticationMessageHandler httpHandler;

        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "sts")]
        public HorizonAdminClient(string ssoAdminUserName,
                                string ssoAdminPassword,
                                string tenant,
                                ISecurityTokenServiceClient stsClient,
                                TrustedCertificatePredicate isTrustedCertificate)
            : base(null)
        {
            if (stsClient == null)
            {
                throw new ArgumentNullException("stsClient");
            }

            this.STSClient = stsClient;
            this.UserName = ssoAdminUserName;
            this.Password = ssoAdminPassword;
            this.Tenant = tenant;

            // Only the scheme, host and port of the token service URI are kept. With tenant t1 the
            // path becomes /SAAS/t/t1/jersey/manager/api/, and the trailing slash makes relative
            // URIs such as oauth2clients/x append to the base instead of replacing its last
            // segment.
            this.SSOAdminUrl = string.Format(CultureInfo.InvariantCulture, "{0}/SAAS/t/{1}/jersey/manager/api/",
                stsClient.Uri.GetLeftPart(UriPartial.Authority), tenant);

            // The handler decides which server certificates to accept through the supplied
            // predicate; the field keeps it so Dispose can release it.
            this.httpHandler = new ServerAuthenticationMessageHandler(isTrustedCertificate);

            // do not use cookies - prevent jsessionid cookies to be used for sticky sessions to break anything
            this.httpHandler.UseCookies = false;

            this.HttpClient = new HttpClient(httpHandler);
            this.HttpClient.BaseAddress = new Uri(this.SSOAdminUrl);
            this.HttpClient.DefaultRequestHeaders.Accept.Add(
                new MediaTypeWithQualityHeaderValue(GetOAuth2ClientsMediaType)
            );
        }

        private ISecurityTokenServiceClient STSClient { get; set; }

        private string UserName { get; set; }

        private string Password { get; set; }

        private string Tenant { get; set; }

        private string SSOAdminUrl { get; set; }

        private string LoginOAuthToken { get; set; }

        /// <summary>
        /// The message names the client's base address and a fixed service identifier, not the
        /// principal that failed.
        /// </summary>
        private string DeleteExceptionMessage
        {
            get
            {
                const string DeleteClientUrlIdentifier = "endpoints/types/sso";
                return string.Format(CultureInfo.InvariantCulture,
                    "Horizon Client deletion failed. URL: {0} SERVICE: {1}",
                    this.HttpClient.BaseAddress.ToString(),
                    DeleteClientUrlIdentifier
                );
            }
        }

        /// <summary>
        /// Builds oauth2clients/{principalName} relative to the admin base URL and runs the delete
        /// synchronously by blocking on a thread-pool task.
        /// </summary>
        public void DeleteLocalPrincipal(string principalName)
        {
            try
            {
                var relativeUri = string.Format(CultureInfo.InvariantCulture, "oauth2clients/{0}", principalName);
                var url = new Uri(relativeUri, UriKind.Relative);
                // Sets the default header on the shared HttpClient, so later requests from this
                // instance also carry whichever token the most recent Login stored.
                this.HttpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("HZN", LoginOAuthToken);
                var deleteTask = Task.Run(() => this.DeleteResource(url, GetOAuth2ClientsMediaType, CancellationToken.None));

                bool success = deleteTask.GetAwaiter().GetResult();
                if (!success)
                {
                    // A false result is turned into an exception, so a normal return means the
                    // delete reported success.
                    throw new ApplicationException(this.DeleteExceptionMessage);
                }
            }
            catch (Exception e)
            {
                // This catch also receives the ApplicationException thrown above, so callers get
                // one ApplicationException with the first failure as its inner exception.
                throw new ApplicationException(DeleteExceptionMessage, e);
            }
        }

        /// <summary>
        /// Replaces the stored token on each call; credentials and tenant come from the
        /// constructor.
        /// </summary>
        public void Login()
        {
            var securityContext = this.STSClient.RequestBearerToken(this.Tenant, this.UserName, this.Password);
            this.LoginOAuthToken = securityContext.Token;
        }
        /// <summary>
        /// The handler is disposed only on an explicit Dispose, not from a finalizer, and before
        /// the base class.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && httpHandler != null)
            {
                httpHandler.Dispose();
            }

            base.Dispose(disposing);
        }

    }

}
