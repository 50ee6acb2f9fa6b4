namespace EvteTo.Cafe.EndpointConfigurationTypes
{
    using System.Diagnostics.CodeAnalysis;
    using Newtonsoft.Json;

    /// <summary>
    /// Database representation of a standard endpoint type.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass")]
    public class EndpointType
    {
        /// <summary>
        /// Gets or sets the id of the endpoint type.
        /// </summary>
        [JsonProperty(PropertyName = "id", Required = Required.Always)]
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the name of the endpoint type.
        /// </summary>
        [JsonProperty(PropertyName = "displayName", Required = Required.Always)]
        public string Name { get; set; }
    }

    /// <summary>
    /// Endpoint configuration.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass")]
    public class Endpoint
    {
        /// <summary>
        /// Gets or sets the id of the endpoint.
        /// </summary>
        [JsonProperty(PropertyName = "id", NullValueHandling = NullValueHandling.Ignore)]
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the id of the endpoint type. For example com.evteto.vcac.
        /// </summary>
        [JsonProperty(PropertyName = "typeId", Required = Required.Always)]
        public string TypeId { get; set; }

        /// <summary>
        /// Gets or sets the name of the endpoint.
        /// </summary>
        [JsonProperty(PropertyName = "name", Required = Required.Always)]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the user friendly description of the endpoint.
        /// </summary>
        [JsonProperty(PropertyName = "description", NullValueHandling = NullValueHandling.Ignore)]
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the uri of the endpoint. This must be a valid uri and
        /// usually includes a scheme, host name and base path.
        /// </summary>
        [JsonProperty(PropertyName = "uri", Required = Required.Always)]
        [SuppressMessage("Microsoft.Design", "CA1056:UriPropertiesShouldNotBeStrings")]
        public string Uri { get; set; }

        /// <summary>
        /// Gets or sets the extensible data of the endpoint.
        /// This is typically key-value pairs that are endpoint specific.
        /// </summary>
        [JsonProperty(PropertyName = "extensionData", Required = Required.Always)]
        public LiteralMap ExtensionData { get; set; }
    }
}
