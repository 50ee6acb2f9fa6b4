using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;

namespace EvteTo.Cafe.Authorization
{
    [SuppressMessage("Microsoft.Naming", "CA1711:IdentifiersShouldNotHaveIncorrectSuffix")]
    public class Permission : AbstractEntityItem
    {
        /// <summary>
        /// The base URL for all permission-related API. This is relative to the API server's root URL.
        /// </summary>
        public static readonly Uri BaseUri = new Uri("permissions/", UriKind.Relative);

        /// <summary>
        /// Special URL under role and scope for assigned permissions.
        /// </summary>
        public static readonly Uri AssignedPermissionUrl = new Uri("assigned/", UriKind.Relative);

        /// <summary>
        /// No constructor sets this collection, so it stays null unless deserialization supplies
        /// it.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        [JsonProperty(PropertyName = "prereqAdminPermissions")]
        public virtual ICollection<Permission> PrereqAdminPermissions { get; private set; }

        [JsonIgnore]
        public Uri ResourceUri
        {
            // Relative addresses are joined as strings; BaseUri ends in "/", so Id "X" gives
            // "permissions/X".
            get { return new Uri(BaseUri + Id, UriKind.Relative); }
        }

        /// <summary>
        /// Spaces become underscores and letters go to upper case with the prefix added, e.g. "Read
        /// Data" gives "COM_EVTETO_RALDAVIK_READ_DATA". A null name throws.
        /// </summary>
        public static string FormPermissionIdByName(string permissionName)
        {
            return "COM_EVTETO_RALDAVIK_" + permissionName.Replace(" ", "_").ToUpperInvariant();
        }
    }
}
