/*
 * Maps approval-type provisioning groups between the management store and view/input models, and
 * keeps a security scope named after each group in step with it. The scope holds an "Approver"
 * role assignment listing the group's approvers, plus one delegate role assignment per delegated
 * person. Every public method opens its own unit of work from the injected factory and works
 * through the ProvisioningGroup repository and the management and security contexts that unit
 * hands out. Write methods commit at the end. Reads combine the stored group with approver names
 * and, for a single group, the delegate lists. Create writes the group and scope, then writes
 * delegates in a second unit of work; Update reads the stored name first so that a rename can move
 * the scope.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Linq.Expressions;
using System.ServiceModel;
using WellaNor.ManagementModel;
using WellaNor.VMPS.Model;
using WellaNor.Web.Common.Refactoring.Models;
using WellaNor.Web.Common.Refactoring.Repositories;
using WellaNor.Web.Common.Utilities;

namespace WellaNor.Web.Common.Refactoring.Logic
{
    /// <summary>
    /// Holds only the factory, so no state carries over between calls and each call sees freshly
    /// loaded data.
    /// </summary>
    [SuppressMessage("StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Classes are grouped by model type")]
    public class ApprovalGroupLogic : IBaseLogic<ApprovalGroupViewModel, ApprovalGroupInputModel>
    {
        private readonly IUnitOfWorkFactory unitOfWorkFactory;

        public ApprovalGroupLogic(IUnitOfWorkFactory unitOfWorkFactory)
        {
            this.unitOfWorkFactory = unitOfWorkFactory;
        }

        public IEnumerable<ApprovalGroupViewModel> GetAll(params string[] tasks)
        {
            IEnumerable<ProvisioningGroup> groupsList;

            using (var uow = this.unitOfWorkFactory.CreateUnitOfWork(new Tuple<Type, string[]>[] { }))
            {
                // Only rows whose type equals Approval are returned; groups of any other type in
                // the same repository are filtered out.
                var provisioningQuery = uow.GetRepository<ProvisioningGroup>().GetQueryable().Where(pg => pg.GroupType == (int)ProvisioningGroupType.Approval && true);

                // The query runs once here, and the list is then walked with one approver lookup
                // per group, so the number of security calls grows with the number of approval
                // groups.
                groupsList = provisioningQuery.ToList();

                var securityContext = uow.GetContext<WellaNor.Repository.SecurityModel.SecurityModelContext>();

                // Each item is built here with ToList, before this using block disposes the unit
                // of work, so the manager lookups run against an open security context.
                return groupsList.Select(group =>
                    {
                        var approvalGroupManagers = GetApprovalGroupManagers(securityContext, group.GroupName);

                        return new ApprovalGroupViewModel(group, approvalGroupManagers);
                    }).ToList();
            }
        }

        /// <summary>
        /// Returns null when no group has the id. Otherwise the view gets both approvers and role
        /// delegates, unlike GetAll, which fills in only approvers. If no scope carries the group's
        /// name, the delegate list comes back empty.
        /// </summary>
        public ApprovalGroupViewModel GetById(object id)
        {
            using (var uow = unitOfWorkFactory.CreateUnitOfWork(new Tuple<Type, string[]>[] { }))
            {
                var repository = uow.GetRepository<ProvisioningGroup>();
                var managementModelContext = uow.GetContext<ManagementModelEntities>();
                var item = repository.GetById(id);
                if (item == null)
                {
                    return null;
                }

                // Explicitly loads the related property rows onto the tracked group so the view
                // model built below can read them.
                managementModelContext.LoadProperty(item, grp => grp.ProvisioningGroupProperties);
                var securityContext = uow.GetContext<WellaNor.Repository.SecurityModel.SecurityModelContext>();
                var approvers = GetApprovalGroupManagers(securityContext, item.GroupName);
                var roleDelegates = GetRoleDelegates(securityContext, item.GroupName);
                return new ApprovalGroupViewModel(item, approvers) { RoleDelegates = roleDelegates };
            }
        }

        /// <summary>
        /// If the second unit of work fails, the group, its properties, the scope and the approvers
        /// are already committed by the first one.
        /// </summary>
        public void Create(ApprovalGroupInputModel item)
        {
            using (var uow = this.unitOfWorkFactory.CreateUnitOfWork(new Tuple<Type, string[]>[] { }))
            {
                var newItem = Convert(item);
                uow.GetRepository<ProvisioningGroup>().Create(newItem);
                var managementContext = uow.GetContext<ManagementModelEntities>();
                var groupProperties = ApprovalGroupLogic.ConvertProperties(item);
                foreach (var groupProperty in groupProperties)
                {
                    managementContext.AddToProvisioningGroupProperties(groupProperty);
                    // Links each new property row to the new group so the relation is set when the
                    // unit commits.
                    managementContext.SetLink(groupProperty, prop => prop.ProvisioningGroup, newItem);
                }

                var role = "Approver";
                var authzProviderName = "VMPS";
                var scopeName = item.Name;

                ////create Approval group SG and Role Assignment  
                var securityContext = uow.GetContext<WellaNor.Repository.SecurityModel.SecurityModelContext>();
                // The scope is named after the group, and Delete and the approver and delegate
                // lookups find it by that name, so a group name must stay unique and Update moves the
                // scope to a new name.
                var approvalScope = securityContext.CreateScope(authzProviderName, scopeName);
                var approvalRoleAssignment = securityContext.CreateRoleAssignment(authzProviderName, approvalScope, role);
                // The new Approver assignment's members are made to match item.Approvers.
                securityContext.SynchronizeUsersInRoleAssignment(approvalRoleAssignment, item.Approvers);
                uow.Commit();
            }

            // The delegate step runs in its own unit of work, after the group and scope have been
            // committed.
            using (var uow = this.unitOfWorkFactory.CreateUnitOfWork(new Tuple<Type, string[]>[] { }))
            {
                UpdateRoleDelegates(uow.GetContext<WellaNor.Repository.SecurityModel.SecurityModelContext>(), item);
                uow.Commit();
            }
        }

        /// <summary>
        /// Replaces the group row and all of its properties. If GetById finds no group for the id,
        /// it returns null and reading .Name throws before anything is written.
        /// </summary>
        public void Update(ApprovalGroupInputModel item)
        {
            // The scope carries the stored name, read before the update renames the group.
            var oldName = this.GetById(item.Id).Name;
            using (var uow = this.unitOfWorkFactory.CreateUnitOfWork(new Tuple<Type, string[]>[] { }))
            {
                ////update the backend node
                var itemToUpdate = Convert(item);
                uow.GetRepository<ProvisioningGroup>().Update(itemToUpdate);
                var context = uow.GetContext<ManagementModelEntities>();
                var groupProperties = ApprovalGroupLogic.ConvertProperties(item);
                // Loads the stored property rows so each can be deleted. ToList copies them first,
                // so deleting objects does not alter the collection being looped over. The input's
                // properties are then added as new rows.
                context.LoadProperty(itemToUpdate, e => e.ProvisioningGroupProperties);
                foreach (var property in itemToUpdate.ProvisioningGroupProperties.ToList())
                {
                    context.DeleteObject(property);
                }

                foreach (var groupProperty in groupProperties)
                {
                    context.AddToProvisioningGroupProperties(groupProperty);
                    context.SetLink(groupProperty, prop => prop.ProvisioningGroup, itemToUpdate);
                }

                var role = "Approver";
                var authzProviderName = "VMPS";
                // A renamed group's scope is deleted under the old name, as Delete does; the
                // approver and delegate synchronization below creates it under the new name, with
                // the old scope's delegates when none are given.
                var scopeName = item.Name;

                var securityContext = uow.GetContext<WellaNor.Repository.SecurityModel.SecurityModelContext>();
                // Example: a stored name of "Finance" and an input name of "Finance EU" take this
                // branch. Delegates come from the Finance scope if the input listed none, then
                // that scope is deleted.
                if (oldName != scopeName)
                {
                    item.RoleDelegates = item.RoleDelegates ?? GetRoleDelegates(securityContext, oldName);
                    securityContext.DeleteScope(authzProviderName, oldName);
                }

                // This overload takes the provider, scope and role names rather than an assignment
                // object.
                securityContext.SynchronizeUsersInRoleAssignment(authzProviderName, scopeName, role, item.Approvers);

                // When item.RoleDelegates is null and no rename filled it in, the existing
                // delegate assignments are left as they are.
                UpdateRoleDelegates(securityContext, item);

                uow.Commit();
            }
        }

        /// <summary>
        /// Deletes the group row and the first scope whose name equals the group name, and commits
        /// both together. A missing scope is skipped. Matching uses the name only, not the
        /// provider.
        /// </summary>
        public void Delete(ApprovalGroupInputModel item)
        {
            using (var uow = this.unitOfWorkFactory.CreateUnitOfWork(new Tuple<Type, string[]>[] { }))
            {
                var itemToDelete = Convert(item);
                uow.GetRepository<ProvisioningGroup>().Delete(itemToDelete);
                var securityContext = uow.GetContext<WellaNor.Repository.SecurityModel.SecurityModelContext>();
                var groupName = item.Name;
                var scope = securityContext.Scopes.Where(s => s.Name == groupName).FirstOrDefault();

                if (scope != null)
                {
                    securityContext.DeleteObject(scope);
                }

                uow.Commit();
            }
        }

        private static IList<string> GetApprovalGroupManagers(WellaNor.Repository.SecurityModel.SecurityModelContext context, string groupName)
        {
            // Reads the members of the group's Approver assignment under the VMPS provider and
            // sorts them in place with the default string comparer.
            var approvers = context.GetGroupMembersForRoleAssignment("VMPS", groupName, "Approver");
            approvers.Sort();
            return approvers;
        }

        ////calls to the backend required to get users on rolr delegates
        private static IList<RoleDelegationInputModel> GetRoleDelegates(WellaNor.Repository.SecurityModel.SecurityModelContext context, string groupName)
        {
            // Builds one entry per delegate role assignment on the scope. The delegated person's
            // name is recovered from the assignment name, and that assignment's members, in order,
            // become the person's delegates.
            var roleAssignments = GetRoleDelegateMembers(context, groupName);
            var roleDelegates = new List<RoleDelegationInputModel>();
            foreach (var roleAssignment in roleAssignments)
            {
                var roleDelegate = new RoleDelegationInputModel();
                roleDelegate.Name = WellaNor.Repository.SecurityModel.SecurityModelContext.GetMemberNameFromDelegateRole(roleAssignment.Name);
                roleDelegate.Delegates = context
                    .GetGroupMembersForRoleAssignment("VMPS", groupName, roleAssignment.Name)
                    .OrderBy(s => s)
                    .ToList();
                roleDelegates.Add(roleDelegate);
            }

            return roleDelegates;
        }

        ////call to the backend required to get role assignments of role delegate roles
        private static IEnumerable<WellaNor.Repository.SecurityModel.RoleAssignment> GetRoleDelegateMembers(
            WellaNor.Repository.SecurityModel.SecurityModelContext securityContext, string groupName)
        {
            // A null or empty group name returns an empty list without querying. Otherwise every
            // role assignment on the scope is read, and only those whose names are delegate roles
            // are kept.
            var roleDelegatesRoleAssignments = new List<WellaNor.Repository.SecurityModel.RoleAssignment>();

            if (!string.IsNullOrEmpty(groupName))
            {
                var preDefinedAndCustomRolesForScope = securityContext.RoleAssignments.Where(r => r.ScopeName == groupName);

                foreach (var role in preDefinedAndCustomRolesForScope)
                {
                    if (WellaNor.Repository.SecurityModel.SecurityModelContext.IsDelegateRole(role.Name))
                    {
                        roleDelegatesRoleAssignments.Add(role);
                    }
                }
            }

            return roleDelegatesRoleAssignments;
        }

        /// <summary>
        /// Does nothing when RoleDelegates is null. Otherwise it first removes assignments for
        /// people no longer listed, then creates a delegate assignment under the Approver role for
        /// each listed person and syncs its members. Entries with exactly equal names are collapsed
        /// to the first one, while the removal step compares names ignoring case.
        /// </summary>
        private static void UpdateRoleDelegates(WellaNor.Repository.SecurityModel.SecurityModelContext context, ApprovalGroupInputModel item)
        {
            string role = "Approver";
            var scopeName = item.Name;
            var roleDelegates = item.RoleDelegates;

            if (roleDelegates != null)
            {
                DeleteRemovedRoleAssignments(context, item);

                foreach (var roleDelegate in roleDelegates.Distinct((rd1, rd2) => rd1.Name == rd2.Name))
                {
                    // NormalizeMembers gets a one-item list, and Single requires exactly one
                    // result back, so this throws if normalization drops the name or yields more
                    // than one.
                    var person = GroupLogicHelpers.NormalizeMembers(new List<string>(new[] { roleDelegate.Name })).Single();
                    var delegates = GroupLogicHelpers.NormalizeMembers(roleDelegate.Delegates);

                    // This is called for every listed person, including ones who already have an
                    // assignment on the scope.
                    var roleAssignment = context.CreateDelegateRoleAssignment("VMPS", scopeName, role, person);
                    context.SynchronizeUsersInRoleAssignment(roleAssignment, delegates);
                }
            }
        }

        /// <summary>
        /// delete the role delegates that were removed from the UI
        /// </summary>
        private static void DeleteRemovedRoleAssignments(WellaNor.Repository.SecurityModel.SecurityModelContext securityContext, ApprovalGroupInputModel item)
        {
            // Example: stored delegate roles exist for Ann and Bob, and the input lists only
            // "ann". Ann's assignment is kept because the match ignores case, and Bob's is
            // deleted.
            var groupName = item.Name;
            var roleDelegates = item.RoleDelegates;

            if (roleDelegates != null)
            {
                var roleAssignments = GetRoleDelegateMembers(securityContext, groupName);

                // get those delegates no longer being listed and mark them for deletion
                List<WellaNor.Repository.SecurityModel.RoleAssignment> markForDeletion = new List<WellaNor.Repository.SecurityModel.RoleAssignment>();

                foreach (var roleAssignment in roleAssignments)
                {
                    var memberName = WellaNor.Repository.SecurityModel.SecurityModelContext.GetMemberNameFromDelegateRole(roleAssignment.Name);
                    var delete = roleDelegates.FirstOrDefault(d => d.Name.Equals(memberName, StringComparison.CurrentCultureIgnoreCase)) == null;
                    if (delete)
                    {
                        markForDeletion.Add(roleAssignment);
                    }
                }

                foreach (var delete in markForDeletion)
                {
                    securityContext.DeleteObject(delete);
                }

                // Saves the deletions right away, before the caller creates the new delegate
                // assignments and commits.
                securityContext.SaveChanges();
            }
        }

        /// <summary>
        /// Builds a detached group typed as Approval from the input's fields. Properties are left
        /// out here; ConvertProperties builds them separately.
        /// </summary>
        private static WellaNor.ManagementModel.ProvisioningGroup Convert(ApprovalGroupInputModel item)
        {
            return new ManagementModel.ProvisioningGroup
            {
                GroupID = item.Id,
                GroupType = (byte)ProvisioningGroupType.Approval,
                GroupName = item.Name,
                GroupDescription = item.Description,
                AdministratorEmail = item.EmailAddress
            };
        }

        private static IList<WellaNor.ManagementModel.ProvisioningGroupProperty> ConvertProperties(ApprovalGroupInputModel item)
        {
            // Throws if item.Properties is null. An empty list yields no rows, and in Update that
            // leaves the group with no properties at all.
            return item.Properties.Select(prop => new WellaNor.ManagementModel.ProvisioningGroupProperty
            {
                Id = prop.Id,
                PropertyName = prop.Name,
                PropertyValue = prop.Value,
                IsEncrypted = prop.IsEncrypted,
                IsRuntime = prop.IsRuntime
            }).ToList();
        }
    }
}
