namespace EvteTo.Cafe.CallbackProxyTypes
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using Newtonsoft.Json;

    /// <summary>
    /// Deployment Raldavik Registration status. Values correspond to the status in various states of the catalog item registration.
    /// </summary>
    [Serializable]
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass")]
    public class RaldavikRegistrationStatus
    {
        /// <summary>
        /// Request was successful.
        /// </summary>
        private const string RegistrationComplete = "REGISTRATION_COMPLETE";

        /// <summary>
        /// Request Errored
        /// </summary>        
        private const string RegistrationFailed = "REGISTRATION_FAILED";

        /// <summary>
        /// Id used to identify this registration stage. 
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public string StatusId { get; set; }

        /// <summary>
        /// Label used to identify this registration stage. 
        /// </summary>
        [JsonProperty(PropertyName = "label")]
        public string StatusLabel { get; set; }

        /// <summary>
        /// Determined if this registration status is in a finish state.
        /// </summary>
        /// <returns>true if its finished, otherwise false</returns>
        public bool IsFinishedState()
        {
            // Equals is called on the constant, so a null StatusId gives false instead of
            // throwing; the match is exact and case-sensitive, so any other id, including
            // differently cased text, counts as not finished.
            return RegistrationComplete.Equals(this.StatusId) || RegistrationFailed.Equals(this.StatusId);
        }

        /// <summary>
        /// Determines if this registration has failed.
        /// </summary>
        /// <returns>true if its in a failure state.</returns>
        public bool IsFailureState()
        {
            // A failure is also a finished state, so IsFinishedState is true whenever this is
            // true; callers checking completion must check this separately to tell success from
            // failure.
            return RegistrationFailed.Equals(this.StatusId);
        }
    }

    /// <summary>
    /// Maps back to the CAFE API object
    /// </summary>
    [Serializable]
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass")]
    public class RaldavikRegistrationTaskStatus
    {
        /// <summary>
        /// Gets or sets service identifier
        /// </summary>
        [JsonProperty(PropertyName = "serviceId")]
        public Guid ServiceId { get; set; }

        /// <summary>
        /// Gets or sets task identifier
        /// </summary>
        [JsonProperty(PropertyName = "taskId")]
        public Guid TaskId { get; set; }

        /// <summary>
        /// Gets or sets registration status of raldavik
        /// </summary>
        [JsonProperty(PropertyName = "raldavikRegistrationStatus")]
        public RaldavikRegistrationStatus RegistrationStatus { get; set; }

        /// <summary>
        /// Gets or sets the status of the failure stage
        /// </summary>
        [JsonProperty(PropertyName = "failureStage")]
        public RaldavikRegistrationStatus FailureStage { get; set; }

        /// <summary>
        /// Gets or sets the failure message
        /// </summary>
        [JsonProperty(PropertyName = "failure")]
        public string Failure { get; set; }

        /// <summary>
        /// Gets a value indicating whether check if RALDAVIK registration is complete.
        /// </summary>
        [JsonIgnore]
        public bool IsComplete
        {
            get
            {
                // A missing raldavikRegistrationStatus in the JSON leaves RegistrationStatus null,
                // which counts as not complete. Complete here means finished, so it is also true
                // when registration failed.
                return this.RegistrationStatus != null && this.RegistrationStatus.IsFinishedState();
            }
        }

        /// <summary>
        /// Gets a value indicating whether check if RALDAVIK registration is complete and failed
        /// </summary>
        [JsonIgnore]
        public bool IsFailed
        {
            get
            {
                // Reads RegistrationStatus, not FailureStage; a null status counts as not failed
                // even if Failure carries a message.
                return this.RegistrationStatus != null && this.RegistrationStatus.IsFailureState();
            }
        }
    }

}
