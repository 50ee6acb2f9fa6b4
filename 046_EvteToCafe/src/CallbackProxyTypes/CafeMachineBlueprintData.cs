namespace EvteTo.Cafe.CallbackProxyTypes
{
   using System;
   using System.Collections.ObjectModel;
   using System.Diagnostics.CodeAnalysis;

   using Newtonsoft.Json;

   /// <summary>
   /// Class that encapsulates data that will be compared with Service Blueprint data.
   /// </summary>
   [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Similar classes in this file")]
   [Serializable]
   public class CafeMachineBlueprintData
   {
      /// <summary>
      /// Gets or sets CPUCount.
      /// </summary>
      [SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "CPU", Justification = "Inherited from VCAC SDK.")]
      [JsonProperty(PropertyName = "CPUCount")]
      public int CPUCount { get; set; }

      /// <summary>
      /// Gets or sets CpuCountMax.
      /// </summary>
      [SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "CPU", Justification = "Inherited from VCAC SDK.")]
      [JsonProperty(PropertyName = "CPUCountMax")]
      public Nullable<int> CPUCountMax { get; set; }

      /// <summary>
      /// Gets or sets MemoryMB.
      /// </summary>
      [JsonProperty(PropertyName = "MemoryMB")]
      public long MemoryMB { get; set; }

      /// <summary>
      /// Gets or sets MemoryMaxMB.
      /// </summary>
      [JsonProperty(PropertyName = "MemoryMaxMB")]
      public Nullable<long> MemoryMaxMB { get; set; }

      /// <summary>
      /// Gets or sets DiskSize0GB.
      /// </summary>
      [JsonProperty(PropertyName = "DiskSize0GB")]
      public long DiskSize0GB { get; set; }

      /// <summary>
      /// Gets or sets DiskSizeMaxGB.
      /// </summary>
      [JsonProperty(PropertyName = "DiskSizeMaxGB")]
      public Nullable<long> DiskSizeMaxGB { get; set; }

      /// <summary>
      /// Gets or sets a value indicating whether IsReconfigureAllowed.
      /// </summary>
      [JsonProperty(PropertyName = "IsReconfigureAllowed")]
      public bool IsReconfigureAllowed { get; set; }

      /// <summary>
      /// Gets or sets a value indicating whether IsSnapshotAllowed.
      /// </summary>
      [JsonProperty(PropertyName = "IsSnapshotAllowed")]
      public bool IsSnapshotAllowed { get; set; }

      /// <summary>
      /// Gets or sets Reconfigure execution behavior. It is taken from 
      /// EvteTo.VCloud.Cafe.Core.Commandline.Entities.Xaas.BootMachineInput.ExecutionCondition enum. Possible values are:
      /// 0 - Asynchronous 
      /// 1 - Synchronous with shutdown 
      /// 2 - Synchronous without shutdown
      /// 3 - Synchronous without power on 
      /// 4 - Synchronous without shutdown and power on.
      /// </summary>
      [JsonProperty(PropertyName = "ReconfigureExecutionSelector")]
      public Nullable<byte> ReconfigureExecutionSelector { get; set; }

      /// <summary>
      /// Gets or sets ReconfigureForceShutdown.
      /// </summary>
      [JsonProperty(PropertyName = "ReconfigureForceShutdown")]
      public Nullable<byte> ReconfigureForceShutdown { get; set; }

      /// <summary>
      /// Gets or sets a value indicating whether EnableStoragePolicy.
      /// </summary>
      [JsonProperty(PropertyName = "EnableStoragePolicy")]
      public bool EnableStoragePolicy { get; set; }

      /// <summary>
      /// Gets or sets VirtualMachineTemplateProperties.
      /// </summary>
      [SuppressMessage("Microsoft.Usage", "CA2227:CollectionPropertiesShouldBeReadOnly", Justification = "Property needs to be Settable for Serialization.")]
      [JsonProperty(PropertyName = "VirtualMachineTemplateProperties")]
      public Collection<VirtualMachineTemplateProperty> VirtualMachineTemplateProperties { get; set; }
   }
}
