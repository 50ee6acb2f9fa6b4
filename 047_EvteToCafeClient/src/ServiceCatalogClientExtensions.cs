namespace EvteTo.Cafe.Client {
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Linq;
    using System.Threading.Tasks;
    using System.Web.Http;
    using WellaNor.ManagementModel;
    using WellaNor.Repository;
    using WellaNor.Repository.Core;
    using WellaNor.Repository.Tracking;
    using EvteTo.Cafe.ServiceCatalogTypes;
    using EvteTo.Cafe.ClientExtensions;

    /// <summary>
    /// Extensions for CatalogClient
    /// </summary>
    public static class ServiceCatalogClientExtensions {
        /// <summary>
        /// Find catalog item type identifier in catalog service based on machine type
        /// </summary>
        /// <param name="catalogClient">Service catalog client</param>
        /// <param name="machineType">Machine type</param>
        /// <param name="resourceTypeId">Resource type id identifier</param>
        /// <returns>Catalog item type id</returns>
        public static string FindCatalogItemTypeId(this ServiceCatalogClient catalogClient, string machineType, string resourceTypeId) {
            // The catalog item type id comes from a fixed format applied to the machine type. A
            // missing type raises ServiceCatalogItemNotFoundException, and its message names the
            // resource type id, not the item type id.
            var catalogItemTypeId = string.Format(CultureInfo.InvariantCulture, CafeClientStrings.ServiceCatalogItemTypeId, machineType);
            // Blocks on the async lookup with .Result, so a transport failure arrives wrapped in
            // an AggregateException.
            var catalogItemType = catalogClient.FindCatalogItemType(catalogItemTypeId).Result;
            if (catalogItemType == null) {
                throw new ServiceCatalogItemNotFoundException(string.Format(CultureInfo.InvariantCulture, CafeClientStrings.ServiceCatalogCatalogItemTypeNotFound, resourceTypeId));
            }

            return catalogItemTypeId;
        }

        /// <summary>
        /// Find resource type identifier in catalog service based on machine type
        /// </summary>
        /// <param name="catalogClient">Service catalog client</param>
        /// <param name="machineType">Machine type</param>
        /// <returns>Resource type id</returns>
        public static string FindResourceTypeId(this ServiceCatalogClient catalogClient, string machineType) {
            // The resource type id is built only from the machine type, so the catalog client is
            // not used for this step.
            var resourceTypeId = GetResourceTypeIdForMachineType(catalogClient, machineType);
            CatalogResourceType catalogResourceType = null;
            catalogResourceType = catalogClient.FindResourceType(resourceTypeId).Result;
            if (catalogResourceType == null) {
                throw new ServiceCatalogItemNotFoundException(string.Format(CultureInfo.InvariantCulture, CafeClientStrings.ServiceCatalogResourceTypeNotFound, resourceTypeId));
            }

            return resourceTypeId;
        }

        /// <summary>
        /// Get resource type identifier in catalog service based on machine type
        /// </summary>
        /// <param name="catalogClient">Service catalog client</param>
        /// <param name="machineType">Machine type</param>
        /// <returns>Resource type id</returns>
        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "catalogClient", Justification = "It's used to make this into an extension method")]
        public static string GetResourceTypeIdForMachineType(this ServiceCatalogClient catalogClient, string machineType) {
            // The format is applied with the invariant culture so the id does not vary with the
            // machine's locale.
            return string.Format(CultureInfo.InvariantCulture, CafeClientStrings.ServiceCatalogResourceType, machineType);
        }

        /// <summary>
        /// Publish the blueprint in catalog
        /// </summary>
        /// <param name="catalogClient">Service catalog client</param>
        /// <param name="blueprint">Blueprint to publish</param>
        /// <param name="tenantId">Tenant identifier</param>
        public static async Task PublishBlueprintAsync(this ServiceCatalogClient catalogClient, VirtualMachineTemplate blueprint, string tenantId)
        {
            // This overload always logs failures to the repository.
            await catalogClient.PublishBlueprintAsync(blueprint, tenantId, true).ConfigureAwait(false);
        }

        /// <summary>
        /// Publish the blueprint in catalog
        /// </summary>
        /// <param name="catalogClient">Service catalog client</param>
        /// <param name="blueprint">Blueprint to publish</param>
        /// <param name="tenantId">Tenant identifier</param>
        /// <param name="logToRepository">Indicate if log to repository</param>
        public static async Task PublishBlueprintAsync(this ServiceCatalogClient catalogClient, VirtualMachineTemplate blueprint, string tenantId, bool logToRepository) {
            var providerId = GetProviderId();
            // Only a blueprint whose InterfaceTypeId is exactly "vCloudComponent" uses the vApp
            // component machine type; a null, blank or any other value falls back to the name of
            // the MachineTypeT enum value.
            string machineType = string.IsNullOrWhiteSpace(blueprint.InterfaceTypeId) || blueprint.InterfaceTypeId != "vCloudComponent" ? ((MachineTypeT)blueprint.MachineType).ToString() : CafeClientStrings.VappComponentMachineType;
            // The resource type is always looked up from the enum name, even for a vCloudComponent
            // blueprint, so the resource type and the catalog item type can come from different
            // machine type strings.
            string resourceTypeId = catalogClient.FindResourceTypeId(((MachineTypeT)blueprint.MachineType).ToString());
            // The resource type is resolved first because its id is only used here to build the
            // "not found" message if the catalog item type is missing.
            string catalogItemTypeId = catalogClient.FindCatalogItemTypeId(machineType, resourceTypeId);
            try {
                await catalogClient.UpdateOrCreateCatalogItem(
                    providerId,
                    tenantId,
                    blueprint.IsGlobal ? null : (Guid?)blueprint.ProvisioningGroup.GroupID,
                    blueprint.VirtualMachineTemplateID.ToString(),
                    blueprint.VirtualMachineTemplateName,
                    blueprint.VirtualMachineTemplateDescription,
                    catalogItemTypeId,
                    resourceTypeId).ConfigureAwait(false);
            } catch (HttpResponseException e) {
                WriteToLogs(CafeClientStrings.CafePublishBlueprintFailed, e, logToRepository);
                // Callers see an InvalidOperationException carrying the HTTP reason phrase, with
                // the HttpResponseException kept as the inner exception.
                throw new InvalidOperationException(e.Response.ReasonPhrase, e);
            }
        }

        /// <summary>
        /// Associate the blueprint to a service
        /// </summary>
        /// <param name="catalogClient">Service catalog client</param>
        /// <param name="bindingId">Blueprint identifier</param>
        /// <param name="serviceId">Service identifier</param>
        public static async Task AssociateBlueprintToServiceAsync(this ServiceCatalogClient catalogClient, string bindingId, Guid? serviceId) {
            try {
                await catalogClient.AssociateCatalogItemToService(bindingId, serviceId).ConfigureAwait(false);
            } catch (HttpResponseException e) {
                // This method always writes to the common tracking log, never to the repository
                // log.
                WriteToLogs(CafeClientStrings.CafeAssociateBlueprintToServiceFailed, e, false);
                throw new InvalidOperationException(e.Response.ReasonPhrase, e);
            }
        }

        /// <summary>
        /// Deletes a catalog item from given blueprint
        /// </summary>
        /// <param name="catalogClient">Service catalog client</param>
        /// <param name="blueprint">Blueprint to delete</param>
        public static async Task DeleteBlueprintAsync(this ServiceCatalogClient catalogClient, VirtualMachineTemplate blueprint) {
            var providerId = GetProviderId();
            try {
                await catalogClient.DeleteCatalogItem(providerId, blueprint.VirtualMachineTemplateID.ToString()).ConfigureAwait(false);
            } catch (HttpResponseException e) {
                // The message format reused here is the blueprint status update failure text, and
                // the error goes to the repository log.
                WriteToLogs(CafeClientStrings.CafeUpdateBlueprintStatusFailed, e, true);
                throw new InvalidOperationException(e.Response.ReasonPhrase, e);
            }
        }

        /// <summary>
        /// Deletes a catalog item with given id
        /// </summary>
        /// <param name="catalogClient">Service catalog client</param>
        /// <param name="catalogItemId">Catalog Item Id to delete</param>
        public static async Task DeleteCatalogItemAsync(this ServiceCatalogClient catalogClient, string catalogItemId) {
            var providerId = GetProviderId();
            try {
                await catalogClient.DeleteCatalogItem(providerId, catalogItemId).ConfigureAwait(false);
            } catch (HttpResponseException e) {
                // Unlike DeleteBlueprintAsync, this formats with the current culture directly and
                // always writes to the repository log.
                Logs.WriteException(string.Format(CultureInfo.CurrentCulture, CafeClientStrings.CafeUpdateBlueprintStatusFailed, e.Response.ReasonPhrase), e);
                throw new InvalidOperationException(e.Response.ReasonPhrase, e);
            }
        }

        /// <summary>
        /// Propagates state of managed VM to catalog
        /// </summary>
        /// <param name="catalogClient">Service catalog client</param>
        /// <param name="machine">VM machine</param>
        public static async Task UpdateOrCreateCatalogResourceForMachine(this ServiceCatalogClient catalogClient, VirtualMachine machine) {
            var providerId = GetProviderId();
            // Blocks on .Result, so a failed lookup surfaces as an AggregateException, not an
            // HttpResponseException. A machine with no catalog resource passes a null request id,
            // so the resource is created.
            var catalogResource = catalogClient.FindCatalogResource(providerId, machine.VirtualMachineID.ToString()).Result;
            await catalogClient.UpdateOrCreateCatalogResourceForMachine(machine, providerId, catalogResource == null ? null : catalogResource.CatalogItemRequestId);
        }

        /// <summary>
        /// Propagates state of managed VM to catalog
        /// </summary>
        /// <param name="catalogClient">Catalog client</param>
        /// <param name="machine">VM machine</param>
        /// <param name="providerId">Provider id</param>
        /// <param name="requestId">Request Id</param>
        public static async Task UpdateOrCreateCatalogResourceForMachine(this ServiceCatalogClient catalogClient, VirtualMachine machine, Guid providerId, string requestId) {
            // A null final argument is passed to the shared implementation, which decides how that
            // value is treated.
            await CafeClientExtension.UpdateOrCreateCatalogResourceForMachine(catalogClient, machine, providerId, requestId, null);
        }

        /// <summary>
        /// Propagates state of managed VM to catalog
        /// </summary>
        /// <param name="catalogClient">Catalog client</param>
        /// <param name="machine">VM machine</param>
        /// <param name="blueprintId">Blueprint id</param>
        /// <param name="tenantId">Tenant Id</param>
        /// <param name="groupId">Group Id</param>
        /// <param name="owner">Owner for the request</param>
        public static async Task UpdateOrCreateCatalogResourceForMachine(this ServiceCatalogClient catalogClient, VirtualMachine machine, string blueprintId, string tenantId, Guid groupId, string owner) {
            await CafeClientExtension.UpdateOrCreateCatalogResourceForMachine(catalogClient, machine, blueprintId, tenantId, groupId, owner);
        }

        /// <summary>
        /// Sets the archive days of the catalog resources of managed machines to the machines' expire days
        /// </summary>
        /// <param name="catalogClient">Catalog client</param>
        public static async Task UpgradeCatalogResourceArchiveDaysTo62(this ServiceCatalogClient catalogClient) {
            // Every managed machine in the model is visited in one pass over this context.
            var modelClient = ModelContextFactory.CreateModelContext<ManagementModelEntities>();
            var providerId = GetProviderId();

            foreach (var machine in modelClient.VirtualMachines.Where(m => m.IsManaged)) {
                try {
                    // This awaits the lookup inside the loop. A failed lookup arrives as an
                    // HttpResponseException, which the catch below logs before the loop moves on
                    // to the next machine.
                    var catalogResource = await catalogClient.FindCatalogResource(providerId, machine.VirtualMachineID.ToString());
                    // A machine with no catalog resource, or whose archive days already equal its
                    // expire days, is skipped, so running this again only updates resources that
                    // still differ.
                    if (catalogResource == null || catalogResource.ArchiveDays == machine.ExpireDays) {
                        continue;
                    }

                    // Example: a machine with ExpireDays 30 whose resource has ArchiveDays 7 gets
                    // ArchiveDays 30 and is written back. A machine already at 30 is left alone.
                    catalogResource.ArchiveDays = machine.ExpireDays;
                    await catalogClient.UpdateOrCreateCatalogResource(providerId, catalogResource);
                } catch (HttpResponseException e) {
                    WriteToLogs(string.Format(CultureInfo.InvariantCulture, CafeClientStrings.ArchiveDayIsNotUpdated, machine.VirtualMachineName), e, false);
                }
            }
        }

        /// <summary>
        /// Writes error message to log
        /// </summary>
        /// <param name="format">Format of error message</param>
        /// <param name="ex">Http Response Exception</param>
        /// <param name="logToRepository">Indicate whether to log to repository</param>
        private static void WriteToLogs(string format, HttpResponseException ex, bool logToRepository) {
            // The format string must take the reason phrase as its {0} argument, and callers may
            // pre-format other arguments first, as the archive-days upgrade does with the machine
            // name.
            string error = string.Format(CultureInfo.CurrentCulture, format, ex.Response.ReasonPhrase);
            // When true, the log goes to the repository tracking Logs; when false, it goes to the
            // common tracking Logs.
            if (logToRepository) {
                Logs.WriteException(error, ex);
            } else {
                WellaNor.Common.Tracking.Logs.WriteException(error, ex);
            }
        }

        /// <summary>
        /// Retrieves Id of CAFE client from the registry.
        /// </summary>
        /// <returns>Id of CAFE client</returns>
        private static Guid GetProviderId() {
            // The provider id is read from a global property on every call and is not cached.
            var providerIdString = GlobalPropertyHelper.GetValue("Installation.Cafe.ComponentRegistryId", CafeClientAbstractFactory.RepositoryUri);
            // Guid.Parse throws if the property is missing or is not a GUID, so every catalog
            // operation here fails before it contacts the catalog.
            return Guid.Parse(providerIdString);
        }
    }
}
