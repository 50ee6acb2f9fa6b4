namespace EvteTo.Cafe
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Net.Http;
    using System.Threading.Tasks;

    using EvteTo.Cafe.EndpointConfigurationTypes;
    /// <summary>
    /// This class defines the service for accessing the endpoint configuration service.
    /// An endpoint is defined as a network accessible end point that serves a specific,
    /// well known purpose. For example a vcac server is a CAFE endpoint.
    /// </summary>
    [EndpointTypeId("com.evteto.csp.core.endpoint.configuration.api")]
    public sealed class EndpointConfigurationClient : CafeServiceClientBase
    {
        /// <summary>
        /// Both bases end in a slash so that an id can be appended directly; dropping the slash
        /// would merge the segment with the id, e.g. "endpointsabc" instead of "endpoints/abc".
        /// </summary>
        private const string EndpointBaseUriString = "endpoints/";
        private const string EndpointTypeBaseUriString = "types/";

        /// <summary>
        /// Initializes a new instance of the <see cref="EndpointConfigurationClient"/> class.
        /// </summary>
        /// <param name="factory">An instance of <see cref="ICafeServiceClientFactory"/>.</param>
        /// <param name="endpoint">Endpoint Configuration for the tenant configuration.</param>
        /// <param name="user">User Context.</param>
        public EndpointConfigurationClient(ICafeServiceClientFactory factory, ComponentRegistryTypes.Endpoint endpoint, SecurityContext user)
            : base(factory, endpoint, user)
        {
        }

        /// <summary>
        /// Gets the specific type of end point. The endpoint type defines a standard type of
        /// endpoint in the infrastructure. For example a vcac server is a enpoint type. Each
        /// endpoint type has a well known schema for communication with the CAFE platform.
        /// </summary>
        /// <param name="endpointType">Endpoint type identifier.</param>
        /// <returns>The endpoint type with the specific identifier. null if the endpoint
        /// type is not registered with the CAFE platform.</returns>
        public async Task<EndpointType> GetEndpointType(string endpointType)
        {
            // The type id is appended unescaped, so characters such as '/', '?' or '#' change the
            // path or query sent to the service.
            string relativeUri = string.Concat(EndpointTypeBaseUriString, endpointType);
            var uri = new Uri(relativeUri, System.UriKind.Relative);

            // GetResourceOrDefault yields null when the type is not registered, matching the
            // documented null return, rather than throwing.
            return await this.GetResourceOrDefault<EndpointType>(uri);
        }

        /// <summary>
        /// The create endpoint. Will add an new endpoint.
        /// </summary>
        /// <param name="endpoint">The endpoint.</param>
        /// <returns>Task handle.</returns>
        public async Task CreateEndpointAsync(Endpoint endpoint)
        {
            var uri = new Uri(EndpointBaseUriString, UriKind.Relative);

            // The service echoes the created Endpoint, but the result is discarded, so a
            // server-assigned Id never reaches the caller's object.
            await this.PostResource<Endpoint, Endpoint>(uri, endpoint);
        }

        /// <summary>
        /// Gets an endpoint by its id.
        /// </summary>
        /// <param name="endpointId">
        /// The endpoint id.
        /// </param>
        /// <param name="showSecureFields">
        /// Should the values of secure fields be returned or just "***"?
        /// </param>
        /// <returns>
        /// The <see cref="Task"/>.
        /// </returns>
        public async Task<Endpoint> GetEndpoint(string endpointId, bool showSecureFields)
        {
            string relativeUri = EndpointBaseUriString + endpointId;
            if (showSecureFields)
            {
                // The query is appended after the id, so the id itself must not already carry a
                // query string. Without it secure fields come back masked as "***", and writing
                // such an endpoint back through UpdateEndpointAsync would send the masked values.
                relativeUri += "?secureFields=true";
            }

            var uri = new Uri(relativeUri, UriKind.Relative);

            return await this.GetResourceOrDefault<Endpoint>(uri);
        }

        /// <summary>
        /// The update endpoint. Will update an existent endpoint
        /// </summary>
        /// <param name="endpoint">
        /// The endpoint.
        /// </param>
        /// <returns>
        /// The <see cref="Task"/>.
        /// </returns>
        public async Task UpdateEndpointAsync(Endpoint endpoint)
        {
            // The path comes from endpoint.Id; a null Id yields "endpoints/", the collection
            // address, rather than a specific endpoint. Id is omitted from the body when null
            // because of NullValueHandling.Ignore.
            var uri = new Uri(EndpointBaseUriString + endpoint.Id, UriKind.Relative);

            await this.PutResource(uri, endpoint);
        }

        /// <summary>
        /// Deletes an endpoint by its id.
        /// </summary>
        /// <param name="endpointId">
        /// The endpoint id.
        /// </param>
        /// <returns>
        /// The <see cref="Task"/>.
        /// </returns>
        public async Task DeleteEndpointAsync(string endpointId)
        {
            var uri = new Uri(EndpointBaseUriString + endpointId, UriKind.Relative);

            await this.DeleteResource(uri);
        }
    }
}
