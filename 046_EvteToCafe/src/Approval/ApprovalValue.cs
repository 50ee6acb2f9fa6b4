using System;
using Newtonsoft.Json;

namespace EvteTo.Cafe.Approval
{
    /// <summary>
    /// Defines the approval value structure.
    /// </summary>
    public class ApprovalValue
    {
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
        public bool Value
        {
            // Unlike Approver.Value, this value is a boolean.
            get;
            set;
        }
    }
}
