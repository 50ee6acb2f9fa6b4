using System;
using System.Threading;
using System.Threading.Tasks;

using EvteTo.RaldaVik.Management.Commands.HostViews;

using ManagementEndpointTypes = EvteTo.Cafe.ManagementEndpointTypes;

namespace EvteTo.RaldaVik.Management.Agent
{
    /// <summary>
    /// Interface of the Command Framework service.
    /// </summary>
    public interface ICommandFrameworkService
    {
        /// <summary>
        /// Updates the list of commands pipelines and add-ins available for the Command Execution (v2) framework.
        /// </summary>
        void UpdateCommandsPipelineAndAddIns();

        /// <summary>
        /// Retrieves a command from the Command Framework.
        /// </summary>
        /// <param name="commandInfo">The command info, received from a management endpoint.</param>
        /// <returns>The located command.</returns>
        ICommand GetCommand(ManagementEndpointTypes.CommandInfo commandInfo);

        /// <summary>
        /// Executes a command
        /// </summary>
        /// <param name="commandInfo">Command information.</param>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <param name="callback">The callback to execute.</param>
        /// <returns>The asynchronous operation: the input command info with updated property values.</returns>
        Task<ManagementEndpointTypes.CommandInfo> ExecuteCommandAsync(ManagementEndpointTypes.CommandInfo commandInfo, CancellationToken cancellationToken, Action<CommandCallbackEventArgs> callback);

        /// <summary>
        /// Updates the last command status after the Management Agent has been restarted as the result of a command execution.
        /// </summary>
        /// <param name="cancellationToken">Cancellation token.</param>
        /// <returns>The asynchronous operation.</returns>
        Task UpdateLastCommandStatusAfterRestart(CancellationToken cancellationToken);
    }
}
