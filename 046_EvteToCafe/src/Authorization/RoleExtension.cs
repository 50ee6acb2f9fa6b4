/*
 * Describes a role extension as JSON. It holds its own id, name, description and status, the role
 * it extends and the permissions assigned to it. Relative resource URLs are built by appending Id
 * to BaseUri.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace EvteTo.Cafe.Authorization
{
    public class RoleExtension : AbstractEntityItem
    {
        /// <summary>
        /// The base URL for all role extension API. This is relative to the API server's root URL.
        /// </summary>
        public static readonly Uri BaseUri = new Uri("roles/extensions/", UriKind.Relative);

        public RoleExtension()
        {

            // The list starts empty, so AssignedPermissions is not null when the JSON leaves the
            // field out, because the private setter is only reached through deserialization.
            AssignedPermissions = new List<Permission>();
        }

        [JsonProperty(PropertyName = "@type")]
        public string RoleExtensionType { get; set; }

        [JsonProperty(PropertyName = "assignedPermissions")]
        public virtual ICollection<Permission> AssignedPermissions { get; private set; }

        [JsonProperty(PropertyName = "role")]
        public Role Role { get; set; }

        [JsonIgnore]
        public Uri ResourceUri
        {
            get { return new Uri(BaseUri + this.Id, UriKind.Relative); }
        }

        [JsonIgnore]
        public Uri AssignedPermissionUri
        {
            // For Id "X" this gives "roles/extensions/X/permissions/assigned/", beneath the
            // extension's own ResourceUri.
            get { return new Uri(BaseUri + Id + "/permissions/assigned/", UriKind.Relative); }
        }
    }
}
