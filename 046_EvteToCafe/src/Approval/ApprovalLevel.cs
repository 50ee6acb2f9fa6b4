using System.Collections.Generic;
using Newtonsoft.Json;

namespace EvteTo.Cafe.Approval
{
    /// <summary>
    /// Defines an approval level which contains a list of approvers and a criteria that dictates when an item can leave this level.
    /// </summary>
    public class ApprovalLevel
    {
        /// <summary>
        /// Initializes a new instance of the ApprovalLevel class.
        /// </summary>
        public ApprovalLevel()
        {
            // The list is created here so that Approvers is never null, even when the JSON has no
            // approvers.
            this.Approvers = new List<Approver>();
        }

        /// <summary>
        /// Gets or sets the approval mode.
        /// </summary>
        [JsonProperty(PropertyName = "approvalMode")]
        public string ApprovalMode
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the approvers.
        /// </summary>
        [JsonProperty(PropertyName = "approvers")]
        public IList<Approver> Approvers
        {
            get;
            // The setter is private, so callers change the list's contents rather than replacing
            // the list.
            private set;
        }

        /// <summary>
        /// Gets or sets the criteria.
        /// </summary>
        [JsonProperty(PropertyName = "criteria")]
        public Criteria Criteria
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the level description.
        /// </summary>
        [JsonProperty(PropertyName = "description")]
        public string Description
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the approval level id.
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public string Id
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the level number.
        /// </summary>
        [JsonProperty(PropertyName = "levelNumber")]
        public int LevelNumber
        {
            // LevelNumber is a non-nullable int, so when the field is absent from the JSON it
            // stays 0.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the level name.
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        public string Name
        {
            get;
            set;
        }
    }
}
