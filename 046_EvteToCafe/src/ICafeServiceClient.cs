using System;
using EvteTo.Cafe.ComponentRegistryTypes;

namespace EvteTo.Cafe
{
    /// <summary>
    /// Abstracts common behaviors for Cafe client types.
    /// </summary>
    public interface ICafeServiceClient : IDisposable
    {
        /// <summary>
        /// Gets a reference to the factory instance that created this client.
        /// </summary>
        ICafeServiceClientFactory Factory { get; } 

        /// <summary>
        /// Gets or sets whether to ignore the Dispose method call on this client instance.
        /// </summary>
        bool DisableDispose { get; set; }

        /// <summary>
        /// Gets whether the client has been connected to the Cafe service.
        /// </summary>
        bool IsConnected { get; }

        /// <summary>
        /// Initializes this client to an endpoint.
        /// </summary>
        /// <param name="endpoint">Endpoint to connect to.</param>
        void Initialize(Endpoint endpoint);
    }

    /// <summary>
    /// Creates typed Cafe clients for the current or a given user and finds endpoints by type ID.
    /// </summary>
    public interface ICafeServiceClientFactory
    {
        /// <summary>
        /// Gets a reference to the factory factory.
        /// </summary>
        ICafeServiceClientFactoryFactory Factory { get; }

        /// <summary>
        /// Gets a predicate function to determine if a client certficiate is trusted or not.
        /// </summary>
        TrustedCertificatePredicate TrustedCertificatePredicate { get; }

        /// <summary>
        /// Creates a new Cafe client instance using current user credentials.
        /// </summary>
        /// <typeparam name="T">The Cafe client class to create.</typeparam>
        /// <returns>A new instance of the Cafe client.</returns>
        T Create<T>() where T : ICafeServiceClient;

        /// <summary>
        /// Creates a new Cafe client instance using current user credentials.
        /// </summary>
        /// <typeparam name="T">The Cafe client class to create.</typeparam>
        /// <returns>A new instance of the Cafe client.</returns>
        System.Threading.Tasks.Task<T> CreateAsync<T>() where T : ICafeServiceClient;

        /// <summary>
        /// Creates a new Cafe client instance using the specified user identity for all requests.
        /// </summary>
        /// <typeparam name="T">The Cafe client class to create.</typeparam>
        /// <param name="user">The user identity to use for all requests.</param>
        /// <returns>A new instance of the Cafe client.</returns>
        T Create<T>(SecurityContext user) where T : ICafeServiceClient;

        /// <summary>
        /// Creates a new Cafe client instance using the specified user identity for all requests.
        /// </summary>
        /// <typeparam name="T">The Cafe client class to create.</typeparam>
        /// <param name="user">The user identity to use for all requests.</param>
        /// <returns>A new instance of the Cafe client.</returns>
        System.Threading.Tasks.Task<T> CreateAsync<T>(SecurityContext user) where T : ICafeServiceClient;

        /// <summary>
        /// Gets an endpoint specified by type, tenant, and optionally flavor.
        /// </summary>
        /// <param name="user">The user identity to use for the request.</param>
        /// <param name="endpointTypeId">The type of endpoint to return.</param>
        /// <returns>An endpoint that matches specified criteria.</returns>
        System.Threading.Tasks.Task<Endpoint> GetEndpointAsync(SecurityContext user, string endpointTypeId);
    }
    
    /// <summary>
    /// Holds the server-wide settings (URI, ID, tenant, default certificate) shared by the client
    /// factory it exposes.
    /// </summary>
    public interface ICafeServiceClientFactoryFactory
    {
        /// <summary>
        /// Gets the base URI of the Cafe server.
        /// </summary>
        Uri CafeUri { get; }

        /// <summary>
        /// Gets the ID of the Cafe server.
        /// </summary>
        Guid CafeId { get; }

        /// <summary>
        /// Gets the default tenant name used by the factory when interacting with Cafe.
        /// </summary>
        string Tenant { get; }

        /// <summary>
        /// Gets the default Cafe client certificate used for all subsequent requests.
        /// </summary>
        System.Security.Cryptography.X509Certificates.X509Certificate2 DefaultUserCertificate { get; }

        /// <summary>
        /// Gets the default tenant where secure strings will be encrypted.
        /// </summary>
        string DefaultUserTenant { get; }

        /// <summary>
        /// Gets a reference to the client factory underpinning this factory factory.
        /// </summary>
        ICafeServiceClientFactory ClientFactory { get; }

        /// <summary>
        /// Gets a predicate function to determine if a client certficiate is trusted or not.
        /// </summary>
        TrustedCertificatePredicate TrustedCertificatePredicate { get; }
    } 
}
