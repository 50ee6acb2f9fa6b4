/*
 * Carries a scope id and the principals bound to that scope as JSON. Both fields are
 * Required.Always, so deserializing input that lacks either one, or sets it to null, throws.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;

namespace EvteTo.Cafe.Authorization
{
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass")]
    public class ScopePrincipalsData
    {
        [JsonProperty(PropertyName = "scopeId", Required = Required.Always)]
        public Guid? ScopeId { get; set; }

        /// <summary>
        /// Each entry is a name and domain pair, the same shape PrincipalRef.Parse produces.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly")]
        [JsonProperty(PropertyName = "principals", Required = Required.Always)]
        public IList<PrincipalRef> Principals { get; set; }
    }
}
