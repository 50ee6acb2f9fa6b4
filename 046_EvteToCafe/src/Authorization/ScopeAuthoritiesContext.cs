/*
 * Pairs one scope with the authority strings that apply within it, forming a single entry of
 * AuthoritiesContext.ScopeAuthorities.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace EvteTo.Cafe.Authorization
{
    public class ScopeAuthoritiesContext
    {
        public ScopeAuthoritiesContext()
        {
            // Starts empty, so Authorities is not null when the JSON leaves it out.
            Authorities = new List<string>();
        }

        [JsonProperty(PropertyName = "scope", NullValueHandling = NullValueHandling.Ignore)]
        public string Scope { get; set; }

        [JsonProperty(PropertyName = "authorities", NullValueHandling = NullValueHandling.Ignore)]
        public virtual ICollection<string> Authorities { get; private set; }
    }
}
