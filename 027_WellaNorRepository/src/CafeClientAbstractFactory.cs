using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Net.Http.Headers;
using System.Runtime.Remoting.Metadata.W3cXsd2001;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using WellaNor.Repository.CoreModel;
using EvteTo.Cafe;

namespace WellaNor.Repository
{
    /// <summary>
    /// A factory for client SSO Security Context based Authentication object. This is the default implementation of the SOC abstract factory.
    /// </summary>
    [SuppressMessage("Microsoft.Design", "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable", Justification = "Object is a singleton")]
    public sealed class CafeClientAbstractFactory : ICafeServiceClientFactoryFactory
    {
        #region Public static properties

        /// <summary>
        /// Set the repository Uri.
        /// </summary>
        /// <remarks>Caution, if you use this you must set it before accessing any of the other properties in this class.</remarks>
        public static Uri RepositoryUri
        {
            // Every lazy value below reads through coreModelContext, which is built once from this
            // field, so a set after the first property read has no effect on any cached value.
            get { return repositoryUri; }
            set { repositoryUri = value; }
        }

        /// <summary>
        /// Gets the URI of the CAFE (component registry).
        /// </summary>
        public static Uri CafeUri
        {
            // The first read runs LoadComponentRegistryUri; an exception it throws is cached by
            // Lazy and rethrown on every later read.
            get { return cafeUri.Value; }
        }

        /// <summary>
        /// Gets the id of the CAFE (component registry).
        /// </summary>
        public static Guid CafeId
        {
            // The first read parses the stored registry id; if the setting is missing or
            // malformed, Guid construction throws and Lazy keeps rethrowing that error.
            get { return cafeId.Value; }
        }

        /// <summary>
        /// Gets the ID of the tenant to which this system has been deployed.
        /// </summary>
        public static String Tenant
        {
            // The value is null when the TenantId setting is absent, because FirstOrDefault yields
            // null for a missing string.
            get { return tenant.Value; }
        }

        /// <summary>
        /// Gets the certificate that indicates the identity of this solution outside of a specific user context.
        /// </summary>
        public static X509Certificate2 DefaultUserCertificate
        {
            // The value is null when no SolutionUserCert setting exists, and that null is cached
            // for the life of the process.
            get { return defaultUserCertificate.Value; }
        }

        /// <summary>
        /// Gets the ID of the tenant to which the user whose SolutionUserId/SolutionUserCert represents this solution has been registered.
        /// </summary>
        public static String DefaultUserTenant
        {
            // This reads the same TenantId setting as Tenant through its own Lazy, so both
            // properties always return equal values.
            get { return defaultUserTenant.Value; }
        }

        /// <summary>
        /// Gets the client factory for use accessing the component registry.
        /// </summary>
        public static ComponentRegistryClientFactory ClientFactory
        {
            // Building the factory forces abstractFactory, which creates a
            // CafeClientAbstractFactory instance that exists only to pass to this factory.
            get { return factory.Value; }
        }

        /// <summary>
        /// Gets the certificate thumbprints of other components with which to establish a trust relationship.
        /// </summary>
        public static ISet<Byte[]> TrustedRemoteCertificateHashes
        {
            // Blocking on Result is safe here because the loader always returns an already
            // completed task.
            get { return trustedCerts.Value.Result; }
        }

        #endregion

        #region Explicit interface implementation

        Uri ICafeServiceClientFactoryFactory.CafeUri
        {
            get { return CafeUri; }
        }

        Guid ICafeServiceClientFactoryFactory.CafeId
        {
            get { return CafeId; }
        }

        String ICafeServiceClientFactoryFactory.Tenant
        {
            get { return Tenant; }
        }

        X509Certificate2 ICafeServiceClientFactoryFactory.DefaultUserCertificate
        {
            get { return DefaultUserCertificate; }
        }

        String ICafeServiceClientFactoryFactory.DefaultUserTenant
        {
            get { return DefaultUserTenant; }
        }

        ICafeServiceClientFactory ICafeServiceClientFactoryFactory.ClientFactory
        {
            get { return ClientFactory; }
        }

        /// <summary>
        /// A fresh delegate is returned on each read; it reads the static cache at call time rather
        /// than capturing a snapshot.
        /// </summary>
        TrustedCertificatePredicate ICafeServiceClientFactoryFactory.TrustedCertificatePredicate
        {
            get
            {
                return (X509Certificate serverCert) =>
                {
                    //trustedCertificatesHashes are kept alive while the web service is serving requests so that if the user requires so CA retries succeed.
                    //Trusted certificates are updated according to soft values, soft values are 15 sec by default, this first condition always tries a quick 
                    //TrustedCertificateHashes comparison with stale values first, if that succeeds quick and return true
                    //it can fail if only the required trusted certificates went obsolete, then soft value is revalided to verify if hashes are changed, if succeeds return true if does not fail and return false
                    if (WellaNor.Common.Certificates.CertificateMatchesHashList(serverCert, TrustedRemoteCertificateHashes))
                        return true;
                    // The interval is in seconds; a missing, blank or non-numeric setting falls
                    // back to 15.
                    int reloadCertificatesInterval = 15;
                    // The setting is re-read on every certificate check, so a config change takes
                    // effect without a restart.
                    var temp = ConfigurationManager.AppSettings.Get("ReloadCertificatesInterval");
                    int reloadCertificatesIntervalParsedValue;
                    if (!String.IsNullOrWhiteSpace(temp) && Int32.TryParse(temp, out reloadCertificatesIntervalParsedValue))
                        reloadCertificatesInterval = reloadCertificatesIntervalParsedValue;
                    // The second match runs only when ClearIfOlderThan returns true; otherwise the
                    // stale miss stands and the check returns false.
                    return (trustedCerts.ClearIfOlderThan(TimeSpan.FromSeconds(reloadCertificatesInterval))) && WellaNor.Common.Certificates.CertificateMatchesHashList(serverCert, TrustedRemoteCertificateHashes);
                };
            }
        }

        #endregion

        #region Private static methods

        /// <summary>
        /// A missing setting passes null to the Uri constructor, which throws
        /// ArgumentNullException.
        /// </summary>
        private static Uri LoadComponentRegistryUri()
        {
            var registryLocation = (from prop in coreModelContext.Value.GlobalPropertyItems
                                    where prop.Name == "Installation.Cafe.ComponentRegistryUrl"
                                    select prop).FirstOrDefault();
            return new Uri(registryLocation == null ? null : registryLocation.Value);
        }

        private static Guid LoadComponentRegistryId()
        {
            var registryId = (from prop in coreModelContext.Value.GlobalPropertyItems
                                    where prop.Name == "Installation.Cafe.ComponentRegistryId"
                                    select prop).FirstOrDefault();
            return new Guid(registryId == null ? null : registryId.Value);
        }

        private static string LoadTenantId()
        {
            var tenantId = (from prop in coreModelContext.Value.GlobalPropertyItems
                    where prop.Name == "Installation.Cafe.TenantId"
                    select prop).FirstOrDefault();
            return tenantId == null ? null : tenantId.Value;
        }

        /// <summary>
        /// The property value is scrambled; once unscrambled, it is a comma-separated list of hex
        /// thumbprints.
        /// </summary>
        private static Task<ISet<Byte[]>> LoadTrustedRemoteCertificateHashes()
        {
            var remoteCertificates = (from prop in coreModelContext.Value.GlobalPropertyItems
                                      where prop.Name == "Installation.Cafe.TrustedRemoteCertificates"
                                      select prop).FirstOrDefault();

            // A missing property or a null value gives an empty set, so no remote certificate will
            // match.
            if (remoteCertificates != null && remoteCertificates.Value != null)
            {
                var remoteCertificatesValue = WellaNor.Common.Utils.ScramblerHelpers.Unscramble(remoteCertificates.Value);
                // Each entry must be bare hex; a space after a comma makes SoapHexBinary.Parse
                // throw.
                var remoteCertificatesThumprints = remoteCertificatesValue.Split(',');

                var remoteCertificateHashes = remoteCertificatesThumprints.Select(s => SoapHexBinary.Parse(s).Value);
                // HashSet<Byte[]> compares arrays by reference, so it does not merge duplicate
                // thumbprints and cannot find a thumbprint by content.
                return Task.FromResult((ISet<Byte[]>)new HashSet<Byte[]>(remoteCertificateHashes));
            }
            else
            {
                return Task.FromResult((ISet<Byte[]>)new HashSet<Byte[]>());
            }
        }

        private static X509Certificate2 LoadSolutionUserCertificate()
        {
            var certificate = (from prop in coreModelContext.Value.GlobalPropertyItems
                               where prop.Name == "Installation.Cafe.SolutionUserCert"
                               select prop).FirstOrDefault();
            if (certificate != null)
            {
                // The stored certificate text is unscrambled before it is converted to a
                // certificate object.
                return RegistrationData.ConvertCertStringToCertificate(WellaNor.Common.Utils.ScramblerHelpers.Unscramble(certificate.Value));
            }
            return null;
        }

        private static ComponentRegistryClientFactory CreateClientFactory()
        {
            return new ComponentRegistryClientFactory(abstractFactory.Value);
        }

        /// <summary>
        /// A null repositoryUri uses the default model context; otherwise the CoreModel data
        /// service at that repository is used.
        /// </summary>
        private static CoreModelEntities CreateCoreModel()
        {
            if (repositoryUri == null)
            {
                return ModelContextFactory.CreateModelContext<CoreModelEntities>();
            }

            return ModelContextFactory.CreateModelContext<CoreModelEntities>(ModelContextFactory.GetModelDataUri("CoreModel", repositoryUri.ToString()));
        }

        #endregion

        #region Private static fields

        /// <summary>
        /// The repository URI. If set to non-null, then all of the properties in this class are loaded in relation to that repository location. Otherwise, the locations are loaded from the current thread or local service context.
        /// </summary>
        private static Uri repositoryUri = null;

        private static Lazy<CoreModelEntities> coreModelContext = new Lazy<CoreModelEntities>(CreateCoreModel);
        private static Lazy<CafeClientAbstractFactory> abstractFactory = new Lazy<CafeClientAbstractFactory>();
        private static Lazy<ComponentRegistryClientFactory> factory = new Lazy<ComponentRegistryClientFactory>(CreateClientFactory);
        private static Lazy<Uri> cafeUri = new Lazy<Uri>(LoadComponentRegistryUri);
        private static Lazy<Guid> cafeId = new Lazy<Guid>(LoadComponentRegistryId);
        private static Lazy<String> tenant = new Lazy<String>(LoadTenantId);
        private static Lazy<String> defaultUserTenant = new Lazy<String>(LoadTenantId);
        private static Lazy<X509Certificate2> defaultUserCertificate = new Lazy<X509Certificate2>(LoadSolutionUserCertificate);
        private static AsyncCache<ISet<Byte[]>> trustedCerts = new AsyncCache<ISet<Byte[]>>(LoadTrustedRemoteCertificateHashes);

        #endregion
    }
}
