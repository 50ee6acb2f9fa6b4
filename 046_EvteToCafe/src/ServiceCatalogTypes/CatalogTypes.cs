/*
 * Declares the JSON shapes the catalog service sends and receives, with Newtonsoft.Json attributes
 * mapping each property to its wire name. Most optional properties carry NullValueHandling.Ignore,
 * so an unset value is left out of the written JSON instead of being sent as null, while
 * properties without that setting are always written. Types that are read, changed and written
 * back whole keep every unmodelled JSON member in a private JsonExtensionData dictionary: the
 * serializer fills it on read and writes its entries back on write. List properties are created in
 * constructors and have private setters, so they are never null and callers add to them rather
 * than replace them.
 */
namespace EvteTo.Cafe.ServiceCatalogTypes
{
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Linq;

    /// <summary>
    /// The tenant and subtenant (business group) an entity of the catalog belongs to.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Catalog types")]
    public class Organization
    {
        /// <summary>
        /// Each reference is dropped independently when null, so an organization with only a tenant
        /// set serializes as {"tenantRef": ...} with no subtenantRef member at all.
        /// </summary>
        [JsonProperty(PropertyName = "tenantRef", NullValueHandling = NullValueHandling.Ignore)]
        public string Tenant { get; set; }

        [JsonProperty(PropertyName = "subtenantRef", NullValueHandling = NullValueHandling.Ignore)]
        public string Subtenant { get; set; }
    }

    /// <summary>
    /// Reference to a catalog service.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Catalog types")]
    public class ServiceRef
    {
        /// <summary>
        /// The id has no NullValueHandling, so an unset id is still written, as "id": null, unlike
        /// the optional fields of the other types.
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }
    }

    /// <summary>
    /// A type of resource a provider registers (e.g. a machine type).
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Catalog types")]
    public class CatalogResourceType
    {
        /// <summary>
        /// The id is always written, even as null; every other member of a resource type is omitted
        /// when null.
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }

        [JsonProperty(PropertyName = "name", NullValueHandling = NullValueHandling.Ignore)]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "description", NullValueHandling = NullValueHandling.Ignore)]
        public string Description { get; set; }

        [JsonProperty(PropertyName = "providerTypeId", NullValueHandling = NullValueHandling.Ignore)]
        public string ProviderTypeId { get; set; }

        [JsonProperty(PropertyName = "parentResourceTypeId", NullValueHandling = NullValueHandling.Ignore)]
        public string ParentResourceTypeId { get; set; }

        /// <summary>
        /// This nested object follows its own null rules, so a non-null Organization whose two
        /// references are both null is written as an empty {} object, not left out.
        /// </summary>
        [JsonProperty(PropertyName = "organization", NullValueHandling = NullValueHandling.Ignore)]
        public Organization Organization { get; set; }
    }

    /// <summary>
    /// A type of catalog item, and the resource type its requests produce.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Catalog types")]
    public class CatalogItemType
    {
        /// <summary>
        /// As with the other catalog types, the id is written even when null.
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }

        [JsonProperty(PropertyName = "name", NullValueHandling = NullValueHandling.Ignore)]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "description", NullValueHandling = NullValueHandling.Ignore)]
        public string Description { get; set; }

        /// <summary>
        /// Names the CatalogResourceType that requests for items of this type produce; CatalogItem
        /// carries a field with the same JSON name.
        /// </summary>
        [JsonProperty(PropertyName = "outputResourceTypeId", NullValueHandling = NullValueHandling.Ignore)]
        public string OutputResourceTypeId { get; set; }

        /// <summary>
        /// ProviderTypeId and ProviderId are separate members and are omitted independently when
        /// null.
        /// </summary>
        [JsonProperty(PropertyName = "providerTypeId", NullValueHandling = NullValueHandling.Ignore)]
        public string ProviderTypeId { get; set; }

        [JsonProperty(PropertyName = "providerId", NullValueHandling = NullValueHandling.Ignore)]
        public string ProviderId { get; set; }
    }

    /// <summary>
    /// A catalog item as its provider registers it; Id is the provider's binding id.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Catalog types")]
    public class CatalogItem
    {
        /// <summary>
        /// Written even when null, since no NullValueHandling is set.
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }

        [JsonProperty(PropertyName = "name", NullValueHandling = NullValueHandling.Ignore)]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "description", NullValueHandling = NullValueHandling.Ignore)]
        public string Description { get; set; }

        [JsonProperty(PropertyName = "iconId", NullValueHandling = NullValueHandling.Ignore)]
        public string IconId { get; set; }

        [JsonProperty(PropertyName = "typeId", NullValueHandling = NullValueHandling.Ignore)]
        public string TypeId { get; set; }

        /// <summary>
        /// Omitted entirely when null; when set, its own tenant and subtenant references follow the
        /// rules of Organization.
        /// </summary>
        [JsonProperty(PropertyName = "organization", NullValueHandling = NullValueHandling.Ignore)]
        public Organization Organization { get; set; }

        [JsonProperty(PropertyName = "outputResourceTypeId", NullValueHandling = NullValueHandling.Ignore)]
        public string OutputResourceTypeId { get; set; }
    }

    /// <summary>
    /// A catalog item as the catalog administers it. It is read, changed and written back whole,
    /// so the fields not modelled here travel along unchanged.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Catalog types")]
    public class AdminCatalogItem
    {
        /// <summary>
        /// Json.NET puts every JSON member with no matching property here on read and writes the
        /// entries back out on write. Only id and serviceRef are modelled, so without this
        /// dictionary all other fields would be lost when the item is written back.
        /// </summary>
        [JsonExtensionData]
        private IDictionary<string, JToken> otherFields = new Dictionary<string, JToken>();

        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }

        /// <summary>
        /// No NullValueHandling, so a null reference is written as "serviceRef": null rather than
        /// omitted.
        /// </summary>
        [JsonProperty(PropertyName = "serviceRef")]
        public ServiceRef ServiceRef { get; set; }
    }

    /// <summary>
    /// A resource as its provider registers it. It is read, changed and written back whole, so
    /// the fields not modelled here travel along unchanged.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Catalog types")]
    public class CatalogResource
    {
        /// <summary>
        /// The same round-trip store as in AdminCatalogItem: unmodelled resource fields are kept
        /// here between read and write.
        /// </summary>
        [JsonExtensionData]
        private IDictionary<string, JToken> otherFields = new Dictionary<string, JToken>();

        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }

        [JsonProperty(PropertyName = "name", NullValueHandling = NullValueHandling.Ignore)]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "description", NullValueHandling = NullValueHandling.Ignore)]
        public string Description { get; set; }

        [JsonProperty(PropertyName = "resourceTypeId", NullValueHandling = NullValueHandling.Ignore)]
        public string ResourceTypeId { get; set; }

        [JsonProperty(PropertyName = "catalogItemId", NullValueHandling = NullValueHandling.Ignore)]
        public string CatalogItemId { get; set; }

        [JsonProperty(PropertyName = "catalogItemRequestId", NullValueHandling = NullValueHandling.Ignore)]
        public string CatalogItemRequestId { get; set; }

        [JsonProperty(PropertyName = "cafeRequestId", NullValueHandling = NullValueHandling.Ignore)]
        public string CafeRequestId { get; set; }

        [JsonProperty(PropertyName = "parentResourceId", NullValueHandling = NullValueHandling.Ignore)]
        public string ParentResourceId { get; set; }

        [JsonProperty(PropertyName = "organization", NullValueHandling = NullValueHandling.Ignore)]
        public Organization Organization { get; set; }

        [JsonProperty(PropertyName = "resourceData", NullValueHandling = NullValueHandling.Ignore)]
        public LiteralMap ResourceData { get; set; }

        /// <summary>
        /// Omitted when null; when set, it is written as a costs object with its lease rate.
        /// </summary>
        [JsonProperty(PropertyName = "costs", NullValueHandling = NullValueHandling.Ignore)]
        public ResourceCosts Costs { get; set; }

        /// <summary>
        /// Nullable so that an unset value is omitted from the JSON rather than sent as 0.
        /// </summary>
        [JsonProperty(PropertyName = "archiveDays", NullValueHandling = NullValueHandling.Ignore)]
        public int? ArchiveDays { get; set; }
    }

    /// <summary>
    /// Cost block of a resource; only the lease rate is modelled. LeaseRate has no
    /// NullValueHandling, so a null rate is written as "leaseRate": null, and because MoneyTimeRate
    /// declares no members, a non-null rate is written as an empty {} object.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Catalog types")]
    public class ResourceCosts
    {
        [JsonProperty(PropertyName = "leaseRate")]
        public MoneyTimeRate LeaseRate { get; set; }
    }

    /// <summary>
    /// A cost over time (no field of it is set or read here).
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Catalog types")]
    public class MoneyTimeRate
    {
    }

    /// <summary>
    /// A resource as its consumer sees it (no field of it is read here).
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Catalog types")]
    public class ConsumerResource
    {
    }

    /// <summary>
    /// How a provider ends a request: state, details and the resources it produced.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Catalog types")]
    public class CatalogRequestCompletion
    {
        /// <summary>
        /// Starts the list empty, so a completion with no produced resources serializes as
        /// "resourceBindingIds": [] and callers can add ids without creating the list.
        /// </summary>
        public CatalogRequestCompletion()
        {
            this.ResourceBindingIds = new List<string>();
        }

        /// <summary>
        /// Read and written through GenericRestClient.JsonEnumConverter instead of Json.NET's
        /// default enum handling, which writes the numeric value.
        /// </summary>
        [JsonProperty(PropertyName = "requestCompletionState")]
        [JsonConverter(typeof(GenericRestClient.JsonEnumConverter))]
        public RequestCompletionState CompletionState { get; set; }

        [JsonProperty(PropertyName = "completionDetails", NullValueHandling = NullValueHandling.Ignore)]
        public string CompletionDetails { get; set; }

        /// <summary>
        /// The private setter keeps callers from replacing the list; they add binding ids to the
        /// one made by the constructor.
        /// </summary>
        [JsonProperty(PropertyName = "resourceBindingIds")]
        public IList<string> ResourceBindingIds { get; private set; }
    }

    /// <summary>
    /// What the members of an entitlement may request: catalog items and resource operations.
    /// It is read, changed and written back whole, so the fields not modelled here travel along
    /// unchanged.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Catalog types")]
    public class Entitlement
    {
        /// <summary>
        /// Keeps the entitlement's unmodelled fields so the whole entitlement can be written back
        /// after its lists change.
        /// </summary>
        [JsonExtensionData]
        private IDictionary<string, JToken> otherFields = new Dictionary<string, JToken>();

        /// <summary>
        /// Both lists start empty, so an entitlement built in code serializes with two empty arrays
        /// and never with null lists.
        /// </summary>
        public Entitlement()
        {
            this.EntitledCatalogItems = new List<EntitledCatalogItems>();
            this.EntitledResourceOperations = new List<EntitledResourceOperation>();
        }

        [JsonProperty(PropertyName = "id", NullValueHandling = NullValueHandling.Ignore)]
        public string Id { get; set; }

        /// <summary>
        /// Each entry is a full EntitledCatalogItems object with its own extension data, so
        /// unmodelled fields of the entries also survive a round trip.
        /// </summary>
        [JsonProperty(PropertyName = "entitledCatalogItems")]
        public IList<EntitledCatalogItems> EntitledCatalogItems { get; private set; }

        [JsonProperty(PropertyName = "entitledResourceOperations")]
        public IList<EntitledResourceOperation> EntitledResourceOperations { get; private set; }
    }

    /// <summary>
    /// One entry of Entitlement.EntitledCatalogItems: a catalog item reference and its active flag.
    /// Active is a non-nullable bool, so it is always written and reads as false when the JSON
    /// omits it.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Catalog types")]
    public class EntitledCatalogItems
    {
        [JsonExtensionData]
        private IDictionary<string, JToken> otherFields = new Dictionary<string, JToken>();

        /// <summary>
        /// Typed as AdminCatalogItem, so the reference keeps its own unmodelled fields as well as
        /// id and serviceRef.
        /// </summary>
        [JsonProperty(PropertyName = "catalogItemRef")]
        public AdminCatalogItem CatalogItem { get; set; }

        [JsonProperty(PropertyName = "active")]
        public bool Active { get; set; }
    }

    /// <summary>
    /// One entry of Entitlement.EntitledResourceOperations, naming an operation through
    /// ResourceOperationRef and, when set, the resource type it targets. Its extension data keeps
    /// unmodelled fields of the entry.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Catalog types")]
    public class EntitledResourceOperation
    {
        [JsonExtensionData]
        private IDictionary<string, JToken> otherFields = new Dictionary<string, JToken>();

        [JsonProperty(PropertyName = "active")]
        public bool Active { get; set; }

        [JsonProperty(PropertyName = "externalId", NullValueHandling = NullValueHandling.Ignore)]
        public string ExternalId { get; set; }

        /// <summary>
        /// Written even when null, since no NullValueHandling is set; TargetResourceTypeRef below
        /// is omitted when null.
        /// </summary>
        [JsonProperty(PropertyName = "resourceOperationRef")]
        public ResourceOperationRef ResourceOperationRef { get; set; }

        [JsonProperty(PropertyName = "targetResourceTypeRef", NullValueHandling = NullValueHandling.Ignore)]
        public ResourceOperationRef TargetResourceTypeRef { get; set; }

        /// <summary>
        /// "ACTION" or "EXTENSION".
        /// </summary>
        [JsonProperty(PropertyName = "resourceOperationType", NullValueHandling = NullValueHandling.Ignore)]
        public string ResourceOperationType { get; set; }
    }

    /// <summary>
    /// Reference by id and label (to a resource operation, or to a resource type).
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Catalog types")]
    public class ResourceOperationRef
    {
        /// <summary>
        /// The id is always written; the label is omitted when null.
        /// </summary>
        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }

        [JsonProperty(PropertyName = "label", NullValueHandling = NullValueHandling.Ignore)]
        public string Label { get; set; }
    }

    /// <summary>
    /// An operation on resources; TypeName is its kind, "ResourceAction" or "ResourceExtension".
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Catalog types")]
    public class ResourceOperation
    {
        [JsonProperty(PropertyName = "@type", NullValueHandling = NullValueHandling.Ignore)]
        public string TypeName { get; set; }

        [JsonProperty(PropertyName = "id")]
        public string Id { get; set; }

        [JsonProperty(PropertyName = "name", NullValueHandling = NullValueHandling.Ignore)]
        public string Name { get; set; }

        [JsonProperty(PropertyName = "externalId", NullValueHandling = NullValueHandling.Ignore)]
        public string ExternalId { get; set; }

        [JsonProperty(PropertyName = "targetResourceTypeRef", NullValueHandling = NullValueHandling.Ignore)]
        public ResourceOperationRef TargetResourceTypeRef { get; set; }
    }
}
