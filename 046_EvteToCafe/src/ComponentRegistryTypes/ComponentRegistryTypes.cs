namespace EvteTo.Cafe.ComponentRegistryTypes
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using Newtonsoft.Json;

    /// <summary>
    /// A service endpoint registered in the component registry: where a service of an endpoint type
    /// is reached, and which server certificates (SHA-256 hex hashes or Base64 DER) it is trusted by.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Component registry types")]
    public class Endpoint
    {
        public Endpoint()
        {
            this.SslTrusts = new List<string>();
            this.EndpointAttributes = new List<EndPointAttribute>();
        }

        [JsonProperty(PropertyName = "id", NullValueHandling = NullValueHandling.Ignore)]
        public Guid? Id { get; set; }

        [JsonProperty(PropertyName = "url")]
        public Uri Uri { get; set; }

        [JsonProperty(PropertyName = "serviceInfoId", NullValueHandling = NullValueHandling.Ignore)]
        public Guid? ServiceInfoId { get; set; }

        [JsonProperty(PropertyName = "endPointType")]
        public EndpointType EndPointType { get; set; }

        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Justification = "JSON DTO")]
        [JsonProperty(PropertyName = "sslTrust")]
        public IList<string> SslTrusts { get; set; }

        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Justification = "JSON DTO")]
        [JsonProperty(PropertyName = "endPointAttributes")]
        public IList<EndPointAttribute> EndpointAttributes { get; set; }
    }

    /// <summary>
    /// The type of an endpoint (e.g. "com.evteto.csp.cafe.event.broker.api") and its protocol ("REST", "SOAP"...).
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Component registry types")]
    public class EndpointType
    {
        [JsonProperty(PropertyName = "typeId")]
        public string TypeId { get; set; }

        [JsonProperty(PropertyName = "protocol", NullValueHandling = NullValueHandling.Ignore)]
        public string Protocol { get; set; }
    }

    /// <summary>
    /// A key/value attribute of an endpoint.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Component registry types")]
    public class EndPointAttribute
    {
        [JsonProperty(PropertyName = "key")]
        public string Key { get; set; }

        [JsonProperty(PropertyName = "value")]
        public string Value { get; set; }
    }

    /// <summary>
    /// A service registered in the component registry.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Component registry types")]
    public class ServiceInfo
    {
        public ServiceInfo()
        {
            this.ServiceAttributes = new List<ServiceAttribute>();
        }

        [JsonProperty(PropertyName = "id", NullValueHandling = NullValueHandling.Ignore)]
        public Guid? Id { get; set; }

        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "nameMessageKey", NullValueHandling = NullValueHandling.Ignore)]
        public string NameMessageKey { get; set; }

        [JsonProperty(PropertyName = "ownerId", NullValueHandling = NullValueHandling.Ignore)]
        public string OwnerId { get; set; }

        [JsonProperty(PropertyName = "serviceVersion", NullValueHandling = NullValueHandling.Ignore)]
        public string ServiceVersion { get; set; }

        [JsonProperty(PropertyName = "serviceType")]
        public ServiceType ServiceType { get; set; }

        [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Justification = "JSON DTO")]
        [JsonProperty(PropertyName = "serviceAttributes")]
        public IList<ServiceAttribute> ServiceAttributes { get; set; }
    }

    /// <summary>
    /// The type of a service: the product and the service type id (e.g. "com.evteto.csp.raldavik.blueprint.service").
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Component registry types")]
    public class ServiceType
    {
        [JsonProperty(PropertyName = "productId", NullValueHandling = NullValueHandling.Ignore)]
        public string ProductId { get; set; }

        [JsonProperty(PropertyName = "serviceTypeId")]
        public string TypeId { get; set; }

        /// <summary>
        /// The same value as <see cref="TypeId"/>.
        /// </summary>
        [JsonIgnore]
        public string ServiceTypeId
        {
            get { return this.TypeId; }
            set { this.TypeId = value; }
        }
    }

    /// <summary>
    /// A key/value attribute of a service (e.g. "Single_Instance" = "true").
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Component registry types")]
    public class ServiceAttribute
    {
        [JsonProperty(PropertyName = "key")]
        public string Key { get; set; }

        [JsonProperty(PropertyName = "value")]
        public string Value { get; set; }
    }

    /// <summary>
    /// The status a service reports through its status endpoint (no field of it is read here).
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Component registry types")]
    public class ServiceStatus
    {
    }

    /// <summary>
    /// Body of POST services/registration: the service to create and the solution user that owns it.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Component registry types")]
    public class ServiceRegistrationRequest
    {
        [JsonProperty(PropertyName = "serviceInfo")]
        public ServiceInfo ServiceInfo { get; set; }

        [JsonProperty(PropertyName = "solutionInfo")]
        public SolutionInfo SolutionInfo { get; set; }
    }

    /// <summary>
    /// The solution user of a service registration; Secret carries its certificate data.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Component registry types")]
    public class SolutionInfo
    {
        [JsonProperty(PropertyName = "solutionName")]
        public string SolutionName { get; set; }

        [JsonProperty(PropertyName = "secret")]
        public string Secret { get; set; }

        [JsonProperty(PropertyName = "description", NullValueHandling = NullValueHandling.Ignore)]
        public string Description { get; set; }
    }
}
