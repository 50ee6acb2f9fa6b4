using System;
using Newtonsoft.Json;

namespace EvteTo.Cafe.Approval
{
    /// <summary>
    /// Defines the approver structure.
    /// </summary>
    public class Approver
    {
        /// <summary>
        /// Gets or sets the approver display name.
        /// </summary>
        [JsonProperty(PropertyName = "displayName")]
        public string DisplayName
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the approval value type.
        /// </summary>
        [JsonProperty(PropertyName = "type")]
        public string ValueType
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the approval value.
        /// </summary>
        [JsonProperty(PropertyName = "value")]
        public string Value
        {
            // Unlike ApprovalValue.Value, this value is a string.
            get;
            set;
        }
    }
}
