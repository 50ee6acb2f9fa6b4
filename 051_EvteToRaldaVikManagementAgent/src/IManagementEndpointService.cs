using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using System.Threading.Tasks;

using EvteTo.Cafe.ManagementEndpointTypes;

namespace EvteTo.RaldaVik.Management.Agent
{
    /// <summary>
    /// Interface of the management endpoint service.
    /// </summary>
    public interface IManagementEndpointService
    {
        /// <summary>
        /// Pings a management endpoint.
        /// </summary>
        /// <param name="nodeId">The ID of the node to ping.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>The task object representing the asynchronous operation.</returns>
        Task<PingResult> PingAsync(string nodeId, CancellationToken cancellationToken);

        /// <summary>
        /// Retrieves the next pending command from the management endpoint.
        /// </summary>
        /// <param name="nodeId">Node identifier (used as optimistic concurrency check.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>The asynchronous operation.</returns>
        Task<CommandInfo> RetrieveNextPendingCommandAsync(string nodeId, CancellationToken cancellationToken);

        /// <summary>
        /// Retrieves the list of management endpoints.
        /// </summary>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>The asynchronous operation.</returns>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "No other option.")]
        Task<IList<Tuple<Uri, string>>> RetrieveManagementEndpointsListAsync(CancellationToken cancellationToken);

        /// <summary>
        /// Retrieves a command from the management endpoint.
        /// </summary>
        /// <param name="commandId">The command ID.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>The asynchronous operation.</returns>
        Task<CommandInfo> GetCommandAsync(Guid commandId, CancellationToken cancellationToken);

        /// <summary>
        /// Updates a command on the management endpoint.
        /// </summary>
        /// <param name="commandInfo">The command information.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>The asynchronous operation.</returns>
        Task<bool> UpdateCommandAsync(CommandInfo commandInfo, CancellationToken cancellationToken);

        /// <summary>
        /// Forces the API client to register a new certificate.
        /// Called when the management agent is detected as clone.
        /// </summary>
        void ReregisterClonedManagementAgent();
    }
}
