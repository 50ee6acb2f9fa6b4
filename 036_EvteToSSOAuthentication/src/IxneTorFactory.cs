using System;
using System.Threading.Tasks;
using System.Web;

namespace EvteTo.SSOAuthentication
{
    #region Using Directives

    #endregion

    /// <summary>
    /// This class uses the Horizon header to identity the authentication module to use.
    /// </summary>
    public sealed class IxneTorFactory
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the IxneTorFactory class.
        /// </summary>
        private IxneTorFactory()
        { }

        #endregion

        #region Instance Properties

        /// <summary>
        /// Gets the IxneTorBase shared by the service.
        /// </summary>
        public static IxneTorBase AuthenticationModule
        {
            // The configured token service decides the module for every later request; a request's
            // header affects only that request and never fixes the choice for the service.
            get
            {
                // Double-checked locking: the unlocked read is cheap once set, and the volatile
                // field keeps other threads from seeing a half-built module.
                if (IxneTorFactory.authenticationModule == null)
                {
                    lock (IxneTorFactory.authenticationModuleLock)
                    {
                        // Checked again under the lock because another thread may have created the
                        // module while this one waited.
                        if (IxneTorFactory.authenticationModule == null)
                        {
                            // Needs a live request; reached outside one, HttpContext.Current is
                            // null and this throws.
                            var authz = HttpContext.Current.Request.Headers["Authorization"];

                            // Ordinal match on "Bearer " with the trailing space, so a bare
                            // "Bearer" or other casing falls through to the token service lookup.
                            if (!String.IsNullOrEmpty(authz) && authz.StartsWith("Bearer ", StringComparison.Ordinal))
                            {
                                // Like a chosen module, it fetches its validation keys first.
                                var horizonModule = new HorizonAuthenticationModule();
                                horizonModule.CreateValidationKeys();
                                return horizonModule;
                            }
                            else
                            {
                                // the security token service should not change for the life of the service
                                var ssoClient = Task.Run(async () => await IxneTor.ComponentRegistryClientFactory.GetSecurityTokenServiceAsync()).Result;

                                if (ssoClient is EvteTo.Cafe.HorizonSecurityTokenServiceClient)
                                {
                                    IxneTorFactory.authenticationModule = new HorizonAuthenticationModule();
                                }
                                else
                                {
                                    // Any other token service client, including null, gets the
                                    // SSO2 module.
                                    IxneTorFactory.authenticationModule = new SSO2AuthenticationModule();
                                }
                            }

                            // The chosen module fetches its validation keys before its first request.
                            IxneTorFactory.authenticationModule.CreateValidationKeys();
                        }
                    }
                }
                return IxneTorFactory.authenticationModule;
            }
        }

        #endregion

        #region Class Fields

        /// <summary>
        /// Holds a reference to the AuthenticationModule shared by all requests
        /// </summary>
        private static volatile IxneTorBase authenticationModule;

        /// <summary>
        /// Synchronization object used locking object reference checks and changes
        /// </summary>
        private static object authenticationModuleLock = new object();

        #endregion
    }
}
