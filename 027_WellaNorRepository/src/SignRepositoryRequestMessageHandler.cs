#pragma warning disable 1591
// Tell StyleCop to ignore warnings about the following code
#pragma warning disable

using System;
using System.Data.Services.Client;
using System.Diagnostics.CodeAnalysis;
using WellaNor.Common.Tracking;
using EvteTo.Cafe;

namespace WellaNor.Repository
{
    /// <summary>
    /// The signing solution bearer token provides support for an solution accessing the repository  It addes an HTTP authorizationheader containing the
    /// messages timestamp, the solution users certificate and a signature of that data.
    ///
    /// To use it require that the solution use "initialize" as opposed to any other method to get a HttpClientContext object. The bearer token is
    /// added to the data service context as a SendingRequest handler. 
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1053:StaticHolderTypesShouldNotHaveConstructors")]
    public sealed class SignRepositoryRequestMessageHandler
    {
        /// <summary>
        /// A single process-wide lock makes all request signing run one request at a time.
        /// </summary>
        private static readonly object threadLock = new object();

        /// <summary>
        /// Gets/sets the componentregistry client factory to connect to SSO's Component Registry service
        /// </summary>
        public static ComponentRegistryClientFactory ComponentRegistryClientFactory
        {
            get;
            set;
        }

        /// <summary>
        /// Sign the repository SSO ContextTypes by adding an executor and given SSO Security Context token.
        /// Make sure that repository initializer have been created before calling this method
        /// </summary>
        /// <param name="sender">HttpRequestMessage Sender</param>
        /// <param name="e">Event data for the SendingRequest event.</param>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public static void OnSendingRequest2AddSSOAuthenticationHeader(object sender, SendingRequestEventArgs e)
        {
            lock (threadLock)
            {
                try
                {
                    // Relative URLs, a null message or a null method leave the request unsigned
                    // and raise no error.
                    if (e.Request != null && e.Request.RequestUri.IsAbsoluteUri && e.Request.Method != null)
                    {
                        if (ComponentRegistryClientFactory == null)
                            throw new InvalidOperationException("SSO Security Context is not initialized appropriately");

                        // Blocks on the asynchronous solution context; the lock is held throughout
                        // the wait.
                        SecurityContext context = ComponentRegistryClientFactory.GetSolutionContext().Result;
                        var authHeader = AuthorizationHeaderFactory.BuildAuthorizationHeader (  e.Request.Method, e.Request.RequestUri,
                                                                                        e.Request.RequestUri.AbsoluteUri, null, context);
                        if (authHeader != null)
                        {
                            // The header is sent as scheme, then a space, then the parameter; a
                            // null builder result leaves the request unsigned.
                            e.RequestHeaders["Authorization"] = authHeader.Scheme + " " + authHeader.Parameter;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Every failure is logged and swallowed, so the request is still sent, only
                    // without the Authorization header.
                    Logs.WriteError("Failed adding SSO authorization header with exception " + ex.ToString());
                }
            }
        }

        /// <summary>
        /// Checks whether SSO Security Context is initialized appropriately or not.
        /// </summary>
        /// <returns>true, if SSO context is initialized otherwise false</returns>
        public static bool IsInitialized()
        {
            // This only checks whether the factory property has been assigned; no initialization
            // is verified.
            if (ComponentRegistryClientFactory == null)
            {
                return false;
            }

            return true;
        }
    }
}
#pragma warning restore 1591
