/*
 * Fetches one property definition by id and maps its JSON fields id, tenantId and label onto
 * PropertyDefinition. The client builds a relative URI from the fixed prefix and the id, then
 * awaits the inherited GetResource call with it.
 */
using Newtonsoft.Json;

namespace EvteTo.Cafe
{
   public class PropertyDefinition
   {
      [JsonProperty(PropertyName = "id")]
      public string Id { get; set; }

      [JsonProperty(PropertyName = "tenantId")]
      public string TenantId { get; set; }

      [JsonProperty(PropertyName = "label")]
      public string Label { get; set; }
   }

   [EndpointTypeId("com.evteto.csp.core.properties.service.api")]
   public class PropertyDefinitionClient : CafeServiceClientBase
   {
      private const string BaseUri = "propertydefinitions/";

      public PropertyDefinitionClient(
         ICafeServiceClientFactory factory,
         EvteTo.Cafe.ComponentRegistryTypes.Endpoint endpoint,
         SecurityContext user)
      : base(factory, endpoint, user)
      {
      }

      public async System.Threading.Tasks.Task<PropertyDefinition> GetPropertyDefinition(string propertyId)
      {
         // The id is appended as given, with no escaping. For example, "abc" gives
         // "propertydefinitions/abc", and a null id formats as empty, leaving only the prefix.
         var resource = new System.Uri(string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}{1}", BaseUri, propertyId), System.UriKind.Relative);
         return await this.GetResource<PropertyDefinition>(resource);
      }
   }
}
