using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography.X509Certificates;
using WellaNor.Common.Tracking;
using WellaNor.Repository.CoreModel;
using EvteTo.Cafe;

namespace WellaNor.Repository
{
    /// <summary>
    /// A factory for client SSO Security Context based Authentication object. This is the default implementation of the SOC abstract factory.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable")]
    public sealed class SSOCafeClientFactory : ICafeServiceClientFactoryFactory
    {
        private Uri cafeUri = null;
        private Guid cafeId = Guid.Empty;
        private X509Certificate2 defaultUserCertificate = null;
        private ComponentRegistryClientFactory factory = null;
        private HashSet<Byte[]> trustedCertificateHashes = new HashSet<Byte[]>();

        /// <summary>
        /// The constructor is private, so instances come only from the static Initialize methods.
        /// </summary>
        private SSOCafeClientFactory() { }

        private static Object coreModelLock = new Object();
        private static String tenant = null;
        private static String defaultUserTenant = null;

        private static SSOCafeClientFactory instance = null;
        /// <summary>
        /// Returns singlets instance of the SSOCafeClientFactory
        /// </summary>
        public static ICafeServiceClientFactoryFactory Instance
        {
            get
            {
                // This is null until one of the Initialize overloads has run.
                return instance;
            }
        }

        Uri ICafeServiceClientFactoryFactory.CafeUri
        {
            get
            {
                return this.cafeUri;
            }
        }

        /// <summary>
        /// Returns the id of UIS (component registry).
        /// </summary>
        public Guid CafeId
        {
            get
            {
                return this.cafeId;
            }
        }

        String ICafeServiceClientFactoryFactory.Tenant
        {
            get
            {
                return tenant;
            }
        }

        X509Certificate2 ICafeServiceClientFactoryFactory.DefaultUserCertificate
        {
            get
            {
                return this.defaultUserCertificate;
            }
        }

        String ICafeServiceClientFactoryFactory.DefaultUserTenant
        {
            get
            {
                return defaultUserTenant;
            }
        }

        ICafeServiceClientFactory ICafeServiceClientFactoryFactory.ClientFactory
        {
            get
            {
                // Double-checked lock so Initialize runs only once per instance when several
                // threads race on first use.
                if (this.factory == null)
                {
                    lock (coreModelLock)
                    {
                        if (this.factory == null)
                        {
                            // Initialize replaces the static instance, so this object is put back
                            // as the instance to keep the factory built here cached.
                            Initialize();
                            this.factory = new ComponentRegistryClientFactory(this);
                            instance = this;
                        }
                    }
                }
                return this.factory;
            }
        }

        TrustedCertificatePredicate ICafeServiceClientFactoryFactory.TrustedCertificatePredicate
        {
            get
            {
                return (X509Certificate serverCert) =>
                {
                    // The hash set is filled only through Initialize(RegistrationData); an
                    // instance that was not initialized that way rejects every certificate.
                    return WellaNor.Common.Certificates.CertificateMatchesHashList(serverCert, this.trustedCertificateHashes);
                };
            }
        }

        /// <summary>
        /// Initialize method reads the configuration/registry and registers all necessary information with SSO Security Context
        /// </summary>
        /// <exception cref="System.ApplicationException"/>
        /// <exception cref="System.InvalidOperationException"/>
        [SuppressMessage("Microsoft.Usage", "CA2201:DoNotRaiseReservedExceptionTypes")]
        public static void Initialize()
        {
            RegistrationData regData = new RegistrationData();
            X509Certificate2 solutionUserCert = null;

            var cafeUrl = ConfigurationManager.AppSettings["ComponentRegistryUrl"];
            var certhashes = ConfigurationManager.AppSettings["TrustedRemoteCertificateHashes"];
            var solnUserID = ConfigurationManager.AppSettings["SolutionUserId"];
            // The id must end with a 36-character GUID; a shorter value makes Substring throw, and
            // a missing setting throws NullReferenceException.
            var solnUserGUID = solnUserID.Substring(solnUserID.Length - 36);

            // The URL and the hashes must both be configured; the solution user id is used above
            // without this check.
            if (String.IsNullOrEmpty(cafeUrl) || String.IsNullOrEmpty(certhashes))
            {
                Logs.WriteError("Failed to intialize SSO Security Context - Unable to read SSO Security Context details");
                throw new ApplicationException("Unable to read SSO Security Context details");
            }

            try
            {
                // retriever first solution user certs
                solutionUserCert = WellaNor.Common.Certificates.GetCertificates(solnUserID)[0];
            }
            catch (Exception e)
            {
                Logs.WriteErrorFormatted("Failed to intialize SSO Security Context - Unable to obtain Soltuion User Certificate", e);
                throw new ApplicationException("Failed to load the SSO Solution User Certificate", e);
            }

            // Initialize SSO ContextTypes
            regData.SetComponentRegistryInfo(new Uri(cafeUrl, UriKind.Absolute), defaultUserTenant);
            // A new solution instance GUID is generated on every Initialize call.
            regData.AddSolutionInfo(solutionUserCert, Guid.NewGuid(), Guid.Parse(solnUserGUID));
            regData.AddTrustedThumbprint(certhashes);

            Initialize(regData);
        }

        /// <summary>
        /// Method to initialize the Repository with the SSO Security Context. Basically registring the
        /// application with the SSO Security Context.
        /// </summary>
        /// <param name="regData">The security context object containing the registration details</param>
        public static void Initialize(RegistrationData regData)
        {
            // really just registers the user to talk to this specific applications
            instance = new SSOCafeClientFactory();
            // This copies registration data into the new singleton; tenant and defaultUserTenant
            // are not set anywhere in this method.
            instance.cafeUri = regData.ComponentRegistryUrl;
            instance.cafeId = regData.ComponentRegistryId;
            instance.defaultUserCertificate = regData.SolutionUserCertificate;
            instance.trustedCertificateHashes.UnionWith(regData.TrustedRemoteCertificateHashes);
        }
    }
}
