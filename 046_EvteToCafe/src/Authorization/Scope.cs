/*
 * Models a tenant-owned scope as JSON and builds its ids and relative URLs. An id is made from a
 * name by replacing spaces with underscores, upper-casing with the invariant culture and adding a
 * fixed prefix. FormScopeUriByName chains that transform with FormScopeUri, which appends the id
 * to the tenant's base path.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;


namespace EvteTo.Cafe.Authorization
{
    public class Scope : AbstractEntityItem
    {
        /// <summary>
        /// Special Scope URL under tenant.
        /// </summary>
        public static readonly Uri ScopeChildUrl = new Uri("scopes/", UriKind.Relative);

        [JsonProperty(PropertyName = "scopeType", NullValueHandling = NullValueHandling.Ignore)]
        public ScopeType ScopeType { get; set; }

        [JsonProperty(PropertyName = "tenant")]
        public string Tenant { get; set; }

        [JsonProperty(PropertyName = "principalScopeRole", NullValueHandling = NullValueHandling.Ignore)]
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
        public ICollection<Role> PrincipalScopeRole { get; set; }

        [JsonIgnore]
        public Uri ResourceUri
        {
            get { return FormScopeUri(Tenant, Id); }
        }

        public static string FormScopeIdByName(string scopeName)
        {
            // For example, "Dev Team" gives "COM_EVTETO_RALDAVIK_DEV_TEAM". A null name throws.
            return "COM_EVTETO_RALDAVIK_" + scopeName.Replace(" ", "_").ToUpperInvariant();
        }

        /// <summary>
        /// Each part is transformed separately and joined with "_", e.g. "My App" and "Ops" give
        /// "COM_EVTETO_RALDAVIK_MY_APP_OPS".
        /// </summary>
        public static string FormApplicationScopeIdByName(string applicationName, string scopeName)
        {
            return "COM_EVTETO_RALDAVIK_" + applicationName.Replace(" ", "_").ToUpperInvariant() + "_" + scopeName.Replace(" ", "_").ToUpperInvariant();
        }

        public static Uri FormBaseUri(string tenantId)
        {
            // For tenant "t1" this gives "tenants/t1/scopes/".
            return new Uri("tenants/" + tenantId + "/scopes/", UriKind.Relative);
        }

        public static Uri FormScopeUri(string tenantId, string scopeId)
        {
            // The scope id is concatenated directly and does not pass through PrincipalEncode,
            // unlike principal ids.
            return new Uri(FormBaseUri(tenantId) + scopeId, UriKind.Relative);
        }

        public static Uri FormScopeUriByName(string tenantId, string scopeName)
        {
            string scopeId = FormScopeIdByName(scopeName);
            // So ("t1", "Dev Team") gives "tenants/t1/scopes/COM_EVTETO_RALDAVIK_DEV_TEAM".
            return FormScopeUri(tenantId, scopeId);
        }
    }
}
