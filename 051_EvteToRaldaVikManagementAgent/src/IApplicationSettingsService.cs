using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Security.Cryptography.X509Certificates;

using EvteTo.RaldaVik.ComponentHelper;

using ManagementEndpointTypes = EvteTo.Cafe.ManagementEndpointTypes;

namespace EvteTo.RaldaVik.Management.Agent
{
    /// <summary>
    /// Interface of the Management Agent application settings service.
    /// </summary>
    public interface IApplicationSettingsService
    {
        /// <summary>
        /// Gets or sets the agent identifier.
        /// </summary>
        string AgentIdentifier { get; set; }

        /// <summary>
        /// Provides information about the agent version characteristics.
        /// </summary>
        ComponentInfo AgentInformation { get; }

        /// <summary>
        /// Gets or sets the last command identifier.
        /// </summary>
        string CurrentCommandId { get; set; }

        /// <summary>
        /// Gets or sets the last command restart status.
        /// </summary>
        ManagementEndpointTypes.CommandStatus? CurrentCommandRestartStatus { get; set; }

        /// <summary>
        /// Gets or sets the machine UUID.
        /// </summary>
        string MachineUuid { get; set; }

        /// <summary>
        /// Gets or sets the polling interval in milliseconds.
        /// </summary>
        long PollingInterval { get; set; }

        /// <summary>
        /// Gets or sets the list of management with their correspoding the trusted certificate hash.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "No other option.")]
        IEnumerable<Tuple<Uri, string>> ManagementEndpoints { get; set; }

        /// <summary>
        /// Gets an alternative management endpoint.
        /// </summary>
        Tuple<Uri, string> AlternativeEndpoint { get; }

        /// <summary>
        /// Gets the certificate used to authenticate the agent to the management endpoint.
        /// </summary>
        X509Certificate2 AgentCertificate { get; }

        /// <summary>
        /// Checks the current management agent is cloned.
        /// </summary>
        bool CheckManagementAgentIsCloned();

        /// <summary>
        /// Writes configuration of a cloned agent.
        /// The cloned agent will take on the identifier of it's parent (original clone)
        /// </summary>
        /// <param name="newAgentIdentifier">Preserves the identity of the original agent after the cloning has been completed.</param>
        void UpdateClonedAgentConfiguration(string newAgentIdentifier);

        /// <summary>
        /// Clears current command id and restart status.
        /// </summary>
        void ClearCurrentCommandConfiguration();
    }
}
