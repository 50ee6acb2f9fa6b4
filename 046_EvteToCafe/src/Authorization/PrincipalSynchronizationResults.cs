namespace EvteTo.Cafe.Authorization
{
    using System.Collections.Generic;

    /// <summary>
    /// Encapsulates the results of synchronizing principal authorization data.
    /// </summary>
    public class PrincipalSynchronizationResults
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PrincipalSynchronizationResults"/> class.
        /// </summary>
        public PrincipalSynchronizationResults()
        {
            // Both lists start empty and have private setters, so they are never null. Callers add
            // names to them rather than replacing them.
            this.DeletedPrincipals = new List<string>();
            this.UnassignedPrincipals = new List<string>();
        }

        /// <summary>
        /// Gets the list of deleted principals.
        /// </summary>
        /// <value>
        /// The deleted principals.
        /// </value>
        public IList<string> DeletedPrincipals { get; private set; }

        /// <summary>
        /// Gets the list of unassigned principals.
        /// </summary>
        /// <value>
        /// The unassigned principals.
        /// </value>
        public IList<string> UnassignedPrincipals { get; private set; }
    }
}
