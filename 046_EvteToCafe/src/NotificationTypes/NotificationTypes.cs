namespace EvteTo.Cafe.NotificationTypes
{
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using Newtonsoft.Json;

    /// <summary>
    /// Id, Name, ServiceTypeId and ServiceName are Required.Always, so deserializing a payload
    /// missing any of them throws, and serializing with any left null also fails.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass")]
    public class NotificationScenario
    {
        public NotificationScenario()
        {
            // Actions has a private setter, so it is built here to ensure callers always get a
            // list to add to, never null.
            Actions = new List<NotificationAction>();
        }

        /// <summary>
        /// Gets or sets the ID of the notification scenario.
        /// </summary>
        /// <value>The identifier.</value>
        [JsonProperty(PropertyName = "id", Required = Required.Always)]
        public string Id { get; set; }

        /// <summary>
        /// Not marked Required, so JSON without "actions" still deserializes and keeps the empty
        /// list from the constructor.
        /// </summary>
        [JsonProperty(PropertyName = "actions")]
        public IList<NotificationAction> Actions { get; private set; }

        /// <summary>
        /// Gets or sets the name of the notification scenario.
        /// </summary>
        /// <value>The name.</value>
        [JsonProperty(PropertyName = "name", Required = Required.Always)]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the description of the notification scenario.
        /// </summary>
        /// <value>The description.</value>
        [JsonProperty(PropertyName = "description", NullValueHandling = NullValueHandling.Ignore)]
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the ID of the service the notification scenario is registered to.
        /// </summary>
        /// <value>The service type identifier.</value>
        [JsonProperty(PropertyName = "serviceTypeId", Required = Required.Always)]
        public string ServiceTypeId { get; set; }

        /// <summary>
        /// Gets or sets the name of the service the notification scenario is registered to.
        /// </summary>
        /// <value>The name of the service.</value>
        [JsonProperty(PropertyName = "serviceName", Required = Required.Always)]
        public string ServiceName { get; set; }
        
        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="NotificationScenario"/> is deleted.
        /// </summary>
        /// <value><c>true</c> if deleted; otherwise, <c>false</c>.</value>
        [JsonProperty(PropertyName = "deleted")]
        public bool Deleted { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="NotificationScenario"/> is mandatory.
        /// </summary>
        /// <value><c>true</c> if mandatory; otherwise, <c>false</c>.</value>
        [JsonProperty(PropertyName = "mandatory")]
        public bool Mandatory { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether this <see cref="NotificationScenario" /> is enabled.
        /// </summary>
        /// <value><c>true</c> if enabled; otherwise, <c>false</c>.</value>
        [JsonProperty(PropertyName = "enabled")]
        public bool Enabled { get; set; }
    }

    /// <summary>
    /// Unlike the scenario, neither property here is required, so an action may come back with a
    /// null id or name.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass")]
    public class NotificationAction
    {
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }
    }
}
