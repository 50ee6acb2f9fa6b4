namespace EvteTo.RaldaVik.Management.Agent
{
    using System.Collections.Generic;
    using EvteTo.RaldaVik.Management.Commands.HostViews;

    /// <summary>
    /// Represents the execution context of the management agent.
    /// </summary>
    public class ExecutionContext : IExecutionContext
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ExecutionContext"/> class.
        /// </summary>
        /// <param name="identifier">The agent identifier.</param>
        /// <param name="thumbprint">The certificate thumbprint.</param>
        /// <param name="installLocation">The install location.</param>
        /// <param name="alternativeEndpoint">The service endpoint information.</param>
        /// <param name="managementEndpoints">The management endpoints to which to connect.</param>
        public ExecutionContext(string identifier, string thumbprint, string installLocation, ManagementEndpoint alternativeEndpoint, IList<ManagementEndpoint> managementEndpoints)
        {
            // Values are stored as given; no argument is checked for null, so an empty identifier
            // or endpoint list reaches consumers unchanged.
            this.Identifier = identifier;
            this.Thumbprint = thumbprint;
            this.InstallLocation = installLocation;
            this.AlternativeEndpoint = alternativeEndpoint;
            // The list reference itself is kept, so later changes made through the caller's list
            // show up in this context.
            this.Endpoints = managementEndpoints;
        }

        /// <summary>
        /// Gets the Identifier of the agent.
        /// </summary>
        public string Identifier
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the certificate thumbprint generated for the agent.
        /// </summary>
        public string Thumbprint
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the install location for the component.
        /// </summary>
        public string InstallLocation
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the alternative endpoint information.
        /// </summary>
        public ManagementEndpoint AlternativeEndpoint
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets the management endpoints to which to connect.
        /// </summary>
        public IList<ManagementEndpoint> Endpoints
        {
            // Only the constructor assigns these properties, so a context never changes which
            // objects it refers to after it is built.
            get;
            private set;
        }
    }
}
