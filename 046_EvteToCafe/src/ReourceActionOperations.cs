using System;
using System.Diagnostics.CodeAnalysis;
using Newtonsoft.Json;

namespace EvteTo.Cafe
{
    /// <summary>
    /// JSON shape of a catalog resource action; absent optional fields are left out on write rather
    /// than written as null.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass")]
    public class ResourceAction
    {
        /// <summary>
        /// Type of the resource action. In practice used for built-In resource actions.
        /// </summary>
        [JsonProperty(PropertyName ="@type", NullValueHandling = NullValueHandling.Ignore)]
        public string ResourceActionType { get; set; }
        /// <summary>
        /// ID of the resource action as specified in RaldaVik.
        /// </summary>
        [JsonProperty(PropertyName = "id", Required = Required.AllowNull)]
        public string Id { get; set; }
        /// <summary>
        /// Resource action name.
        /// </summary>
        [JsonProperty(PropertyName = "name", Required = Required.AllowNull)]
        public string Name { get; set; }
        /// <summary>
        /// Resource action description.
        /// </summary>
        [JsonProperty(PropertyName = "description", NullValueHandling = NullValueHandling.Ignore)]
        public string Description { get; set; }
        /// <summary>
        /// ID of the resource type in RaldaVik (used for custom resources).
        /// </summary>
        [JsonProperty(PropertyName = "targetResourceTypeId", NullValueHandling = NullValueHandling.Ignore)]
        public string TargetResourceTypeId { get; set; }
        /// <summary>
        /// Resource action provider type (used for custom resources)
        /// </summary>
        [JsonProperty(PropertyName = "providerTypeId", NullValueHandling = NullValueHandling.Ignore)]
        public string ProviderTypeId { get; set; }
        /// <summary>
        /// Resource action provider id (used for custom resources)
        /// </summary>
        [JsonProperty(PropertyName = "providerId", NullValueHandling = NullValueHandling.Ignore)]
        public string ProviderId { get; set; }
        /// <summary>
        /// Resource action icon. A Link to an icon picture. Null value indicates that the resource type has a default icon.
        /// </summary>
        [JsonProperty(PropertyName = "iconId", NullValueHandling = NullValueHandling.Ignore)]
        public System.Uri Icon { get; set; }
        /// <summary>
        /// Organization information.
        /// </summary>
        [JsonProperty(PropertyName = "organization", NullValueHandling = NullValueHandling.Ignore)]
        public ServiceCatalogTypes.Organization Organization { get; set; }

        /// <summary>
        /// Check whether the resource action is built-in or not.
        /// </summary>
        /// <returns>True if the resource action is built-in</returns>
        public bool IsBuiltIn()
        {
            // Built-in actions are recognised only by having no organization, so any deserialized
            // action lacking that field counts as built-in.
            return this.Organization == null;
        }

        /// <summary>
        /// Returns a string that represents the resource action.
        /// </summary>
        /// <returns>A string that represents the resource action</returns>
        public override string ToString()
        {
            // Invariant culture keeps the output the same whatever the thread culture.
            return string.Format(System.Globalization.CultureInfo.InvariantCulture, "ResourceAction [id={0}, name={1}, "
            + "description={2}]", this.Id, this.Name, this.Description);
        }
    }

    /// <summary>
    /// Basic resource request
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass")]
    public class CatalogResourceRequest
    {
        /// <summary>
        /// Type of the request
        /// </summary>
        [JsonProperty(PropertyName = "type", Required = Required.AllowNull)]
        public static string RequestType
        {
            // Static properties are not serialized by Json.NET, so this attribute has no effect
            // unless the value is written into the request body some other way.
            get { return "com.evteto.vcac.catalog.domain.request.CatalogResourceRequest"; }
        }

        /// <summary>
        /// Id of the resource to apply resource action
        /// </summary>
        [JsonProperty(PropertyName = "resourceId", Required = Required.AllowNull)]
        public string ResourceId { get; set; }

        /// <summary>
        /// resource action id
        /// </summary>
        [JsonProperty(PropertyName = "actionId", Required = Required.AllowNull)]
        public string ActionId { get; set; }

        /// <summary>
        /// resource action description
        /// </summary>
        [JsonProperty(PropertyName = "description", NullValueHandling = NullValueHandling.Ignore)]
        public string Description { get; set; }
    }
}
