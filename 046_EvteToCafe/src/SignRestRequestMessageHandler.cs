using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

namespace EvteTo.Cafe
{
    /// <summary>
    /// Puts the Authorization header built from the security token on each request (a "SIGN"
    /// header over method, URL and body for SAML tokens, "Bearer" for OAuth2), then hands the
    /// request to the inner handler.
    /// </summary>
    public class SignRestRequestMessageHandler : DelegatingHandler
    {
        private readonly SecurityContext securityToken;

        public SignRestRequestMessageHandler(SecurityContext securityToken, HttpMessageHandler innerHandler)
            : base(innerHandler)
        {
            this.securityToken = securityToken;
        }

        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            byte[] body = null;
            if (request.Content != null)
            {
                // The body is buffered, so reading it here leaves it whole for the send.
                body = await request.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
            }

            // The server checks the signature against its raw URL: path and query.
            request.Headers.Authorization = AuthorizationHeaderFactory.BuildAuthorizationHeader(
                request.Method.Method, request.RequestUri, request.RequestUri.PathAndQuery, body, this.securityToken);

            return await base.SendAsync(request, cancellationToken).ConfigureAwait(false);
        }
    }
}
