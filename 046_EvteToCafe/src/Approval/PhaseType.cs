namespace EvteTo.Cafe.Approval
{
    using Newtonsoft.Json;

    /// <summary>
    /// [administration] approval phase model.
    /// </summary>
    public class PhaseType
    {
        /// <summary>
        /// Gets or sets the phase type unique identifier.
        /// </summary>
        /// <value>The [administration] approval phase type identifier.</value>
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the phase type name.
        /// </summary>
        /// <value>The name of the [administration] approval phase type.</value>
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the phase type description.
        /// </summary>
        /// <value>The description of the [administration] approval phase type.</value>
        [JsonProperty(PropertyName = "description")]
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the phase type forms.
        /// </summary>
        /// <value>The forms used for [administration] approval review.</value>
        [JsonProperty(PropertyName = "forms")]
        public ApprovalForms Forms { get; set; }

        /// <summary>
        /// Gets or sets the phase order.
        /// </summary>
        /// <value>The phase order.</value>
        [JsonProperty(PropertyName = "phaseOrder")]
        public int PhaseOrder { get; set; }
    }
}
