/*
 * Exposes a RegistrationData record through the client-factory-factory interface: its registry
 * URI, id, tenant and solution-user certificate. The record comes either from an existing
 * RegistrationData or from a file, and is held for the object's lifetime. Each read of Factory
 * builds a new ComponentRegistryClientFactory over this instance, and TrustedCertificatePredicate
 * checks server certificates against the record's hash set.
 */
using System;
using System.Security.Cryptography.X509Certificates;
using System.Collections.Generic;

namespace EvteTo.Cafe.Client {

    public sealed class RegistrationClientFactoryFactory : ICafeServiceClientFactoryFactory {

        private RegistrationData regData;

        public RegistrationClientFactoryFactory(RegistrationData regData) {
            // Builds a new RegistrationData from the argument rather than keeping the caller's
            // reference.
            this.regData = new RegistrationData(regData);
        }
        public RegistrationClientFactoryFactory(String filePath) {
            this.regData = RegistrationData.ReadRegistrationDataFromFile(filePath);
        }

        public Uri CafeUri { get { return this.regData.ComponentRegistryUrl; } }
        public Guid CafeId { get { return this.regData.ComponentRegistryId; } }
        public String Tenant { get { return this.regData.TenantId; } }
        X509Certificate2 ICafeServiceClientFactoryFactory.DefaultUserCertificate { get { return this.regData.SolutionUserCertificate; } }
        String ICafeServiceClientFactoryFactory.DefaultUserTenant { get { return this.regData.TenantId; } }

        public ICafeServiceClientFactory ClientFactory { get { return this.Factory; } }
        public X509Certificate2 SolutionUserCertificate { get { return this.regData.SolutionUserCertificate; } }
        public String SolutionUserCertificateAsString { get { return this.regData.SolutionUserCertificateAsString; } }
        public Guid ComponentRegistryId { get { return this.regData.ComponentRegistryId; } }

        /// <summary>
        /// A new factory is created on every read, so repeated reads never return the same
        /// instance.
        /// </summary>
        public ComponentRegistryClientFactory Factory { get { return new ComponentRegistryClientFactory(this); } }


        public ISet<byte[]> TrustedRemoteCertificateHashes { get { return this.regData.TrustedRemoteCertificateHashes; } }
        public TrustedCertificatePredicate TrustedCertificatePredicate {
            get {
                // The hash set is read when the delegate runs, not when the predicate is fetched.
                return delegate(X509Certificate serverCert) {
                    return WellaNor.Common.Certificates.CertificateMatchesHashList(serverCert, this.TrustedRemoteCertificateHashes);
                };
            }
        }
    }
}
