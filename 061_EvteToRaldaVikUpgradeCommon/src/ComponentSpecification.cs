namespace EvteTo.RaldaVik.Upgrade.Common
{
    using System;
    using EvteTo.RaldaVik.ComponentHelper;
    using EvteTo.RaldaVik.Utilities;

    /// <summary>Describes a specification that defines the conditions for the components that are to be handled.</summary>
    /// <typeparam name="T">An RaldaVik component.</typeparam>
    public class ComponentSpecification<T> : Specification<T> where T : ComponentInfo
    {
        private Version version;

        /// <summary>Initializes a new instance of the ComponentSpecification class.</summary>
        /// <param name="version">the version for the specification</param>
        public ComponentSpecification(Version version)
        {
            this.version = version;
        }

        /// <summary>Determines whether or not the specified component conforms to the defined specification.</summary>
        /// <param name="item">The RaldaVik component to check.</param>
        /// <returns>True if the component conforms to the criteria; false otherwise.</returns>
        public override bool IsSatisfiedBy(T item)
        {
            // Older versions are always selected; an agent already at the target version is
            // selected only if it is present and not disabled, so an upgrade can be rerun. A null
            // item is never selected, but a null Version on an item would throw.
            return
                item != null &&
                (item.Version.CompareTo(this.version) < 0 ||
                (item.Version.Equals(this.version) && item.Condition != ComponentCondition.NotPresent && item.Condition != ComponentCondition.Disabled));
        }
    }
}
