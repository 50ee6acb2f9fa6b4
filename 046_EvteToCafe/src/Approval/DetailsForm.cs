namespace EvteTo.Cafe.Approval
{
    using Newtonsoft.Json;

    /// <summary>
    /// Description of resource details page to use for [administration] approval request review.
    /// </summary>
    public class DetailsForm
    {
        /// <summary>
        /// Gets or sets the form editor type.
        /// </summary>
        /// <value>The type of form editor form.</value>
        [JsonProperty(PropertyName = "type")]
        public string FormType { get; set; }

        /// <summary>
        /// Gets or sets the details form id for use with [administration] approval request review.
        /// </summary>
        /// <value>
        /// The [administration] details form identifier.
        /// </value>
        [JsonProperty(PropertyName = "formId")]
        public string FormId { get; set; }
    }
}
