namespace EvteTo.Cafe.BlueprintDocumentTypes
{
   using System.Collections.Generic;
   using System.Diagnostics.CodeAnalysis;
   using Newtonsoft.Json;

   /// <summary>
   /// Represents component details of a blueprint document.
   /// </summary>
   [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Smaller classes.")]
   public class ComponentInfo
   {
      /// <summary>
      /// Initializes a new instance of the <see cref="ComponentInfo"/> class.
      /// </summary>
      public ComponentInfo()
      {
         // The empty defaults mean that a component with no dependsOn, data or propertyGroups in
         // its JSON still gives empty collections rather than null.
         this.PropertyGroups = new List<string>();
         this.DependsOn = new List<string>();
         this.Data = new Dictionary<string, object>();
      }

      /// <summary>
      /// Gets or sets the component type.
      /// </summary>
      [JsonProperty(PropertyName = "type")]
      public string ComponentType
      {
         get;
         set;
      }

      /// <summary>
      /// Gets the component property groups.
      /// </summary>
      [JsonProperty(PropertyName = "propertyGroups")]
      public IList<string> PropertyGroups
      {
         get;
         private set;
      }

      /// <summary>
      /// Gets the components on which this depends on.
      /// </summary>
      [JsonProperty(PropertyName = "dependsOn")]
      public IList<string> DependsOn
      {
         // Each entry names another component, matching the keys of BlueprintDocument.Components.
         get;
         private set;
      }

      /// <summary>
      /// Gets the component data.
      /// </summary>
      [JsonProperty(PropertyName = "data")]
      public IDictionary<string, object> Data
      {
         get;
         private set;
      }
   }
}
