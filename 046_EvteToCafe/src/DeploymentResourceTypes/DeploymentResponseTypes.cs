namespace EvteTo.Cafe.DeploymentResourceTypes
{
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// Data format returned by the deployment resources API.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass")]
    public class DeploymentResource
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DeploymentResource"/> class.
        /// </summary>
        public DeploymentResource()
        {
            // Starts empty so a response without componentResourceData gives an empty list rather
            // than null.
            this.ComponentResources = new List<ComponentResourceData>();
        }

        /// <summary>
        /// Gets or sets the id.
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }

        /// <summary>
        /// Gets or sets the name.
        /// </summary>
        [JsonProperty(PropertyName = "name")]
        public string Name { get; set; }

        /// <summary>
        /// Gets or sets the description.
        /// </summary>
        [JsonProperty(PropertyName = "description")]
        public string Description { get; set; }

        /// <summary>
        /// Gets or sets the blueprint id.
        /// </summary>
        [JsonProperty(PropertyName = "blueprintId")]
        public string BlueprintId { get; set; }

        /// <summary>
        /// Gets or sets the CAFE resource id.
        /// </summary>
        [JsonProperty(PropertyName = "cafeResourceid")]
        public string CafeResourceId { get; set; }

        /// <summary>
        /// Gets the component resources.
        /// </summary>
        [JsonProperty(PropertyName = "componentResourceData")]
        public IList<ComponentResourceData> ComponentResources { get; private set; }
    }

    /// <summary>
    /// The component resource.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass")]
    public class ComponentResourceData
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ComponentResourceData"/> class.
        /// </summary>
        public ComponentResourceData()
        {
            // Created here because the setter is private; a response without componentData still
            // leaves ProvisioningWorkflow usable, returning null.
            this.ComponentData = new ComponentDataEntries();
        }

        /// <summary>
        /// Gets or sets the component id.
        /// </summary>
        [JsonProperty(PropertyName = "componentId")]
        public string ComponentId { get; set; }

        /// <summary>
        /// Gets or sets the cluster index.
        /// </summary>
        [JsonProperty(PropertyName = "clusterIndex")]
        public long ClusterIndex { get; set; }

        /// <summary>
        /// Gets the component data entries.
        /// </summary>
        [JsonProperty(PropertyName = "componentData")]
        public ComponentDataEntries ComponentData { get; private set; }
    }

    /// <summary>
    /// The component data.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass")]
    public class ComponentDataEntries
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ComponentDataEntries"/> class.
        /// </summary>
        public ComponentDataEntries()
        {
            // Starts empty so the ProvisioningWorkflow lookup can run without a null check on
            // Entries.
            this.Entries = new JArray();
        }

        /// <summary>
        /// Gets the entries.
        /// </summary>
        [JsonProperty(PropertyName = "entries")]
        public JArray Entries { get; private set; }

        /// <summary>
        /// Gets the provisioning workflow id.
        /// </summary>
        public string ProvisioningWorkflow
        {
            get
            {
                // Each entry must carry a "key" token: SelectToken returns null for a missing key
                // and the following ToString call would then throw. The first matching entry wins
                // if the key appears more than once.
                var entry = this.Entries.Where(e => e.SelectToken("key").ToString() == "provisioning_workflow").FirstOrDefault();

                // If the entry exists, its "value" must hold an "id"; otherwise SelectToken
                // returns null and ToString throws. Only a missing entry yields null.
                return entry == null ? null : entry.SelectToken("value").SelectToken("id").ToString();
            }
        }
    }

    /// <summary>
    /// The HashmapNode class
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass")]
    public class HashMapNode
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="HashMapNode"/> class.
        /// </summary>
        public HashMapNode()
        {
            // The setter is private, so the list exists from construction and a node without a
            // "value" field deserializes to an empty list.
            this.Value = new List<HashMapNodeValue>();
        }

        /// <summary>
        /// Gets or sets the hashmap key.
        /// </summary>
        [JsonProperty(PropertyName = "key")]
        public string Key { get; set; }

        /// <summary>
        /// Gets hash map value.
        /// </summary>
        [JsonProperty(PropertyName = "value")]
        public IList<HashMapNodeValue> Value { get; private set; }
    }

    /// <summary>
    /// Represents hash map node value structure
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass")]
    public class HashMapNodeValue
    {
        /// <summary>
        /// Gets or sets the value descriptor.
        /// </summary>
        [JsonProperty(PropertyName = "value")]
        public ValueDescriptor ValueDescriptor { get; set; }

        /// <summary>
        /// Gets or sets the key.
        /// </summary>
        [JsonProperty(PropertyName = "key")]
        public string Key { get; set; }
    }

    /// <summary>
    /// Represent value descriptor
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass")]
    public class ValueDescriptor
    {
        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        [JsonProperty(PropertyName = "value")]
        public string Value { get; set; }

        /// <summary>
        /// Gets or sets the type.
        /// </summary>
        [JsonProperty(PropertyName = "type")]
        public string ValueType { get; set; }
    }
}
