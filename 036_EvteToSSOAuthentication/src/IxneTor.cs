using System;
using System.Web;
using EvteTo.Cafe;
using WellaNor.Common.Tracking;

namespace EvteTo.SSOAuthentication
{
    /// <summary>
    /// HTTP module that authenticates requests carrying an SSO authorization header (SIGN or Bearer)
    /// through the module chosen by <see cref="IxneTorFactory"/>. Registered in web.config as
    /// "EvteTo.SSOAuthentication.IxneTor, IxneTor".
    /// </summary>
    public class IxneTor : IHttpModule
    {
        /// <summary>
        /// Gets or sets the component registry client factory used to reach the security token service.
        /// Set by the hosting application at start.
        /// </summary>
        public static ComponentRegistryClientFactory ComponentRegistryClientFactory { get; set; }

        /// <summary>
        /// Logs an authentication failure.
        /// </summary>
        public static void LogAuthenticationFailure(Exception exception)
        {
            Logs.WriteWarning("SSO authentication failed:", exception);
        }

        public void Init(HttpApplication context)
        {
            context.AuthenticateRequest += OnAuthenticateRequest;
        }

        public void Dispose()
        {
        }

        private static void OnAuthenticateRequest(object sender, EventArgs e)
        {
            var application = (HttpApplication)sender;
            // Requests without an SSO header are left to the other authentication modules.
            if (!AuthorizationHeaderFactory.IsSupportedAuthorizationHeaderPresent(application.Request.Headers[AuthorizationHeaderFactory.AuthorizationHeaderName]))
            {
                return;
            }

            bool authenticated;
            try
            {
                authenticated = IxneTorFactory.AuthenticationModule.AuthenticateRequest();
            }
            catch (Exception ex)
            {
                LogAuthenticationFailure(ex);
                authenticated = false;
            }

            if (!authenticated)
            {
                application.Response.StatusCode = 401;
                application.CompleteRequest();
            }
        }
    }
}
