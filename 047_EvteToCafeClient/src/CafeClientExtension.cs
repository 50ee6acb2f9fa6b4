namespace EvteTo.Cafe.ClientExtensions
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Threading.Tasks;
    using EvteTo.Cafe.Client;
    using WellaNor.ManagementModel;
    using WellaNor.Repository;
    using WellaNor.Repository.Core;

    /// <summary>
    /// Writes the catalog resource that stands for a managed machine: the resource id is the
    /// machine id, its catalog item is the machine's blueprint and its organization the tenant and
    /// business group (subtenant) of the machine.
    /// </summary>
    public static class CafeClientExtension
    {
        /// <summary>
        /// Updates or creates the machine's resource under the given provider. The tenant, group and
        /// blueprint come from the machine's reservation and template, read from the management
        /// model when the machine does not carry them.
        /// </summary>
        public static async Task UpdateOrCreateCatalogResourceForMachine(ServiceCatalogClient catalogClient, VirtualMachine machine, Guid providerId, string requestId, string cafeRequestId)
        {
            var group = machine.HostReservation != null ? machine.HostReservation.ProvisioningGroup : null;
            var blueprintId = machine.VirtualMachineTemplateID;
            if (group == null)
            {
                var context = ModelContextFactory.CreateModelContext<ManagementModelEntities>();
                var machineId = machine.VirtualMachineID;
                var stored = context.VirtualMachines.Expand(vm => vm.HostReservation.ProvisioningGroup)
                    .Where(vm => vm.VirtualMachineID == machineId).FirstOrDefault();
                if (stored == null || stored.HostReservation == null || stored.HostReservation.ProvisioningGroup == null)
                {
                    throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Machine {0} has no reservation in a business group.", machineId));
                }

                group = stored.HostReservation.ProvisioningGroup;
                blueprintId = stored.VirtualMachineTemplateID;
            }

            await WriteResource(catalogClient, machine, providerId, blueprintId.ToString(), group.TenantID, group.GroupID, requestId, cafeRequestId, null).ConfigureAwait(false);
        }

        /// <summary>
        /// Updates or creates the machine's resource under this repository's provider id, for the
        /// given blueprint, tenant and group, naming the owner in the resource data.
        /// </summary>
        public static async Task UpdateOrCreateCatalogResourceForMachine(ServiceCatalogClient catalogClient, VirtualMachine machine, string blueprintId, string tenantId, Guid groupId, string owner)
        {
            var providerId = Guid.Parse(GlobalPropertyHelper.GetValue("Installation.Cafe.ComponentRegistryId", CafeClientAbstractFactory.RepositoryUri));
            await WriteResource(catalogClient, machine, providerId, blueprintId, tenantId, groupId, null, null, owner).ConfigureAwait(false);
        }

        private static Task<bool> WriteResource(ServiceCatalogClient catalogClient, VirtualMachine machine, Guid providerId, string catalogItemId, string tenantId, Guid groupId, string requestId, string cafeRequestId, string owner)
        {
            var resourceTypeId = catalogClient.GetResourceTypeIdForMachineType(((MachineTypeT)machine.MachineType).ToString());

            var data = new LiteralMap();
            data.Entries.Add(Literal.Build("MachineName", machine.VirtualMachineName));
            data.Entries.Add(Literal.Build("MachineStatus", machine.VirtualMachineState));
            if (owner != null)
            {
                data.Entries.Add(Literal.Build("Owner", owner));
            }

            return catalogClient.UpdateOrCreateCatalogResource(
                machine.VirtualMachineID.ToString(),
                machine.VirtualMachineName,
                machine.Notes,
                resourceTypeId,
                catalogItemId,
                tenantId,
                groupId,
                providerId,
                requestId,
                machine.ParentMachineID.HasValue ? machine.ParentMachineID.Value.ToString() : null,
                null,
                data,
                cafeRequestId);
        }
    }
}
