namespace EvteTo.Cafe.DeploymentResourceTypes
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using Newtonsoft.Json;

    /// <summary>
    /// The component resource request.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass")]
    public class ComponentResourceRequest
    {
        /// <summary>
        /// Gets or sets id of the resource provider property.
        /// </summary>
        [JsonProperty(PropertyName = "resourceProviderId")]
        public Guid ResourceProviderId { get; set; }

        /// <summary>
        /// Gets or sets id of the resource provider bindings property.
        /// </summary>
        [JsonProperty(PropertyName = "resourceProviderBindingId")]
        public Guid ResourceProviderBindingId { get; set; }

        /// <summary>
        /// Gets or sets the component id by binding.
        /// </summary>
        [JsonProperty(PropertyName = "componentId")]
        public string ComponentId { get; set; }

        /// <summary>
        /// Gets or sets the cluster index.
        /// </summary>
        [JsonProperty(PropertyName = "clusterIndex")]
        public long ClusterIndex { get; set; }
    }

    /// <summary>
    /// The change business group request.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass")]
    public class ChangeBusinessGroupRequest
    {
        /// <summary>
        /// Gets or sets id of the resource provider property.
        /// </summary>
        [JsonProperty(PropertyName = "resourceProviderId")]
        public Guid ResourceProviderId { get; set; }

        /// <summary>
        /// Gets or sets id of the resource provider bindings property.
        /// </summary>
        [JsonProperty(PropertyName = "resourceProviderBindingId")]
        public Guid ResourceProviderBindingId { get; set; }

        /// <summary>
        /// Gets or sets the business group id.
        /// </summary>
        [JsonProperty(PropertyName = "subtenantId")]
        public Guid SubtenantId { get; set; }
    }

    /// <summary>
    /// The create deployment request.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass")]
    public class DeploymentResourceRequest
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DeploymentResourceRequest"/> class.
        /// </summary>
        public DeploymentResourceRequest()
        {
            // Both lists have private setters, so they are created here; Json.NET fills them in
            // place on deserialization, and callers add items rather than assign a new list.
            this.ComponentResources = new List<ComponentResourceRequest>();
            // An empty list serializes as [] rather than null, so a request with no principals
            // still sends the principalIds field.
            this.PrincipalIds = new List<string>();
        }

        /// <summary>
        /// Gets or sets the deployment name.
        /// </summary>
        [JsonProperty(PropertyName = "deploymentName")]
        public string DeploymentName { get; set; }

        /// <summary>
        /// Gets or sets the blueprint id.
        /// </summary>
        [JsonProperty(PropertyName = "blueprintId")]
        public string BlueprintId { get; set; }

        /// <summary>
        /// Gets the component resources.
        /// </summary>
        [JsonProperty(PropertyName = "componentResources")]
        public IList<ComponentResourceRequest> ComponentResources { get; private set; }

        /// <summary>
        /// Gets or sets the business group id.
        /// </summary>
        [JsonProperty(PropertyName = "subtenantId")]
        public Guid SubtenantId { get; set; }

        /// <summary>
        /// Gets the list of principal IDs for the deployment.
        /// </summary>
        [JsonProperty(PropertyName = "principalIds")]
        public IList<string> PrincipalIds { get; private set; }

        /// <summary>
        /// Gets or sets the lease in days.
        /// </summary>
        [JsonProperty(PropertyName = "leaseDays")]
        public int LeaseDays { get; set; }

        /// <summary>
        /// Gets or sets the archive in days.
        /// </summary>
        [JsonProperty(PropertyName = "archiveDays")]
        public int ArchiveDays { get; set; }
    }
}
