using Newtonsoft.Json;
using System.Diagnostics.CodeAnalysis;

namespace EvteTo.Cafe.WorkItemTypes
{
    /// <summary>
    /// Specifies a principal that can be assigned work items.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "inner class")]
    public class WorkItemPrincipal
    {
        /// <summary>
        /// Gets a unique ID of the principal.
        /// </summary>
        [JsonProperty(PropertyName = "principalId", Required = Required.DisallowNull)]
        public string Id { get; set; }

        /// <summary>
        /// Gets the type of the principal (e.g. group, user).
        /// </summary>
        [JsonProperty(PropertyName = "principalType", Required = Required.DisallowNull)]
        public string PrincipalType { get; set; }
    }
}
