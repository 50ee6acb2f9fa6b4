using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace EvteTo.Cafe.Authorization
{
    /// <summary>
    /// A simple data object representing a role in the authorization system.
    /// </summary>
    [JsonObject(MemberSerialization.OptOut)]
    public class Role : AbstractEntityItem
    {
        /// <summary>
        /// The base URL for all role-related API. This is relative to the API server's root URL.
        /// </summary>
        public static readonly Uri BaseUri = new Uri("roles/", UriKind.Relative);

        /// <summary>
        /// Only AssignedPermissions is pre-created; Scopes and ScopeType stay null and are then
        /// omitted from the JSON.
        /// </summary>
        public Role()
        {
            AssignedPermissions = new List<Permission>();
        }

        [JsonProperty(PropertyName = "@type")]
        public string RoleType { get; set; }

        [JsonProperty(PropertyName = "assignedPermissions")]
        public virtual ICollection<Permission> AssignedPermissions { get; private set; }

        [JsonProperty(PropertyName = "scopeType", NullValueHandling = NullValueHandling.Ignore)]
        public ScopeType ScopeType { get; set; }

        [JsonProperty(PropertyName = "scopes", NullValueHandling = NullValueHandling.Ignore)]
        public virtual IEnumerable<Scope> Scopes { get; set; }

        [JsonIgnore]
        public Uri AssignedPermissionUri
        {
            // Id "R" gives "roles/R/permissions/assigned/"; the trailing slash lets further
            // segments be appended.
            get { return new Uri(BaseUri + Id + "/permissions/assigned/", UriKind.Relative);}
        }

        [JsonIgnore]
        public Uri RoleExtensionsUrl
        {
            // Extensions of one role live beneath that role, unlike RoleExtension.BaseUri, which
            // is "roles/extensions/".
            get { return new Uri(BaseUri + Id + "/extensions/", UriKind.Relative); }
        }

        [JsonIgnore]
        public Uri ResourceUri
        {
            get { return new Uri(BaseUri + this.Id, UriKind.Relative); }
        }

        /// <summary>
        /// Same transform as permission ids, e.g. "Tenant Admin" gives
        /// "COM_EVTETO_RALDAVIK_TENANT_ADMIN".
        /// </summary>
        public static string FormRoleIdByName(string roleName)
        {
            return "COM_EVTETO_RALDAVIK_" + roleName.Replace(" ", "_").ToUpperInvariant();
        }

        /// <summary>
        /// The SCOPE_ infix keeps scope role ids apart from plain role ids built from the same
        /// name.
        /// </summary>
        public static string FormScopeRoleIdByName(string roleName)
        {
            return "COM_EVTETO_RALDAVIK_SCOPE_" + roleName.Replace(" ", "_").ToUpperInvariant();
        }
    }
}
