using System;
using System.Collections.Generic;
using System.Data.Services.Client;
using System.Linq;
using WellaNor.ManagementModel;
using WellaNor.Repository;
using WellaNor.Web.Common.Models;

namespace WellaNor.Web.Common.Repositories
{
    /// <summary>
    /// A class that represents an Enterprise Admin Group repository for a Management Service.  It is an extension of the BaseRepository class
    /// </summary>
    public class EnterpriseAdminGroupRepository : BaseRepository<ManagementModel.EnterpriseAdminGroup, ManagementModelEntities>, IRepository<ManagementModel.EnterpriseAdminGroup>
    {
        public EnterpriseAdminGroupRepository(IBusinessSession session)
            : base(session)
        {
        }

        /// <summary>
        /// Returns an array of all EnterpriseAdminGroups with host info expanded from the management service
        /// </summary>
        /// <returns>An array of EnterpriseAdminGroups wrapped in a query collection</returns>
        public override IServerBackedCollection<EnterpriseAdminGroup> GetAll()
        {
            // Hosts are always expanded because UpdateHosts treats item.Hosts as the complete
            // wanted set; a group loaded without them would have every host link deleted on
            // Update.
            return ServerBackedCollectionFactory.Create(Context.EnterpriseAdminGroups)
                                                .Expand(g => g.Hosts);
        }

        /// <summary>
        /// Returns an EnterpriseAdminGroup given its id, host and reservation is expanded 
        /// </summary>
        /// <param name="id">The id of the Enterprise Admin Group</param>
        /// <returns>The Enterprise Admin Group as an EnterpriseAdminGroup type</returns>
        public override EnterpriseAdminGroup GetById(object id)
        {
            var guidId = id as Guid?;

            // Each host's reservations and its other groups are expanded on top of the Hosts
            // expansion from GetAll.
            return ( guidId != null ) ?
              GetAll()                
                .Expand( eag => eag.Hosts.First().HostReservations )
                .Expand( eag => eag.Hosts.First().EnterpriseAdminGroups )
                .Filter( eag => eag.EnterpriseAdminID == guidId.Value )
                .FirstOrDefault() :
              null;
        }

        /// <summary>
        /// Creates a new Enterprise Admin Group at the management service. This needs to be overridden due to
        /// different model properties than the base class.
        /// </summary>
        /// <param name="item">The Enterprise Admin Group being created.</param>
        public override void Add(ManagementModel.EnterpriseAdminGroup item)
        {
            Context.AddToEnterpriseAdminGroups(item);
            // The group must be added to the context before links to it can be recorded; with
            // isNew nothing is loaded from the server and every listed host gets a link.
            UpdateHosts(item, true);
        }

        /// <summary>
        /// Updates an Enterprise Admin Group over at the management service. This needs to be overridden due to
        /// different model properties than the base class.
        /// </summary>
        /// <param name="item">The Enterprise Admin Group being updated.</param>
        public override void Update(ManagementModel.EnterpriseAdminGroup item)
        {
            // UpdateObject and the link calls need the group tracked, so it is attached first when
            // it came from outside this context.
            Context.AttachIfNeeded("EnterpriseAdminGroups", item);
            Context.UpdateObject(item);
            UpdateHosts(item, false);
        }

        /// <summary>
        /// Deletes an Enterprise Admin Group over at the management service. This needs to be overridden due to
        /// different model properties than the base class.
        /// </summary>
        /// <param name="item">The Enterprise Admin Group being deleted.</param>
        public override void Delete(ManagementModel.EnterpriseAdminGroup item)
        {
            ManagementModel.EnterpriseAdminGroup newItem = item;
            // DeleteObject only works on a tracked entity, so the group is attached before it is
            // deleted.
            Context.AttachIfNeeded("EnterpriseAdminGroups", item);
            Context.DeleteObject(newItem);
        }

        
        /// <summary>
        /// Updates the host links of an Enterprise Admin Group: it removes links to hosts that are no longer
        /// in the list of hosts the Enterprise Admin Group is being updated to use, and adds links to hosts
        /// that are not linked yet
        /// </summary>
        /// <param name="group">The Enterprise Admin Group being updated.</param>
        /// <param name="isNew">A boolean value reflecting wether the calling method is Add or not</param>
        private void UpdateHosts(ManagementModel.EnterpriseAdminGroup group, bool isNew)
        {
            // The list is copied before LoadProperty runs, because loading Hosts from the server
            // can refill group.Hosts and lose the caller's wanted set.
            var updatedEnterpriseAdminGroupHosts = group.Hosts.ToList();

            // Hosts are matched by HostID, not by reference, so copies of the same host count as
            // one. For example, current {A,B} and wanted {B,C} deletes the link to A, adds one to
            // C and leaves B alone.
            var currentHostsByEnterpriseAdminGroup = isNew ?
                                    new List<Host>()
                                    : Context.LoadProperty( group, g => g.Hosts )
                                            .Cast<Host>()
                                            .ToList();
            
           // Updated enterpriseAdminGroup hosts in server and association
            foreach (var currentHost in currentHostsByEnterpriseAdminGroup)
            {
                // The loop variable is copied before the lambda captures it.
                var theHost = currentHost;
                if (!updatedEnterpriseAdminGroupHosts.Exists(h => h.HostID == theHost.HostID))
                {
                    // Only the link is removed; the host record itself is kept.
                    Context.DeleteLink(group, g => g.Hosts, theHost);
                }
            }

           // Create new assocation between hosts and enterpriseAdminGroup
            foreach (var updatedHost in updatedEnterpriseAdminGroupHosts)
            {
                var theHost = updatedHost;
                if (!currentHostsByEnterpriseAdminGroup.Exists(h => h.HostID == theHost.HostID))
                {
                    // The host must be tracked before AddLink; UpdateObject then marks it changed
                    // so it is sent along with the new link.
                    Context.AttachIfNeeded("Hosts", updatedHost);
                    Context.AddLink(group, g => g.Hosts, updatedHost);
                    Context.UpdateObject(updatedHost);
                }
            }
        }
    }
}
