namespace EvteTo.RaldaVik.Management.Commands.AddInViews
{
    using System;

    /// <summary>
    /// Prescribes the management endpoint.
    /// </summary>
    [Serializable]
    public struct ManagementEndpoint
    {
        /// <summary>
        /// Gets or sets the address.
        /// </summary>
        /// <value>
        /// The address.
        /// </value>
        public string Address { get; set; }

        /// <summary>
        /// Gets or sets the thumbprint.
        /// </summary>
        /// <value>
        /// The thumbprint.
        /// </value>
        public string Thumbprint { get; set; }

        /// <summary>
        /// Implements the operator ==.
        /// </summary>
        /// <param name="endpoint1">The endpoint1.</param>
        /// <param name="endpoint2">The endpoint2.</param>
        /// <returns>
        /// The result of the operator.
        /// </returns>
        public static bool operator ==(ManagementEndpoint endpoint1, ManagementEndpoint endpoint2)
        {
            // The operators delegate to the typed Equals, so == compares Address and Thumbprint
            // ignoring case.
            return endpoint1.Equals(endpoint2);
        }

        /// <summary>
        /// Implements the operator !=.
        /// </summary>
        /// <param name="endpoint1">The endpoint1.</param>
        /// <param name="endpoint2">The endpoint2.</param>
        /// <returns>
        /// The result of the operator.
        /// </returns>
        public static bool operator !=(ManagementEndpoint endpoint1, ManagementEndpoint endpoint2)
        {
            return !endpoint1.Equals(endpoint2);
        }

        /// <summary>
        /// Gets the hash code for this management endpoint.
        /// </summary>
        /// <returns>
        /// The hash code.
        /// </returns>
        public override int GetHashCode()
        {
            // Hashes Address and Thumbprint ignoring case, to agree with Equals; a null field
            // hashes to zero.
            return (this.Address == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(this.Address)) ^ (this.Thumbprint == null ? 0 : StringComparer.OrdinalIgnoreCase.GetHashCode(this.Thumbprint));
        }

        /// <summary>
        /// Determines whether the specified <see cref="System.Object" />, is equal to this instance.
        /// </summary>
        /// <param name="obj">The <see cref="System.Object" /> to compare with this instance.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="System.Object" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public override bool Equals(object obj)
        {
            // Null or any other type compares unequal; only boxed endpoints go on to the field
            // comparison.
            if (!(obj is ManagementEndpoint))
            {
                return false;
            }

            return Equals((ManagementEndpoint)obj);
        }

        /// <summary>
        /// Determines whether the specified <see cref="System.Object" />, is equal to this instance.
        /// </summary>
        /// <param name="other">The management endpoint to compare with.</param>
        /// <returns>
        ///   <c>true</c> if the specified <see cref="System.Object" /> is equal to this instance; otherwise, <c>false</c>.
        /// </returns>
        public bool Equals(ManagementEndpoint other)
        {
            // Both fields compare ordinally ignoring case, so thumbprints "ABC" and "abc" match. A
            // null field matches only another null field.
            return string.Equals(this.Address, other.Address, StringComparison.OrdinalIgnoreCase) && string.Equals(this.Thumbprint, other.Thumbprint, StringComparison.OrdinalIgnoreCase);
        }
    }
}
