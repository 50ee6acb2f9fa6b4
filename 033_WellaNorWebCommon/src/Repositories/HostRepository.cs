/*
 * Reads and writes Host entities through a data service context inherited from the base
 * repository. Reads build a server-backed query and widen it with Expand calls so that related
 * entities come back with each host; GetById adds many nested expansions and then points each
 * storage link back at the loaded host. Writes only queue changes on the shared Context (add,
 * attach and update, delete) along with link and child-list changes; this class calls no save.
 */
using System;
using System.Data.Services.Client;
using System.Linq;
using System.Linq.Expressions;
using WellaNor.ManagementModel;
using WellaNor.Repository;

namespace WellaNor.Web.Common.Repositories
{
    public class HostRepository : BaseRepository<Host, ManagementModelEntities>,
                                  IRepository<Host>
    {
        public HostRepository(IBusinessSession session) : base(session){}

        public override Models.IServerBackedCollection<Host> GetAll()
        {
            var queryService = Context.Hosts;
            var serverCollection = Models.ServerBackedCollectionFactory.Create(queryService);
            // Every query from GetAll brings back each host's ManagementEndpoint, and GetById
            // builds its wider query on top of this one.
            serverCollection = serverCollection.Expand(h => h.ManagementEndpoint);
            return serverCollection;
        }

        public override Host GetById(object id)
        {
            // Any id that is not a boxed Guid gives null, so ids of other types return null
            // instead of throwing.
            var guidId = id as Guid?;
            if (guidId != null)
            {
                var serverCollection = GetAll();
                // First() inside an Expand lambda only names a path through a collection for the
                // expansion; it is not run against loaded data.
                serverCollection = serverCollection
                    .Expand(h => h.HostToStorages.First().Storage.ManagementEndpoint)
                    .Expand(h => h.HostToStorages.First().HostReservationToStorages.First().HostReservationToStorageStats)
                    .Expand(h => h.HostToStorages.First().HostReservationToStorages.First().HostReservation);
                serverCollection = serverCollection
                    .Expand(h => h.HostToStorages.First().StorageCostProfile)
                    .Expand(h => h.HostToStorages.First().HostStorageReservationPolicy)
                    .Expand(h => h.HostNics)
                    .Expand(h => h.ResourcePools)
                    .Expand(h => h.HostReservations.First().HostReservationStats)
                    .Expand(h => h.CostProfile)
                    .Expand(h => h.ManagementEndpoint)
                    .Expand(h => h.Agent)
                    .Expand(h => h.HostProperties)
                    .Expand(h => h.EnterpriseAdminGroups);
                // FirstOrDefault yields null when no host has this id, and the null is returned as
                // is.
                var host = serverCollection.Filter(h => h.HostID == guidId.Value && true).FirstOrDefault();
                if (host != null && host.HostToStorages != null)
                {
                    foreach(var hostToStorage in host.HostToStorages)
                    {
                        // Setting Host on each storage link to this same instance lets callers who
                        // walk from a link back to its host reach the loaded object.
                        hostToStorage.Host = host;
                    }
                }
                return host;
            }
            return null;
            
        }

        public override void Add(Host item)
        {
            Context.AddToHosts(item);
            // A new host also has its Agent link recorded, so the Agent it carries is linked when
            // the host is added.
            UpdateLink(item, h => h.Agent, item.Agent, "Agent");
        }
        
        public override void Update(Host item)
        {
            // Attaching first lets a host that this context is not yet tracking be marked as
            // modified.
            Context.AttachIfNeeded("Hosts", item);
            Context.UpdateObject(item);
            UpdateLink(item, h => h.CostProfile, item.CostProfile, "CostProfiles", false);
                UpdateChildList(item, h => h.HostProperties, item.HostProperties, p => p.Id,
                                p => { p.Id = 0; }, p => p.Host, "HostProperties", false);
            if (item.HostToStorages != null)
            {
                // Each storage link is attached on its own before its cost profile and reservation
                // policy links are updated.
                foreach (HostToStorage hostToStorage in item.HostToStorages)
                {
                    Context.AttachIfNeeded("HostToStorage", hostToStorage);

                    UpdateLink(hostToStorage, s => s.StorageCostProfile, hostToStorage.StorageCostProfile, "StorageCostProfiles", false);
                    UpdateLink(hostToStorage, s => s.HostStorageReservationPolicy, hostToStorage.HostStorageReservationPolicy, "HostStorageReservationPolicies", false);
                }
            }
        }
        
        public override void Delete(Host item)
        {
            Context.AttachIfNeeded("Hosts", item);
            // Links and dependent rows are queued for removal before the host itself is deleted.
            DeleteHostLinks(item);
            Context.DeleteObject(item);
        }

        private void DeleteHostLinks(Host host)
        {
            DeleteListLinks(host, h => h.EnterpriseAdminGroups);
            DeleteChildList(host, h => h.VirtualMachines);
            DeleteDataCollectionStatuses(host);
        }

        private void DeleteDataCollectionStatuses(Host host)
        {
            // The query returns every status row whose EntityID equals this host's id, and each
            // row found is queued for deletion.
            var dataCollectionStatuses = Context.DataCollectionStatuses.Where(s => s.EntityID == host.HostID);
            foreach (var dataCollectionStatus in dataCollectionStatuses)
            {
                Context.DeleteObject(dataCollectionStatus);
            }
        }
    }
}
