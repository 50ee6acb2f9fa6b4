using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace EvteTo.Cafe.Approval
{
    /// <summary>
    /// Defines the approval policy structure.
    /// </summary>
    public class ApprovalPolicy
    {
        /// <summary>
        /// Initializes a new instance of the ApprovalPolicy class.
        /// </summary>
        public ApprovalPolicy()
        {
            // The list is created here so that Phases is never null on a policy built in code.
            this.Phases = new List<Phase>();
        }

        /// <summary>
        /// Gets or sets the approval policy content type.
        /// </summary>
        [JsonProperty(PropertyName = "@type")]
        public string ContentType
        {
            // This maps to the "@type" JSON field, which is kept separate from PolicyType.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the approval policy id.
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public string Id
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the approval policy name.
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        public string Name
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the approval policy description.
        /// </summary>
        [JsonProperty(PropertyName = "description")]
        public string Description
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the approval policy type.
        /// </summary>
        [JsonProperty(PropertyName = "policyType")]
        public PolicyType PolicyType
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the approval policy state, i.e Enforced or Draft.
        /// </summary>
        [JsonProperty(PropertyName = "state")]
        public string State
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the approval policy phases.
        /// </summary>
        [JsonProperty(PropertyName = "phases")]
        public IList<Phase> Phases
        {
            get;
            // The setter is private, so callers add phases to the existing list instead of
            // assigning a new one.
            private set;
        }

        /// <summary>
        /// Gets or sets the date this policy was created.
        /// </summary>
        [JsonProperty(PropertyName = "createdDate")]
        public string CreatedDate
        {
            // The dates are kept as raw strings and are not parsed into date values.
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the last date this policy was modified.
        /// </summary>
        [JsonProperty(PropertyName = "lastModified")]
        public string LastModified
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the user who created this policy.
        /// </summary>
        [JsonProperty(PropertyName = "createdBy")]
        public string CreatedBy
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the user who last modified this policy.
        /// </summary>
        [JsonProperty(PropertyName = "lastModifiedBy")]
        public string LastModifiedBy
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the policy version.
        /// </summary>
        [JsonProperty(PropertyName = "version")]
        public int Version
        {
            // Version is a non-nullable int, so when the field is absent from the JSON it stays 0.
            get;
            set;
        }
    }
}
