using Newtonsoft.Json;
using System;
using System.Diagnostics.CodeAnalysis;

namespace EvteTo.Cafe.WorkItemTypes
{
    /// <summary>
    /// Specifies completing a work item action.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass",
        Justification = "This contains an inner class.")]
    public class WorkItemActionComplete
    {
        /// <summary>
        /// Gets the ID of the work item being completed.
        /// </summary>
        [JsonProperty(PropertyName = "workItemId", Required = Required.DisallowNull)]
        public Guid WorkItemId { get; set; }

        /// <summary>
        /// Gets the ID of the work item action used to complete the work item. If the user is simply adding comments to
        /// a work item without fully completing it, this value will be null.
        /// </summary>
        [JsonProperty(PropertyName = "workItemActionId", Required = Required.Default)]
        public string WorkItemActionId { get; set; }

        /// <summary>
        /// Gets the comments the user entered to accompany this work item action.
        /// </summary>
        [JsonProperty(PropertyName = "comments")]
        public string Comments { get; set; }

        /// <summary>
        /// Gets the form data the user filled and went with this work item completion. This can be an object
        /// of primitives that the action handler knows how to deal with.
        /// </summary>
        [JsonProperty(PropertyName = "formData", NullValueHandling = NullValueHandling.Ignore)]
        public object FormData { get; set; }
    }
}
