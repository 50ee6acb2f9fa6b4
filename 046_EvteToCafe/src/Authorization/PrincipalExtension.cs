using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Web;
using Newtonsoft.Json;

namespace EvteTo.Cafe.Authorization
{
    /// <summary>
    /// A principal as seen within one tenant, with its roles and scopes; Tenant and Id together
    /// form its address.
    /// </summary>
    public class PrincipalExtension
    {
        /// <summary>
        /// Special Principal URL under tenant.
        /// </summary>
        public static readonly Uri PrincipalChildUrl = new Uri("principals/", UriKind.Relative);

        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }

        [JsonProperty(PropertyName = "displayName")]
        public string DisplayName { get; set; }

        [JsonProperty(PropertyName = "principalRef")]
        public PrincipalRef PrincipalRef { get; set; }

        /// <summary>
        /// The role and scope collections have no initializer and stay null until deserialization
        /// fills them; null ones are omitted when writing.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        [JsonProperty(PropertyName = "systemRoles", NullValueHandling = NullValueHandling.Ignore)]
        public virtual ICollection<Role> SystemRoles { get; private set; }

        [JsonProperty(PropertyName = "tenantRoles", NullValueHandling = NullValueHandling.Ignore)]
        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        public virtual ICollection<Role> TenantRoles { get; private set; }

        [SuppressMessage("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        [JsonProperty(PropertyName = "scopes", NullValueHandling = NullValueHandling.Ignore)]
        public virtual ICollection<Scope> Scopes { get; private set; }

        [JsonProperty(PropertyName = "tenant")]
        public string Tenant { get; set; }

        [JsonIgnore]
        public Uri ResourceUri
        {
            // Uses Tenant and Id as stored; the id part is path-encoded but the tenant part is
            // not.
            get { return FormPrincipalUri(Tenant, Id); }
        }

        /// <summary>
        /// Tenant id "t1" gives "tenants/t1/principals/". The tenant id is inserted unencoded.
        /// </summary>
        public static Uri FormBaseUri(string tenantId)
        {
            return new Uri("tenants/" + tenantId + "/principals/", UriKind.Relative);
        }


        /// <summary>
        /// Only the principal id is encoded; an id containing "/" would still add a path segment,
        /// since path encoding keeps slashes.
        /// </summary>
        public static Uri FormPrincipalUri(string tenantId, string principalId)
        {
            return new Uri(FormBaseUri(tenantId) + PrincipalEncode(principalId), UriKind.Relative);
        }

        /// <summary>
        /// Encodes the principal id for safe use as principal URI components. This should be applied once to each component of the principalId.
        /// For spaces, this results in %20, so the ID can be used via URI parameters like /principals/{principalId}.
        /// </summary>
        public static string PrincipalEncode(string principalId)
        {
            // Applying this twice would turn "%20" into "%2520", so encode each component exactly
            // once.
            return HttpUtility.UrlPathEncode(principalId);
        }
    }
}
