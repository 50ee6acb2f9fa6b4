/*
 * Loads, creates and updates virtual hosts through units of work from the injected factory,
 * disposing each one when the method ends. GetById reads one host with its properties, agent, cost
 * profile and storage links expanded in a single query. Create adds an offline host linked to an
 * agent. Update reuses HostLogicHelpers.Update for core fields and custom properties, then sets
 * cost profile and storage links on the same context before one commit. GetAll and Delete throw
 * NotSupportedException.
 */
using System;
using System.Collections.Generic;
using System.Data.Services.Client;
using System.Linq;
using WellaNor.ManagementModel;
using WellaNor.Repository;
using WellaNor.Web.Common.Refactoring.Models;
using WellaNor.Web.Common.Refactoring.Repositories;

namespace WellaNor.Web.Common.Refactoring.Logic
{
    #region Logic Classes

    [System.Diagnostics.CodeAnalysis.SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Classes are grouped by model type")]
    public class VirtualHostLogic : IBaseLogic<VirtualHostViewModel, VirtualHostInputModel>
    {
        private readonly IUnitOfWorkFactory unitOfWorkFactory;

        public VirtualHostLogic(IUnitOfWorkFactory unitOfWorkFactory)
        {
            this.unitOfWorkFactory = unitOfWorkFactory;
        }

        public IEnumerable<VirtualHostViewModel> GetAll(params string[] tasks)
        {
            throw new NotSupportedException();
        }

        public VirtualHostViewModel GetById(object id)
        {
            using (var uow = this.unitOfWorkFactory.CreateUnitOfWork())
            {
                // An id that is not a boxed Guid becomes null here, and the query below then
                // compares HostID against null.
                var hostId = id as Guid?;
                // The First() calls inside Expand are the data service client's way of expanding
                // through the HostToStorages collection to each storage's cost profile and
                // reservation policy.
                var host = uow.GetRepository<Host>()
                    .GetQueryable()
                    .Expand(h => h.HostProperties)
                    .Expand(h => h.Agent)
                    .Expand(h => h.CostProfile)
                    .Expand(h => h.HostToStorages.First().StorageCostProfile)
                    .Expand(h => h.HostToStorages.First().HostStorageReservationPolicy)
                    .Where(h => h.HostID == hostId && true)
                    .FirstOrDefault();

                // An unknown id returns null rather than throwing.
                return host != null ? new VirtualHostViewModel(host) : null;
            }
        }

        /// <summary>
        /// Creates the virtual host.
        /// </summary>
        /// <param name="item">The item.</param>
        public void Create(VirtualHostInputModel item)
        {
            using (var uow = this.unitOfWorkFactory.CreateUnitOfWork())
            {
                var host = new Host();
                // UpdateFromModel copies Id, Name, Description and machine type, so the new host's
                // key comes from item.Id.
                HostLogicHelpers.UpdateFromModel(host, item);

                // Virtual hosts start offline and are linked to their agent.
                host.HostStateID = (byte?)HostState.Offline;
                // This runs after UpdateFromModel, so the DNS name is the name just copied from
                // the input.
                host.HostDNSName = host.HostName;
                uow.GetRepository<Host>().Create(host);

                var context = uow.GetContext<ManagementModelEntities>();
                // The agent is a stub holding only its key, so the link can be set without loading
                // the agent; a null AgentId makes Value throw InvalidOperationException.
                var agent = new Agent { AgentID = item.AgentId.Value };
                context.AttachIfNeeded("Agent", agent);
                context.SetLink<Host>(host, h => h.Agent, agent);

                uow.Commit();
            }
        }

        /// <summary>
        /// Updates the virtual host.
        /// </summary>
        /// <param name="item">The item.</param>
        public void Update(VirtualHostInputModel item)
        {
            // This unit of work is created with the management context type paired with the
            // "Manage Hosts" task name, unlike the plain factory call in Create.
            using (var uow = this.unitOfWorkFactory.CreateUnitOfWork(new[] { Tuple.Create(typeof(ManagementModelEntities), new[] { "Manage Hosts" }) }))
            {
                var host = HostLogicHelpers.Update(uow, item);

                // Update cost profile
                var context = uow.GetContext<ManagementModelEntities>();

                // Only the key is filled in, for example CostProfileId 7 gives a CostProfile stub
                // with CostProfileID 7.
                var costProfile = item.CostProfileId.HasValue ? new CostProfile { CostProfileID = item.CostProfileId.Value } : null;
                if (costProfile != null)
                {
                    context.AttachIfNeeded("CostProfiles", costProfile);
                }

                // SetLink runs even when costProfile is null, which clears the host's cost profile
                // link.
                context.SetLink<Host>(host, h => h.CostProfile, costProfile);

                // Update host storages.
                var hostStorages = ConvertHostToStorages(item);

                // Null means the input had no storages, so existing storage links are left as they
                // are.
                if (hostStorages != null)
                {
                    foreach (var hostStorage in hostStorages)
                    {
                        // Each HostToStorage is a stub built from the input, attached so its links
                        // can be set.
                        context.AttachIfNeeded("HostToStorage", hostStorage);

                        var storageCostProfile = hostStorage.StorageCostProfile;
                        if (storageCostProfile != null)
                        {
                            context.AttachIfNeeded("StorageCostProfiles", storageCostProfile);
                        }

                        // A null storage cost profile clears the link, the same way as the host's
                        // cost profile.
                        context.SetLink<HostToStorage>(hostStorage, hs => hs.StorageCostProfile, storageCostProfile);

                        var hostStorageReservationPolicy = hostStorage.HostStorageReservationPolicy;
                        if (hostStorageReservationPolicy != null)
                        {
                            context.AttachIfNeeded("HostStorageReservationPolicies", hostStorageReservationPolicy);
                        }

                        // A null reservation policy likewise clears that link.
                        context.SetLink<HostToStorage>(hostStorage, hs => hs.HostStorageReservationPolicy, hostStorageReservationPolicy);
                    }
                }

                // One commit covers the host fields, custom properties, cost profile link and
                // storage links.
                uow.Commit();
            }
        }

        public void Delete(VirtualHostInputModel item)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Converts the host to virtual host storages.
        /// </summary>
        /// <param name="item">A virtual host entity.</param>
        /// <returns>An enumerable of host to virtual host storages.</returns>
        private static IList<HostToStorage> ConvertHostToStorages(VirtualHostInputModel item)
        {
            // Both a null list and an empty list return null, so the caller treats them alike.
            if (item.HostStorages != null && item.HostStorages.Any())
            {
                return item.HostStorages.Select(hs => new HostToStorage
                    {
                        HostToStorageID = hs.Id,
                        StoragePath = hs.Name,
                        StorageCostProfile = hs.StorageCostProfileId.HasValue ? new StorageCostProfile { Id = hs.StorageCostProfileId.Value } : null,
                        HostStorageReservationPolicy = hs.StorageReservationPolicyId.HasValue ? new HostStorageReservationPolicy { HostStorageReservationPolicyID = hs.StorageReservationPolicyId.Value } : null
                    }).ToList();
            }

            return null;
        }
    }
    #endregion
}
