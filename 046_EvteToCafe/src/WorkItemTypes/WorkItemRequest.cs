/*
 * Carries the catalog item that a work item concerns, bound by Json.NET to JSON fields that are
 * prefixed with item.
 */
using Newtonsoft.Json;
using System.Diagnostics.CodeAnalysis;

namespace EvteTo.Cafe.WorkItemTypes
{
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "inner class")]
    public class WorkItemRequest
    {
        /// <summary>
        /// DisallowNull lets these fields be absent from the JSON, but Json.NET throws if one is
        /// present as null.
        /// </summary>
        [JsonProperty(PropertyName = "itemId", Required = Required.DisallowNull)]
        public string Id { get; set; }

        [JsonProperty(PropertyName = "itemName", Required = Required.DisallowNull)]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "itemDescription", Required = Required.DisallowNull)]
        public string Description { get; set; }

        [JsonProperty(PropertyName = "itemRequestor", Required = Required.DisallowNull)]
        public string Requestor { get; set; }
    }
}
