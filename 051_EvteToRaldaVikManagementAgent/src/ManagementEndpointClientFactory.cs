/*
 * Builds and caches a client for one management endpoint, choosing the endpoint from the settings
 * service. The alternative endpoint wins whenever one is set; otherwise primary endpoints are
 * handed out in turn, each one recorded as tried so that a reported failure moves on to the next.
 * Every endpoint carries a hex certificate hash, and its client trusts only server certificates
 * matching that hash. Every public member takes objectLock, and the private helpers rely on
 * running under that lock because they change the cached client and the tried list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Remoting.Metadata.W3cXsd2001;
using System.Security.Cryptography.X509Certificates;
using WellaNor.Common;
using Unity;
using Unity.Resolution;
using EvteTo.Cafe;
using TrustedCertificatePredicate = EvteTo.Cafe.TrustedCertificatePredicate;

namespace EvteTo.RaldaVik.Management.Agent
{
    public class ManagementEndpointClientFactory : IManagementEndpointClientFactory, IDisposable
    {
        private readonly IApplicationSettingsService settings;

        // Stores a list of endpoints that are not working for this agent
        private IList<Tuple<Uri, string>> erroneousManagementEndpoints;
        /// <summary>
        /// Item1 is the absolute URI the cached client was built for, which the getter compares
        /// with the current settings to see whether that endpoint is still configured.
        /// </summary>
        private Tuple<string, IManagementEndpointClient> managementEndpointClient;
        private bool disposed;

        // Used for locking a critical section
        private object objectLock = new object();

        public ManagementEndpointClientFactory(IApplicationSettingsService settingsService)
        {
            this.settings = settingsService;
            this.erroneousManagementEndpoints = new List<Tuple<Uri, string>>();
        }

        public IManagementEndpointClient ManagementEndpointClient
        {
            get
            {
                lock (objectLock)
                {
                    if (this.managementEndpointClient == null)
                    {
                        this.managementEndpointClient = this.CreateNewManagementEndpointClient();
                    }
                    else
                    {
                        // If the client was alternative endpoint and is no longer available, then we must use an endpoint from the primary list
                        bool endpointIsInList = settings.ManagementEndpoints.Any(client => client.Item1.AbsoluteUri == this.managementEndpointClient.Item1);
                        if (endpointIsInList == false)
                        {
                            // The currently used endpoint is no longer available, so its client must be replaced
                            if (settings.AlternativeEndpoint == null || settings.AlternativeEndpoint.Item1.AbsoluteUri != this.managementEndpointClient.Item1)
                            {
                                var disposableClient = this.managementEndpointClient.Item2 as IDisposable;
                                if (disposableClient != null)
                                {
                                    disposableClient.Dispose();
                                }

                                this.managementEndpointClient = this.CreateNewManagementEndpointClient();
                            }
                        }
                    }

                    return this.managementEndpointClient.Item2;
                }
            }
        }

        /// <summary>
        /// The new client is not cached and the factory keeps no reference to it, so disposing it
        /// falls to the caller; it still adds its endpoint to the tried list, which changes the
        /// endpoint the next rotation picks.
        /// </summary>
        public IManagementEndpointClient CreateManagementEndpointClient()
        {
            lock (this.objectLock)
            {
                return this.CreateNewManagementEndpointClient().Item2;
            }
        }

        /// <summary>
        /// The tried list is cleared only when a cached client exists, so the next client starts
        /// again from the first primary endpoint.
        /// </summary>
        public void Reset()
        {
            lock (this.objectLock)
            {
                if (this.managementEndpointClient != null)
                {
                    var disposableClient = this.managementEndpointClient.Item2 as IDisposable;
                    if (disposableClient != null)
                    {
                        disposableClient.Dispose();
                    }

                    this.managementEndpointClient = null;
                    this.erroneousManagementEndpoints.Clear();
                }
            }
        }

        /// <summary>
        /// The match is by reference, so a client that has already been replaced, or one returned
        /// by CreateManagementEndpointClient, is ignored and nothing rotates.
        /// </summary>
        public void ReportErroneousClient(IManagementEndpointClient client)
        {
            lock (this.objectLock)
            {
                if (this.managementEndpointClient != null && this.managementEndpointClient.Item2 == client)
                {
                    this.managementEndpointClient = this.CreateNewManagementEndpointClient();
                }
            }
        }

        // Dispose() calls Dispose(true)
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// The disposed flag turns repeated calls into no-ops; the only resources released are
        /// those freed by Reset.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (this.disposed)
            {
                return;
            }

            if (disposing)
            {
                this.Reset();
            }

            this.disposed = true;
        }

        /// <summary>
        /// The hash string is parsed from hex into bytes, and text that is not valid hex makes
        /// Parse throw before any client is built. Unity's ParameterOverride matches by name, so
        /// "baseAddress", "trustCertificatePredicate" and "authenticationContext" must match the
        /// constructor parameters of the registered IManagementEndpointClient type.
        /// </summary>
        private Tuple<string, IManagementEndpointClient> CreateNewManagementEndpointClient()
        {
            var endpointTuple = this.NextManagementEndpoint();
            var trustedHash = SoapHexBinary.Parse(endpointTuple.Item2).Value;
            var trustedHashes = new HashSet<byte[]> { trustedHash };

            TrustedCertificatePredicate certPredicate = (X509Certificate cert) => { return Certificates.CertificateMatchesHashList(cert, trustedHashes); };
            var authenticationContext = new ManagementEndpointSecurityContext(settings.AgentIdentifier, settings.AgentCertificate);
            IManagementEndpointClient client = ContainerManager.Container.Resolve<IManagementEndpointClient>(new ParameterOverride("baseAddress", endpointTuple.Item1), new ParameterOverride("trustCertificatePredicate", certPredicate), new ParameterOverride("authenticationContext", authenticationContext));

            return new Tuple<string, IManagementEndpointClient>(endpointTuple.Item1.AbsoluteUri, client);
        }

        /// <summary>
        /// Returns the next available endpoint, that was not tried by the client yet.
        /// </summary>
        /// <returns>The next (URL, Certificate) tuple.</returns>
        private Tuple<Uri, string> NextManagementEndpoint()
        {
            // The alternative endpoint is returned without being added to the tried list, so it is
            // reused on every call for as long as it is set.
            var alternativeEndpoint = this.settings.AlternativeEndpoint;
            if (alternativeEndpoint != null)
            {
                return alternativeEndpoint;
            }

            // Takes the first primary endpoint whose absolute URI has not been handed out since
            // the list was last cleared.
            var endpoint = this.settings.ManagementEndpoints
                .Where(e => !this.erroneousManagementEndpoints.Any(a => a.Item1.AbsoluteUri.Equals(e.Item1.AbsoluteUri)))
                .FirstOrDefault();

            // Once every endpoint has been tried, the round starts over. Example: with endpoints A
            // and B and A already tried, B is returned and both are recorded; the next call finds
            // none left, clears the list and returns A. First throws when no primary endpoints are
            // configured.
            if (endpoint == null)
            {
                this.erroneousManagementEndpoints.Clear();
                endpoint = this.settings.ManagementEndpoints.First();
            }

            // Recording the chosen endpoint makes the next call skip it.
            this.erroneousManagementEndpoints.Add(endpoint);

            return endpoint;
        }
    }
}
