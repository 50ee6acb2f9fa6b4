/*
 * Holds the Cafe connection settings for the runtime as a single shared instance, filled by one of
 * two static initializers: InitializeFromDb reads them from global properties through a static
 * CoreModelEntities context, and InitializeFromFile reads them from a registration data file.
 * Callers read the values through explicit ICafeServiceClientFactoryFactory members, so they are
 * reachable only through the interface returned by Instance. The client factory is created lazily
 * under a lock. The certificate predicate checks a server certificate against the explicit hashes
 * first, then against the cached database hashes, and finally against a reloaded copy once the
 * cache is old enough.
 */
namespace WellaNor.Repository.Runtime
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Linq;
    using System.Runtime.Remoting.Metadata.W3cXsd2001;
    using System.Security.Cryptography.X509Certificates;
    using System.Threading.Tasks;
    using WellaNor.Common;
    using WellaNor.Common.Entity;
    using WellaNor.Common.Utils;
    using WellaNor.Repository.Runtime.CoreModel;
    using EvteTo.Cafe;

    [System.Diagnostics.CodeAnalysis.SuppressMessage(
        "Microsoft.Design",
        "CA1001:TypesThatOwnDisposableFieldsShouldBeDisposable",
        Justification = "Object is singleton")]
    public sealed class CafeClientAbstractFactory : ICafeServiceClientFactoryFactory
    {
        /// <summary>
        /// Despite its name, this lock is taken only to create the client factory once.
        /// </summary>
        private static object coreModelLock = new object();

        /// <summary>
        /// Set only by InitializeFromDb and read by every Load helper, including the cache loader
        /// when it reloads hashes; InitializeFromFile leaves it null.
        /// </summary>
        private static CoreModelEntities coreModelContext = null;

        private static CafeClientAbstractFactory instance = null;

        private Guid cafeId = Guid.Empty;

        private Uri cafeUri;

        private string tenant;

        private string defaultUserTenant;

        private ComponentRegistryClientFactory factory;

        private X509Certificate2 defaultUserCertificate;

        /// <summary>
        /// The loader re-reads the trusted certificate property each time the cache is cleared and
        /// read again.
        /// </summary>
        private AsyncCache<ISet<byte[]>> trustedCertificateHashes =
            new AsyncCache<ISet<byte[]>>(LoadTrustedRemoteCertificateHashes);

        /// <summary>
        /// Filled only by InitializeFromFile and checked before the cached hashes.
        /// </summary>
        private ISet<byte[]> explicitCertificateHashes = new HashSet<byte[]>();

        private CafeClientAbstractFactory()
        {
        }

        public static ICafeServiceClientFactoryFactory Instance
        {
            get
            {
                // Null until InitializeFromConfig, InitializeFromDb or InitializeFromFile has run.
                return instance;
            }
        }

        Uri ICafeServiceClientFactoryFactory.CafeUri
        {
            get { return this.cafeUri; }
        }

        Guid ICafeServiceClientFactoryFactory.CafeId
        {
            get { return this.cafeId; }
        }

        string ICafeServiceClientFactoryFactory.Tenant
        {
            get { return this.tenant; }
        }

        X509Certificate2 ICafeServiceClientFactoryFactory.DefaultUserCertificate
        {
            get { return this.defaultUserCertificate; }
        }

        string ICafeServiceClientFactoryFactory.DefaultUserTenant
        {
            get { return this.defaultUserTenant; }
        }

        ICafeServiceClientFactory ICafeServiceClientFactoryFactory.ClientFactory
        {
            get
            {
                if (this.factory == null)
                {
                    lock (coreModelLock)
                    {
                        // Checked again inside the lock so that two threads that both saw null
                        // create only one factory.
                        if (this.factory == null)
                        {
                            // The factory receives this object, so it can read the settings
                            // through the interface.
                            this.factory = new ComponentRegistryClientFactory(this);
                        }
                    }
                }

                return this.factory;
            }
        }

        EvteTo.Cafe.TrustedCertificatePredicate ICafeServiceClientFactoryFactory.TrustedCertificatePredicate
        {
            get
            {
                return serverCert =>
                {
                    if (Certificates.CertificateMatchesHashList(serverCert, this.explicitCertificateHashes))
                    {
                        return true;
                    }

                    // If we didn't match against the explicitCertificateHash, then let's check any cached hashes first
                    // and if needed, force a refresh of the cached hashes (but not more than once every X minuntes)
                    // This handles any certificate rollovers.
                    if (Certificates.CertificateMatchesHashList(serverCert, this.trustedCertificateHashes.Value.Result))
                    {
                        return true;
                    }

                    // The default is 15 minutes; an integer "ReloadCertificatesInterval" app
                    // setting replaces it, so "5" gives 5 minutes, while "abc" or a blank value
                    // keeps 15.
                    var deltaTimeMinutes = 15;
                    var reloadInterval = ConfigurationManager.AppSettings.Get("ReloadCertificatesInterval");
                    if (string.IsNullOrWhiteSpace(reloadInterval) == false)
                    {
                        int deltaTime;
                        if (int.TryParse(reloadInterval, out deltaTime))
                        {
                            deltaTimeMinutes = deltaTime;
                        }
                    }

                    // The second lookup runs only when ClearIfOlderThan returns true; otherwise a
                    // certificate that failed both checks above is rejected.
                    return this.trustedCertificateHashes.ClearIfOlderThan(TimeSpan.FromMinutes(deltaTimeMinutes)) &&
                        Certificates.CertificateMatchesHashList(serverCert, this.trustedCertificateHashes.Value.Result);
                };
            }
        }

        public static void InitializeFromConfig()
        {
            // The ADO connection string is wrapped into an Entity Framework connection string for
            // the CoreModel.CoreModelEntities model.
            var coreModelConnectionString = ConnectionFactory.GetAdoConnectionString();

            InitializeFromDb(
                ConnectionFactory.GetEntityFrameworkConnectionString(
                    "CoreModel.CoreModelEntities", coreModelConnectionString));
        }

        public static void InitializeFromDb(string coreModelConnectionString)
        {
            // The context must be assigned before the Load helpers run, because they all query it.
            coreModelContext = new CoreModelEntities(coreModelConnectionString);
            // Instance is published before its fields are set, so a reader during initialization
            // can see empty values.
            instance = new CafeClientAbstractFactory();

            instance.cafeUri = LoadComponentRegistryUrl();
            // The tenant and the default user tenant share the same value.
            instance.tenant = instance.defaultUserTenant = LoadTenantId();
            instance.defaultUserCertificate = LoadSolutionUserCertificate();
            // Loads the hashes again and merges them into the set held by the cache.
            instance.trustedCertificateHashes.Value.Result.UnionWith(LoadTrustedRemoteCertificateHashes().Result);
            instance.cafeId = LoadComponentRegistryid();
        }

        public static void InitializeFromFile(string registrationDataFile)
        {
            var registrationData = RegistrationData.ReadRegistrationDataFromFile(registrationDataFile);
            instance = new CafeClientAbstractFactory();
            // Hashes from the file go into explicitCertificateHashes, not into the cache.
            instance.cafeUri = registrationData.ComponentRegistryUrl;
            instance.tenant = instance.defaultUserTenant = registrationData.TenantId;
            instance.defaultUserCertificate = registrationData.SolutionUserCertificate;
            instance.explicitCertificateHashes.UnionWith(registrationData.TrustedRemoteCertificateHashes);
            instance.cafeId = registrationData.ComponentRegistryId;
        }

        private static Uri LoadComponentRegistryUrl()
        {
            var cafeWebBaseUri =
                Common.GlobalPropertyHelper.GetGlobalPropertyItemValue(
                    coreModelContext, "Installation.Cafe.ComponentRegistryUrl", true);
            
            // The property is required, so a missing value throws PropertyNotFoundException;
            // malformed text throws UriFormatException.
            return new Uri(cafeWebBaseUri);
        }

        private static Guid LoadComponentRegistryid()
        {
            // The property is optional; a missing or empty value gives Guid.Empty.
            var registryId = Common.GlobalPropertyHelper.GetGlobalPropertyItemValue(
                coreModelContext, "Installation.Cafe.ComponentRegistryId", false);

            // Text that is present but not a valid GUID makes the Guid constructor throw
            // FormatException.
            return string.IsNullOrEmpty(registryId) ? Guid.Empty : new Guid(registryId);
        }

        private static string LoadTenantId()
        {
            return Common.GlobalPropertyHelper.GetGlobalPropertyItemValue(
                coreModelContext, "Installation.Cafe.TenantId", true);
        }

        private static X509Certificate2 LoadSolutionUserCertificate()
        {
            var scrambledValue = Common.GlobalPropertyHelper.GetGlobalPropertyItemValue(
                coreModelContext, "Installation.Cafe.SolutionUserCert", false);
            
            if (string.IsNullOrEmpty(scrambledValue))
            {
                // No default certificate is configured when the property is missing or empty.
                return null;
            }
            
            return RegistrationData.ConvertCertStringToCertificate(ScramblerHelpers.Unscramble(scrambledValue));
        }

        private static Task<ISet<byte[]>> LoadTrustedRemoteCertificateHashes()
        {
            var scrambledValue = Common.GlobalPropertyHelper.GetGlobalPropertyItemValue(
                coreModelContext, "Installation.Cafe.TrustedRemoteCertificates", false);
            
            if (scrambledValue != null)
            {
                // The unscrambled value is a comma-separated list of hex strings, so "0A0B,FF"
                // becomes the byte arrays {0x0A,0x0B} and {0xFF}.
                string[] hashes = ScramblerHelpers.Unscramble(scrambledValue).Split(',');
                IEnumerable<byte[]> bytesHashes = hashes.Select(s => SoapHexBinary.Parse(s).Value);
                // The set is built synchronously and wrapped in a completed task to match the
                // loader signature of AsyncCache.
                return Task.FromResult<ISet<byte[]>>(new HashSet<byte[]>(bytesHashes));
            }

            // nothing found -> return empty HashSet
            return Task.FromResult<ISet<byte[]>>(new HashSet<byte[]>());
        }
    }
}
