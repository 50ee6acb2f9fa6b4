namespace EvteTo.Cafe.CallbackProxyTypes
{
   using System;
   using System.Diagnostics.CodeAnalysis;

   using Newtonsoft.Json;

   /// <summary>
   /// Class that encapsulates virtual machine template property.
   /// </summary>
   [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Similar classes")]
   [Serializable]
   public class VirtualMachineTemplateProperty
   {
      /// <summary>
      /// Gets or sets Id.
      /// </summary>
      [JsonProperty(PropertyName = "Id")]
      public int Id { get; set; }

      /// <summary>
      /// Gets or sets a value indicating whether IsEncrypted.
      /// </summary>
      [JsonProperty(PropertyName = "IsEncrypted")]
      public bool IsEncrypted { get; set; }

      /// <summary>
      /// Gets or sets a value indicating whether IsHidden.
      /// </summary>
      [JsonProperty(PropertyName = "IsHidden")]
      public bool IsHidden { get; set; }

      /// <summary>
      /// Gets or sets a value indicating whether IsRuntime.
      /// </summary>
      [JsonProperty(PropertyName = "IsRuntime")]
      public bool IsRuntime { get; set; }

      /// <summary>
      /// Gets or sets PropertyName.
      /// </summary>
      [JsonProperty(PropertyName = "PropertyName")]
      public string PropertyName { get; set; }

      /// <summary>
      /// Gets or sets PropertyValue.
      /// </summary>
      [JsonProperty(PropertyName = "PropertyValue")]
      public object PropertyValue { get; set; }
   }
}
