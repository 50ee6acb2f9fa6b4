namespace EvteTo.RaldaVik.Upgrade.Common
{
    using System;
    using EvteTo.RaldaVik.Installation.Common;

    /// <summary>Describes a specification that defines the conditions for the DEMs that are to be handled.</summary>
    public class DemSpecification : ComponentSpecification<DemInstallSettings>
    {
        /// <summary>Initializes a new instance of the DemSpecification class.</summary>
        /// <param name="version">the version for the specification</param>
        public DemSpecification(Version version)
            : base(version)
        {
        }

        /// <inheritdoc />
        public override bool IsSatisfiedBy(DemInstallSettings item)
        {
            // DEMs with no role or product GUID are skipped, the same rule agents follow with
            // their type and GUID.
            return base.IsSatisfiedBy(item) && item.Role != null && item.ProductGuid != null;
        }
    }
}
