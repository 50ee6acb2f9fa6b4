/*
 * Gathers in one static class the string keys under which request, provisioning, disk, network and
 * reconfigure values are stored in a property bag, so callers share one spelling of each key. It
 * also holds a few plain values and a separator character. Keys containing {0} or {1} are
 * composite format templates: the per-disk and per-network ones take an index, and the static
 * helpers at the end fill them using invariant-culture formatting. Every constant whose name
 * starts with Hidden has a value that starts with two underscores, but some keys without that
 * name, such as DailyCost and the proxy keys, also carry the prefix.
 */
using System;
using System.Runtime.Serialization.Json;
using System.Globalization;

namespace WellaNor.ManagementModel.Common.CustomProperties
{
    /// <summary>
    /// Constant values for accessing commonly used PropertyBag values
    /// </summary>
    public static class PropertyBagKeys
    {
        //Hidden Properties
        public const string HiddenPropertyAppServiceNumberOfComponentInstances = "__MultiMachine.Provision.NumberOfInstances";
        /// <summary>
        /// Both this key and the one above it use the __MultiMachine.Provision prefix, so the two
        /// always sit next to each other in a sorted list of keys.
        /// </summary>
        public const string HiddenPropertyAppServiceProvisionTemplate = "__MultiMachine.Provision.AppServiceTemplateId";
        public const string HiddenPropertyAppServiceProvisionMasterMachine = "__MultiMachine.Provision.AppServiceMasterMachineId";
        /// <summary>
        /// Written in lower case with no dotted path, unlike most hidden keys here, so this exact
        /// spelling must be used whenever the entry is read back.
        /// </summary>
        public const string HiddenPropertyCloneFrom = "__clonefrom";
        public const string HiddenPropertyBlueprintType = "__Cafe.Request.BlueprintType";
        public const string HiddenPropertyCafeLeaseDays = "__Cafe.Request.VM.LeaseDays";
        public const string HiddenPropertyCafeExpireDays = "__Cafe.Request.VM.ArchiveDays";
        public const string HiddenPropertyCafeHostNamePrefix = "__Cafe.Request.VM.HostnamePrefix";
        public const string HiddenPropertyBuildProfileOrder = "__buildprofile_order";
        public const string HiddenPropertyLegacyWorkflowImpersonatingUser = "__Legacy.Workflow.ImpersonatingUser";
        public const string HiddenPropertyLegacyWorkflowUser = "__Legacy.Workflow.User";
        public const string HiddenPropertyReason = "__request_reason";
        public const string HiddenPropertyNotes = "__Notes";
        public const string HiddenPropertyRootCafeRequestId = "__Cafe.Root.Request.Id";
        public const string HiddenPropertyRequestedAllocationType = "__requested_allocation_type";
        /// <summary>
        /// The four __api.request keys share one prefix, and the allocation, parent and callback
        /// ones add further dotted segments, so a starts-with match on __api.request finds all
        /// four.
        /// </summary>
        public const string HiddenPropertyProvisioningRequestId = "__api.request.id";
        public const string HiddenPropertyAllocationRequestId = "__api.request.allocation.id";
        public const string HiddenPropertyParentRequestId = "__api.request.parent.id";
        public const string HiddenPropertyRequestCallbackServiceId = "__api.request.callback.service.id";
        public const string HiddenPropertySecurityGroupNames = "__VCNS.SecurityGroup.Names";
        public const string HiddenPropertySecurityPolicyNames = "__VCNS.SecurityPolicy.Names";
        public const string HiddenPropertySecurityTagNames = "__VCNS.SecurityTag.Names";
        public const string HiddenPropertyJoinedToCluster = "__Physical.Hypervisor.JoinedToCluster";
        public const string HiddenPropertyCollectedAddress = "__datacollected_ipaddress";
        public const string HiddenPropertyRootTraceId = "__trace_id";
        public const string HiddenPropertyProvisioningWorkflowName = "__VirtualMachine.ProvisioningWorkflowName";
        public const string HiddenPropertyDeleteVolumes = "__Machine.DeleteVolumes";
        /// <summary>
        /// Differs from ReservationPolicyID below in both the leading underscores and the
        /// lower-case r, so the two name separate entries.
        /// </summary>
        public const string HiddenPropertyReservationPolicyID = "__reservationPolicyID";
        public const string HostNameKey = "hostname";
        /// <summary>
        /// Size, NetworkProfileName and ProfileName each hold only a dot and a last segment, not a
        /// whole key. They equal the endings of FormDiskSizeKey,
        /// FormNetworkInterfaceCardNetworkProfileNameKey and
        /// FormNetworkInterfaceCardProfileNameKey.
        /// </summary>
        public const string Size = ".Size";
        public const string NetworkProfileName = ".NetworkProfileName";
        public const string ProfileName = ".ProfileName";
        /// <summary>
        /// Has no underscores and a capital R, so it is a separate entry from
        /// HiddenPropertyReservationPolicyID.
        /// </summary>
        public const string ReservationPolicyID = "ReservationPolicyID";
        
        //Per Disk Property Bag Keys
        public const string FormDiskNameKey = "VirtualMachine.Disk{0}.Name";
        /// <summary>
        /// Each per-disk template has one {0} slot for the disk index and is filled by
        /// FormatPropertyCount(string, int). For example, FormDiskSizeKey with 2 gives
        /// VirtualMachine.Disk2.Size. Passing one to the three-argument overload also works,
        /// because string.Format ignores the unused extra argument.
        /// </summary>
        public const string FormDiskSizeKey = "VirtualMachine.Disk{0}.Size";
        public const string FormDiskStorageKey = "VirtualMachine.Disk{0}.Storage";
        /// <summary>
        /// FormDiskStorageKey is a prefix of the two cluster keys, so for disk 0 the bag can hold
        /// VirtualMachine.Disk0.Storage, VirtualMachine.Disk0.Storage.Cluster.Name and
        /// VirtualMachine.Disk0.Storage.Cluster.ExternalReferenceId as three separate entries.
        /// </summary>
        public const string FormDiskStorageClusterExternalReferenceIdKey = "VirtualMachine.Disk{0}.Storage.Cluster.ExternalReferenceId";
        public const string FormDiskStorageClusterNameKey = "VirtualMachine.Disk{0}.Storage.Cluster.Name";
        public const string FormDiskStorageReservationPolicyKey = "VirtualMachine.Disk{0}.StorageReservationPolicy";
        public const string FormDiskStorageReservationPolicyModelKey = "VirtualMachine.Disk{0}.StorageReservationPolicyMode";
        public const string FormDiskExternalIDKey = "VirtualMachine.Disk{0}.ExternalID";
        public const string FormDiskIsCloneKey = "VirtualMachine.Disk{0}.IsClone";
        public const string FormDiskLabelKey = "VirtualMachine.Disk{0}.Label";

        //Per Network Property Bag Keys
        public const string FormNetworkInterfaceCardMacAddressKey = "VirtualMachine.Network{0}.MacAddress";
        /// <summary>
        /// The per-network templates take the adapter index in {0}. For example, this one with 0
        /// gives VirtualMachine.Network0.Address.
        /// </summary>
        public const string FormNetworkInterfaceCardAddressKey = "VirtualMachine.Network{0}.Address";
        /// <summary>
        /// The only per-network template with two slots: {0} is the adapter index and {1} the
        /// additional-address index, so it needs FormatPropertyCount(string, int, int). Count 1 and
        /// index 3 give VirtualMachine.Network1.AdditionalAddress3. The two-argument overload
        /// leaves {1} without an argument, and string.Format then throws FormatException.
        /// </summary>
        public const string FormNetworkInterfaceCardAdditionalAddressKey = "VirtualMachine.Network{0}.AdditionalAddress{1}";
        public const string FormNetworkInterfaceCardExternalAddressKey = "VirtualMachine.Network{0}.ExternalAddress";
        public const string FormNetworkInterfaceCardDnsSearchSuffixesKey = "VirtualMachine.Network{0}.DnsSearchSuffixes";
        public const string FormNetworkInterfaceCardDnsSuffixKey = "VirtualMachine.Network{0}.DnsSuffix";
        public const string FormNetworkInterfaceCardGatewayKey = "VirtualMachine.Network{0}.Gateway";
        public const string FormNetworkInterfaceCardNameKey = "VirtualMachine.Network{0}.Name";
        public const string FormNetworkInterfaceCardPrimaryDnsKey = "VirtualMachine.Network{0}.PrimaryDns";
        public const string FormNetworkInterfaceCardPrimaryWinsKey = "VirtualMachine.Network{0}.PrimaryWins";
        public const string FormNetworkInterfaceCardProfileNameKey = "VirtualMachine.Network{0}.ProfileName";
        public const string FormNetworkInterfaceCardNetworkProfileNameKey = "VirtualMachine.Network{0}.NetworkProfileName";
        public const string FormNetworkInterfaceCardAddressTypePropertyKey = "VirtualMachine.Network{0}.AddressType";
        public const string FormNetworkInterfaceCardSecondaryDnsKey = "VirtualMachine.Network{0}.SecondaryDns";
        public const string FormNetworkInterfaceCardSecondaryWinsKey = "VirtualMachine.Network{0}.SecondaryWins";
        public const string FormNetworkInterfaceCardSubnetMaskKey = "VirtualMachine.Network{0}.SubnetMask";
        public const string FormNetworkInterfaceCardEdgeNicTypeKey = "VirtualMachine.Network{0}.EdgeNicType";

        //Blue Region Property Bag Keys
        public const string VDIType = "VirtualMachine.VDI.Type";
        public const string VirtualMachineAcceptEULA = "VirtualMachine.EULA.AcceptAll";
        public const string VirtualMachineAdminOwner = "VirtualMachine.Admin.Owner";
        /// <summary>
        /// The ConnectAddress constant further down holds this same string, so both constants read
        /// and write one entry.
        /// </summary>
        public const string VirtualMachineConnectAddress = "VirtualMachine.Admin.ConnectAddress";
        public const string VirtualMachineConnectAddressRegex = "VirtualMachine.Admin.ConnectAddressRegex";
        public const string VirtualMachineResourceLeaseDurationSec = "VirtualMachine.Admin.Datastore.Cluster.ResourceLeaseDurationSec";
        public const string VirtualMachineCPUCount = "VirtualMachine.CPU.Count";
        /// <summary>
        /// Equals the per-disk templates with the index and trailing segment removed. It is not a
        /// complete per-disk key on its own.
        /// </summary>
        public const string VirtualMachineDisk = "VirtualMachine.Disk";
        public const string VirtualMachineLeaseDays = "VirtualMachine.LeaseDays";
        public const string VirtualMachineMemorySize = "VirtualMachine.Memory.Size";
        public const string VirtualMachineTotalDisk = "VirtualMachine.Admin.TotalDiskUsage";
        /// <summary>
        /// Holds the same string as VirtualMachineCPUCount, so either constant reaches the same
        /// entry.
        /// </summary>
        public const string VirtualMachineNumberOfProcessors = "VirtualMachine.CPU.Count";
        public const string VirtualMachineStorageName = "VirtualMachine.Storage.Name";
        public const string VirtualMachineStorageClusterName = "VirtualMachine.Storage.Cluster.Name";
        public const string VirtualMachineStorageClusterExternalReferenceId = "VirtualMachine.Storage.Cluster.ExternalReferenceId";
        public const string VirtualMachineStorageAllocationType = "VirtualMachine.Storage.AllocationType";
        public const string VirtualMachineStoragePolicy = "VirtualMachine.Storage.Policy";
        public const string VrmDataCenterLocation = "Vrm.DataCenter.Location";
        public const string VrmProxyAgentUri = "Vrm.ProxyAgent.Uri";
        public const string VirtualCenterOperatingSystem = "EvteTo.VirtualCenter.OperatingSystem";
        /// <summary>
        /// Equals the start of every per-network template, with the index and suffix left off.
        /// </summary>
        public const string VirtualMachineNetwork = "VirtualMachine.Network";
        /// <summary>
        /// Holds only a trailing segment. Both FormNetworkInterfaceCardNameKey and FormDiskNameKey
        /// end with this text.
        /// </summary>
        public const string VirtualMachineNetworkName = ".Name";
        public const string VirtualMachineScsiControllerType = "EvteTo.SCSI.Type";
        public const string VirtualMachineNetworkAdapterType = "EvteTo.Network.Type";
        /// <summary>
        /// The Disable keys cover CPU, memory, network and storage, while the Allows keys below
        /// exist only for CPU and memory. Each constant names its own entry.
        /// </summary>
        public const string VirtualMachineDisableHotCpu = "VirtualMachine.Reconfigure.DisableHotCpu";
        public const string VirtualMachineDisableHotMemory = "VirtualMachine.Reconfigure.DisableHotMemory";
        public const string VirtualMachineDisableHotNetwork = "VirtualMachine.Reconfigure.DisableHotNetwork";
        public const string VirtualMachineDisableHotStorage = "VirtualMachine.Reconfigure.DisableHotStorage";
        public const string VirtualMachineAllowsHotCpu = "VirtualMachine.Reconfigure.AllowsHotCpu";
        public const string VirtualMachineAllowsHotMemory = "VirtualMachine.Reconfigure.AllowsHotMemory";
        public const string VirtualMachineInstanceTypeName = "VirtualMachine.InstanceType.Name";
        public const string VirtualMachineInstanceTypeId = "VirtualMachine.InstanceType.Id";
        public const string VirtualMachineImportedComponent = "VirtualMachine.Imported.Component";
        public const string VirtualMachineImportedDeploymentName = "VirtualMachine.Imported.DeploymentName";
        public const string VirtualMachineImportedConvergedBlueprint = "VirtualMachine.Imported.ConvergedBlueprint";
        public const string VirtualMachineImportedExpires = "VirtualMachine.Imported.Expires";
        public const string VirtualMachineImportedExpireDays = "VirtualMachine.Imported.ExpireDays";
        public const string VirtualMachineImportedNotes = "VirtualMachine.Imported.Notes";
        /// <summary>
        /// Unlike its neighbours this is a value, the literal text (null), not a dotted key.
        /// </summary>
        public const string VirtualMachineImportedNullValue = "(null)";
        public const string VirtualMachineNoneNetworkIPAddressingMode = "VirtualMachine.NoneNetwork.IPAddressingMode";
        public const string VirtualMachineRegisteredDeploymentId = "VirtualMachine.Registered.DeploymentId";
        public const string VirtualMachineStorageReserveMemory = "VirtualMachine.Storage.ReserveMemory";
        public const string VirtualMachineCafeBlueprintId = "VirtualMachine.Cafe.Blueprint.Id";
        public const string VirtualMachineCafeBlueprintName = "VirtualMachine.Cafe.Blueprint.Name";
        /// <summary>
        /// Holds the same string as VirtualMachineCafeBlueprintName, so the two names share one
        /// entry.
        /// </summary>
        public const string CompositeBlueprintName = "VirtualMachine.Cafe.Blueprint.Name";
        
        /// <summary>
        /// The component id and type id keys extend the VirtualMachine.Cafe.Blueprint path used by
        /// the blueprint id and name keys above.
        /// </summary>
        public const string CompositeBlueprintComponentId = "VirtualMachine.Cafe.Blueprint.Component.Id";
        public const string CompositeBlueprintComponentTypeId = "VirtualMachine.Cafe.Blueprint.Component.TypeId";
        
        public const string NsxEdgeComponentTypeId = "Infrastructure.Network.Gateway.NSX.Edge";

        public const string GenericEndpointContainerCreate = "GenericEndpoint.Container.Create";

        public const string GenericEndpointExternalContainerId = "GenericEndpoint.External.ContainerId";

        /// <summary>
        /// Ends with a dot, so it becomes a full key only when more text follows it.
        /// </summary>
        public const string GenericEndpointExternalContainerChild = "GenericEndpoint.ExternalContainer.ChildId.";

        /// <summary>
        /// These two keys start with two underscores like the hidden keys, although their names do
        /// not begin with Hidden.
        /// </summary>
        public const string VirtualMachineStopAtWaitingToBuild = "__VirtualMachine.States.StopAtWaitingToBuild";
        public const string VirtualMachinePostAllocationState = "__VirtualMachine.Allocation.InitialMachineState";

        /// <summary>
        /// These three are single plain words with no dots or underscores, unlike the keys around
        /// them.
        /// </summary>
        public const string SubmittingRequestState = "SubmittingRequest";
        public const string InitializingRequestState = "InitializingRequest";
        public const string VirtualMachineDisposingState = "Disposing";

        public const string VirtualMachineAllocationConstraints = "__Cafe.Allocation.AllocationConstraints";

        public const string DailyCost = "__DailyCost";

        /// <summary>
        /// Both format strings below begin with this text, so every name they produce starts with
        /// ASCT-.
        /// </summary>
        public const string AppServiceComponentCustomPropertyNamePrefix = "ASCT-";
        /// <summary>
        /// Has two slots, {0} and {1}, so only FormatPropertyCount(string, int, int) can fill it.
        /// The two-argument overload throws FormatException on the missing second argument.
        /// </summary>
        public const string AppServiceComponentCustomPropertyNameFormatString = "ASCT-{0}.{1}";
        /// <summary>
        /// Has three slots, and only GeneratePropertyNameForComponent supplies three arguments.
        /// Either FormatPropertyCount overload throws FormatException on it.
        /// </summary>
        public const string AppServiceComponentIndexedCustomPropertyNameFormatString = "ASCT-{0}-{1}.{2}";


        public const string AppServiceComponentNumberRequested = "NumberRequested";
        public const string AppServiceComponentWasAddedPropertyName = "MultiMachine.Component.Added";

        public const string SysprepJoinDomainPropertyName = "Sysprep.Identification.JoinDomain";
        public const string SysprepAdminPasswordPropertyName = "Sysprep.Identification.DomainAdminPassword";
        public const string SysprepAdminUserPropertyName = "Sysprep.Identification.DomainAdmin";

        /// <summary>
        /// Property to indicate that no resource should be created, only a catalog item. This is used for importing.
        /// </summary>
        public const string HiddenPropertyCatalogDoNotCreateResource = "__Cafe.ServiceCatalog.DoNotCreateResource";
        public const string HiddenPropertyServiceCatalogRequestId = "__ServiceCatalog.RequestId";

        //Cafe Shim Property Bag Keys
        public const string CafeShimPrefix = "Cafe.Shim.VirtualMachine.";
        /// <summary>
        /// Every key from here to CafeShimRelocateRequestData starts with CafeShimPrefix, except
        /// the five snapshot and change-owner names, which are bare words.
        /// </summary>
        public const string CafeShimDescription = "Cafe.Shim.VirtualMachine.Description";
        public const string CafeShimNumberOfInstances = "Cafe.Shim.VirtualMachine.NumberOfInstances";
        public const string CafeShimReason = "Cafe.Shim.VirtualMachine.Reason";
        public const string CafeShimTotalStorageSize = "Cafe.Shim.VirtualMachine.TotalStorageSize";
        public const string CafeShimProvisionInto = "Cafe.Shim.VirtualMachine.ProvisionInto";
        public const string CafeShimAssignToUser = "Cafe.Shim.VirtualMachine.AssignToUser";
        public const string CafeShimOwner = "Cafe.Shim.VirtualMachine.Owner";

        /// <summary>
        /// From CafeShimRequestor to CafeShimPropertyBag, each key extends CafeShimPrefix with
        /// Reconfigure.
        /// </summary>
        public const string CafeShimRequestor = "Cafe.Shim.VirtualMachine.Reconfigure.Requestor";
        public const string CafeShimEbsVolumes = "Cafe.Shim.VirtualMachine.Reconfigure.EbsVolumes";
        public const string CafeShimEbsVolumeGridData = "Cafe.Shim.VirtualMachine.Reconfigure.EbsVolumeGridData";
        public const string CafeShimStorages = "Cafe.Shim.VirtualMachine.Reconfigure.Storages";
        public const string CafeShimStorageGridData = "Cafe.Shim.VirtualMachine.Reconfigure.StorageGridData";
        public const string CafeShimNetworks = "Cafe.Shim.VirtualMachine.Reconfigure.Networks";
        public const string CafeShimNetworkGridData = "Cafe.Shim.VirtualMachine.Reconfigure.NetworkGridData";
        public const string CafeShimExecutionSelector = "Cafe.Shim.VirtualMachine.Reconfigure.ExecutionSelector";
        public const string CafeShimRequestDate = "Cafe.Shim.VirtualMachine.Reconfigure.RequestDate";
        public const string CafeShimPowerActionSelector = "Cafe.Shim.VirtualMachine.Reconfigure.PowerActionSelector";
        public const string CafeShimReconfigureAllowForceShutdown = "Cafe.Shim.VirtualMachine.Reconfigure.AllowForceShutdown";
        public const string CafeShimCostProfileId = "Cafe.Shim.VirtualMachine.Reconfigure.CostProfileId";
        public const string CafeShimDataCenter = "Cafe.Shim.VirtualMachine.Reconfigure.DataCenter";
        public const string CafeShimRow = "Cafe.Shim.VirtualMachine.Reconfigure.Row";
        public const string CafeShimRack = "Cafe.Shim.VirtualMachine.Reconfigure.Rack";
        public const string CafeShimElasticIpAddress = "Cafe.Shim.VirtualMachine.Reconfigure.ElasticIpAddress";
        public const string CafeShimElasticLoadBalancers = "Cafe.Shim.VirtualMachine.Reconfigure.ElasticLoadBalancers";
        public const string CafeShimCpuCount = "Cafe.Shim.VirtualMachine.Reconfigure.CpuCount";
        public const string CafeShimMemorySize = "Cafe.Shim.VirtualMachine.Reconfigure.MemorySize";
        /// <summary>
        /// The Updated keys are separate entries from CafeShimCpuCount and CafeShimMemorySize, so
        /// both members of each pair can be present in the bag together.
        /// </summary>
        public const string CafeShimUpdatedCpuCount = "Cafe.Shim.VirtualMachine.Reconfigure.UpdatedCpuCount";
        public const string CafeShimUpdatedMemory = "Cafe.Shim.VirtualMachine.Reconfigure.UpdatedMemorySize";
        public const string CafeShimUpdatedStorage = "Cafe.Shim.VirtualMachine.Reconfigure.UpdatedTotalStorageSize";
        public const string CafeShimPropertyBag = "Cafe.Shim.VirtualMachine.Reconfigure.PropertyBag";

        public const string CafeShimMinCost = "Cafe.Shim.VirtualMachine.MinCost";
        public const string CafeShimMaxCost = "Cafe.Shim.VirtualMachine.MaxCost";


        /// <summary>
        /// The two Reprovision keys differ in their last segment, so a runtime bag and the other
        /// bag are stored under different entries.
        /// </summary>
        public const string CafeShimReprovisionRuntimePropertyBag = "Cafe.Shim.VirtualMachine.Reprovision.RuntimePropertyBag";
        public const string CafeShimReprovisionPropertyBag = "Cafe.Shim.VirtualMachine.Reprovision.ProperyBag";
        public const string CafeShimBlueprintId = "Cafe.Shim.VirtualMachine.BlueprintId";
        public const string CafeShimSelectedComponentId = "Cafe.Shim.VirtualMachine.SelectedComponentId";

        /// <summary>
        /// These five have no Cafe.Shim prefix. Note that CafeShimSnapshotInputMemory stores under
        /// SnapshotInputMemoryIncluded, whose text differs from the constant name.
        /// </summary>
        public const string CafeShimSnapshotInputName = "SnapshotInputName";
        public const string CafeShimSnapshotInputDescription = "SnapshotInputDescription";
        public const string CafeShimSnapshotInputMemory = "SnapshotInputMemoryIncluded";
        public const string CafeShimSnapshotReference = "SnapshotReference";
        public const string CafeShimChangeOwnerInputOwner = "NewOwner";
        public const string CafeShimRelocateRequestData = "Cafe.Shim.VirtualMachine.Relocate.RequestData";

        //VMM Certificate thumbprint
        public const char SecurityItemSeparator = ',';

        //VMRC Web Socket
        public const string VmrcWebSocketPort = "Endpoint.VMRC.WebSocketPort";

        //Proxy Properties
        public const string EndpointProxyAddress = "__Proxy.Address";
        /// <summary>
        /// The three proxy keys carry the two-underscore prefix and share the __Proxy path.
        /// </summary>
        public const string EndpointProxyPort = "__Proxy.Port";
        public const string EndpointProxyCredentialId = "__Proxy.CredentialId";

        // ConnectAddress property for native linux
        public const string ConnectAddress = "VirtualMachine.Admin.ConnectAddress";

        //RDP Proxy
        public const string HiddenPreRegistrationPropertyPrefix = "__preregistration.";

        //Admin password for console logon
        public const string HiddenGuestAdminPassword = "__Guest.Admin.Password";

        /// <summary>
        /// Helper method that generates the property name for custom properties that are added to component machines in App Services.
        /// </summary>
        public static string GeneratePropertyNameForComponent(int appServiceComponentTemplateId, string customPropertyName, int index)
        {
            // Fills AppServiceComponentIndexedCustomPropertyNameFormatString with index first,
            // then the template id, then the property name, so the slot order differs from the
            // parameter order. Template id 7, name Disk and index 2 give ASCT-2-7.Disk. Both
            // numbers are converted with the invariant culture, so digits and any minus sign do
            // not depend on the thread culture. A null name becomes an empty segment, giving
            // ASCT-2-7.
            return string.Format(CultureInfo.InvariantCulture,
                                                AppServiceComponentIndexedCustomPropertyNameFormatString,
                                                index.ToString(CultureInfo.InvariantCulture),
                                                appServiceComponentTemplateId.ToString(CultureInfo.InvariantCulture),
                                                customPropertyName);
        }


        /// <summary>
        /// Substitutes count into the single {0} slot of a template; for example, FormDiskNameKey
        /// with 0 gives VirtualMachine.Disk0.Name. A template that also has {1} throws
        /// FormatException, a template with no slot comes back unchanged, and a null template
        /// throws ArgumentNullException.
        /// </summary>
        public static string FormatPropertyCount(string property, int count)
        {
            // Formatting with the invariant culture keeps the number text the same on every
            // thread, so a key built here always matches one built elsewhere with the same count.
            return string.Format(CultureInfo.InvariantCulture, property, count);
        }

        /// <summary>
        /// Fills {0} with count and {1} with index. Of the constants here,
        /// FormNetworkInterfaceCardAdditionalAddressKey and
        /// AppServiceComponentCustomPropertyNameFormatString have exactly these two slots; with the
        /// first, count 0 and index 1 give VirtualMachine.Network0.AdditionalAddress1.
        /// </summary>
        public static string FormatPropertyCount(string property, int count, int index)
        {
            // Single-slot templates also work here because the extra index argument is ignored,
            // while a three-slot template throws FormatException.
            return string.Format(CultureInfo.InvariantCulture, property, count, index);
        }
    }
}
