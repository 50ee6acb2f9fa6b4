using EvteTo.Cafe;

namespace EvteTo.RaldaVik.Management.Agent
{
    /// <summary>
    /// Interface of a management endpoint client factory.
    /// </summary>
    public interface IManagementEndpointClientFactory
    {
        /// <summary>
        /// Gets the management endpoint client.
        /// </summary>
        IManagementEndpointClient ManagementEndpointClient { get; }

        /// <summary>
        /// Instantiates a new management endpoint client.
        /// </summary>
        /// <returns>The new management endpoint client.</returns>
        IManagementEndpointClient CreateManagementEndpointClient();

        /// <summary>
        /// Releases any resources used by the management endpoint client.
        /// </summary>
        void Reset();

        /// <summary>
        /// Reports to the factory that the client has been blocked and should be recreated.
        /// </summary>
        /// <param name="client">The client that has been blocked.</param>
        void ReportErroneousClient(IManagementEndpointClient client);
    }
}
