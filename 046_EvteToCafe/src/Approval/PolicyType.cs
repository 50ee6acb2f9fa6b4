namespace EvteTo.Cafe.Approval
{
    using System.Collections.Generic;
    using Newtonsoft.Json;

    /// <summary>
    /// Policy type as used to bulid policy for [administration] approval.
    /// </summary>
    public class PolicyType
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PolicyType"/> class.
        /// </summary>
        public PolicyType()
        {
            // PhaseTypes starts empty so it is never null. It has no JsonProperty attribute, so
            // unlike the other members its JSON name is the property name itself, PhaseTypes, not
            // a camel-case field.
            this.PhaseTypes = new List<PhaseType>();
        }

        /// <summary>
        /// Gets or sets the policy type id.
        /// </summary>
        /// <value>
        /// The [administration] policy type identifier.
        /// </value>
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the policy type name.
        /// </summary>
        /// <value>
        /// The name of the [administration] policy type.
        /// </value>
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the policy type description.
        /// </summary>
        /// <value>
        /// The [administration] policy type description.
        /// </value>
        [JsonProperty(PropertyName = "description")]
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the policy service type id.
        /// </summary>
        /// <value>
        /// The [administration] policy service type identifier.
        /// </value>
        [JsonProperty(PropertyName = "serviceTypeId")]
        public string ServiceTypeId { get; set; }

        /// <summary>
        /// Gets or sets the [administration] policy class id.
        /// </summary>
        /// <value>
        /// The [administration] policy class identifier.
        /// </value>
        [JsonProperty(PropertyName = "classId")]
        public string ClassId { get; set; }

        /// <summary>
        /// Gets or sets the type filter for the current [administration] policy.
        /// </summary>
        /// <value>
        /// The [administration] policy type filter.
        /// </value>
        [JsonProperty(PropertyName = "typeFilter")]
        public object TypeFilter { get; set; }

        /// <summary>
        /// Gets the approval phase types for current [administration] policy.
        /// </summary>
        /// <value>
        /// The [administration] policy approval phase types.
        /// </value>
        public IList<PhaseType> PhaseTypes { get; private set; }
    }
}
