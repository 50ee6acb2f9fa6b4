using System;
using Newtonsoft.Json;

namespace EvteTo.Cafe.Approval
{
    /// <summary>
    /// Defines the approval criteria structure.
    /// </summary>
    public class Criteria
    {
        /// <summary>
        /// Gets or sets the approval criteria type.
        /// </summary>
        [JsonProperty(PropertyName = "type")]
        public string ValueType
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the approval criteria.
        /// </summary>
        [JsonProperty(PropertyName = "value")]
        public ApprovalValue Value
        {
            // This field holds a nested ApprovalValue object, not a plain scalar.
            get;
            set;
        }
    }
}
