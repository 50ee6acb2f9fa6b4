using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using EvteTo.Cafe.ManagementEndpointTypes;

namespace EvteTo.Cafe
{
    /// <summary>
    /// Management agent API used by nodes to register, report health, and fetch and update their
    /// queued commands.
    /// </summary>
    public interface IManagementEndpointClient
    {
        /// <summary>
        /// Gets an instance of HttpClient that the ManagementEndpointClient is operating on.
        /// This should be used by EvteTo internal components ONLY.
        /// </summary>
        HttpClient HttpClient { get; }

        /// <summary>
        /// Called by a node periodically to report it is alive, together with its environment
        /// details.
        /// </summary>
        Task<PingResult> PingAsync(string nodeId, EnvironmentInfo agentInfo, CancellationToken cancellationToken);
        
        /// <summary>
        /// This method is called by any Enterprise CSP services that would like to be management agent nodes.
        /// </summary>
        /// <param name="node">NodeInfo that contains information that describes the node.</param>
        /// <param name="cancellationToken">The Cancellation Token.</param>
        /// <returns>A Uri that identifies the newly created node at the tenant level.</returns>
        Task<Uri> CreateNodeAsync(NodeInfo node, CancellationToken cancellationToken);
        
        /// <summary>
        /// This method is called by the management agent to create a clone of a registered service on a host.
        /// </summary>
        Task<Uri> CreateCloneNodeAsync(NodeInfo node, CancellationToken cancellationToken);
        
        /// <summary>
        /// This method is called by any Enterprise CSP services that would like to be management agent nodes.
        /// </summary>
        /// <param name="node">NodeInfo that contains information that describes the node.</param>
        /// <param name="cancellationToken">The Cancellation Token.</param>
        Task<bool> CreateOrUpdateNodeAsync(NodeInfo node, CancellationToken cancellationToken);
        
        /// <summary>
        /// Looks up one registered node by the ID it was registered with.
        /// </summary>
        Task<NodeInfo> GetNodeAsync(string nodeId, CancellationToken cancellationToken);
        
        /// <summary>
        /// Returns every node of one kind, such as VA or RaldaVik.
        /// </summary>
        Task<NodeInfoCollection> GetNodesByTypeAsync(NodeType nodeType, CancellationToken cancellationToken);
        
        /// <summary>
        /// Returns true when the command was created or updated.
        /// </summary>
        Task<bool> CreateOrUpdateCommandAsync(CommandInfo command, CancellationToken cancellationToken);
        
        Task<CommandInfo> GetCommandAsync(Guid commandId, CancellationToken cancellationToken);
        
        /// <summary>
        /// Gets the next command queued for this node so the node handles commands one at a time.
        /// </summary>
        Task<CommandInfo> GetNextNodeCommandAsync(string nodeId, CancellationToken cancellationToken);
        
        /// <summary>
        /// Filters a node's commands by a single CommandStatus value.
        /// </summary>
        Task<CommandInfoCollection> GetNodeCommandsByStateAsync(string nodeId, CommandStatus state, CancellationToken cancellationToken);
        
        /// <summary>
        /// Returns all commands for the node, whatever their state.
        /// </summary>
        Task<CommandInfoCollection> GetNodeCommandsAsync(string nodeId, CancellationToken cancellationToken);
        
        /// <summary>
        /// This API creates a binary file on the node. This file can be used by a node when processing commands.
        /// </summary>
        /// <param name="destinationFilePath">The destination path of the file on the host.</param>
        /// <param name="fileData">The contents of the file.</param>
        /// <returns>Boolean indicating if the file was created.</returns>
        Task<bool> PostBinaryFile(string destinationFilePath, Stream fileData, CancellationToken cancellationToken);
    }
}
