namespace EvteTo.Cafe.BlueprintDocumentTypes
{
   using System.Collections.Generic;
   using System.Diagnostics.CodeAnalysis;
   using Newtonsoft.Json;

   /// <summary>
   /// A class representing a blueprint document.
   /// </summary>
   [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Smaller classes")]
   public class BlueprintDocument
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="BlueprintDocument"/> class.
      /// </summary>
      public BlueprintDocument()
      {
         // The collections start out empty, so a document whose JSON omits these keys still yields
         // empty collections rather than null. The setters are private, so Json.NET fills the
         // existing instances.
         this.PropertyGroups = new List<string>();
         this.Properties = new Dictionary<string, object>();
         this.Components = new Dictionary<string, ComponentInfo>();
         this.Layout = new Dictionary<string, string>();
      }

      /// <summary>
      /// Gets or sets the id.
      /// </summary>
      [JsonProperty(PropertyName = "id")]
      public string Id
      {
         get;
         set;
      }

      /// <summary>
      /// Gets or sets the name.
      /// </summary>
      [JsonProperty(PropertyName = "name")]
      public string Name
      {
         get;
         set;
      }

      /// <summary>
      /// Gets or sets the tenant.
      /// </summary>
      [JsonProperty(PropertyName = "tenant_id")]
      public string TenantId
      {
         // The JSON name is snake_case, unlike the camelCase names of the other properties.
         // Renaming it would stop tenant ids from being bound.
         get;
         set;
      }

      /// <summary>
      ///  Gets or sets the description.
      /// </summary>
      [JsonProperty(PropertyName = "description")]
      public string Description
      {
         get;
         set;
      }

      /// <summary>
      /// Gets or sets the status.
      /// </summary>
      [JsonProperty(PropertyName = "status")]
      public string Status
      {
         get;
         set;
      }

      /// <summary>
      /// Gets the property groups attached to this resource.
      /// </summary>
      [JsonProperty(PropertyName = "propertyGroups")]
      public IList<string> PropertyGroups
      {
         get;
         private set;
      }

      /// <summary>
      /// Gets the resource properties.
      /// </summary>
      [JsonProperty(PropertyName = "properties")]
      public IDictionary<string, object> Properties
      {
         // The values stay as object, so nested JSON values come back as Json.NET token types and
         // not as typed objects.
         get;
         private set;
      }

      /// <summary>
      /// Gets the components of this resource.
      /// </summary>
      [JsonProperty(PropertyName = "components")]
      public IDictionary<string, ComponentInfo> Components
      {
         get;
         private set;
      }

      /// <summary>
      /// Gets component layout.
      /// </summary>
      [JsonProperty(PropertyName = "layout")]
      public IDictionary<string, string> Layout
      {
         get;
         private set;
      }
   }
}
