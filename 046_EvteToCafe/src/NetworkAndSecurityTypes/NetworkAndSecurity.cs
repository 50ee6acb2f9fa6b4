/*
 * Defines JSON data contracts for two kinds of network security object that share one base class.
 * The base holds the identity fields. SecurityGroup and SecurityTag each add a required type id
 * and two string lists. Newtonsoft requires name and extensionData to be present and non-null. It
 * drops the optional strings from output when they are null.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;

namespace EvteTo.Cafe.NetworkAndSecurityTypes
{
   [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass")]
   public class NetworkAndSecurityTypeBase
   {
      /// <summary>
      /// Omitted from serialized output while null, so an object without an id serializes without
      /// the key.
      /// </summary>
      [JsonProperty(PropertyName = "id", NullValueHandling = NullValueHandling.Ignore)]
      public string Id { get; set; }

      [JsonProperty(PropertyName = "name", Required = Required.Always)]
      public string Name { get; set; }

      [JsonProperty(PropertyName = "description", NullValueHandling = NullValueHandling.Ignore)]
      public string Description { get; set; }

      [JsonProperty(PropertyName = "externalId", NullValueHandling = NullValueHandling.Ignore)]
      public string ExternalId { get; set; }

      /// <summary>
      /// Required.Always makes Newtonsoft reject JSON where this key is missing or null.
      /// </summary>
      [JsonProperty(PropertyName = "extensionData", Required = Required.Always)]
      public LiteralMap ExtensionData { get; set; }

   }

   [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass")]
   public class SecurityGroup : NetworkAndSecurityTypeBase
   {
      [JsonProperty(PropertyName = "securityGroupTypeId", Required = Required.Always)]
      public string SecurityGroupTypeId { get; set; }

      /// <summary>
      /// Required.Default lets the key be absent. The bool then keeps its default of false.
      /// </summary>
      [JsonProperty(PropertyName = "internal", Required = Required.Default)]
      public bool Internal { get; set; }

      /// <summary>
      /// The property has no setter, so Newtonsoft adds deserialized items into the existing list
      /// instead of replacing it. The list is never null, so NullValueHandling.Ignore never drops
      /// it, and an empty list is written as [].
      /// </summary>
      [JsonProperty(PropertyName = "machineIdCollection", NullValueHandling = NullValueHandling.Ignore)]
      public IList<string> MachineIdCollection
      {
          get { return this.machineIdCollection; }
      }
      /// <summary>
      /// Created with the object and never reassigned, so callers fill it through the getter.
      /// </summary>
      private readonly List<string> machineIdCollection = new List<string>();

      [JsonProperty(PropertyName = "ipAddressCollection", NullValueHandling = NullValueHandling.Ignore)]
      [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Paddress")]
      public IList<string> IPaddressCollection
      {
          get { return this.ipaddressCollection; }
      }
      private readonly List<string> ipaddressCollection = new List<string>();
   }

   [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass")]
   public class SecurityTag : NetworkAndSecurityTypeBase
   {
      [JsonProperty(PropertyName = "securityTagTypeId", Required = Required.Always)]
      public string SecurityTagTypeId { get; set; }

      [JsonProperty(PropertyName = "machineIdCollection", NullValueHandling = NullValueHandling.Ignore)]
      public IList<string> MachineIdCollection
      {
          get { return this.machineIdCollection; }
      }
      /// <summary>
      /// Same pattern as in SecurityGroup: the list lives as long as the object and is filled in
      /// place.
      /// </summary>
      private readonly List<string> machineIdCollection = new List<string>();

      [JsonProperty(PropertyName = "ipAddressCollection", NullValueHandling = NullValueHandling.Ignore)]
      [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Paddress")]
      public IList<string> IPaddressCollection
      {
          get { return this.ipaddressCollection; }
      }
      private readonly List<string> ipaddressCollection = new List<string>();
   }
}
