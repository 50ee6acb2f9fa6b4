namespace EvteTo.Cafe.ServiceCatalogTypes
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using Newtonsoft.Json;

    /// <summary>
    /// Type represents a Catalog service.
    /// </summary>
    [SuppressMessage(
        "StyleCop.CSharp.MaintainabilityRules",
        "SA1402:FileMayOnlyContainASingleClass")]
    public class CatalogService
    {
        /// <summary>
        /// Gets or sets the id of the Catalog Service.
        /// </summary>
        [JsonProperty(PropertyName = "id", NullValueHandling = NullValueHandling.Ignore)]
        public Guid? Id { get; set; }

        /// <summary>
        /// Gets or sets the name of the Catalog Service.
        /// </summary>
        [JsonProperty(PropertyName = "name", NullValueHandling = NullValueHandling.Ignore)]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the description of the Catalog Service.
        /// </summary>
        [JsonProperty(PropertyName = "description", NullValueHandling = NullValueHandling.Ignore)]
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the status of the Catalog Service.
        /// </summary>
        [JsonProperty(PropertyName = "status", NullValueHandling = NullValueHandling.Ignore)]
        [JsonConverter(typeof(GenericRestClient.JsonEnumConverter))]
        public Status Status { get; set; }

        /// <summary>
        /// Gets or sets the icon id of the Catalog Service.
        /// </summary>
        [JsonProperty(PropertyName = "iconId", NullValueHandling = NullValueHandling.Ignore)]
        public Uri Icon { get; set; }

        /// <summary>
        /// Gets or sets the organization reference of the Catalog Service.
        /// </summary>
        [JsonProperty(PropertyName = "organization")]
        public Organization Organization { get; set; }
    }

    /// <summary>
    /// This class represents an entitled catalog service returned by the server.
    /// </summary>
    [SuppressMessage(
        "StyleCop.CSharp.MaintainabilityRules",
        "SA1402:FileMayOnlyContainASingleClass")]
    public class EntitledCatalogService
    {
        /// <summary>
        /// Gets or sets the approval policy id.
        /// </summary>
        [JsonProperty(PropertyName = "approvalPolicyId", NullValueHandling = NullValueHandling.Ignore)]
        public string ApprovalPolicyId { get; set; }

        /// <summary>
        /// Gets or sets the active status of the entitled catalog service.
        /// </summary>
        [JsonProperty(PropertyName = "active", NullValueHandling = NullValueHandling.Ignore)]
        public bool Active { get; set; }

        /// <summary>
        /// Gets or sets the service reference.
        /// </summary>
        [JsonProperty(PropertyName = "serviceRef")]
        public ServiceRef ServiceRef { get; set; }
    }
}
