namespace EvteTo.RaldaVik.Management.Commands.AddInViews
{
    using System.Collections.Generic;
    using System.Security.Cryptography.X509Certificates;

    /// <summary>
    /// Prescribes the command execution context.
    /// </summary>
    public interface IExecutionContext
    {
        /// <summary>
        /// Gets the identifier.
        /// </summary>
        /// <value>
        /// The identifier.
        /// </value>
        string Identifier { get; }

        /// <summary>
        /// Gets the certificate thumbprint.
        /// </summary>
        /// <value>
        /// The certificate thumbprint.
        /// </value>
        string Thumbprint { get; }

        /// <summary>
        /// Gets the installation location.
        /// </summary>
        /// <value>
        /// The installation location.
        /// </value>
        string InstallLocation { get; }

        /// <summary>
        /// Gets the alternative endpoint for reaching all machine agents.
        /// </summary>
        /// <value>
        /// The alternative endpoint.
        /// </value>
        ManagementEndpoint AlternativeEndpoint { get; }

        /// <summary>
        /// Gets all endpoints for reaching all machine agents as configured.
        /// </summary>
        /// <value>
        /// The endpoints.
        /// </value>
        IList<ManagementEndpoint> Endpoints { get; }
    }
}
