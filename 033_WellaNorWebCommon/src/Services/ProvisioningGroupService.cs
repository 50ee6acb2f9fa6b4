using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using WellaNor.ManagementModel;
using WellaNor.Repository;
using WellaNor.Repository.SecurityModel;
using WellaNor.Web.Common.Models;
using WellaNor.Web.Common.Repositories;
using WellaNor.Web.Common.Resources;

namespace WellaNor.Web.Common.Services
{
    /// <summary>
    /// Centralized Provisioning Group services for the Web application.
    /// </summary>
    public class ProvisioningGroupService : IProvisioningGroupService
    {
        public ProvisioningGroupService(IBusinessSessionFactory sessionFactory, IUserService userService)
        {
            this.SessionFactory = sessionFactory;
            this.UserService = userService;
        }

        protected IBusinessSessionFactory SessionFactory { get; set; }

        protected IUserService UserService { get; set; }

        /// <summary>
        /// Gets all provisioning groups. This may use more than one query to get all relevant information.
        /// </summary>
        /// <param name="isEnterpriseAdmin">Is the current user an enterprise admin?</param>
        /// <returns>Provisioning groups</returns>
        public virtual IServerBackedCollection<ProvisioningGroupView> GetAllProvisioningGroups(bool isEnterpriseAdmin)
        {
            // Enterprise admins need the access-control and group-management tasks; everyone else
            // is scoped by the right to manage any group's machines. The array picks which tasks
            // the session is built for.
            var tasks = isEnterpriseAdmin
                                     ? new[] { "Access Control", "Manage Groups" }
                                     : new[] { "Manage Any Group Virtual Machine" };

            // Both expands follow HostReservations.First() only to name the navigation path, so
            // the host and its stats load with each reservation in the same request. The
            // reservations themselves are not filtered to the first one.
            return GetAllProvisioningGroups(isEnterpriseAdmin, tasks)
                    .Expand<ProvisioningGroup>(pg => pg.HostReservations.First().Host)
                    .Expand<ProvisioningGroup>(pg => pg.HostReservations.First().HostReservationStats);
        }

        /// <summary>
        /// Gets all provisioning groups. This may use more than one query to get all relevant information.
        /// </summary>
        /// <returns>Provisioning groups</returns>
        public virtual IServerBackedCollection<ProvisioningGroupView> GetAllProvisioningGroups(
            bool loadGroupManagers, string[] tasks)
        {
            try
            {
                // A null tasks array gives a session with no task tuple at all, rather than one
                // carrying an empty list. The tuple ties the task names to the
                // ManagementModelEntities context.
                var bst = tasks == null ? null : new Tuple<Type, string[]>(typeof(ManagementModelEntities), tasks);
                var session = SessionFactory.CreateSession(bst);

                // The query is built here and only runs when the caller enumerates it. A
                // DataServiceQueryException raised at that point is outside this try block and is
                // not converted.
                return session
                        .GetRepository<ProvisioningGroup>()
                        .GetAll()
                        .Filter(pg => pg.GroupType == (byte)ProvisioningGroupType.Group)  // Filter out Marketplace ProvisioningGroups.
                        .Sort(pg => pg.GroupName, false)
                        .Project(
                            pg => new ProvisioningGroupView
                            {
                                Group = pg,
                                GroupManagers = loadGroupManagers ? GetProvisioningGroupUsers(pg.GroupName, "Group Administrator", session) : null
                            });
            }
            catch (System.Data.Services.Client.DataServiceQueryException e)
            {
                throw new ServiceValidationException(e.Message);
            }
        }

        /// <summary>
        /// Gets all provisioning groups to which a specified user belongs.
        /// </summary>
        /// <param name="user">Qualified user name.</param>
        /// <returns>Matching provisioning groups.</returns>
        public virtual IEnumerable<ProvisioningGroupView> GetMemberProvisioningGroups(string user)
        {
            try
            {
                // The session is created for the given user, so GetAll returns only the groups
                // that session exposes. No group-type filter is applied here.
                var session = SessionFactory.CreateSessionForUser(user);
                var query = session.GetRepository<ProvisioningGroup>()
                            .GetAll()
                            .Project(
                            pg => new ProvisioningGroupView
                            {
                                Group = pg
                            }
                            );
                // ToList runs the query inside the try block, so a query failure here comes out as
                // a ServiceValidationException.
                return query.ToList();
            }
            catch (System.Data.Services.Client.DataServiceQueryException e)
            {
                throw new ServiceValidationException(e.Message);
            }
        }


        public virtual ProvisioningGroupView GetProvisioningGroup(Guid? groupId)
        {
            ProvisioningGroup group = null;

            // The lists start empty, never null, so a new group or a group not found still gets
            // usable member lists.
            IEnumerable<string> groupManagers = new List<string>();
            IEnumerable<string> supportUsers = new List<string>();
            IEnumerable<string> groupUsers = new List<string>();
            
            // A null id means "new group". The new group gets a fresh GroupID and the normal Group
            // type, is not saved here, and has empty member lists.
            if (groupId == null) // Create a new group!
            {
                group = new ProvisioningGroup
                            {
                                GroupID = Guid.NewGuid(), GroupType = (byte)ProvisioningGroupType.Group
                            }; // Create a new instance.
            }
            else // Get an existing group.
            {
                var session = SessionFactory.CreateSession();
                group = session.GetRepository<ProvisioningGroup>().GetById(groupId);
                // An unknown id leaves group null, so the method returns null instead of a view.
                // Callers such as DeleteProvisioningGroup depend on the validation step to reject
                // that.
                if (group != null)
                {
                    // Look up the membership of the group from the security model. Don't need GroupID since name is unique.
                    var groupName = group.GroupName;

                    // Membership is always read from the VMPS scope only. The other provider
                    // scopes are written to match it on create and update and are not read back.
                    groupManagers = GetProvisioningGroupUsers(groupName, "Group Administrator", session);
                    supportUsers = GetProvisioningGroupUsers(groupName, "VRM Support", session);
                    groupUsers = GetProvisioningGroupUsers(groupName, "VRM User", session);
                }
            }

            return group != null
                       ? new ProvisioningGroupView
                       {                           
                           Group = group,
                           GroupManagers = groupManagers,
                           SupportUsers = supportUsers,
                           GroupUsers = groupUsers,
                       }
                       : null;
        }

        public virtual void CreateProvisioningGroup(ProvisioningGroupView provisioningGroup)
        {
            // Before executing next steps, make sure group / users are valid.
            ValidateProvisioningGroup(provisioningGroup);

            // All changes below, including the group row and every scope and role assignment, go
            // through one session and are sent by the single Save at the end.
            var session = SessionFactory.CreateSession();

            // Save group
            session.GetRepository<ProvisioningGroup>().Add(provisioningGroup.Group);

            // Save group memberships
            var securityModel = session.GetContext<SecurityModelContext>();
            var groupName = provisioningGroup.Group.GroupName;

            var groupManagers = provisioningGroup.GroupManagers;
            var supportUsers = provisioningGroup.SupportUsers;
            var groupUsers = provisioningGroup.GroupUsers;

            // Scopes are keyed by group name, so the same name is used for the VMPS, Amazon,
            // UcsModel, ScvmmModel and EvteToModel scopes. Renaming a group would leave those keys
            // behind.
            var scope = securityModel.CreateScope("VMPS", groupName);

            // Create the RoleAssignments
            var groupAdminRoleAssignment = securityModel.CreateRoleAssignment("VMPS", scope, "Group Administrator");
            var supportRoleAssignment = securityModel.CreateRoleAssignment("VMPS", scope, "VRM Support");
            var groupUserRoleAssignment = securityModel.CreateRoleAssignment("VMPS", scope, "VRM User");

            // Associate user accounts with the RoleAssignments
            securityModel.SynchronizeUsersInRoleAssignment(groupAdminRoleAssignment, groupManagers);
            securityModel.SynchronizeUsersInRoleAssignment(supportRoleAssignment, supportUsers);
            securityModel.SynchronizeUsersInRoleAssignment(groupUserRoleAssignment, groupUsers);

            // Amazon and EvteToModel use "Support User" and "Basic User", while VMPS uses "VRM
            // Support" and "VRM User" for the same lists.
            var amazonScope = securityModel.CreateScope("Amazon", groupName);
            var amazonGroupAdminRoleAssignment = securityModel.CreateRoleAssignment("Amazon", amazonScope, "Group Administrator");
            var amazonSupportRoleAssignment = securityModel.CreateRoleAssignment("Amazon", amazonScope, "Support User");
            var amazonUserRoleAssignment = securityModel.CreateRoleAssignment("Amazon", amazonScope, "Basic User");

            securityModel.SynchronizeUsersInRoleAssignment(amazonGroupAdminRoleAssignment, groupManagers);
            securityModel.SynchronizeUsersInRoleAssignment(amazonSupportRoleAssignment, supportUsers);
            securityModel.SynchronizeUsersInRoleAssignment(amazonUserRoleAssignment, groupUsers);

            // UcsModel and ScvmmModel get only a "Manage Blueprint" assignment, and it holds the
            // group managers alone. Support staff and members get no role there.
            var ucsMgrAssignmentScope = securityModel.CreateScope("UcsModel", groupName);
            var ucsMgrAssignment = securityModel.CreateRoleAssignment("UcsModel", ucsMgrAssignmentScope, "Manage Blueprint");
            securityModel.SynchronizeUsersInRoleAssignment(ucsMgrAssignment, groupManagers);

            var scvmmAssignmentScope = securityModel.CreateScope("ScvmmModel", groupName);
            var scvmmMgrAssignment = securityModel.CreateRoleAssignment("ScvmmModel", scvmmAssignmentScope, "Manage Blueprint");
            securityModel.SynchronizeUsersInRoleAssignment(scvmmMgrAssignment, groupManagers);

            var evtetoScope = securityModel.CreateScope("EvteToModel", groupName);
            var evtetoGroupAdminRoleAssignment = securityModel.CreateRoleAssignment("EvteToModel", evtetoScope, "Group Administrator");
            var evtetoSupportRoleAssignment = securityModel.CreateRoleAssignment("EvteToModel", evtetoScope, "Support User");
            var evtetoUserRoleAssignment = securityModel.CreateRoleAssignment("EvteToModel", evtetoScope, "Basic User");

            securityModel.SynchronizeUsersInRoleAssignment(evtetoGroupAdminRoleAssignment, groupManagers);
            securityModel.SynchronizeUsersInRoleAssignment(evtetoSupportRoleAssignment, supportUsers);
            securityModel.SynchronizeUsersInRoleAssignment(evtetoUserRoleAssignment, groupUsers);



            session.Save();
        }

        public virtual void UpdateProvisioningGroup(ProvisioningGroupView provisioningGroup)
        {
            // Before executing next steps, make sure group / users are valid.
            ValidateProvisioningGroup(provisioningGroup);

            var session = SessionFactory.CreateSession();

            // Update group
            session.GetRepository<ProvisioningGroup>().Update(provisioningGroup.Group);



            // Update security settings
            var securityModel = session.GetContext<SecurityModelContext>();
            var groupName = provisioningGroup.Group.GroupName;

            var groupManagers = provisioningGroup.GroupManagers;
            var supportUsers = provisioningGroup.SupportUsers;
            var groupUsers = provisioningGroup.GroupUsers;

            // Update role assignments in VMPS, UcsModel, ScvmmModel
            var scope = securityModel.GetScope("VMPS", groupName);

            // Fetch the associated RoleAssignments
            var groupAdminRoleAssignment = securityModel.GetRoleAssignment("VMPS", scope, "Group Administrator");
            var supportRoleAssignment = securityModel.GetRoleAssignment("VMPS", scope, "VRM Support");
            var groupUserRoleAssignment = securityModel.GetRoleAssignment("VMPS", scope, "VRM User");

            // Merge users to VMPS RoleAssignments
            securityModel.SynchronizeUsersInRoleAssignment(groupAdminRoleAssignment, groupManagers);
            securityModel.SynchronizeUsersInRoleAssignment(supportRoleAssignment, supportUsers);
            securityModel.SynchronizeUsersInRoleAssignment(groupUserRoleAssignment, groupUsers);

            // Update the UcsModel and ScvmmModel with the new Group Manager list
            securityModel.SynchronizeUsersInRoleAssignment("UcsModel", groupName, "Manage Blueprint", groupManagers);
            securityModel.SynchronizeUsersInRoleAssignment("ScvmmModel", groupName, "Manage Blueprint", groupManagers);

            var amazonScope = securityModel.GetScope("Amazon", groupName);
            var amazonGroupAdminRoleAssignment = securityModel.GetRoleAssignment("Amazon", amazonScope, "Group Administrator");
            var amazonSupportRoleAssignment = securityModel.GetRoleAssignment("Amazon", amazonScope, "Support User");
            var amazonUserRoleAssignment = securityModel.GetRoleAssignment("Amazon", amazonScope, "Basic User");

            securityModel.SynchronizeUsersInRoleAssignment(amazonGroupAdminRoleAssignment, groupManagers);
            securityModel.SynchronizeUsersInRoleAssignment(amazonSupportRoleAssignment, supportUsers);
            securityModel.SynchronizeUsersInRoleAssignment(amazonUserRoleAssignment, groupUsers);

            var evtetoScope = securityModel.GetScope("EvteToModel", groupName);
            var evtetoGroupAdminRoleAssignment = securityModel.GetRoleAssignment("EvteToModel", evtetoScope, "Group Administrator");
            var evtetoSupportRoleAssignment = securityModel.GetRoleAssignment("EvteToModel", evtetoScope, "Support User");
            var evtetoUserRoleAssignment = securityModel.GetRoleAssignment("EvteToModel", evtetoScope, "Basic User");

            securityModel.SynchronizeUsersInRoleAssignment(evtetoGroupAdminRoleAssignment, groupManagers);
            securityModel.SynchronizeUsersInRoleAssignment(evtetoSupportRoleAssignment, supportUsers);
            securityModel.SynchronizeUsersInRoleAssignment(evtetoUserRoleAssignment, groupUsers);


            session.Save();
        }

        public virtual void DeleteProvisioningGroup(Guid groupId)
        {
            // The current group is reloaded by id, so the checks and the Cisco property lookup use
            // stored data rather than caller input.
            var providerGroup = GetProvisioningGroup(groupId);
            
            // Before executing next steps, make sure group have no existing Group Auto / Hyper-V resources mapped to it
            ValidateDeleteProvisioningGroup(providerGroup);

            var session = SessionFactory.CreateSession();
            var group = providerGroup.Group;

            // If Cisco Data Center Resource then Add the Workflow Operation for removing the Organization from the device (CiscoUcsDeleteGroup)
            if (group.ProvisioningGroupProperties.Any(p => p.PropertyName == "__cisco.Organization.GeneratedOrgDN"))
            {
                var deleteCiscoOrgWorkflowOperation = new WorkflowOperation {OperationName="CiscoUcsDeleteGroup"};
                var orgDNOperationArgument = new WorkflowOperationArgument
                    {
                        Name ="OrgDN",
                        Value =
                            group.ProvisioningGroupProperties.Where(p => p.PropertyName == "__cisco.Organization.GeneratedOrgDN")
                                .First()
                                .PropertyValue,
                        WorkflowOperation = deleteCiscoOrgWorkflowOperation
                    }; 
                deleteCiscoOrgWorkflowOperation.WorkflowOperationArguments.Add(orgDNOperationArgument);
                    
                session.GetRepository<WorkflowOperation>().Add(deleteCiscoOrgWorkflowOperation);
            }

            // Delete the Provisioning Group
            session.GetRepository<ProvisioningGroup>().Delete(group);

            {
                var securityModel = session.GetContext<SecurityModelContext>();
                // Scopes are keyed by group name, so it is read from the loaded group before
                // deleting the five provider scopes created for it.
                var groupName = group.GroupName; // Name is key.

                securityModel.DeleteScope("VMPS", groupName);
                securityModel.DeleteScope("UcsModel", groupName);
                securityModel.DeleteScope("Amazon", groupName);
                securityModel.DeleteScope("ScvmmModel", groupName);
                securityModel.DeleteScope("EvteToModel", groupName);


                
                session.Save();
            }
        }

        /// <summary>
        /// Get list of names of users who can be assigned as a group manager.
        /// </summary>
        /// <param name="group"> The group to be edited. </param>
        /// <returns> The list of available users. </returns>
        public virtual IEnumerable<string> GetAvailableGroupManagersForProvisioningGroup(ProvisioningGroupView group)
        {
            // A null view or a view without a group passes a null group name. This is the case for
            // a group that is not yet known.
            var groupName = group != null && group.Group != null ? group.Group.GroupName : null;
            return UserService.GetAvailableUsersForRole("Group Administrator", groupName);
        }

        /// <summary>
        /// Get list of names of users who can be assigned as group support user.
        /// </summary>
        /// <param name="group"> The group to be edited. </param>
        /// <returns> The list of available users. </returns>
        public virtual IEnumerable<string> GetAvailableGroupSupportUsersForProvisioningGroup(ProvisioningGroupView group)
        {
            var groupName = group != null && group.Group != null ? group.Group.GroupName : null;
            return UserService.GetAvailableUsersForRole("VRM Support", groupName);
        }

        /// <summary>
        /// Get list of names of users who can be assigned as group users.
        /// </summary>
        /// <param name="group"> The group to be edited. </param>
        /// <returns> The list of available users. </returns>
        public virtual IEnumerable<string> GetAvailableGroupUsersForProvisioningGroup(ProvisioningGroupView group)
        {
            var groupName = group != null && group.Group != null ? group.Group.GroupName : null;
            return UserService.GetAvailableUsersForRole("VRM User", groupName);
        } 

        #region Internal members

        private static IEnumerable<string> GetProvisioningGroupUsers(string groupName, string userGroupName, IBusinessSession session)
        {
            var securityModel = session.GetContext<SecurityModelContext>();
            var users = securityModel.GetGroupMembersForRoleAssignment("VMPS", groupName, userGroupName);
            // The list is sorted in place, so members always come back in name order.
            users.Sort();
            return users;
        }

        private static void ValidateDeleteProvisioningGroup(ProvisioningGroupView group)
        {
            ValidateGroupExists(group);

            var providerGroup = group.Group;
            // Any host reservation or virtual machine template still attached blocks the delete.
            // Both counts go into the error message.
            var hostReservationCount = providerGroup.HostReservations.Count;
            var templateCount = providerGroup.VirtualMachineTemplates.Count;

            if (hostReservationCount > 0 || templateCount > 0)
            {
                throw new ServiceValidationException
                      {
                          ValidationErrors =
                              new[]
                              {
                                  string.Format(CultureInfo.CurrentCulture, Resources.ValidationMessages.ErrorDeletingGroup, providerGroup.GroupName, hostReservationCount, templateCount)
                              }
                      };
            }
        }

        private static void ValidateGroupExists(ProvisioningGroupView provisioningGroup)
        {
            if (provisioningGroup == null || provisioningGroup.Group == null)
            {
                throw new ServiceValidationException
                {
                    ValidationErrors = new[] { ValidationMessages.CannotFindProvisioningGroup }
                };
            }
        }

        /// <summary>
        /// The normalized lists replace the caller's lists on the same view object. Create and
        /// update then save those normalized values.
        /// </summary>
        private void ValidateProvisioningGroup(ProvisioningGroupView provisioningGroup)
        {
            ValidateGroupExists(provisioningGroup);

            // Make sure the users (group managers, support, & group users) are valid.
            provisioningGroup.GroupManagers = UserService.ValidateAndNormalizeUsers(provisioningGroup.GroupManagers);
            provisioningGroup.SupportUsers = UserService.ValidateAndNormalizeUsers(provisioningGroup.SupportUsers);
            provisioningGroup.GroupUsers = UserService.ValidateAndNormalizeUsers(provisioningGroup.GroupUsers);
        }

        #endregion

    }
}
