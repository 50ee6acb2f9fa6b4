using Newtonsoft.Json;

namespace EvteTo.Cafe.Approval
{
    /// <summary>
    /// Defines the approval forms structure.
    /// </summary>
    public class ApprovalForms
    {
        /// <summary>
        /// Gets or sets the details forms.
        /// </summary>
        [JsonProperty(PropertyName = "detailsForm")]
        public DetailsForm DetailsForm
        {
            // This object maps to the "detailsForm" JSON field.
            get;
            set;
        }
    }
}
