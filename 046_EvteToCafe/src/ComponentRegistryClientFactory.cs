#pragma warning disable
using WellaNor.Common.Tracking;
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Reflection;
using System.Security.Cryptography.X509Certificates;
using System.Threading.Tasks;
using EvteTo.Cafe.ComponentRegistryTypes;

namespace EvteTo.Cafe
{
    /// <summary>
    /// Represents a factory for <see cref="ICafeServiceClient"/> implementations.
    /// </summary>
    [SuppressMessage("Microsoft.Performance", "CA1812:AvoidUninstantiatedInternalClasses")]
    public class ComponentRegistryClientFactory : ICafeServiceClientFactory, IDisposable
    {
        #region Constants

        /// <summary>
        /// Represents the "EvteTo.Cafe" log category.
        /// </summary>
        public const string LogCategory = "EvteTo.Cafe";
        #endregion

        #region Data members

        // Anonymous client used solely to access the anonymous STS endpoint.
        private readonly ComponentRegistryClient anonymousClient;

        // STS client used to obtain tokens.
        private AsyncCache<ISecurityTokenServiceClient> securityTokenServiceClient;

        // Cached default security context.
        private AsyncCache<SecurityContext> defaultSecurityContext;

        // Cache of client instances.
        private Dictionary<ClientCacheKey, ClientCacheValue> clientCache;

        // Cache of Component Registry client instances.
        private Dictionary<SecurityContext, Task<ComponentRegistryClient>> componentRegistryClients;

        // Maximum amount of time an unused cached client can stay in the cache
        private TimeSpan cacheDuration;

        // Indicates whether the object has been disposed.
        private bool disposed;
        #endregion

        /// <summary>
        /// Initializes a new instance of the <see cref="ComponentRegistryClientFactory"/> class.
        /// </summary>
        /// <param name="abstractFactory">The abstract factory that the object uses to retrieve configuration information.</param>
        public ComponentRegistryClientFactory(ICafeServiceClientFactoryFactory abstractFactory)
        {
            // Store
            this.Factory = abstractFactory;
            // These values are copied once at construction, so later changes on the abstract
            // factory are not seen here.
            this.CafeUri = abstractFactory.CafeUri;
            this.SolutionCertificate = abstractFactory.DefaultUserCertificate;
            this.SolutionTenant = abstractFactory.DefaultUserTenant;
            this.TrustedCertificatePredicate = abstractFactory.TrustedCertificatePredicate;

            // Create the anonymous client.
            this.anonymousClient = new ComponentRegistryClient(this.CafeUri, this.TrustedCertificatePredicate);
            // The anonymous client is initialized eagerly because the STS client is created from
            // the endpoint it returns.
            this.anonymousClient.Initialize();
            this.componentRegistryClients = new Dictionary<SecurityContext, Task<ComponentRegistryClient>>();

            // Create the secure client factory.
            this.securityTokenServiceClient = new AsyncCache<ISecurityTokenServiceClient>(this.CreateSecurityTokenServiceAsync);
            // Both caches are lazy, so no token request is made until a solution context or client
            // is first needed.
            this.defaultSecurityContext = new AsyncCache<SecurityContext>(this.CreateDefaultSecurityContextAsync);
            this.clientCache = new Dictionary<ClientCacheKey, ClientCacheValue>();

            // Load settings
            this.cacheDuration = ComponentRegistryClientFactory.LoadPositiveTimeSpanConfig("CafeClientCacheDuration", TimeSpan.FromMinutes(5));
        }

        /// <summary>
        /// Gets the Cafe URI for CaaS and VSA.
        /// </summary>
        /// <value>The Cafe URI for CaaS and VSA.</value>
        public Uri CafeUri { get; private set; }

        /// <summary>
        /// Gets the certificate to use to request security tokens.
        /// </summary>
        /// <value>The certificate to use when requesting security tokens.</value>
        public X509Certificate2 SolutionCertificate { get; private set; }

        /// <summary>
        /// Gets the tenant to use to request security tokens.
        /// </summary>
        /// <value>The tenant to use when requesting security tokens.</value>
        public string SolutionTenant { get; private set; }

        /// <summary>
        /// Gets the abstract factory.
        /// </summary>
        /// <value>The abstract factory.</value>
        public ICafeServiceClientFactoryFactory Factory { get; private set; }

        /// <summary>
        /// Gets the certificate trust callback
        /// </summary>
        public TrustedCertificatePredicate TrustedCertificatePredicate { get; private set; }

        #region ICafeServiceClientFactory members

        /// <summary>
        /// Gets the anonymous STS service client.
        /// </summary>
        /// <returns>A task that on completion returns the anonymous STS service client.</returns>
        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
        public Task<ISecurityTokenServiceClient> GetSecurityTokenServiceAsync()
        {
            // Check for disposal.
            if (this.disposed)
            {
                // The disposal check runs before touching securityTokenServiceClient, which is
                // null after Dispose.
                throw new ObjectDisposedException(this.GetType().FullName);
            }

            // Return the task to create the client.
            return this.securityTokenServiceClient.Value;
        }

        /// <summary>
        /// Gets the holder-of-key security token for the specified tenant and certificate.
        /// </summary>
        /// <param name="tenant">The tenant to use.</param>
        /// <param name="certificate">The certificate to use.</param>
        /// <returns>A task that on completion returns the security context.</returns>
        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
        public async Task<SecurityContext> GetHolderOfKeyTokenAsync(string tenant, X509Certificate2 certificate)
        {
            // Get the STS client
            ISecurityTokenServiceClient stsClient = await this.GetSecurityTokenServiceAsync().ConfigureAwait(false);

            // Get the token using the specified tenant and certificate.
            SecurityContext context = await stsClient.RequestHolderOfKeyTokenAsync(tenant, certificate).ConfigureAwait(false);

            // Return the token.
            return context;
        }

        /// <summary>
        /// Gets the solution's security context.
        /// </summary>
        /// <returns>A task that on completion wraps the solution's <see cref="SecurityContext"/> object.</returns>
        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
        public Task<SecurityContext> GetSolutionContext()
        {
            // Check for disposal.
            if (this.disposed)
            {
                // Without this check, defaultSecurityContext would be null after Dispose and the
                // next line would throw a NullReferenceException instead.
                throw new ObjectDisposedException(this.GetType().FullName);
            }

            // Clear the context if it is expired.
            if (this.defaultSecurityContext.IsCompleted &&
                this.defaultSecurityContext.Value.Result.Expiration < DateTime.UtcNow + TimeSpan.FromMinutes(5))
            {
                // After Clear, the following Value call runs CreateDefaultSecurityContextAsync
                // again. Callers that already hold the old task keep the old context.
                this.defaultSecurityContext.Clear();
            }

            // Return the context.
            return this.defaultSecurityContext.Value;
        }

        /// <summary>
        /// Gets the Component Registry service client.
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "Object is returned by function")]
        public Task<ComponentRegistryClient> GetClientAsync(SecurityContext context)
        {
            // Clients are kept one per SecurityContext for the life of the factory and are never
            // expired. Construction and Initialize run inside the lock, so each context gets
            // exactly one client.
            lock (this.componentRegistryClients)
            {
                Task<ComponentRegistryClient> client = null;

                if (!this.componentRegistryClients.TryGetValue(context, out client))
                {
                    ComponentRegistryClient newClient = new ComponentRegistryClient(
                        this.CafeUri,
                        context,
                        this.TrustedCertificatePredicate);

                    newClient.Initialize();
                    // The client is already initialized synchronously, so it is wrapped in a
                    // completed task to fit the asynchronous signature.
                    client = Task.FromResult<ComponentRegistryClient>(newClient);
                    this.componentRegistryClients.Add(context, client);
                }

                return client;
            }
        }

        /// <summary>
        /// Gets the Component Registry service client for the solution's security context.
        /// </summary>
        /// <returns>A task that on completion returns an <see cref="ComponentRegistryClient"/>.</returns>
        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
        public async Task<ComponentRegistryClient> GetSolutionClientAsync()
        {
            // Get the Component Registry client
            var context = await this.GetSolutionContext().ConfigureAwait(false);
            return await this.GetClientAsync(context).ConfigureAwait(false);
        }

        /// <summary>
        /// Gets the endpoint with the specified endpoint type ID for the specified user.
        /// </summary>
        /// <param name="endpointTypeId">The endpoint type ID.</param>
        /// <param name="user">The user for whom to request the endpoint.</param>
        /// <returns>A task that on completion returns the endpoint.</returns>
        public async Task<Endpoint> GetEndpointAsync(SecurityContext user, string endpointTypeId)
        {
            // Get the client.
            ComponentRegistryClient client = await this.GetClientAsync(user).ConfigureAwait(false);

            // Get and return the endpoint with the specified type id.
            return await client.FindDefaultEndpointForEndpointType(endpointTypeId).ConfigureAwait(false);
        }

        /// <summary>
        /// Gets the endpoint with the specified endpoint type ID for the solution.
        /// </summary>
        /// <param name="endpointTypeId">The endpoint type ID.</param>
        /// <returns>A task that on completion returns the endpoint.</returns>
        public async Task<Endpoint> GetSolutionEndpointAsync(string endpointTypeId)
        {
            // Get the context
            SecurityContext context = await this.GetSolutionContext().ConfigureAwait(false);

            // Get and return the endpoint.
            return await this.GetEndpointAsync(context, endpointTypeId).ConfigureAwait(false);
        }

        /// <summary>
        /// Gets a client of the specified type using the solution's security context.
        /// </summary>
        /// <remarks>Gets the client using the <see cref="ICafeServiceClient"/> interface.</remarks>
        /// <typeparam name="T">The type of client to get.</typeparam>
        /// <returns>The client.</returns>
        public T Create<T>() where T : ICafeServiceClient
        {
            // Blocks the calling thread until the task completes. Failures surface as an
            // AggregateException rather than the original exception.
            return this.CreateAsync<T>().Result;
        }

        /// <summary>
        /// Gets a client of the specified type using the solution's security context.
        /// </summary>
        /// <remarks>Gets the client using the <see cref="ICafeServiceClient"/> interface.</remarks>
        /// <typeparam name="T">The type of client to get.</typeparam>
        /// <returns>The client.</returns>
        public async Task<T> CreateAsync<T>() where T : ICafeServiceClient
        {
            return await this.CreateAsync<T>(CreateOptions.None).ConfigureAwait(false);
        }

        /// <summary>
        /// Creates a new client of the specified type using the solution's security context.
        /// </summary>
        /// <typeparam name="T">The type of client to get.</typeparam>
        /// <param name="opts">Additional options when creating the client.</param>
        /// <returns>A task that on completion wraps a client.</returns>
        public async Task<T> CreateAsync<T>(CreateOptions opts) where T : ICafeServiceClient
        {
            // Get the solution's context.
            SecurityContext user = await this.GetSolutionContext().ConfigureAwait(false);

            // Get and return the client.
            return await this.CreateAsync<T>(user, opts).ConfigureAwait(false);
        }

        /// <summary>
        /// Gets a client of the specified type using the specified user's security context.
        /// </summary>
        /// <remarks>Gets the client using the <see cref="ICafeServiceClient"/> interface.</remarks>
        /// <typeparam name="T">The type of client to get.</typeparam>
        /// <param name="user">The user to act as.</param>
        /// <returns>A task that on completion wraps the client.</returns>
        public async Task<T> CreateAsync<T>(SecurityContext user) where T : ICafeServiceClient
        {
            return await this.CreateAsync<T>(user, CreateOptions.None).ConfigureAwait(false);
        }

        /// <summary>
        /// Gets a client of the specified type using the specified user's security context.
        /// </summary>
        /// <typeparam name="T">The type of client to get.</typeparam>
        /// <param name="user">The user to act as.</param>
        /// <param name="opts">Additional options when creating the client.</param>
        /// <returns>A task that on completion wraps the client.</returns>
        public Task<T> CreateAsync<T>(SecurityContext user, CreateOptions opts) where T : ICafeServiceClient
        {
            Debug.Assert(user != null);

            // The inherit argument is true, so a client type may take its endpoint type ID from a
            // base class. A type with no attribute fails the Trace.Assert, and in release builds
            // it would then fail on the null dereference below.
            EndpointTypeIdAttribute endpointTypeIdAttribute = typeof(T).GetCustomAttribute<EndpointTypeIdAttribute>(true);
            Trace.Assert(endpointTypeIdAttribute != null);

            // no caching - create one now
            if ((opts & CreateOptions.BypassCache) == CreateOptions.BypassCache || this.cacheDuration == TimeSpan.Zero)
            {
                // BypassCache is OR-ed in so that CreateAsyncHelper leaves DisableDispose unset
                // even when caching is off only because the duration is zero. That way the caller
                // can dispose the client.
                return this.CreateAsyncHelper<T>(user, endpointTypeIdAttribute.EndpointTypeId, opts | CreateOptions.BypassCache);
            }

            // Get the cached client
            ClientCacheKey key = new ClientCacheKey(user, endpointTypeIdAttribute.EndpointTypeId, typeof(T));

            // Lookup, expiry, replacement and insertion all happen under this lock, so two
            // concurrent callers with the same key see one entry rather than each starting a
            // creation.
            lock (this.clientCache)
            {

                ClientCacheValue value;

                if (this.clientCache.TryGetValue(key, out value))
                {
                    // use the cached client if it is usable
                    bool useTask = false;

                    // A creation still in flight is shared, so concurrent requests for the same
                    // key wait on one task instead of building duplicate clients.
                    if (!value.ClientTask.IsCompleted)
                    {
                        // it's not finished creating, we must be able to use it
                        useTask = true;
                    }
                    else if (value.TimeSinceLastUse.Elapsed < this.cacheDuration)
                    {
                        Task<ICafeServiceClient> existingTask = value.ClientTask;

                        // Result does not block because the task is completed. A null result or a
                        // client that reports it is no longer connected falls through to
                        // replacement, even before expiry.
                        if (existingTask.Status == TaskStatus.RanToCompletion && existingTask.Result != null && existingTask.Result.IsConnected)
                        {
                            // it's finished, but it hasn't expired and it's still connected, it's usable
                            useTask = true;
                        }
                    }

                    if (useTask)
                    {
                        // The idle clock restarts only when an entry is actually handed out.
                        // Entries that are rejected keep their old time and are replaced below.
                        value.TimeSinceLastUse.Restart();
                        Task<ICafeServiceClient> existingTask = value.ClientTask;
                        // The cache stores the task as Task<ICafeServiceClient>, so it is cast
                        // back to T for this caller. The cast holds because the entry was created
                        // for typeof(T) under the same key.
                        return Then<ICafeServiceClient, T>(existingTask, task => (T)task);
                    }

                    // it's done, but it's already expired, so get rid of it
                    Task<ICafeServiceClient> oldTask = value.ClientTask;

                    // The old client is disposed only after its creation task finishes, without
                    // holding the lock or blocking the caller. Its entry is overwritten below
                    // regardless.
                    oldTask.ContinueWith(task =>
                    {
                        ICafeServiceClient client = task.Result;

                        if (client != null)
                        {
                            // expiration controlled by us.  Turn on the ability of Dispose to be called.
                            client.DisableDispose = false;

                            // Dispose it
                            client.Dispose();
                        }
                    });
                }

                // Get the new client, put it in the cache with the expiration date and reset it
                // this is where the client was created the first time
                Task<T> result = this.CreateAsyncHelper<T>(user, endpointTypeIdAttribute.EndpointTypeId, opts);
                // A fresh ClientCacheValue starts its stopwatch at construction, so a new entry
                // counts as just used.
                value = new ClientCacheValue();
                value.ClientTask = Then<T, ICafeServiceClient>(result, t => (ICafeServiceClient)t);
                // The indexer either adds a new entry or overwrites the expired one under the same
                // key.
                this.clientCache[key] = value;

                // The caller's task follows the cached one, as for a cached client above, so a caller
                // that sees this creation fail and asks again finds the failed entry and starts anew.
                return Then<ICafeServiceClient, T>(value.ClientTask, task => (T)task);
            }
        }

        /// <summary>
        /// Gets the client for the resource with the specified endpoint type and policy.
        /// </summary>
        /// <typeparam name="T">The type of client to get.</typeparam>
        /// <param name="user">The user on whose behalf the endpoints are requested.</param>
        /// <returns>A task that returns the client.</returns>
        public T Create<T>(SecurityContext user) where T : ICafeServiceClient
        {
            // Blocks until creation finishes. Errors arrive wrapped in an AggregateException.
            return this.CreateAsync<T>(user).Result;
        }
        #endregion

        #region IDisposable Members

        /// <summary>
        /// Performs object-defined tasks associated with freeing, releasing, or resetting managed and unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            // Call the virtual method to do the actual release of resources.
            this.Dispose(true);

            // Let the garbage collector know that we have disposed of this object.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases resources held by this object.
        /// </summary>
        /// <param name="disposing">
        /// True if <see cref="IDisposable.Dispose"/> has been called; false if the object is being finalized.
        /// </param>
        protected virtual void Dispose(bool disposing)
        {
            // Dispose only once.
            if (!this.disposed)
            {
                // Managed members are released only on explicit disposal, never from a finalizer,
                // where they may already have been finalized.
                if (disposing)
                {
                    if (this.anonymousClient != null)
                    {
                        this.anonymousClient.Dispose();
                    }

                    // Dispose of the STS client.
                    if (this.securityTokenServiceClient != null)
                    {
                        this.securityTokenServiceClient.Dispose();
                        // The field is nulled so that a repeated Dispose, or a late call past the
                        // guards, does not reuse the disposed cache.
                        this.securityTokenServiceClient = null;
                    }

                    // Dispose of the context.
                    if (this.defaultSecurityContext != null)
                    {
                        this.defaultSecurityContext.Dispose();
                        this.defaultSecurityContext = null;
                    }

                    lock (this.clientCache)
                    {
                        foreach (var cached in this.clientCache.Values)
                        {
                            cached.ClientTask.ContinueWith(task =>
                            {
                                if (task.Status == TaskStatus.RanToCompletion && task.Result != null)
                                {
                                    task.Result.DisableDispose = false;
                                    task.Result.Dispose();
                                }
                            });
                        }

                        this.clientCache.Clear();
                    }

                    foreach (var client in componentRegistryClients)
                    {
                        client.Value.Result.Dispose();
                    }

                    componentRegistryClients.Clear();
                }

                // Mark as disposed.
                this.disposed = true;
            }
        }
        #endregion

        #region Private Helpers
        /// <summary>
        /// This maps a task's result without blocking. Exceptions and cancellation from the
        /// antecedent propagate through the await.
        /// </summary>
        private static async Task<TNewResult> Then<TResult, TNewResult>(Task<TResult> antecedent, Func<TResult, TNewResult> continuation)
        {
            TResult result = await antecedent.ConfigureAwait(false);
            return continuation(result);
        }

        /// <summary>
        /// Loads a TimeSpan value from config.  If the value is not specified or is not a valid non-negative TimeSpan, it returns the default.
        /// </summary>
        /// <param name="key">The name of this setting to find in the config file.</param>
        /// <param name="defaultValue">The default value for this setting.</param>
        /// <returns>The TimeSpan setting, either from config or default.</returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        private static TimeSpan LoadPositiveTimeSpanConfig(string key, TimeSpan defaultValue)
        {
            // try to set with config file
            string configValueString = ConfigurationManager.AppSettings[key];

            if (configValueString != null)
            {
                try
                {
                    // Input is parsed with the invariant culture. For example, "00:10:00" gives 10
                    // minutes. Malformed or out-of-range text throws a FormatException or
                    // OverflowException, both SystemExceptions, which are logged before falling
                    // back to the default.
                    TimeSpan specified = TimeSpan.Parse(configValueString, CultureInfo.InvariantCulture);

                    // Zero is accepted and turns client caching off in CreateAsync. Only negative
                    // values are rejected in favour of the default.
                    if (specified.CompareTo(TimeSpan.Zero) >= 0)
                    {
                        // it's not negative
                        Logs.WriteFormatted(TraceEventType.Verbose, ComponentRegistryClientFactory.LogCategory, "Setting from config {0}: {1}", key, specified);
                        return specified;
                    }
                }
                catch (SystemException ex)
                {
                    Logs.WriteFormatted(TraceEventType.Warning, ComponentRegistryClientFactory.LogCategory, "Error setting {0}: {1}", key, ex);
                }
            }

            // This line is reached when the key is absent, the value is negative, or parsing
            // failed. In all those cases the default is logged and returned.
            Logs.WriteFormatted(TraceEventType.Verbose, ComponentRegistryClientFactory.LogCategory, "Setting {0}: {1}", key, defaultValue);
            return defaultValue;
        }

        /// <summary>
        /// Creates the STS client.
        /// </summary>
        /// <returns>A task that on completion returns the anonymous STS client.</returns>
        private async Task<ISecurityTokenServiceClient> CreateSecurityTokenServiceAsync()
        {
            // Check for disposal.
            if (this.disposed)
            {
                throw new ObjectDisposedException(this.GetType().FullName);
            }

            // Get the endpoint.
            Endpoint endpoint = await this.anonymousClient.RequestSecurityTokenServiceEndpoint().ConfigureAwait(false);

            // Create the most appropriate client libraries for the endpoint's protocol.
            ISecurityTokenServiceClient stsClient;

            // The comparison is case-insensitive and treats only "REST" as a REST endpoint. Any
            // other protocol, including an unrecognised one, gets the SSO2 client.
            if ("REST".Equals(endpoint.EndPointType.Protocol, StringComparison.InvariantCultureIgnoreCase))
            {
                stsClient = new HorizonSecurityTokenServiceClient(endpoint, this.TrustedCertificatePredicate);
            }
            else
            {
                stsClient = new SSO2SecurityTokenServiceClient(endpoint, this.TrustedCertificatePredicate);
            }

            // Return the STS client.
            return stsClient;
        }

        /// <summary>
        /// Gets the default security context.
        /// </summary>
        /// <returns>A task that on completion wraps the default <see cref="SecurityContext"/> object.</returns>
        private async Task<SecurityContext> CreateDefaultSecurityContextAsync()
        {
            // Get the security token.
            SecurityContext user = await this.
                GetHolderOfKeyTokenAsync(this.SolutionTenant, this.SolutionCertificate).
                ConfigureAwait(false);

            // Return the user.
            return user;
        }

        /// <summary>
        /// Private implementation for creating client.  Never from cache.
        /// </summary>
        /// <typeparam name="T">Any type of client we wish to create.</typeparam>
        /// <param name="user">The user context to use when retreiving the endpoint.</param>
        /// <param name="endpointTypeId">The type of endpoint to get for client instantiating.</param>
        /// <param name="opts">Additional options when creating the client.</param>
        /// <returns>A task that on completion wraps the new client.</returns>
        private async Task<T> CreateAsyncHelper<T>(SecurityContext user, string endpointTypeId, CreateOptions opts) where T : ICafeServiceClient
        {
            // Get the endpoint.
            Endpoint endpoint = await this.GetEndpointAsync(user, endpointTypeId).ConfigureAwait(false);

            // Build and return the client.
            T client = (T)Activator.CreateInstance(typeof(T), this, endpoint, user);

            // Cached clients must survive users calling Dispose on them. The cache resets this
            // flag when it evicts the client.
            if ((opts & CreateOptions.BypassCache) != CreateOptions.BypassCache)
            {
                // it's cached client and was not created before, so disable the Dispose.
                // It will only allowed to be disposed when we are sure not to be using it anymore,
                // i.e., when it's cleaned out of the cache
                client.DisableDispose = true;
            }

            // Initialize runs after DisableDispose is set, so the client is already protected from
            // disposal while it initializes.
            client.Initialize(endpoint);

            return client;
        }
        #endregion

        #region Helper classes

        /// <summary>
        /// Person who requests the a client object is a unique keys
        /// </summary>
        private class ClientCacheKey
        {
            public readonly SecurityContext Requester;
            public readonly string EndpointTypeId;
            public readonly Type ClientType;

            public ClientCacheKey(SecurityContext requester, string endpointTypeId, Type clientType)
            {
                this.Requester = requester;
                this.EndpointTypeId = endpointTypeId;
                this.ClientType = clientType;
            }

            public override bool Equals(object other)
            {
                // check equality
                ClientCacheKey otherKey = other as ClientCacheKey;

                if (otherKey == null)
                {
                    return false;
                }

                // compare the values
                return this.EndpointTypeId == otherKey.EndpointTypeId &&
                    this.ClientType.Equals(otherKey.ClientType) &&
                    this.Requester.Equals(otherKey.Requester);
            }

            /// <summary>
            /// Equal keys produce equal hashes because the same three fields are compared in
            /// Equals. XOR is order-insensitive, which at worst adds collisions but never breaks
            /// lookups.
            /// </summary>
            public override int GetHashCode()
            {
                // xor the three values' hash code together
                return this.EndpointTypeId.GetHashCode() ^
                    this.ClientType.GetHashCode() ^
                    this.Requester.GetHashCode();
            }
        }

        /// <summary>
        /// Stores the clients we've created and how recently they've been used
        /// </summary>
        private class ClientCacheValue
        {
            public ClientCacheValue()
            {
                // The stopwatch starts running at construction, so a new entry's idle time begins
                // when it is created.
                this.TimeSinceLastUse = new Stopwatch();
                this.TimeSinceLastUse.Start();
            }

            public Task<ICafeServiceClient> ClientTask
            {
                get;
                set;
            }

            public Stopwatch TimeSinceLastUse
            {
                get;
                private set;
            }
        }
        #endregion
    }
#pragma warning restore
}
