namespace EvteTo.RaldaVik.Upgrade.Common
{
    using System;
    using EvteTo.RaldaVik.Installation.Common;
    using EvteTo.RaldaVik.Utilities;

    /// <summary>Describes a specification that defines the conditions for the agents that are to be handled.</summary>
    public class AgentSpecification : ComponentSpecification<AgentInstallSettings>
    {
        /// <summary>Initializes a new instance of the AgentSpecification class.</summary>
        /// <param name="version">the version for the specification</param>
        public AgentSpecification(Version version)
            : base(version)
        {
        }

        /// <inheritdoc />
        public override bool IsSatisfiedBy(AgentInstallSettings item)
        {
            // Agents with no type or product GUID are skipped, because install needs the type to
            // choose a setup and uninstall and upgrade need the GUID.
            return base.IsSatisfiedBy(item) && item.Type != null && item.ProductGuid != null;
        }
    }
}
