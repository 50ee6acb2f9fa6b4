/*
 * Drives a one-way move of management-model records to their V2 form. It pairs remote upgrade
 * calls on service clients from CafeClientAbstractFactory with local bookkeeping through the
 * management data-service context. Progress is tracked by one shared marker,
 * isMigratedPropertyName: it is written as a property on templates, global profiles and machines,
 * and as the FullDescription of property definitions. The Find…ToUpgrade queries skip records that
 * carry it, while FindPropertyDefinitionsToDelete and the DeleteMigrated… methods pick only
 * records that carry it, so upgrades have to run before the deletions. Machine upgrades for a
 * blueprint run in offset-based batches, and each batch's results are written back per machine
 * before the template itself is marked.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Data.Services.Client;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using EvteTo.Cafe.BlueprintDocumentTypes;
using EvteTo.Cafe.Client.Util;
using WellaNor.Common.Entity;
using WellaNor.Common.Tracking;
using WellaNor.ManagementModel;
using WellaNor.Repository;
using WellaNor.Repository.Runtime.CoreModel;
using EvteTo.Cafe.Authorization;
using EvteTo.Cafe.DeploymentResourceTypes;

namespace EvteTo.Cafe.Client.Setup
{
    /// <summary>
    /// Contains all of the logic for upgrading V1 entities to V2 entities.
    /// Entities that can be either upgraded or migrated to V2 are:
    /// * Blueprints
    /// * RaldaVik and Delegated Administrator Identities
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    public static class Upgrade
    {
        /// <summary>
        /// Marker name shared by every upgrade and lookup here. Its presence as a property name, or
        /// as a property definition's FullDescription, means the record is already migrated.
        /// Changing it makes every earlier migrated record look unmigrated again.
        /// </summary>
        private static String isMigratedPropertyName = "Evteto.Blueprint.Migrated";

        /// <summary>
        /// Name of the machine property that FixVMsWithNullBlueprint reads to get the blueprint id
        /// to match against the supplied blueprint documents.
        /// </summary>
        private static string virtualMachineBlueprintComponentId = "VirtualMachine.Cafe.Blueprint.Component.Id";

        /// <summary>
        /// Name of the machine property whose value FixVMsWithNullBlueprint copies into
        /// ComponentName once the blueprint matches.
        /// </summary>
        private static string virtualMachineBlueprintId = "VirtualMachine.Cafe.Blueprint.Id";

        /// <summary>
        /// Role id passed to DeleteRoleExtensionPermission by
        /// DeleteManageAnyGroupPermissionOnSupportRole.
        /// </summary>
        private static string supportUserRoleId = "VRM_SUPPORT";

        /// <summary>
        /// Role id passed to DeleteRoleExtensionPermission by
        /// DeleteEditStorageReservationPoliciesAtRequestTimePermissionOnSharedAccessRole.
        /// </summary>
        private static string consumerWithSharedAccessRoleId = "VRM_CONSUMER_WITH_SHARED_ACCESS";

        private static string manageAnyGroupVMPermissionId = "MANAGE_ANY_GROUP_VIRTUAL_MACHINE";

        private static string editStorageReservationPoliciesAtRequestTimePermissionId = "EDIT_STORAGE_RESERVATION_POLICIES_AT_REQUEST_TIME";

        /// <summary>
        /// This upgrades all of the catalog resource's archive days to 62 since we
        /// want to keep the archive days the same for upgraded deleted blueprints. (We don't
        /// want to change the value if not one of the old or new defaults)
        /// </summary>
        public static void SetArchiveDaysTo62()
        {
            // The client is obtained by blocking on .Result, and the call is waited on inside the
            // using, so the client is disposed only after the service finishes. Nothing is caught
            // here: a failure or cancellation surfaces as an AggregateException from Wait or
            // Result.
            using (var client = CafeClientAbstractFactory.ClientFactory.CreateAsync<ServiceCatalogClient>().Result)
            {
                client.UpgradeCatalogResourceArchiveDaysTo62().Wait();
            }
        }

        /// <summary>
        /// This method upgrades the specified blueprint to V2
        /// </summary>
        /// <param name="blueprintId"></param>
        /// <param name="batchSize"></param>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public async static Task<bool> UpgradeBlueprintAsync(Guid blueprintId, int batchSize)
        {
            using (var client = CafeClientAbstractFactory.ClientFactory.CreateAsync<CallbackProxyClient>().Result)
            {
                try
                {
                    // Validation runs only when batching reported success, so a false from
                    // batching is returned as is. A blueprint whose machines upgraded but which
                    // fails ValidateUpgradedBlueprint returns false, even though its migrated
                    // marker may already be saved.
                    var upgradeSuccess = await Upgrade.UpgradeBlueprintMachinesInBatch(blueprintId, batchSize);
                    if (upgradeSuccess
                        && !Validate.ValidateUpgradedBlueprint(blueprintId))
                    {
                        Logs.WriteErrorFormatted(CafeClientStrings.UpgradeBlueprintValidationFailed, blueprintId);
                        return false;
                    }
                    return upgradeSuccess;
                }
                catch (TaskCanceledException e)
                {
                    // Cancellation is logged with the exception alone, not with the
                    // blueprint-specific failure message used below.
                    Logs.WriteException(e);
                    return false;
                }
                catch (Exception e)
                {
                    // Any other exception raised inside the try is logged with the blueprint id
                    // and turned into false. Creating the client happens outside the try, so
                    // failures there still propagate.
                    Logs.WriteException(
                        string.Format(
                            CultureInfo.InvariantCulture,
                            CafeClientStrings.UpgradeBlueprintMachinesInBatch_Failed,
                            blueprintId,
                            e));
                    return false;
                }
            }
        }

        /// <summary>
        /// Upgrades the given buildprofile
        /// </summary>
        /// <param name="buildProfileId"></param>
        /// <returns></returns>
        public static bool UpgradeBuildProfile(Guid buildProfileId)
        {
            using (var client = CafeClientAbstractFactory.ClientFactory.CreateAsync<CallbackProxyClient>().Result)
            {
                try
                {
                    // GetAwaiter().GetResult() blocks and rethrows the original exception instead
                    // of an AggregateException. Only TaskCanceledException is caught; anything
                    // else propagates to the caller.
                    var result = client.UpgradeBuildProfileAsync(buildProfileId).GetAwaiter().GetResult();
                    if (result)
                    {
                        // The marker is written only after the service reports success, so a
                        // failed profile stays in FindBuildProfileToUpgrade's results and is
                        // retried on the next run.
                        var managementContext = ModelContextFactory.CreateModelContext<ManagementModelEntities>();

                        // ToList runs the filtered query on the service, and FirstOrDefault then
                        // picks in memory from at most the matching profiles.
                        var globalProfile = managementContext.GlobalProfiles.Where(gp => gp.GlobalProfileID == buildProfileId).ToList().FirstOrDefault();
                        // An empty, visible, non-runtime property whose only meaning is its name.
                        // Lookups test PropertyName only.
                        var property = new GlobalProfileProperty
                        {
                            PropertyName = isMigratedPropertyName,
                            IsEncrypted = false,
                            IsHidden = false,
                            IsRuntime = false,
                            PropertyValue = String.Empty,

                        };

                        // The add and the link are both tracked by the context and sent together
                        // by SaveChanges. The link is what attaches the marker to this profile, so
                        // FindBuildProfileToUpgrade sees it on the profile's expanded properties.
                        managementContext.AddToGlobalProfileProperties(property);
                        managementContext.SetLink(property, p => p.GlobalProfile, globalProfile);
                        managementContext.SaveChanges();
                    }
                    return result;
                }
                catch (TaskCanceledException)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// This API updates all of the V1 administrators to have their V2 properties.  It does not
        /// have to check on the state of the upgrade.  It is idempotent.  If rerun after running 
        /// once, the V1 properties will just be re-created.
        /// </summary>
        /// <returns>If the upgrade succeeds</returns>
        public static bool UpgradeAdministrators()
        {
            using (var client = CafeClientAbstractFactory.ClientFactory.CreateAsync<CallbackProxyClient>().Result)
            {
                try
                {
                    // Idempotent on the service side per the summary. Only a cancelled request
                    // becomes false; other exceptions propagate.
                    var result = client.UpgradeAdministratorsAsync().GetAwaiter().GetResult();

                    return result;
                }
                catch (TaskCanceledException)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// This API updates all virtual machines to have a security association to their virtual machine template's vpn.
        /// </summary>
        /// <returns>If the upgrade succeeds</returns>
        public static bool UpgradeVirtualMachineToSecurityAssociations()
        {

            using (var client = CafeClientAbstractFactory.ClientFactory.CreateAsync<CallbackProxyClient>().Result)
            {
                try
                {
                    // Blocks on the service call and returns its boolean. Cancellation becomes
                    // false and other exceptions propagate.
                    var result = client.UpgradeVirtualMachineSecurityAsync().GetAwaiter().GetResult();

                    return result;
                }
                catch (TaskCanceledException)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Removes the MANAGE_ANY_GROUP_VIRTUAL_MACHINE permission from the VRM_SUPPORT role
        /// through the authorization client and returns the client's result. A cancelled request
        /// yields false.
        /// </summary>
        public static bool DeleteManageAnyGroupPermissionOnSupportRole()
        {
            using (var client = CafeClientAbstractFactory.ClientFactory.CreateAsync<AuthorizationClient>().Result)
            {
                try
                {
                    var result = client.DeleteRoleExtensionPermission(supportUserRoleId, manageAnyGroupVMPermissionId);

                    return result;
                }
                catch (TaskCanceledException)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Removes the EDIT_STORAGE_RESERVATION_POLICIES_AT_REQUEST_TIME permission from the
        /// VRM_CONSUMER_WITH_SHARED_ACCESS role and returns the client's result. A cancelled
        /// request yields false.
        /// </summary>
        public static bool DeleteEditStorageReservationPoliciesAtRequestTimePermissionOnSharedAccessRole()
        {
            using (var client = CafeClientAbstractFactory.ClientFactory.CreateAsync<AuthorizationClient>().Result)
            {
                try
                {
                    var result = client.DeleteRoleExtensionPermission(consumerWithSharedAccessRoleId, editStorageReservationPoliciesAtRequestTimePermissionId);

                    return result;
                }
                catch (TaskCanceledException)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Upgrades one endpoint described by an EndpointObject built by
        /// FindRaldavikEndpointsToUpgrade. Cancellation returns false. Any other exception is
        /// logged with the endpoint's details and rethrown, so a caller looping over endpoints has
        /// to handle it itself.
        /// </summary>
        public static bool UpgradeRaldavikEndpoint(EndpointObject endpointObject)
        {
            using (var client = CafeClientAbstractFactory.ClientFactory.CreateAsync<CallbackProxyClient>().Result)
            {
                // Set just before the typed call starts, so the catch block can tell which call
                // failed. A failure in the untyped call is logged with the interface type; a
                // failure in the typed call is logged with the endpoint type.
                var specifyEndpointType = false;
                var endpointId = endpointObject.Id;
                var endpointType = endpointObject.EndpointType;
                try
                {
                    // The endpoint is always upgraded once without a type. When
                    // FindRaldavikEndpointsToUpgrade set a type ("Proxy" or "NSX"), a second, typed
                    // call follows and its result replaces the first.
                    var result = client.UpgradeRaldavikEndpointsAsync(endpointObject.Id).GetAwaiter().GetResult();
                    if (!string.IsNullOrWhiteSpace(endpointType))
                    {
                        specifyEndpointType = true;
                        result = client.UpgradeRaldavikEndpointsAsync(endpointId, endpointType).GetAwaiter().GetResult();
                    }

                    return result;
                }
                catch (TaskCanceledException)
                {
                    return false;
                }
                catch (Exception)
                {
                    // A null or blank address or interface type is logged as an empty string, so
                    // the formatted message never shows null or stray whitespace.
                    var address = string.IsNullOrWhiteSpace(endpointObject.Address) ? string.Empty : endpointObject.Address;
                    var managementEndpointType = string.IsNullOrWhiteSpace(endpointObject.ManagementEndpointType) ? string.Empty : endpointObject.ManagementEndpointType;
                    if (specifyEndpointType)
                    {
                        Logs.WriteException(string.Format(CultureInfo.InvariantCulture, CafeClientStrings.UpgradeEndpointsCommand_Log_TypeError, endpointType, endpointId, endpointObject.Name, address));
                    }
                    else
                    {
                        Logs.WriteException(string.Format(CultureInfo.InvariantCulture, CafeClientStrings.UpgradeEndpointsCommand_Log_Error, endpointId, endpointObject.Name, managementEndpointType, address));
                    }

                    // A bare throw rethrows the same exception with its stack trace intact after
                    // logging.
                    throw;
                }
            }
        }

        /// <summary>
        /// Deletes each migrated property definition that no control instance references, after
        /// first deleting its attributes. Definitions still used by any control instance are kept.
        /// All deletions are queued on one context and sent by the single SaveChanges at the end.
        /// </summary>
        public static void DeleteMigratedPropertyDefinitions()
        {
            // The list comes from a separate context, so each definition is reloaded here into the
            // context that will delete it.
            var propertyDefinitionIdNames = FindPropertyDefinitionsToDelete();
            var managementContext = ModelContextFactory.CreateModelContext<ManagementModelEntities>();
            foreach (var propertyDef in propertyDefinitionIdNames)
            {
                // Expand loads the attributes in the same request, so they can be queued for
                // deletion ahead of their definition.
                var propertyDefinition = managementContext.PropertyDefinitions.Expand(pd => pd.PropertyAttributes)
                    .Where(pd => pd.Id == propertyDef.Item1).FirstOrDefault();

                // Count() is evaluated on the service. For example, a definition used by two
                // control instances gives 2 and is skipped.
                var count = managementContext.ControlInstances
                    .Where(ci => ci.PropertyDefinitionId == propertyDefinition.Id).Count();

                if (count == 0)
                {
                    foreach (var propertyAttribute in propertyDefinition.PropertyAttributes)
                    {
                        managementContext.DeleteObject(propertyAttribute);
                    }

                    managementContext.DeleteObject(propertyDefinition);
                }

            }

            // Nothing reaches the service before this call. With no definitions to delete, it is
            // called with no pending changes.
            managementContext.SaveChanges();
        }

        /// <summary>
        /// This method upgrades the specified property definition to V2
        /// </summary>
        /// <param name="propertyDefinitionId"></param>
        /// <returns></returns>
        public static bool UpgradePropertyDefinition(Int32 propertyDefinitionId)
        {
            using (var client = CafeClientAbstractFactory.ClientFactory.CreateAsync<CallbackProxyClient>().Result)
            {
                try
                {
                    // On success, the definition is reloaded and checked by name with
                    // ValidateUpgradedPropertyDefinition, and only then marked. A validation
                    // failure is logged and returns false, leaving the definition unmarked so
                    // FindPropertyDefinitionsToUpgrade offers it again.
                    var result = client.UpgradePropertyDefinitionAsync(propertyDefinitionId).GetAwaiter().GetResult();
                    if (result)
                    {
                        var managementContext = ModelContextFactory.CreateModelContext<ManagementModelEntities>();

                        var propertyDefinition =
                       managementContext.PropertyDefinitions.Where(pd => pd.Id == propertyDefinitionId).ToList().
                           FirstOrDefault();
                        if (!Validate.ValidateUpgradedPropertyDefinition(propertyDefinition.PropertyName))
                        {
                            Logs.WriteErrorFormatted(CafeClientStrings.UpgradePropertyDefinitionFailed,
                                            propertyDefinition.PropertyName);
                            return false;
                        }
                        // Property definitions carry the marker in FullDescription rather than as
                        // a property, and any previous description text is replaced. Both
                        // FindPropertyDefinitionsToUpgrade and FindPropertyDefinitionsToDelete
                        // filter on this value.
                        propertyDefinition.FullDescription = isMigratedPropertyName;
                        managementContext.UpdateObject(propertyDefinition);
                        managementContext.SaveChanges();
                        return true;
                    }
                }
                catch (TaskCanceledException)
                {
                }

                // Reached when the service reports failure or the call is cancelled. Other
                // exceptions propagate.
                return false;

            }
        }

        /// <summary>
        /// Runs the governance upgrade call synchronously and returns its result. Cancellation
        /// yields false and other exceptions propagate.
        /// </summary>
        public static bool UpgradeGovernance()
        {
            using (var client = CafeClientAbstractFactory.ClientFactory.CreateAsync<CallbackProxyClient>().Result)
            {
                try
                {
                    var result = client.UpgradeGovernance().GetAwaiter().GetResult();

                    return result;
                }
                catch (TaskCanceledException)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Calls FinishUpgradeAndMigration on the callback proxy and returns its result, with
        /// cancellation mapped to false. Nothing is changed locally; the effect is decided by that
        /// service call.
        /// </summary>
        public static bool TurnUpgradePropertyOff()
        {
            using (var client = CafeClientAbstractFactory.ClientFactory.CreateAsync<CallbackProxyClient>().Result)
            {
                try
                {
                    var result = client.FinishUpgradeAndMigration().GetAwaiter().GetResult();

                    return result;
                }
                catch (TaskCanceledException)
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// This method finds the Blueprints that are single machine and have not
        /// been upgraded yet (have not been migrated).
        /// </summary>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        public static IEnumerable<Tuple<Guid, String>> FindSingleMachineBlueprintsToUpgrade()
        {
            // Single-machine here means no AppServiceTemplate, and hidden templates are excluded.
            // This filter runs on the service, while the marker test runs in memory inside
            // FindBlueprintsToMigrate.
            return FindBlueprintsToMigrate(vmt => (vmt.AppServiceTemplate == null && vmt.IsHidden == false));
        }

        /// <summary>
        /// This method finds the build profiles that have not
        /// been upgraded yet (have not been migrated).
        /// </summary>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        public static IEnumerable<Tuple<Guid, String>> FindBuildProfileToUpgrade()
        {
            var managementContext = ModelContextFactory.CreateModelContext<ManagementModelEntities>();
            // The data-service client has no any() in a filter: the properties come expanded and the
            // marker is looked for in memory.
            var result = managementContext.GlobalProfiles.Expand(gp => gp.GlobalProfileProperties)
                                    .ToList()
                                    .Where(gp => !gp.GlobalProfileProperties.Any(p => p.PropertyName == isMigratedPropertyName))
                                    .Select(gp => new Tuple<Guid, String>(gp.GlobalProfileID, gp.ProfileName));

            // The query has already run, but Where and Select are deferred over the downloaded
            // list, so the marker test is repeated each time the result is enumerated.
            return result;
        }

        /// <summary>
        /// This method finds the global property definitions that are not upgraded yet (have not been migrated).
        /// </summary>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        public static IEnumerable<Tuple<Int32, String>> FindPropertyDefinitionsToUpgrade()
        {
            var managementContext = ModelContextFactory.CreateModelContext<ManagementModelEntities>();
            // Because this marker is a plain column value, the filter runs on the service. Only Id
            // and PropertyName are projected before ToList, so just those two fields are
            // downloaded.
            var result = managementContext.PropertyDefinitions.Where(pd => pd.FullDescription != isMigratedPropertyName)
                                   .Select(pd => new { pd.Id, pd.PropertyName })
                                   .ToList()
                                   .Select(pd => new Tuple<Int32, String>(pd.Id, pd.PropertyName));

            return result;
        }

        /// <summary>
        /// This method finds the global property definitions that have already been migrated.
        /// </summary>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        public static IEnumerable<Tuple<Int32, String>> FindPropertyDefinitionsToDelete()
        {
            var managementContext = ModelContextFactory.CreateModelContext<ManagementModelEntities>();
            // The exact complement of FindPropertyDefinitionsToUpgrade's filter.
            // DeleteMigratedPropertyDefinitions uses these ids.
            return managementContext.PropertyDefinitions.Where(pd => pd.FullDescription == isMigratedPropertyName)
                                   .Select(pd => new { pd.Id, pd.PropertyName })
                                   .ToList()
                                   .Select(pd => new Tuple<Int32, String>(pd.Id, pd.PropertyName));
        }


        /// <summary>
        /// This method finds the Blueprints that are multi machine and have not
        /// been upgraded yet (have not been migrated).
        /// </summary>
        /// <returns></returns>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Multi")]

        public static IEnumerable<Tuple<Guid, String>> FindMultiMachineBlueprintsToUpgrade()
        {
            // Multi-machine means AppServiceTemplate is set. Unlike the single-machine query,
            // hidden templates are included.
            var multiMachineBlueprints = FindBlueprintsToMigrate(vmt => (vmt.AppServiceTemplate != null));
            // The check only prints console warnings and removes nothing. It enumerates the
            // deferred result once, and the caller's enumeration re-runs the in-memory marker
            // filter.
            CheckMultiMachineBlueprintsForPrivateNetworks(multiMachineBlueprints);
            return multiMachineBlueprints;
        }

        /// <summary>
        /// This method finds the Raldavik Endpoints that are not upgraded yet
        /// </summary>
        /// <returns></returns>        
        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists")]
        public static List<EndpointObject> FindRaldavikEndpointsToUpgrade()
        {
            // Returns every management endpoint, not only unupgraded ones. The loop only attaches
            // an EndpointType hint, and a proxy property takes precedence over an NSX match.
            var managementContext = ModelContextFactory.CreateModelContext<ManagementModelEntities>();
            var endpoints = managementContext.ManagementEndpoints.Expand(e => e.ManagementEndpointProperties)
                                                                .ToList();
            var EndpointList = new List<EndpointObject>();

            foreach (var endpoint in endpoints)
            {
                var newEndpoint = new EndpointObject
                {
                    Id = endpoint.ManagementEndpointID,
                    Name = endpoint.ManagementEndpointName,
                    ManagementEndpointType = endpoint.InterfaceType,
                    EndpointType = null,
                    Address = endpoint.ManagementUri,
                };

                if (endpoint.ManagementEndpointProperties != null)
                {
                    // Case-insensitive match on the property names expanded above. Any property
                    // with this name marks the endpoint as a proxy.
                    var proxyEndpointProperty = endpoint.ManagementEndpointProperties.Any(
                       p =>
                       String.Equals(p.Name, "__Proxy.Address", StringComparison.OrdinalIgnoreCase));
                    if (proxyEndpointProperty)
                    {
                        newEndpoint.EndpointType = "Proxy";
                    }
                }

                if (string.IsNullOrWhiteSpace(newEndpoint.EndpointType))
                {
                    // A VCNS context is created and queried once for each endpoint still without a
                    // type. The trailing "&& true" leaves the predicate unchanged.
                    var vcnsEntities = ModelContextFactory.CreateModelContext<WellaNor.VCNSModel.VCNSModelEntities>();
                    var vcnsEndpoint =
                            vcnsEntities.VCNSEndpoints.Where(
                                ve => ve.ManagementEndpointId == endpoint.ManagementEndpointID && true).FirstOrDefault();
                    var isVCNSEndpoint = vcnsEndpoint != null;
                    if (isVCNSEndpoint)
                    {
                        newEndpoint.EndpointType = "NSX";
                    }
                }

                // Endpoints matching neither check keep a null type, and UpgradeRaldavikEndpoint then
                // makes only the untyped call.
                EndpointList.Add(newEndpoint);
            }

            // Endpoints are returned in the order the service listed them, one entry per
            // management endpoint.
            return EndpointList;
        }

        /// <summary>
        /// This method deletes the migrated V1 blueprints.
        /// </summary>
        public static void DeleteMigratedBlueprints()
        {
            // Both passes share one context, so FindMigratedBlueprints loads into the same context
            // that DeleteBlueprint deletes through and saves. Multi-machine templates are deleted
            // before single-machine ones.
            var managementContext = ModelContextFactory.CreateModelContext<ManagementModelEntities>();
            // Only templates carrying the migrated marker are returned, with the navigations
            // DeleteBlueprint reads already expanded.
            var list = FindMigratedBlueprints(managementContext, vmt => vmt.AppServiceTemplate != null);
            foreach (var blueprint in list)
            {
                DeleteBlueprint(managementContext, blueprint);
            }

            // The same single-machine filter as FindSingleMachineBlueprintsToUpgrade, so hidden
            // templates are never deleted here.
            var list2 = FindMigratedBlueprints(managementContext, vmt => vmt.AppServiceTemplate == null && vmt.IsHidden == false);
            foreach (var blueprint in list2)
            {
                //Cannot delete single machine blueprints with components.
                if (blueprint.AppServiceComponentTemplates != null
                    && blueprint.AppServiceComponentTemplates.Count > 0)
                {
                    // The skipped template keeps its marker and is not deleted, so a later run
                    // prints this warning again.
                    Console.WriteLine(CafeClientStrings.UpgradeMachineBlueprintsCannotDeleteSingleBlueprintWarning,
                                              blueprint.VirtualMachineTemplateName, blueprint.VirtualMachineTemplateID);
                    continue;
                }
                DeleteBlueprint(managementContext, blueprint);
            }
        }

        /// <summary>
        /// Backfills BlueprintName and ComponentName on managed machines that have neither. It
        /// reads the blueprint-id and component-id properties from each machine and matches the id
        /// plus the machine's tenant against the supplied documents. Machines missing either
        /// property, or with no matching document, are left unchanged. A failure on one machine is
        /// logged and the loop moves on.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
        public static void FixVMsWithNullBlueprint(ICollection<BlueprintDocument> blueprints)
        {
            var managementContext = ModelContextFactory.CreateModelContext<ManagementModelEntities>();

            // The Expand brings the reservation's provisioning group, so TenantID needs no extra
            // request. A machine without a reservation throws inside the try below and is logged
            // as not fixed.
            var singleMachines = managementContext.VirtualMachines
                .Expand(vm => vm.HostReservation.ProvisioningGroup)
                .Where(
                    vm =>
                        (vm.IsManaged && (vm.BlueprintName == null) && (vm.ComponentName == null))).ToList();

            long iteration = 0;
            var saveInterval = 20;
            foreach (var item in singleMachines)
            {
                try
                {
                    // Properties are loaded per machine, one service request each.
                    managementContext.LoadProperty(item, m => m.VirtualMachineProperties);

                    var tenantId = item.HostReservation.ProvisioningGroup.TenantID;

                    var blueprintProperty =
                        item.VirtualMachineProperties.Where(vmp => vmp.PropertyName == virtualMachineBlueprintId).
                            FirstOrDefault();
                    var componentProperty =
                        item.VirtualMachineProperties.Where(vmp => vmp.PropertyName == virtualMachineBlueprintComponentId).
                            FirstOrDefault();

                    if ((blueprintProperty != null) && (componentProperty != null))
                    {
                        // The match needs both the blueprint id and the tenant, so a blueprint id
                        // reused in another tenant does not match.
                        var matchingBlueprint =
                            blueprints.Where(
                                b => b.Id == blueprintProperty.PropertyValue && b.TenantId == tenantId).
                                FirstOrDefault();
                        if (matchingBlueprint != null)
                        {
                            item.BlueprintName = matchingBlueprint.Name;
                            item.ComponentName = componentProperty.PropertyValue;
                            managementContext.UpdateObject(item);
                            // iteration counts fixed machines only; machines left unchanged do not
                            // advance it.
                            iteration++;
                        }
                    }

                    // A save and log happen whenever iteration is a multiple of 20, for example
                    // right after the 20th and 40th fix. The check also runs for machines that
                    // were not fixed, so it fires again while iteration still stands at such a
                    // multiple, including 0.
                    if (iteration % saveInterval == 0)
                    {
                        managementContext.SaveChanges();
                        Logs.WriteInfoFormatted(String.Format(CultureInfo.CurrentCulture, CafeClientStrings.RaldavikMachinesFixed, iteration));
                    }
                }
                catch (Exception e)
                {
                    Logs.WriteException(string.Format(CultureInfo.CurrentCulture, CafeClientStrings.RaldavikMachineNotFixed,item.VirtualMachineID.ToString(), e));
                }
            }

            // Flushes the fixes made since the last multiple of 20; for example, with 53 fixes
            // this sends fixes 41 to 53.
            managementContext.SaveChanges();

            Logs.WriteInfoFormatted(String.Format(CultureInfo.CurrentCulture, CafeClientStrings.RaldavikMachinesFixed, iteration));
        }

        /// <summary>
        /// Dissolves multi-machine containers. Each child without an app-service component is
        /// unlinked and flagged as no longer a component. A container is deleted, along with its
        /// InstanceState rows in the core database, as soon as one child was released, even if
        /// other children kept a component. Children with a component stay linked and get a console
        /// warning.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Multi")]
        public static void DeleteMultiMachineContainers(string sqlServer, string databaseName, bool encryptSqlConnection, string sqlUserName, string sqlPassword)
        {
            var managementContext = ModelContextFactory.CreateModelContext<ManagementModelEntities>();

            // Containers are selected by MachineType alone. The Expand is meant to bring their
            // children's components along for the checks below.
            var multiMachineContainers = managementContext.VirtualMachines
               .Expand(vm => vm.ChildVirtualMachines.First().AppServiceComponent)
               .Where(vm => vm.MachineType == (int)MachineTypeT.MultiMachine).ToList();
            List<Guid> instanceStatesToDelete = new List<Guid>();
            foreach (var multiMachineContainer in multiMachineContainers)
            {
                bool deleteMultiMachineContainer = false;
                // ToList takes a snapshot, so the loop runs over a fixed list while links are
                // removed. A return inside the lambda only moves on to the next child.
                multiMachineContainer.ChildVirtualMachines.ToList().ForEach(child =>
                    {
                        if (child.AppServiceComponent != null)
                        {
                            Console.WriteLine(CafeClientStrings.UpgradeMachineBlueprintsCannotDeleteComponentMachineWarning,
                                child.VirtualMachineName, child.VirtualMachineID, child.AppServiceComponent.Id);
                            return;
                        }
                        managementContext.DeleteLink(multiMachineContainer, mc => mc.ChildVirtualMachines, child);
                        child.IsComponent = false;
                        managementContext.UpdateObject(child);
                        deleteMultiMachineContainer = true;
                    });
                if (deleteMultiMachineContainer)
                {
                    instanceStatesToDelete.Add(multiMachineContainer.VirtualMachineID);
                    managementContext.DeleteObject(multiMachineContainer);
                }
            }
            // Management-side changes are saved before any SQL runs. If this save throws, no
            // InstanceState rows are deleted.
            managementContext.SaveChanges();

            // The core database is reached directly through Entity Framework, with a connection
            // string built from the SQL arguments, instead of through the data service.
            var coreEntityFrameworkConnectionString =
                ConnectionFactory.GetEntityFrameworkConnectionString("CoreModel.CoreModelEntities",
                                                                     ConnectionFactory.GetAdoConnectionString(sqlServer, databaseName, encryptSqlConnection, sqlUserName, sqlPassword));
            using (var coreContext = new CoreModelEntities(coreEntityFrameworkConnectionString))
            {
                foreach (var p in instanceStatesToDelete)
                {
                    // ExecuteStoreCommand sends {0} as a parameter rather than splicing it into
                    // the SQL text. One statement runs per deleted container.
                    coreContext.ExecuteStoreCommand("DELETE FROM InstanceState WHERE uidInstanceID = {0}", p);
                }
            }
        }

        /// <summary>
        /// Counts the blueprint's managed, non-component machines and sends their ids in batches to
        /// the service. Each returned machine is written back through UpdateRaldaVikMachineRecord,
        /// and the template is then marked as migrated. Returns false only when a batch save or the
        /// marker save fails; service exceptions propagate to UpgradeBlueprintAsync.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
        private static async Task<bool> UpgradeBlueprintMachinesInBatch(Guid blueprintId, int batchSize)
        {
            var managementContext = ModelContextFactory.CreateModelContext<ManagementModelEntities>();
            var raldavikMachinesTotal = managementContext.VirtualMachines.Where(
                    v => v.VirtualMachineTemplateID == blueprintId
                        && (v.IsManaged == true) && !v.IsComponent).Count();

            // With no machines, the blueprint is still upgraded on the service with an empty id
            // list, and true is returned without writing the template marker.
            if (raldavikMachinesTotal == 0)
            {
                using (var client = CafeClientAbstractFactory.ClientFactory.CreateAsync<CallbackProxyClient>().Result)
                {
                    Logs.WriteDebugFormatted(CafeClientStrings.UpdateRaldaVikMachinesInBatch_BeginBatchUpdatingMessage, 0, blueprintId);
                    await client.UpgradeBlueprintAsync(blueprintId, new Collection<string>());
                    Logs.WriteDebugFormatted(CafeClientStrings.UpdateRaldaVikMachinesInBatch_FinishBatchUpdatingMessage, 0, blueprintId);
                }

                return true;
            }

            var machinesUpgraded = false;
            // Paging is by position. count is an offset into the same filtered set that
            // raldavikMachinesTotal counted, and machines already marked migrated stay in that set, so
            // offsets do not shift between batches. For example, 250 machines with a batch of 100
            // give offsets 0, 100 and 200.
            for (var count = 0; count < raldavikMachinesTotal; count += batchSize)
            {
                // batchSize must be positive for count to advance. Trimming only happens on the
                // last pass: with 250 machines and a batch of 100, the third pass sets batchSize
                // to 50, and count then reaches 250 and ends the loop.
                batchSize = Math.Min(raldavikMachinesTotal - count, batchSize);
                var vmList = GetIassMachinesToMigrate(blueprintId, count, raldavikMachinesTotal, batchSize);
                // A batch whose machines all carry the marker already is skipped without calling
                // the service.
                if (vmList.Count == 0)
                {
                    continue;
                }
                using (var subClient = CafeClientAbstractFactory.ClientFactory.CreateAsync<CallbackProxyClient>().Result)
                {
                    Logs.WriteDebugFormatted(CafeClientStrings.UpdateRaldaVikMachinesInBatch_BeginBatchUpdatingMessage, vmList.Count, blueprintId);
                    var result = await subClient.UpgradeBlueprintAsync(blueprintId, vmList);
                    // A null result writes nothing back, and this batch does not set
                    // machinesUpgraded.
                    if (result != null)
                    {
                        machinesUpgraded = true;
                        // A fresh context per batch keeps tracked entities from building up across
                        // batches. UpdateRaldaVikMachineRecord already saves each machine's new
                        // properties and marker, so this SaveChanges mainly sends the
                        // BlueprintName and ComponentName updates. A failure here stops the
                        // remaining batches and returns false.
                        var batchContext = ModelContextFactory.CreateModelContext<ManagementModelEntities>();
                        foreach (var machine in result)
                        {
                            UpdateRaldaVikMachineRecord(batchContext, machine);
                        }

                        try
                        {
                            batchContext.SaveChanges();
                            Logs.WriteDebugFormatted(CafeClientStrings.UpdateRaldaVikMachinesInBatch_FinishBatchUpdatingMessage, vmList.Count, blueprintId);
                        }
                        catch (Exception e)
                        {
                            var batchString = String.Join(",", vmList);
                            Logs.WriteException(string.Format(CultureInfo.InvariantCulture, CafeClientStrings.UpdateRaldaVikMachinesInBatch_FailedToProcessBatchMessage, blueprintId, batchString), e);
                            return false;
                        }
                    }
                }
            }

            //Update the boundary between upgraded and unupgraded.
            if (machinesUpgraded)
            {
                // The template is read through the first context, which was only used for counting
                // so far.
                var blueprint = managementContext.VirtualMachineTemplates.Where(vmt => vmt.VirtualMachineTemplateID == blueprintId).FirstOrDefault();

                if (blueprint != null)
                {
                    try
                    {
                        // Once this is saved, FindBlueprintsToMigrate no longer lists the template
                        // and FindMigratedBlueprints selects it for deletion.
                        var virtualMachineTemplateProperty = new VirtualMachineTemplateProperty
                        {
                            PropertyName = isMigratedPropertyName,
                            IsEncrypted = false,
                            IsHidden = false,
                            IsRuntime = false,
                            PropertyValue = String.Empty,
                        };
                        managementContext.AddToVirtualMachineTemplateProperties(virtualMachineTemplateProperty);
                        managementContext.SetLink(virtualMachineTemplateProperty, p => p.VirtualMachineTemplate, blueprint);
                        managementContext.SaveChanges();
                    }
                    catch (Exception e)
                    {
                        // The empty id list in the message shows the failure came from marking the
                        // template, not from a batch.
                        Logs.WriteException(string.Format(CultureInfo.InvariantCulture, CafeClientStrings.UpdateRaldaVikMachinesInBatch_FailedToProcessBatchMessage, blueprintId, "[]"), e);
                        return false;
                    }

                }
            }
            // Also reached when every batch was skipped or returned null. In that case no template
            // marker is written, so the blueprint is still listed for upgrade.
            return true;
        }

        /// <summary>
        /// Returns the id and name of templates that match filterExpression on the service and lack
        /// the migrated marker property. The result is deferred over a downloaded list.
        /// </summary>
        private static IEnumerable<Tuple<Guid, String>> FindBlueprintsToMigrate(Expression<Func<VirtualMachineTemplate, Boolean>> filterExpression)
        {
            var managementContext = ModelContextFactory.CreateModelContext<ManagementModelEntities>();
            var query = managementContext.VirtualMachineTemplates.Expand(vmt => vmt.VirtualMachineTemplateProperties).Where(filterExpression);

            // The marker is looked for in memory (no any() in the data-service client's filters).
            var result = query.ToList()
                            .Where(vmt => !vmt.VirtualMachineTemplateProperties.Any(p => p.PropertyName == isMigratedPropertyName))
                            .Select(a => new Tuple<Guid, String>(a.VirtualMachineTemplateID, a.VirtualMachineTemplateName));


            return result;
        }

        /// <summary>
        /// Loads matching templates with every navigation that DeleteBlueprint,
        /// DeleteMultiMachineEntities and DeleteCloud read, and keeps those that carry the marker.
        /// The second ToList fixes the set, and its entities are tracked by the caller's context,
        /// so deletions go through that same context.
        /// </summary>
        private static IEnumerable<VirtualMachineTemplate> FindMigratedBlueprints(ManagementModelEntities managementContext, Expression<Func<VirtualMachineTemplate, Boolean>> filterExpression)
        {
            var query = managementContext.VirtualMachineTemplates.Expand(vmt => vmt.ProvisioningGroup)
                                    .Expand(vmt => vmt.GlobalProfiles)
                                    .Expand(vmt => vmt.AppServiceTemplate.AppServiceComponentTemplates)
                                    .Expand(vmt => vmt.AppServiceComponentTemplates)
                                    .Expand(vmt => vmt.InterfaceType)
                                    .Expand(vmt => vmt.VirtualMachineTemplateProperties)
                                    .Where(filterExpression);
            var result = query.ToList().Where(
                                vmt => vmt.VirtualMachineTemplateProperties.Any(p => p.PropertyName == isMigratedPropertyName))
                                .ToList();

            return result;
        }

        /// <summary>
        /// A null sequence is ignored. Each blueprint with private networks only gets a console
        /// warning with its name and id, and nothing is filtered out.
        /// </summary>
        private static void CheckMultiMachineBlueprintsForPrivateNetworks(IEnumerable<Tuple<Guid, String>> multiMachineBlueprints)
        {
            if (multiMachineBlueprints != null)
            {
                var managementContext = ModelContextFactory.CreateModelContext<ManagementModelEntities>();
                var helper = new VcnsHelper(managementContext);
                foreach (var blueprint in multiMachineBlueprints)
                {
                    if (helper.VcnsBlueprintHasPrivateNetworks(blueprint.Item1))
                    {
                        Console.WriteLine(CafeClientStrings.UpgradeMachineBlueprintsPrivateNetworksWarning,
                             blueprint.Item2, blueprint.Item1);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the virtual machines to migrate.
        /// </summary>
        /// <param name="blueprintId">The blueprint id.</param>
        /// <param name="count">(the number of raldavik machines previously completed) i.e. the index</param>
        /// <param name="total">(the total number of raldavik machines overall)</param>
        /// <param name="batchSize">user specific batchSize.</param>
        /// <returns></returns>
        private static Collection<string> GetIassMachinesToMigrate(Guid blueprintId, int count, int total, int batchSize)
        {
            var managementContext = ModelContextFactory.CreateModelContext<ManagementModelEntities>();

            // The same trim as in the caller; for example, count 200, total 250 and batchSize 100
            // give 50.
            batchSize = Math.Min(total - count, batchSize);
            // Skip and Take page through the same filter that produced the total in
            // UpgradeBlueprintMachinesInBatch. Properties are expanded so the marker check below
            // needs no further requests.
            var vms = managementContext.VirtualMachines.Expand(vm => vm.VirtualMachineProperties)
                    .Where(v => v.VirtualMachineTemplateID == blueprintId
                        && (v.IsManaged == true) && !v.IsComponent)
                        .Skip(count)
                        .Take(batchSize)
                        .ToList();

            var machinesAlreadyMigrated = new List<VirtualMachine>();

            foreach (var vm in vms)
            {
                //Have these VM's been migrated already? (maybe because user aborted the upgrade early)
                //We only want to run a VM based upgrade for VM's that haven't been migrated yet
                if (vm.VirtualMachineProperties.Any(
                                    p => p.PropertyName == isMigratedPropertyName))
                {
                    machinesAlreadyMigrated.Add(vm);
                }
            }

            // Removal is by the same instances collected above, so the machines that remain are
            // exactly the unmarked ones in this page.
            vms.RemoveAll(el => machinesAlreadyMigrated.Contains(el));

            // An empty collection tells the caller to skip this batch without a service call.
            if (vms.Count == 0)
            {
                return new Collection<string>();
            }

            // The same string ids are logged and returned, so the log shows exactly what was sent
            // to the service.
            var intVmIds = vms.Select(vm => vm.VirtualMachineID.ToString()).ToList();
            var vmIds = String.Join(",", intVmIds);
            Logs.WriteInfoFormatted(CafeClientStrings.UpdateRaldavikMachinesList, vmIds, blueprintId, count, batchSize, total);
            return new Collection<string>(intVmIds);
        }

        /// <summary>
        /// Applies one service result to a machine: machine.Key is its id and machine.Value the
        /// returned properties. New properties are added, existing names are left untouched, the
        /// marker is added if missing and saved at once, and the blueprint and component names are
        /// set and queued for the caller's SaveChanges.
        /// </summary>
        private static void UpdateRaldaVikMachineRecord(ManagementModelEntities context, HashMapNode machine)
        {

            var virtualMachine = context.VirtualMachines.Expand(vm => vm.VirtualMachineProperties)
                .Expand(vm => vm.ParentVirtualMachine)
                .Expand(vm => vm.VirtualMachineTemplate)
                .Expand(vm => vm.AppServiceComponent.AppServiceComponentTemplate)
                .Where(vm => vm.VirtualMachineID == new Guid(machine.Key) && true).FirstOrDefault();

            if (virtualMachine == null)
            {
                // An unknown machine is only printed, and the caller continues with the next
                // result.
                Console.WriteLine(CafeClientStrings.UpdateRaldaVikMachineRecord_MachineNotFound, machine.Key);
            }
            else
            {
                foreach (var property in machine.Value)
                {
                    // The name match is exact and case-sensitive, and existing values are never
                    // overwritten by the service's values.
                    var vmProperty = virtualMachine.VirtualMachineProperties.Any(p => p.PropertyName == property.Key);
                    if (!vmProperty)
                    {
                        var vmp = new VirtualMachineProperty
                        {
                            PropertyName = property.Key,
                            PropertyValue = property.ValueDescriptor.Value,
                            VirtualMachine = virtualMachine,
                        };
                        context.AddToVirtualMachineProperties(vmp);
                        context.SetLink(vmp, vmp2 => vmp2.VirtualMachine, virtualMachine);
                    }
                }

                var virtualMachineProperty = virtualMachine.VirtualMachineProperties.Where(p => p.PropertyName.Equals(isMigratedPropertyName)).FirstOrDefault();
                if (virtualMachineProperty == null)
                {
                    var vmp = new VirtualMachineProperty
                        {
                            PropertyName = isMigratedPropertyName,
                            IsEncrypted = false,
                            IsHidden = false,
                            IsRuntime = false,
                            PropertyValue = String.Empty,

                        };

                    context.AddToVirtualMachineProperties(vmp);
                    context.SetLink(vmp, p => p.VirtualMachine, virtualMachine);
                    // This save also sends the property additions queued above for this machine,
                    // so they persist even if the later batch save fails.
                    context.SaveChanges();
                }
                virtualMachine.BlueprintName = virtualMachine.VirtualMachineTemplate.VirtualMachineTemplateName;
                // Non-component machines get the fixed component name "Machine". Component
                // machines take their component template's name, which relies on the
                // AppServiceComponent expansion above.
                virtualMachine.ComponentName = !virtualMachine.IsComponent ? "Machine" : virtualMachine.AppServiceComponent.AppServiceComponentTemplate.Name;
                context.UpdateObject(virtualMachine);
            }
        }

        /// <summary>
        /// Unlinks a template from its provisioning group and global profiles, deletes
        /// multi-machine or vCloud app-service templates, then deletes and saves the template.
        /// Afterwards it removes cloud-specific or VCNS records, which use their own contexts or
        /// helpers.
        /// </summary>
        private static string DeleteBlueprint(ManagementModelEntities managementContext, VirtualMachineTemplate template)
        {
            var deleteConfirm = string.Empty;

            // Unlink the provisioning group
            managementContext.SetLink(template, bp => bp.ProvisioningGroup, null);

            // Unlink global profiles
            foreach (var globalProfile in template.GlobalProfiles)
            {
                managementContext.DeleteLink(template, bp => bp.GlobalProfiles, globalProfile);
            }

            // Delete MultiMachine details for this template.
            if ((MachineTypeT)template.MachineType == MachineTypeT.MultiMachine || template.InterfaceTypeId == "vCloud")
            {
                DeleteMultiMachineEntities(managementContext, template);
            }

            // Now delete the blueprint.
            managementContext.DeleteObject(template);
            // The template is saved as deleted before the cloud and VCNS cleanup, so a failure
            // there leaves the template already gone.
            managementContext.SaveChanges();

            if ((MachineTypeT)template.MachineType == MachineTypeT.Cloud)
            {
                // DeleteCloud reads InterfaceType, which FindMigratedBlueprints expands.
                DeleteCloud(template);
            }

            if ((MachineTypeT)template.MachineType == MachineTypeT.MultiMachine)
            {
                DeleteVcns(managementContext, template);
            }

            return deleteConfirm;
        }

        /// <summary>
        /// Component templates are queued for deletion before their app-service template. Nothing
        /// is saved here; DeleteBlueprint's SaveChanges sends it all.
        /// </summary>
        private static void DeleteMultiMachineEntities(ManagementModelEntities managementContext, VirtualMachineTemplate template)
        {
            var appServiceTemplate = template.AppServiceTemplate;

            if (appServiceTemplate != null)
            {
                var appServiceComponentTemplates = appServiceTemplate.AppServiceComponentTemplates;

                foreach (var appServiceComponentTemplate in appServiceComponentTemplates)
                {
                    managementContext.DeleteObject(appServiceComponentTemplate);
                }

                managementContext.DeleteObject(appServiceTemplate);
            }
        }

        /// <summary>
        /// The switch is an exact, case-sensitive match. Any other interface type id falls through
        /// and leaves no cloud-specific records touched.
        /// </summary>
        private static void DeleteCloud(VirtualMachineTemplate blueprint)
        {
            switch (blueprint.InterfaceType.InterfaceTypeId)
            {
                case "AmazonEC2":
                    DeleteAmazon(blueprint);
                    break;
                case "Openstack":
                    DeleteOpenstack(blueprint);
                    break;
            }
        }

        /// <summary>
        /// Uses its own Amazon model context. Instance-type links are removed before the template
        /// row and saved together; if no row exists, nothing happens.
        /// </summary>
        private static void DeleteAmazon(VirtualMachineTemplate blueprint)
        {
            var amazonContext = ModelContextFactory.CreateModelContext<WellaNor.AmazonWSModel.AmazonWSModelEntities>();
            var amazonBP =
                amazonContext.AmazonVirtualMachineTemplates.Expand(abp => abp.InstanceTypes)
                    .Where(
                        abp =>
                        abp.VirtualMachineTemplateId == blueprint.VirtualMachineTemplateID &&
                        true)
                    .FirstOrDefault();

            if (amazonBP != null)
            {
                foreach (var item in amazonBP.InstanceTypes)
                {
                    amazonContext.DeleteLink(amazonBP, abp => abp.InstanceTypes, item);
                }

                amazonContext.DeleteObject(amazonBP);
                amazonContext.SaveChanges();
            }
        }

        /// <summary>
        /// Uses its own Openstack model context. Flavor links are removed before the template row
        /// and saved together; if no row exists, nothing happens.
        /// </summary>
        private static void DeleteOpenstack(VirtualMachineTemplate blueprint)
        {
            var openstackContext =
                ModelContextFactory.CreateModelContext<WellaNor.OpenstackModel.OpenstackModelEntities>();
            var openstackBP =
                openstackContext.OpenstackVirtualMachineTemplates.Expand(obp => obp.Flavors)
                    .Where(
                        obp =>
                        obp.VirtualMachineTemplateId == blueprint.VirtualMachineTemplateID &&
                        true)
                    .FirstOrDefault();

            if (openstackBP != null)
            {
                foreach (var item in openstackBP.Flavors)
                {
                    openstackContext.DeleteLink(openstackBP, obp => obp.Flavors, item);
                }

                openstackContext.DeleteObject(openstackBP);
                openstackContext.SaveChanges();
            }
        }

        /// <summary>
        /// The helper's changes are saved first, then the shared management context is saved again
        /// for anything still pending on it.
        /// </summary>
        private static void DeleteVcns(ManagementModelEntities managementContext, VirtualMachineTemplate template)
        {
            var vcnsHelper = new VcnsHelper(managementContext);
            vcnsHelper.DeleteVcnsBlueprint(template);
            vcnsHelper.SaveChanges();
            managementContext.SaveChanges();
        }

    }
}
