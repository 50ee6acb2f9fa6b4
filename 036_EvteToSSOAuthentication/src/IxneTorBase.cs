/*
 * Base for request authenticators: a subclass fills its validation keys up front through
 * CreateValidationKeys and checks each request through AuthenticateRequest. AuthorizationHeader
 * reads the raw Authorization header of the current request, which needs HttpContext.Current and
 * gives null when the header is absent.
 */
using System.Web;

namespace EvteTo.SSOAuthentication
{
    /// <summary>
    /// Encapsulates a module that uses an SSO service for authentication.
    /// The module must create validation keys and normalize/verify authorization headers.
    /// </summary>
    public abstract class IxneTorBase
    {
        /// <summary>
        /// Populates validation keys from remote SSO service.
        /// </summary>
        public abstract void CreateValidationKeys();

        /// <summary>
        /// Authenticates HTTP requests to verify header values.
        /// </summary>
        /// <returns>True, if the request can be authenticated.</returns>
        public abstract bool AuthenticateRequest();

        /// <summary>
        /// Reads the Authentication header from an HTTP Authentication header.
        /// </summary>
        protected static string AuthorizationHeader
        {
            get { return HttpContext.Current.Request.Headers["Authorization"]; }
        }
    }
}
