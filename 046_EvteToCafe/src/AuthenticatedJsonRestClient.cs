using System;
using System.Diagnostics.CodeAnalysis;
using System.Net.Http.Formatting;
using System.Net.Http.Headers;
using System.Net.Http;
using EvteTo.Cafe.ComponentRegistryTypes;

namespace EvteTo.Cafe
{
    /// <summary>
    /// Authenticated Json Rest Client
    /// </summary>
    public class AuthenticatedJsonRestClient : JsonRestClient
    {
        #region Constructors

        /// <summary>
        /// Initialize a new instance of the AuthenticatedJsonRestClient
        /// </summary>
        /// <param name="baseUri">The base address at which this service resides</param>
        /// <param name="trustedServerCertificateTest">A predicate to use to determine trusted server certificates</param>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "Handlers are destroyed with HttpClient")]
        protected AuthenticatedJsonRestClient(Uri baseUri, TrustedCertificatePredicate trustedServerCertificateTest)
            : base(null)
        {
            // With no security token, requests go through the server-certificate handler only and
            // are not signed.
            ServerAuthenticationMessageHandler serverAuthHandler = new ServerAuthenticationMessageHandler(trustedServerCertificateTest);

            // HttpClient owns the handler chain and disposes it along with itself.
            this.HttpClient = new HttpClient(serverAuthHandler);
            this.HttpClient.BaseAddress = EnsureUriEndsWithSlash(baseUri);
        }

        /// <summary>
        /// Initialize a new instance of the AuthenticatedJsonRestClient
        /// </summary>
        /// <param name="baseUri">The base address at which this service resides</param>
        /// <param name="authenticationToken">The security token containing the identity context for requests</param>
        /// <param name="trustedServerCertificateTest">A predicate to use to determine trusted server certificates</param>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "Handlers are destroyed with HttpClient")]
        protected AuthenticatedJsonRestClient(Uri baseUri, SecurityContext authenticationToken, TrustedCertificatePredicate trustedServerCertificateTest)
            : base(null)
        {
            // The token is stored and also given to the signing handler, so the two must stay the
            // same object.
            SecurityToken = authenticationToken;

            ServerAuthenticationMessageHandler serverAuthHandler = new ServerAuthenticationMessageHandler(trustedServerCertificateTest);
            // Order of the chain: signing runs first and passes to the certificate-check handler,
            // which sends the request.
            SignRestRequestMessageHandler signRestHandler = new SignRestRequestMessageHandler(authenticationToken, serverAuthHandler);

            this.HttpClient = new HttpClient(signRestHandler);
            this.HttpClient.BaseAddress = EnsureUriEndsWithSlash(baseUri);
        }

        /// <summary>
        /// Initialize a new instance of the AuthenticatedJsonRestClient
        /// </summary>
        /// <param name="factory">A factory for creating pre-configured clients of various types</param>
        /// <param name="endpoint">The destination endpoint for which to create the client</param>
        /// <param name="authenticationToken">The security token containing the identity context for requests</param>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "Handlers are destroyed with HttpClient")]
        protected AuthenticatedJsonRestClient(ICafeServiceClientFactory factory, Endpoint endpoint, SecurityContext authenticationToken)
            :base(null)
        {
            // The endpoint and the factory's certificate predicate together decide which server
            // certificates are accepted.
            SecurityToken = authenticationToken;

            var serverAuthHandler = new ServerAuthenticationMessageHandler(endpoint, factory.TrustedCertificatePredicate);
            var signRestRequestHandler = new SignRestRequestMessageHandler(authenticationToken, serverAuthHandler);

            HttpClient = new HttpClient(signRestRequestHandler);
            // endpoint.Uri must not be null; if it is, EnsureUriEndsWithSlash throws
            // InvalidOperationException.
            HttpClient.BaseAddress = EnsureUriEndsWithSlash(endpoint.Uri);
        }

        /// <summary>
        /// Initializes a new instance of the AuthenticatedJsonRestClient using the default certificate validation
        /// </summary>        
        private AuthenticatedJsonRestClient()
            : base(null)
        {
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Gets the security token
        /// </summary>
        public SecurityContext SecurityToken { get; protected set;  }

        /// <summary>
        /// Ensures the provided URL ends with a '/'
        /// </summary>
        /// <param name="serviceUri">The base URL to ensure ends with a '/'</param>
        public static Uri EnsureUriEndsWithSlash(Uri serviceUri)
        {
            if (serviceUri == null)
            {
                throw new InvalidOperationException("Uri not defined");
            }

            if (!serviceUri.PathAndQuery.EndsWith("/", StringComparison.OrdinalIgnoreCase))
            {
                // .NET does not append a '/' to the end of the PathAndQuery for us so we must do so as 
                // this break logic that appends the controllers 'relative' endpoint address to this Uri.
                serviceUri = new Uri(serviceUri.OriginalString + "/");
            }

            return serviceUri;
        }

        /// <summary>
        /// Initializes the derived client using the Endpoint, SecurityContext and TrustedCertificatePredicate
        /// provided in the constructor
        /// </summary>
        /// <param name="endpoint">The destination endpoint for the client (none for the component registry's own clients)</param>
        public virtual void Initialize(Endpoint endpoint = null)
        {
            // Each call adds one more Accept entry to the shared default headers, so calling
            // Initialize twice leaves a duplicate.
            AddDefaultAcceptHeader(endpoint);

            // .NET 4.5 uses HTTP Expect Continue by default, but we cannot control when or how it is used,
            // so we explicitly disable it so that we don't have to depend on the built-in behavior in the
            // future.  This causes double-sends of large blocks of data.
            this.HttpClient.DefaultRequestHeaders.ExpectContinue = false;
        }

        /// <summary>
        /// Adds an Accept Header to specify the JSON mime type
        /// </summary>
        /// <param name="endpoint">This param is reserved for future usage</param>
        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "endpoint", Justification = "Reserved for future usage")]
        public virtual void AddDefaultAcceptHeader(Endpoint endpoint)
        {
            MediaTypeWithQualityHeaderValue acceptHeaderJson = new MediaTypeWithQualityHeaderValue("application/json");

            // The version parameter goes out with every request, for example "Accept:
            // application/json; version=6.2".
            acceptHeaderJson.Parameters.Add(new NameValueHeaderValue("version", "6.2"));
            this.HttpClient.DefaultRequestHeaders.Accept.Add(acceptHeaderJson);
        }
        #endregion
    }
}
