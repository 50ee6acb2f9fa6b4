namespace EvteTo.Cafe.Authorization
{
    using System;
    using System.Collections.Generic;
    using Newtonsoft.Json;

    /// <summary>
    /// Represents the collection of authorities for <see cref="Role" /> and <see cref="Permission"/>.
    /// This variant provides borth system-level and scoped authorities (if any).
    /// </summary>
    public class AuthoritiesExtended
    {
        /// <summary>
        /// The base URI for accessing <see cref="AuthoritiesExtended"/> methodes.
        /// </summary>
        public static readonly Uri BaseUri = new Uri("authorities/exteded/", UriKind.Relative);

        /// <summary>
        /// Initializes a new instance of the <see cref="AuthoritiesExtended"/> class.
        /// </summary>
        public AuthoritiesExtended()
        {
            // The collections start empty, and a JSON null is skipped because of
            // NullValueHandling.Ignore. The collections are therefore never null after
            // construction or deserialization.
            this.Roles = new List<Role>();
            this.Permissions = new List<Permission>();
            this.ScopeAuthoritiesExtended = new List<ScopeAuthoritiesExtended>();
        }

        /// <summary>
        /// Gets the system-scoped <see cref="Role"/> collection.
        /// </summary>
        /// <value>
        /// The roles.
        /// </value>
        [JsonProperty(PropertyName = "roles", NullValueHandling = NullValueHandling.Ignore)]
        public virtual System.Collections.Generic.ICollection<Role> Roles { get; private set; }

        /// <summary>
        /// Gets the system-scoped <see cref="Permission"/> collection.
        /// </summary>
        /// <value>
        /// The permissions.
        /// </value>
        [JsonProperty(PropertyName = "permissions", NullValueHandling = NullValueHandling.Ignore)]
        public virtual System.Collections.Generic.ICollection<Permission> Permissions { get; private set; }

        /// <summary>
        /// Gets the scoped authorities.
        /// </summary>
        [JsonProperty(PropertyName = "scopeAuthoritiesExtended", NullValueHandling = NullValueHandling.Ignore)]
        public virtual System.Collections.Generic.ICollection<ScopeAuthoritiesExtended> ScopeAuthoritiesExtended { get; private set; }
    }
}
