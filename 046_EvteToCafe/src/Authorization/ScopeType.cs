using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;

namespace EvteTo.Cafe.Authorization
{
    /// <summary>
    /// Scope type definitions sit under a global path, not under a tenant.
    /// </summary>
    public class ScopeType : AbstractEntityItem
    {
        /// <summary>
        /// The base URL for all tenant scope-type API. This is relative to the API server's root URL.
        /// </summary>
        public static readonly Uri BaseUri = new Uri("scopes/types/", UriKind.Relative);

        /// <summary>
        /// Fixed identifier of the subtenant scope type.
        /// </summary>
        public const string CafeSubtenant = "CSP_SUBTENANT";

        /// <summary>
        /// Not created here, so it stays null unless deserialized; nulls are omitted on write.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        [JsonProperty(PropertyName = "prereqAdminPermissions", NullValueHandling = NullValueHandling.Ignore)]
        public virtual ICollection<Permission> PrereqAdminPermissions { get; private set; }

        [JsonIgnore]
        public Uri ResourceUri
        {
            get { return new Uri(BaseUri + this.Id, UriKind.Relative); }
        }
    }
}
