using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace EvteTo.Cafe.Authorization
{
    public class AuthoritiesContext
    {
        /// <summary>
        /// Both collections start empty rather than null, so callers can add to them without null
        /// checks.
        /// </summary>
        public AuthoritiesContext()
        {
            Authorities = new List<string>();
            ScopeAuthorities = new List<ScopeAuthoritiesContext>();
        }

        /// <summary>
        /// The setter is private, so the collection instance is fixed at construction and only its
        /// contents change.
        /// </summary>
        [JsonProperty(PropertyName = "authorities", NullValueHandling = NullValueHandling.Ignore)]
        public virtual ICollection<string> Authorities { get; private set; }

        /// <summary>
        /// Holds authorities grouped by scope, alongside the flat list above.
        /// </summary>
        [JsonProperty(PropertyName = "scopeAuthorities", NullValueHandling = NullValueHandling.Ignore)]
        public virtual ICollection<ScopeAuthoritiesContext> ScopeAuthorities { get; private set; }

        /// <summary>
        /// The base URL for all permission-related API. This is relative to the API server's root URL.
        /// </summary>
        public static readonly Uri BaseUri = new Uri("authorities/permissions/", UriKind.Relative);
    }
}
