using System.Threading.Tasks;
using WellaNor.ManagementModel;
using WellaNor.Repository;
using static WellaNor.Repository.CafeClientAbstractFactory;
using EvteTo.Cafe.EndpointConfigurationTypes;

namespace EvteTo.Cafe.Client
{
    /// <summary>
    /// CRUD Utils for Endpoint Configuration Helper Service
    /// </summary>
    public static class EndpointConfigurationUtils
    {
        /// <summary>
        /// Checks if an endpoint type is registered.
        /// </summary>
        /// <param name="endpointTypeId">The endpoint type is.</param>
        /// <returns></returns>
        public static bool IsEndpointTypeRegistered(string endpointTypeId)
        {
            // Task.Run moves the async chain off the caller's synchronization context, so blocking
            // on Result here does not wait on a context the continuation needs. Any null returned
            // by GetEndpointType counts as not registered.
            return Task.Run(() => ClientFactory.CreateAsync<EndpointConfigurationClient>().ContinueWith(
                    r => r.Result.GetEndpointType(
                            endpointTypeId
                        )
                    ).Unwrap()).Result != null;
        }

        /// <summary>
        /// Creates endpoint in cafe
        /// </summary>
        /// <param name="managementEndpoint">The endpoint.</param>
        /// <param name="properties">The endpoint properties</param>
        /// <param name="user">The user.</param>
        /// <param name="password">The password.</param>
        public static void CreateEndpoint(
            ManagementEndpoint managementEndpoint,
            System.Collections.Generic.IEnumerable<ManagementEndpointProperty> properties,
            string user,
            string password)
        {
            // Mapping runs on the calling thread, so mapping errors are thrown directly rather
            // than wrapped.
            var e = EndpointMapper.MapFrom(managementEndpoint, properties, user, password);
            // Unwrap makes Wait cover the inner create call as well as the client creation;
            // failures from either surface as an AggregateException.
            Task.Run(() => ClientFactory.CreateAsync<EndpointConfigurationClient>().ContinueWith(r => r.Result.CreateEndpointAsync(e))
                .Unwrap()).Wait();
        }

        /// <summary>
        /// Gets endpoint from cafe
        /// </summary>
        /// <param name="endpointId">The endpoint identifier.</param>
        /// <param name="showSecureFields">if set to <c>true</c> [show secure fields].</param>
        /// <returns></returns>
        public static Endpoint GetEndpoint(string endpointId, bool showSecureFields)
        {
            // Blocks until the endpoint is fetched; with showSecureFields false the secure values
            // are left to the service to withhold.
            return Task.Run(() => ClientFactory.CreateAsync<EndpointConfigurationClient>().ContinueWith(r => r.Result.GetEndpoint(endpointId, showSecureFields))
                .Unwrap()).Result;
        }

        /// <summary>
        /// Updates the endpoint in cafe
        /// </summary>
        /// <param name="managementEndpoint">The endpoint.</param>
        /// <param name="properties">The endpoint properties</param>
        /// <param name="user">The user.</param>
        /// <param name="password">The password.</param>
        public static void UpdateEndpoint(
            ManagementEndpoint managementEndpoint,
            System.Collections.Generic.IEnumerable<ManagementEndpointProperty> properties,
            string user,
            string password)
        {
            var e = EndpointMapper.MapFrom(managementEndpoint, properties, user, password);
            // Same blocking pattern as create; the endpoint id comes from the mapped object, so an
            // empty ManagementEndpointID sends a null id.
            Task.Run(() => ClientFactory.CreateAsync<EndpointConfigurationClient>().ContinueWith(r => r.Result.UpdateEndpointAsync(e))
                .Unwrap()).Wait();
        }

        /// <summary>
        /// Deletes the endpoint for given endpoint identifier
        /// </summary>
        /// <param name="endpointId">The endpoint identifier.</param>
        public static void DeleteEndpoint(string endpointId)
        {
            // Blocks until the delete completes; service errors arrive wrapped in an
            // AggregateException.
            Task.Run(() => ClientFactory.CreateAsync<EndpointConfigurationClient>().ContinueWith(r => r.Result.DeleteEndpointAsync(endpointId))
                .Unwrap()).Wait();
        }
    }
}
