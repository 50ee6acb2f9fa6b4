namespace EvteTo.Cafe.Authorization
{
    using System.Collections.Generic;
    using Newtonsoft.Json;

    /// <summary>
    /// Represents the collection of authorities for <see cref="Scope"/> passed in.
    /// </summary>
    public class ScopeAuthoritiesExtended
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ScopeAuthoritiesExtended"/> class.
        /// </summary>
        public ScopeAuthoritiesExtended()
        {
            // The lists start empty, and a JSON null is skipped because of
            // NullValueHandling.Ignore, so Roles and Permissions are never null. Scope has no
            // default and stays null when it is absent.
            this.Roles = new List<Role>();
            this.Permissions = new List<Permission>();
        }

        /// <summary>
        /// Gets or sets the scope we are examining.
        /// </summary>
        /// <value>The scope.</value>
        [JsonProperty(PropertyName = "scope", NullValueHandling = NullValueHandling.Ignore)]
        public Scope Scope { get; set; }

        /// <summary>
        /// Gets the <see cref="Role"/> collection for the passed in <see cref="Scope"/>.
        /// </summary>
        /// <value>
        /// The roles.
        /// </value>
        [JsonProperty(PropertyName = "roles", NullValueHandling = NullValueHandling.Ignore)]
        public virtual System.Collections.Generic.ICollection<Role> Roles { get; private set; }

        /// <summary>
        /// Gets the <see cref="Permission"/> collection for the passed in <see cref="Scope"/>.
        /// </summary>
        /// <value>
        /// The permissions.
        /// </value>
        [JsonProperty(PropertyName = "permissions", NullValueHandling = NullValueHandling.Ignore)]
        public virtual System.Collections.Generic.ICollection<Permission> Permissions { get; private set; }
    }
}
