using Newtonsoft.Json;
using System.Diagnostics.CodeAnalysis;

namespace EvteTo.Cafe.WorkItemTypes
{
    /// <summary>
    /// Specifies an action to apply to a work item in order to complete it. Example values are
    /// "Request", "Release", and "Renew".
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "inner class")]
    public class WorkItemAction
    {
        /// <summary>
        /// Gets the unique ID of the work item action.
        /// </summary>
        [JsonProperty(PropertyName = "id", Required = Required.DisallowNull)]
        public string Id { get; set; }

        /// <summary>
        /// Gets the action name of the work item action.
        /// </summary>
        [JsonProperty(PropertyName = "name", Required = Required.DisallowNull)]
        public string Name { get; set; }

        /// <summary>
        /// Gets the state to shift to after the action is executed (i.e. "Requested",
        /// "Returned", or "Renewed")
        /// </summary>
        [JsonProperty(PropertyName = "stateName", Required = Required.DisallowNull)]
        public string StateName { get; set; }

        /// <summary>
        /// Gets the icon that represents the action.
        /// </summary>
        [JsonProperty(PropertyName = "icon")]
        public WorkItemActionIcon Icon { get; set; }
    }
}
