/*
 * Describes a kind of work item and the actions that can complete it; Id may be left out, but
 * Name, Description and ServiceTypeId must not be null.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace EvteTo.Cafe.WorkItemTypes
{
    /// <summary>
    /// Specifies the details of a type of work item.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "inner class")]
    public class WorkItemType
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="WorkItemType"/> class.
        /// </summary>
        public WorkItemType()
        {
            // Actions has a private setter, so the list is created here, and under default
            // settings Json.NET fills this list in place.
            this.Actions = new List<WorkItemAction>();
        }

        [JsonProperty(PropertyName = "id", NullValueHandling = NullValueHandling.Ignore)]
        public string Id { get; set; }

        [JsonProperty(PropertyName = "name", Required = Required.DisallowNull)]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "description", Required = Required.DisallowNull)]
        public string Description { get; set; }

        [JsonProperty(PropertyName = "serviceTypeId", Required = Required.DisallowNull)]
        public string ServiceTypeId { get; set; }

        [JsonProperty(PropertyName = "actions")]
        public IList<WorkItemAction> Actions { get; private set; }

        /// <summary>
        /// A bool is never null, so NullValueHandling.Ignore never skips it, and false is still
        /// written.
        /// </summary>
        [JsonProperty(PropertyName = "completeByEmail", NullValueHandling = NullValueHandling.Ignore)]
        public bool CompleteByEmail { get; set; }
    }
}
