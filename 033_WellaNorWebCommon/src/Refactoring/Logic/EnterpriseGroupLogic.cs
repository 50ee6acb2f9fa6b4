/*
 * Keeps each enterprise group in two stores: the group record and its host links in the management
 * model, and its scopes and role assignments in the security model. Each public method opens its
 * own unit of work, gets both contexts from it, stages its changes, and writes them with one
 * Commit at the end. Create and Update pass the selected host ids to SyncHosts, which compares
 * them with the group's current hosts and stages link removals and additions. Both methods
 * normalize the administrator list once and give the same list to all five module role
 * assignments.
 */
using System;
using System.Collections.Generic;
using System.Data.Services.Client;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using WellaNor.ManagementModel;
using WellaNor.Repository;
using WellaNor.Repository.SecurityModel;
using WellaNor.Web.Common.Refactoring.Models;
using WellaNor.Web.Common.Refactoring.Repositories;

namespace WellaNor.Web.Common.Refactoring.Logic
{
    /// <summary>
    /// Each group has a VMPS scope named after the group's AdminName, and group administrators are
    /// read from that scope's "Enterprise Administrator" assignment, so renaming a group moves its
    /// scopes to the new name.
    /// </summary>
    public class EnterpriseGroupLogic : IBaseLogic<EnterpriseGroupViewModel, EnterpriseGroupInputModel>
    {
        /// <summary>
        /// Every public method creates and disposes its own unit of work from this factory, so no
        /// context lives between calls.
        /// </summary>
        private readonly IUnitOfWorkFactory unitOfWorkFactory;

        public EnterpriseGroupLogic(IUnitOfWorkFactory unitOfWorkFactory)
        {
            this.unitOfWorkFactory = unitOfWorkFactory;
        }

        public IEnumerable<EnterpriseGroupViewModel> GetAll(params string[] tasks)
        {

            using (var unitOfWork = this.unitOfWorkFactory.CreateUnitOfWork())
            {
                // Get groups
                var groupsQuery = unitOfWork.GetRepository<EnterpriseAdminGroup>()
                    .GetQueryable()
                    .Expand(group => group.Hosts);

				// Get Security Context for role assignments
				var securityContext = unitOfWork.GetContext<SecurityModelContext>();
				// ToList runs the query while the unit of work is still open; the final ToList runs
				// the administrator lookups before the using block disposes the unit of work.
				return groupsQuery.ToList().Select(group =>
	                {
	                    var administrators = GetEnterpriseGroupAdministrators(securityContext, group.AdminName);

	                    return new EnterpriseGroupViewModel(group, administrators);
                    }).ToList();
            }
        }

        public EnterpriseGroupViewModel GetById(object id)
        {
            using (var unitOfWork = unitOfWorkFactory.CreateUnitOfWork())
            {
                var group = unitOfWork.GetRepository<EnterpriseAdminGroup>().GetById(id);
                if (group == null)
                {
                    return null;
                }

                // The repository's GetById returns the group without its hosts, so LoadProperty
                // fetches the Hosts collection for the view model. The null check comes first, so
                // an unknown id gives null instead of an exception.
                unitOfWork.GetContext<ManagementModelEntities>().LoadProperty(group, grp => grp.Hosts);
                // Get Security Context for role assignments
                var securityContext = unitOfWork.GetContext<SecurityModelContext>();
                var administrators = GetEnterpriseGroupAdministrators(securityContext, group.AdminName);
                return new EnterpriseGroupViewModel(group, administrators);
            }
        }

        public void Create(EnterpriseGroupInputModel item)
        {
            using (var unitOfWork = unitOfWorkFactory.CreateUnitOfWork())
            {
                // create the group
                var group = Convert(item);
                // Creating the group only stages it. If any later step throws, the using block
                // disposes the unit of work before Commit runs, so nothing is saved.
                unitOfWork.GetRepository<EnterpriseAdminGroup>().Create(group);
                // Convert leaves the group's host links empty, so the selected ids are added here
                // as links.
                SyncHosts(unitOfWork, group, item.HostIds);

                // synchronize role assignments and administrators
                var context = unitOfWork.GetContext<SecurityModelContext>();
                var groupName = group.AdminName;
                var normalizedAdmins = GroupLogicHelpers.NormalizeMembers(item.Administrators);
                // Each module gets a scope named after the group and a role assignment with that
                // module's task. VMPS uses "Enterprise Administrator", the assignment that
                // GetEnterpriseGroupAdministrators reads back. Amazon uses "User With UI Access",
                // and UcsModel, ScvmmModel and VCloudModel use "Manage Blueprint".
                var vmpsScope = context.CreateScope("VMPS", groupName);
                var vmpsRoleAssignment = context.CreateRoleAssignment("VMPS", vmpsScope, "Enterprise Administrator");
                context.SynchronizeUsersInRoleAssignment(vmpsRoleAssignment, normalizedAdmins);
                var ucsModelScope = context.CreateScope("UcsModel", groupName);
                var ucsModelRoleAssignment = context.CreateRoleAssignment("UcsModel", ucsModelScope, "Manage Blueprint");
                context.SynchronizeUsersInRoleAssignment(ucsModelRoleAssignment, normalizedAdmins);
                var amazonScope = context.CreateScope("Amazon", groupName);
                var amazonRoleAssignment = context.CreateRoleAssignment("Amazon", amazonScope, "User With UI Access");
                context.SynchronizeUsersInRoleAssignment(amazonRoleAssignment, normalizedAdmins);
                var scvmmModelScope = context.CreateScope("ScvmmModel", groupName);
                var scvmmModelRoleAssignment = context.CreateRoleAssignment("ScvmmModel", scvmmModelScope, "Manage Blueprint");
                context.SynchronizeUsersInRoleAssignment(scvmmModelRoleAssignment, normalizedAdmins);
                var vCloudScope = context.CreateScope("VCloudModel", groupName);
                var vCloudRoleAssignment = context.CreateRoleAssignment("VCloudModel", vCloudScope, "Manage Blueprint");
                context.SynchronizeUsersInRoleAssignment(vCloudRoleAssignment, normalizedAdmins);

                unitOfWork.Commit();
            }
        }

        public void Update(EnterpriseGroupInputModel item)
        {
            // The scopes carry the stored name, read before the update renames the group.
            var oldName = this.GetById(item.Id).Name;
            using (var unitOfWork = unitOfWorkFactory.CreateUnitOfWork())
            {
                // Update enterprise group
                var group = Convert(item);
                unitOfWork.GetRepository<EnterpriseAdminGroup>().Update(group);
                // Convert yields a group with no hosts, so the stored Hosts links must be loaded
                // before SyncHosts can tell which links to remove and which to add.
                unitOfWork.GetContext<ManagementModelEntities>().LoadProperty(group, g => g.Hosts);
                SyncHosts(unitOfWork, group, item.HostIds);

                // Update Administrators
                var context = unitOfWork.GetContext<SecurityModelContext>();
                var normalizedAdmins = GroupLogicHelpers.NormalizeMembers(item.Administrators);

                var name = group.AdminName;
                // A renamed group's scopes are deleted under the old name, as Delete does; the
                // synchronization below creates them under the new name.
                if (oldName != name)
                {
                    context.DeleteScope("VMPS", oldName);
                    context.DeleteScope("UcsModel", oldName);
                    context.DeleteScope("Amazon", oldName);
                    context.DeleteScope("ScvmmModel", oldName);
                    context.DeleteScope("VCloudModel", oldName);
                }

                // Synchronize role assignments and administrators
                context.SynchronizeUsersInRoleAssignment("VMPS", name, "Enterprise Administrator", normalizedAdmins);
                context.SynchronizeUsersInRoleAssignment("UcsModel", name, "Manage Blueprint", normalizedAdmins);
                context.SynchronizeUsersInRoleAssignment("Amazon", name, "User With UI Access", normalizedAdmins);
                context.SynchronizeUsersInRoleAssignment("ScvmmModel", name, "Manage Blueprint", normalizedAdmins);
                context.SynchronizeUsersInRoleAssignment("VCloudModel", name, "Manage Blueprint", normalizedAdmins);

                unitOfWork.Commit();
            }
        }

        public void Delete(EnterpriseGroupInputModel item)
        {
            using (var unitOfWork = unitOfWorkFactory.CreateUnitOfWork())
            {
                // Only the id, name and description are set on the entity passed to the
                // repository. The host links are not loaded first.
                var group = Convert(item);
                unitOfWork.GetRepository<EnterpriseAdminGroup>().Delete(group);

                // need to delete roleassignments and scopes
                // of course we don't hold on to principals at the manage model level.
                // It shouldn't matter if not everything gets deleted since all of the principals are in
                // our active directory group, which we won't be deleting.
                var context = unitOfWork.GetContext<SecurityModelContext>();
                // The scopes are found by the name in the input model, not by a stored value, so
                // the input must carry the group's current name.
                var name = group.AdminName;
                // All five scopes made in Create are deleted.
                context.DeleteScope("VMPS", name);
                context.DeleteScope("UcsModel", name);
                context.DeleteScope("Amazon", name);
                context.DeleteScope("ScvmmModel", name);
                context.DeleteScope("VCloudModel", name);

                // Commit
                unitOfWork.Commit();
            }
        }

        private static IList<string> GetEnterpriseGroupAdministrators(SecurityModelContext context, string enterpriseGroupName)
        {
            const string taskName = "Enterprise Administrator";
            // The members come only from the VMPS scope's "Enterprise Administrator" assignment.
            // The other four modules' assignments are not read.
            var result = context.GetGroupMembersForRoleAssignment("VMPS", enterpriseGroupName, taskName);
            // Sorts the returned list in place with the default string comparison, so view models
            // show administrators in a stable alphabetical order.
            result.Sort();
            return result;
        }

        /// <summary>
        /// Copies only the id, name and description into a new entity. Host links are handled
        /// separately by SyncHosts, and administrators are kept in the security model.
        /// </summary>
        private static EnterpriseAdminGroup Convert(EnterpriseGroupInputModel item)
        {
            return new EnterpriseAdminGroup
            {
                EnterpriseAdminID = item.Id,
                AdminName = item.Name,
                AdminDescription = item.Description
            };
        }

        /// <summary>
        /// Example: the group links hosts A and B and the selection is B and C. GetRemovedHosts
        /// returns A, GetAddedHosts returns C, and B is left alone. Changes are only staged on the
        /// context until the caller commits.
        /// </summary>
        private static void SyncHosts(IUnitOfWork unitOfWork, EnterpriseAdminGroup group, IList<Guid> selectedHosts)
        {
            var context = unitOfWork.GetContext<ManagementModelEntities>();
            var addedHosts = GetAddedHosts(context, group, selectedHosts);
            var removedHosts = GetRemovedHosts(group, selectedHosts);

            // Remove selected items
            foreach (var host in removedHosts)
            {
                // Removes only the link between the group and the host. The host entity itself
                // stays.
                context.DeleteLink(group, "Hosts", host);
            }

            // Add new grouped items
            foreach (var host in addedHosts)
            {
                context.AddLink(group, "Hosts", host);
                // Only newly linked hosts are changed here. A null IsVRMManaged becomes true, and
                // an explicit false is kept.
                if (host.IsVRMManaged == null)
                {
                    host.IsVRMManaged = true;
                    context.UpdateObject(host);
                }
            }
        }

        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists")]
        private static List<Host> GetAddedHosts(ManagementModelEntities context, EnterpriseAdminGroup group, IList<Guid> selectedHosts)
        {
            // Loads every host that has no ClusterHost. A selected id that is not among these
            // makes First throw InvalidOperationException, which aborts the operation before
            // Commit.
            var allHosts = context.Hosts.Where(h => h.ClusterHost == null).ToList();
            var addedHosts = new List<Host>();
            foreach (var selectedHostID in selectedHosts)
            {
                // Ids already linked to the group are skipped, so a duplicate or unchanged
                // selection adds no second link.
                if (group.Hosts.FirstOrDefault(h => h.HostID == selectedHostID) == null)
                {
                    var host = allHosts.Where(h => h.HostID == selectedHostID).First();
                    addedHosts.Add(host);
                }
            }
            return addedHosts;
        }

        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists")]
        private static List<Host> GetRemovedHosts(EnterpriseAdminGroup group, IList<Guid> selectedHosts)
        {
            var removedHosts = new List<Host>();
            foreach (var host in group.Hosts )
            {
                // A host stays linked only if its id is in the selection, so an empty selection
                // removes every link.
                if (!selectedHosts.Contains(host.HostID))
                {
                    removedHosts.Add(host);
                }
            }
            return removedHosts;
        }
    }

    internal static class GroupLogicHelpers
    {
        internal static IList<string> NormalizeMembers(IList<String> members)
        {
            // A null list becomes an empty list. Each other entry goes through NormalizePrincipal,
            // keeping its order and any duplicates.
            return members == null ?
                new List<string>() :
                members.Select(m => SecurityModelContext.NormalizePrincipal(m)).ToList();
        }
    }
}
