using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using WellaNor.Common;
using EvteTo.Cafe.ManagementEndpointTypes;

namespace EvteTo.Cafe
{
    /// <summary>
    /// Client code to call Management Endpoint APIs
    /// </summary>
    public class ManagementEndpointClient : JsonRestClient, IManagementEndpointClient
    {
        /// <summary>
        /// Creates a new instance of ManagementEndpointClient that uses the specified HttpClient
        /// </summary>
        /// <param name="httpClient">The HttpClient instance to use for this client</param>
        public ManagementEndpointClient(HttpClient httpClient)
            : base(httpClient)
        {
        }

        /// <summary>
        /// Creates a new instance of ManagementEndpointClient.
        /// Note: the client creates a HttpClient under the hood, so if callers want to manage
        /// the lifetime of the HttpClient externally they should use the constructor that
        /// accepts a HttpClient
        /// </summary>
        /// <param name="baseAddress">The base address of the Management Endpoint REST service</param>
        /// <param name="authenticationContext">The security context to use to connect to the service</param>
        /// <param name="trustCertificatePredicate">The callbackk to call to determine if we should trust the server certificate</param>
        public ManagementEndpointClient(
            Uri baseAddress,
            ManagementEndpointSecurityContext authenticationContext,
            TrustedCertificatePredicate trustCertificatePredicate)
            : this(baseAddress,
                    authenticationContext,
                    trustCertificatePredicate,
                    TimeSpan.FromMilliseconds(TimeSpan.FromMinutes(30).TotalMilliseconds))
        {
        }

        /// <summary>
        /// Creates a new instance of ManagementEndpointClient.
        /// Note: the client creates a HttpClient under the hood, so if callers want to manage
        /// the lifetime of the HttpClient externally they should use the constructor that
        /// accepts a HttpClient
        /// </summary>
        /// <param name="baseAddress">The base address of the Management Endpoint REST service</param>
        /// <param name="authenticationContext">The security context to use to connect to the service</param>
        /// <param name="trustCertificatePredicate">The callbackk to call to determine if we should trust the server certificate</param>
        /// <param name="timeout">The request timeout</param>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "handler will be disposed with the HTTPClient")]
        public ManagementEndpointClient(
            Uri baseAddress,
            ManagementEndpointSecurityContext authenticationContext,
            TrustedCertificatePredicate trustCertificatePredicate,
            TimeSpan timeout)
            : base(null)
        {
            // The password is the node certificate's signature over the node ID, Base64-encoded so
            // it can travel as a Basic-style credential; the server can check it against the
            // node's certificate instead of a shared secret.
            var password = Convert.ToBase64String(authenticationContext.Certificate.SignString(authenticationContext.NodeId));
            // The user name is the node ID itself in Base64 of its UTF-8 bytes, so IDs with
            // characters outside ASCII still form a valid credential string; the server receives
            // the same ID that was signed above.
            var name = Convert.ToBase64String(Encoding.UTF8.GetBytes(authenticationContext.NodeId));

            // One handler both validates the server certificate through the predicate and carries
            // the credentials, so every request made by this HttpClient gets both checks.
            var serverAuthHandler = new ServerAuthenticationMessageHandler(trustCertificatePredicate);
            serverAuthHandler.Credentials = new NetworkCredential(name, password);
            // Pre-authentication sends the credentials with the first request instead of waiting
            // for a challenge, which saves a round trip on each new call from an agent.
            serverAuthHandler.PreAuthenticate = true;

            // The handler is owned by this HttpClient and is disposed with it; it must not be
            // shared with or disposed by other code.
            HttpClient = new HttpClient(serverAuthHandler);
            HttpClient.BaseAddress = baseAddress;
            // The timeout is applied to every request, including long uploads; the shorter
            // constructor passes 30 minutes.
            HttpClient.Timeout = timeout;
        }

        /// <summary>
        /// Signs in with a user name and password instead of a node certificate. No timeout is set
        /// here, so HttpClient keeps its default.
        /// </summary>
        [SuppressMessage("Microsoft.Reliability", "CA2000:Dispose objects before losing scope", Justification = "The handler will be disposed with the HTTPClient")]
        public ManagementEndpointClient(
            Uri baseAddress,
            string userName,
            string password,
            TrustedCertificatePredicate trustCertificatePredicate)
            : base(null)
        {
            // The same certificate predicate decides whether the server is trusted, as in the
            // certificate-based constructor.
            var serverAuthHandler = new ServerAuthenticationMessageHandler(trustCertificatePredicate);
            // Unlike the node constructor, pre-authentication is left off, so credentials are sent
            // only after the server asks for them.
            serverAuthHandler.Credentials = new NetworkCredential(userName, password);

            HttpClient = new HttpClient(serverAuthHandler);
            HttpClient.BaseAddress = baseAddress;
        }

        /// <summary>
        /// Calls the server to see whether it's healthy
        /// </summary>
        /// <param name="nodeId">Caller's ID. The server will not send this value back and will instead use the authenticated user ID</param>
        /// <param name="agentInfo">Information about the caller's environment</param>
        /// <param name="cancellationToken">Token that can be used to cancel a long running operation</param>
        /// <returns>A PingResult with passThrough set to true if the server is healthy</returns>
        public async Task<PingResult> PingAsync(string nodeId, EnvironmentInfo agentInfo, CancellationToken cancellationToken)
        {
            // The node ID is placed into the path without escaping; IDs containing '/', '?' or '#'
            // would change which resource is addressed.
            var pingUri = new Uri(string.Format(CultureInfo.InvariantCulture, "config/nodes/{0}/ping", nodeId), UriKind.Relative);
            // PUT with the caller's environment as the body; the server answers with the ping
            // result rather than a created or updated flag.
            return await this.PutResource<EnvironmentInfo, PingResult>(pingUri, agentInfo, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Creates a new node
        /// </summary>
        /// <param name="node">Information about the node to create</param>
        /// <param name="cancellationToken">Token that can be used to cancel a long running operation</param>
        /// <returns>An URI that can be subsequently used to view the newly created node</returns>
        public async Task<Uri> CreateNodeAsync(NodeInfo node, CancellationToken cancellationToken)
        {
            // userNameAuth=True marks the node as one registered under user name and password
            // sign-in; the clone variant below sends False for the same resource.
            var nodesUri = new Uri("config/nodes?userNameAuth=True", UriKind.Relative);
            return await this.CreateResource<NodeInfo>(nodesUri, node, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Creates a new node
        /// </summary>
        /// <param name="node">Information about the node to create</param>
        /// <param name="cancellationToken">Token that can be used to cancel a long running operation</param>
        /// <returns>An URI that can be subsequently used to view the newly created node</returns>
        public async Task<Uri> CreateCloneNodeAsync(NodeInfo node, CancellationToken cancellationToken)
        {
            // Same endpoint and body as CreateNodeAsync; only the userNameAuth flag differs.
            var nodesUri = new Uri("config/nodes?userNameAuth=False", UriKind.Relative);
            return await this.CreateResource<NodeInfo>(nodesUri, node, cancellationToken).ConfigureAwait(false);
        }
        /// <summary>
        /// Creates a new node or updates an existing node.
        /// </summary>
        /// <param name="node">The information about the node to create or update</param>
        /// <param name="cancellationToken">Token that can be used to cancel a long running operation</param>
        /// <returns>True if the node already existed and was updated. False if the node is new</returns>
        public async Task<bool> CreateOrUpdateNodeAsync(NodeInfo node, CancellationToken cancellationToken)
        {
            // The node's own ID forms the URI, so the body and the path must describe the same
            // node.
            var nodeUri = new Uri(string.Format(CultureInfo.InvariantCulture, "config/nodes/{0}", node.Id), UriKind.Relative);
            // The boolean tells apart update of an existing node from creation of a new one.
            return await this.PutResource<NodeInfo>(nodeUri, node, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Gets information about a node with the specified ID or returns null if no such node exists
        /// </summary>
        /// <param name="nodeId">The ID of the node to get</param>
        /// <param name="cancellationToken">Token that can be used to cancel a long running operation</param>
        /// <returns>A node with the specified id if it exists or null otherwise</returns>
        public async Task<NodeInfo> GetNodeAsync(string nodeId, CancellationToken cancellationToken)
        {
            var nodeUri = new Uri(string.Format(CultureInfo.InvariantCulture, "config/nodes/{0}", nodeId), UriKind.Relative);
            // A missing node gives null rather than an exception, so callers must check for null.
            return await this.GetResourceOrDefault<NodeInfo>(nodeUri, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Gets information about all nodes of a specified type.
        /// </summary>
        /// <param name="nodeType">The type of nodes to get</param>
        /// <param name="cancellationToken">Token that can be used to cancel a long running operation</param>
        /// <returns>A collection of nodes of the specified type</returns>
        public async Task<NodeInfoCollection> GetNodesByTypeAsync(NodeType nodeType, CancellationToken cancellationToken)
        {
            // The enum's name, not its numeric value, is sent as the type filter, so renaming enum
            // members changes the query the server sees.
            var getDefnUri = new Uri(string.Format(CultureInfo.InvariantCulture, "config/nodes?type={0}", nodeType.ToString()), UriKind.Relative);
            // If nothing is found, the result may be null rather than an empty collection.
            return await this.GetResourceOrDefault<NodeInfoCollection>(getDefnUri, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Updates information about a command
        /// </summary>
        /// <param name="command">The command data to update</param>
        /// <param name="cancellationToken">Token that can be used to cancel a long running operation</param>
        /// <returns>True if the command information was updated, false if the command was created because it did not
        /// previously exist
        /// </returns>
        public async Task<bool> CreateOrUpdateCommandAsync(CommandInfo command, CancellationToken cancellationToken)
        {
            // Guid.ToString() gives the hyphenated "D" format, which the command path relies on
            // matching.
            var getDefnUri = new Uri(string.Format(CultureInfo.InvariantCulture, "config/commands/{0}", command.Id.ToString()), UriKind.Relative);
            return await this.PutResource<CommandInfo>(getDefnUri, command, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Gets information about the specified command
        /// </summary>
        /// <param name="commandId">The ID of the command to get</param>
        /// <param name="cancellationToken">Token that can be used to cancel a long running operation</param>
        /// <returns>The command information or null if no command with the specified ID was found</returns>
        public async Task<CommandInfo> GetCommandAsync(Guid commandId, CancellationToken cancellationToken)
        {
            // Returns null when no command with this ID exists.
            var getDefnUri = new Uri(string.Format(CultureInfo.InvariantCulture, "config/commands/{0}", commandId.ToString()), UriKind.Relative);
            return await this.GetResourceOrDefault<CommandInfo>(getDefnUri, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Gets the next command that is waiting for the caller to execute or null
        /// if there are no commands to be executed. The confusingly similarly named "getNextCommand"
        /// is for the owner of the command to ask whether it is done processing a command
        /// and the caller is ready to having something else done
        /// </summary>
        /// <param name="nodeId">The ID of the node for which to get the next command</param>
        /// <param name="cancellationToken">Token that can be used to cancel a long running operation</param>
        /// <returns>The next command or null if there are not commands waiting to execute</returns>
        public async Task<CommandInfo> GetNextNodeCommandAsync(string nodeId, CancellationToken cancellationToken)
        {
            // Asks the server for the next command queued for this node; a null result means none
            // is waiting.
            var getDefnUri = new Uri(string.Format(CultureInfo.InvariantCulture, "config/nodes/{0}/commands/next-command", nodeId), UriKind.Relative);
            return await this.GetResourceOrDefault<CommandInfo>(getDefnUri, cancellationToken).ConfigureAwait(false);
        }

        /// <summary>
        /// Get commands waiting for a particular node to execute based on its state
        /// </summary>
        /// <param name="nodeId">The ID of the node for which to get the commands</param>
        /// <param name="state">The state of the commands to get</param>
        /// <param name="cancellationToken">Token that can be used to cancel a long running operation</param>
        /// <returns>The collection of commands waiting to execute</returns>
        public async Task<CommandInfoCollection> GetNodeCommandsByStateAsync(string nodeId, CommandStatus state, CancellationToken cancellationToken)
        {
            // The state filter uses the enum name, as with the node type query.
            var getDefnUri = new Uri(string.Format(CultureInfo.InvariantCulture, "config/nodes/{0}/commands?state={1}", nodeId, state.ToString()), UriKind.Relative);
            return await this.GetResourceOrDefault<CommandInfoCollection>(getDefnUri, cancellationToken).ConfigureAwait(false);
        }
        /// <summary>
        /// Get all commands for a node
        /// </summary>
        /// <param name="nodeId">The ID of the node for which to get the commands</param>
        /// <param name="cancellationToken">Token that can be used to cancel a long running operation</param>
        /// <returns>The collection of commands executed</returns>
        public async Task<CommandInfoCollection> GetNodeCommandsAsync(string nodeId, CancellationToken cancellationToken)
        {
            var getDefnUri = new Uri(string.Format(CultureInfo.InvariantCulture, "config/nodes/{0}/commands", nodeId), UriKind.Relative);
            return await this.GetResourceOrDefault<CommandInfoCollection>(getDefnUri, cancellationToken).ConfigureAwait(false);
        }
        /// <summary>
        /// Posts a binary file to the server at the specified destination path
        /// </summary>
        /// <param name="fileData">File data to send</param>
        /// <param name="destinationFilePath">File path on the server</param>
        /// <param name="cancellationToken">Token that can be used to cancel a long running operation</param>
        public async Task<bool> PostBinaryFile(string destinationFilePath, Stream fileData, CancellationToken cancellationToken)
        {
            // The destination path is escaped before it goes into the query string, so characters
            // such as '&', '#' or spaces reach the server as part of the path.
            var uploadUri = new Uri(string.Format(CultureInfo.InvariantCulture, "config/cluster/upload?filePath={0}", Uri.EscapeDataString(destinationFilePath)), UriKind.Relative);
            // The stream is sent as the request body; it is read from its current position, and
            // the caller keeps ownership of it.
            return await this.PostResourceStream<Stream>(uploadUri, fileData, cancellationToken, true).ConfigureAwait(false);
        }

        /// <summary>
        /// Interface explicit implementation to expose the underlying HttpClient. This is useful for cases where the code
        /// that uses the client needs to access the http client directly instead of calling the methods above
        /// </summary>
        HttpClient IManagementEndpointClient.HttpClient
        {
            get
            {
                // Exposes the same instance the constructors built, with its handler and
                // credentials, so direct calls are authenticated the same way.
                return this.HttpClient;
            }
        }        
    }
}
