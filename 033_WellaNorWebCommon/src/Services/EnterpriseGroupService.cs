/*
 * Reads, creates, updates and deletes enterprise admin groups, and keeps each group's managers in
 * step with the security model. Every public call opens its own business session from the injected
 * factory. Create, update and delete work on the same six module scopes, each named after the
 * group's AdminName. The group row and the scope changes are staged in one session and written by
 * a single Save. Managers are read back only from the VMPS "Enterprise Administrator" role
 * assignment. Before any write, validation checks that the group exists and normalizes the manager
 * list through the user service.
 */
using System;
using System.Collections.Generic;
using System.Data.Services.Client;
using System.Linq;
using System.Security.Principal;
using WellaNor.ManagementModel;
using WellaNor.Repository.SecurityModel;
using WellaNor.Web.Common.Models;
using WellaNor.Web.Common.Repositories;
using WellaNor.Web.Common.Resources;

namespace WellaNor.Web.Common.Services
{
    public class EnterpriseGroupService : IEnterpriseGroupService
    {
        #region Constructors and Properties

        public EnterpriseGroupService(IBusinessSessionFactory sessionFactory, IUserService userService)
        {
            SessionFactory = sessionFactory;
            UserService = userService;
        }

        /// <summary>
        /// Used to open a new session in every call; no session is kept between calls.
        /// </summary>
        protected IBusinessSessionFactory SessionFactory { get; set; }
        protected IUserService UserService { get; set; }

        #endregion

        #region API

        public virtual IServerBackedCollection<BaseGroupView<EnterpriseAdminGroup>> GetAllEnterpriseGroups()
        {
            IBusinessSession session = SessionFactory.CreateSession();
            // Each projected view looks up its managers through the same session that runs the
            // group query, so each group adds a security-model lookup.
            return session.GetRepository<EnterpriseAdminGroup>()
                .GetAll()
                .Project(e => new BaseGroupView<EnterpriseAdminGroup> { Group = e, GroupManagers = GetEnterpriseGroupManagers(e.AdminName, session) });
        }

        public virtual IEnumerable<BaseGroupView<EnterpriseAdminGroup>> GetMemberEnterpriseGroups(string user)
        {
            try
            {
                // The session is created for the given user rather than by the plain CreateSession
                // used elsewhere in this class.
                IBusinessSession session = SessionFactory.CreateSessionForUser(user);

                // Unlike GetAllEnterpriseGroups, the views carry no managers, so no per-group
                // security lookup is made. ToList runs inside the try, so a query failure raised
                // while the results are read is converted here and not in the caller.
                return session.GetRepository<EnterpriseAdminGroup>()
                    .GetAll()
                    .Project(e => new BaseGroupView<EnterpriseAdminGroup> { Group = e })
                    .ToList();
            }
            catch (DataServiceQueryException dsqe) // VRM block access for logged user when not member of any active directory groups
            {
                // Only the message of the data-service error is kept, rethrown as a validation
                // error.
                throw new ServiceValidationException(dsqe.Message);
            }
        }

        public virtual BaseGroupView<EnterpriseAdminGroup> GetEnterpriseGroup(Guid? enterpriseGroupId)
        {
            EnterpriseAdminGroup group = null;
            IEnumerable<string> groupManagers = null;

            // A null id means a new, unsaved group: it gets a fresh GUID and an empty manager
            // list, and nothing is read from the store.
            if (!enterpriseGroupId.HasValue)
            {
                group = new EnterpriseAdminGroup { EnterpriseAdminID = Guid.NewGuid() };
                groupManagers = new List<string>();
            }
            else
            {
                IBusinessSession session = SessionFactory.CreateSession();
                group = session.GetRepository<EnterpriseAdminGroup>().GetById(enterpriseGroupId);

                // A missing id is not an error here. The method returns null, and callers such as
                // DeleteEnterpriseGroup report it through validation.
                if (group != null)
                {
                    groupManagers = GetEnterpriseGroupManagers(group.AdminName, session);
                }
            }

            return group == null 
                      ? null
                      : new BaseGroupView<EnterpriseAdminGroup> { Group = group, GroupManagers = groupManagers };
        }

        public virtual void CreateEnterpriseGroup(BaseGroupView<EnterpriseAdminGroup> enterpriseGroup)
        {
            // Must run before managers are read below, because validation replaces GroupManagers
            // with the normalized list that the role assignments should receive.
            PrepareEnterpriseGroupForSaving(enterpriseGroup);

            IBusinessSession session = SessionFactory.CreateSession();
            // The group is only staged; nothing is stored until the Save at the end, which also
            // writes the scopes and role assignments created below.
            session.GetRepository<EnterpriseAdminGroup>().Add(enterpriseGroup.Group);

            SecurityModelContext securityContext = session.GetContext<SecurityModelContext>();
            var scopeName = enterpriseGroup.Group.AdminName;
            var managers = enterpriseGroup.GroupManagers;

            // create default security scopes for new group
            // VMPS - Enterprise Administrator
            Scope vmpsEnterpriseScope = securityContext.CreateScope("VMPS", scopeName);
            // The same pattern repeats for each module: create a scope named after the group,
            // create one role assignment in it, then set its users to the managers. The module and
            // role pairs must match those used by UpdateEnterpriseGroup and DeleteEnterpriseGroup.
            var vmpsAdminRoleAssignment = securityContext.CreateRoleAssignment("VMPS", vmpsEnterpriseScope, "Enterprise Administrator");
            securityContext.SynchronizeUsersInRoleAssignment(vmpsAdminRoleAssignment, managers);

            // UCS - Manage Blueprint
            Scope ucsEnterpriseScope = securityContext.CreateScope("UcsModel", scopeName);
            var ucsEnterpriseRoleAssignment = securityContext.CreateRoleAssignment("UcsModel", ucsEnterpriseScope, "Manage Blueprint");
            securityContext.SynchronizeUsersInRoleAssignment(ucsEnterpriseRoleAssignment, managers);

            // Amazon - Enterprise Administrator
            Scope amazonEnterpriseScope = securityContext.CreateScope("Amazon", scopeName);
            var amazonEnterpriseAdminRoleAssignment = securityContext.CreateRoleAssignment("Amazon", amazonEnterpriseScope, "Enterprise Administrator");
            securityContext.SynchronizeUsersInRoleAssignment(amazonEnterpriseAdminRoleAssignment, managers);

            //vCNS - Enterprise Administrator
            Scope vCnsEnterpriseScope = securityContext.CreateScope("VCNSModel", scopeName);
            var vCnsAdminRoleAssignment = securityContext.CreateRoleAssignment("VCNSModel", vCnsEnterpriseScope, "Enterprise Administrator");
            securityContext.SynchronizeUsersInRoleAssignment(vCnsAdminRoleAssignment, managers);

            // SCVMM - Manage Blueprint
            Scope scvmmEnterpriseScope = securityContext.CreateScope("ScvmmModel", scopeName);
            var scvmmEnterpriseRoleAssignment = securityContext.CreateRoleAssignment("ScvmmModel", scvmmEnterpriseScope, "Manage Blueprint");
            securityContext.SynchronizeUsersInRoleAssignment(scvmmEnterpriseRoleAssignment, managers);

            // EVTETO - Enterprise Administrator
            Scope evteToEnterpriseScope = securityContext.CreateScope("EvteToModel", scopeName);
            var evteToAdminRoleAssignment = securityContext.CreateRoleAssignment("EvteToModel", evteToEnterpriseScope, "Enterprise Administrator");
            securityContext.SynchronizeUsersInRoleAssignment(evteToAdminRoleAssignment, managers);
            
            // A single Save for the group row and all six scopes.
            session.Save();
        }

        public virtual void UpdateEnterpriseGroup(BaseGroupView<EnterpriseAdminGroup> enterpriseGroup)
        {
            PrepareEnterpriseGroupForSaving(enterpriseGroup);

            IBusinessSession session = SessionFactory.CreateSession();
            // The role assignments are found by module, scope name and role name rather than
            // created, so they are expected to exist from CreateEnterpriseGroup.
            session.GetRepository<EnterpriseAdminGroup>().Update(enterpriseGroup.Group);

            SecurityModelContext securityContext = session.GetContext<SecurityModelContext>();
            var scopeName = enterpriseGroup.Group.AdminName;
            var managers = enterpriseGroup.GroupManagers;

            // update default security scopes for the group
            securityContext.SynchronizeUsersInRoleAssignment("VMPS", scopeName, "Enterprise Administrator", managers);

            // Each call sets one assignment's users to the managers list. Only the VMPS list is
            // read back by GetEnterpriseGroupManagers.
            securityContext.SynchronizeUsersInRoleAssignment("UcsModel", scopeName, "Manage Blueprint", managers);

            securityContext.SynchronizeUsersInRoleAssignment("Amazon", scopeName, "Enterprise Administrator", managers);

            securityContext.SynchronizeUsersInRoleAssignment("VCNSModel", scopeName, "Enterprise Administrator", managers);

            securityContext.SynchronizeUsersInRoleAssignment("ScvmmModel", scopeName, "Manage Blueprint", managers);

            securityContext.SynchronizeUsersInRoleAssignment("EvteToModel", scopeName, "Enterprise Administrator", managers);

            session.Save();
        }


        public virtual void DeleteEnterpriseGroup(Guid groupId)
        {
            // The Guid becomes a Guid? that always has a value, so this only loads an existing
            // group. An unknown id gives null, which the validation below rejects.
            var group = GetEnterpriseGroup(groupId);
            ValidateDeleteEnterpriseGroup(group);


            IBusinessSession session = SessionFactory.CreateSession();
            // The group deletion and the scope removals below are committed together by the one
            // Save.
            session.GetRepository<EnterpriseAdminGroup>().Delete(group.Group);

            SecurityModelContext securityContext = session.GetContext<SecurityModelContext>();
            var scopeName = group.Group.AdminName;

            // delete default security scopes for the group
            securityContext.DeleteScope("VMPS", scopeName);
            // Same six module names as in CreateEnterpriseGroup. A module left out here would keep
            // a scope named after a group that no longer exists.
            securityContext.DeleteScope("UcsModel", scopeName);
            securityContext.DeleteScope("Amazon", scopeName);
            securityContext.DeleteScope("VCNSModel", scopeName);
            securityContext.DeleteScope("ScvmmModel", scopeName);
            securityContext.DeleteScope("EvteToModel", scopeName);

            session.Save();

        }

        public virtual IEnumerable<Host> GetAvailableHostsForEnterpriseGroup()
        {
            IBusinessSession session = SessionFactory.CreateSession(); ;
            // Keeps only standalone hosts: vCenter and cluster machine types are dropped, as are
            // hosts that belong to a cluster. The result is sorted by HostName and the endpoint's
            // interface type info is loaded with it.
            return session.GetRepository<Host>().GetAll()
                .Expand(h=>h.ManagementEndpoint.InterfaceTypeInfo)
                .Filter(h => h.MachineType != (int)VrmMachineType.Vcenter && h.ClusterHost == null &&  h.MachineType != (int)VrmMachineType.Cluster) //machine type != vCenter, ClusterHost == null, Machine type !=cluster
                .Sort(h => h.HostName)
                .ToList();
        }

        public virtual IEnumerable<string> GetAvailableUsersForEnterpriseGroup(BaseGroupView<EnterpriseAdminGroup> group)
        {
            // A null view or a null Group passes null as the active-directory group instead of
            // throwing.
            var activeDirGroup = group != null && group.Group != null ? group.Group.AdminName : null;
            return UserService.GetAvailableUsersForRole("Enterprise Administrator", activeDirGroup);
        }

        private static IEnumerable<string> GetEnterpriseGroupManagers(string enterpriseGroupName, IBusinessSession session)
        {
            SecurityModelContext securityContext = session.GetContext<SecurityModelContext>();
            // Managers come from the VMPS "Enterprise Administrator" assignment alone; the other
            // five modules are assumed to hold the same users.
            var groupManagers = securityContext.GetGroupMembersForRoleAssignment(
                                    "VMPS",
                                    enterpriseGroupName,
                                    "Enterprise Administrator");

            // Sorted in place with the default string comparer, so names come back in alphabetical
            // order.
            groupManagers.Sort();

            return groupManagers;
        }

        #endregion

        #region Validations

        private static void ValidateDeleteEnterpriseGroup(BaseGroupView<EnterpriseAdminGroup> enterpriseGroup)
        {
            ValidateGroupExists(enterpriseGroup);
        }

        private static void ValidateGroupExists(BaseGroupView<EnterpriseAdminGroup> enterpriseGroup)
        {
            // A null view and a view without a Group are both treated as a missing group.
            if (enterpriseGroup == null || enterpriseGroup.Group == null)
            {
                var errors = new[]
                {
                    Web.Common.Resources.ValidationMessages.CannotFindEnterpriseGroup
                };
                throw new ServiceValidationException { ValidationErrors = errors };
            }
        }

        private void PrepareEnterpriseGroupForSaving(BaseGroupView<EnterpriseAdminGroup> enterpriseGroup)
        {            
            ValidateEnterpriseGroup(enterpriseGroup);

            EnterpriseAdminGroup group = enterpriseGroup.Group;

            // Only hosts whose flag is unset become VRM-managed; hosts explicitly marked false
            // keep that value.
            foreach (Host host in group.Hosts.Where(h=>!h.IsVRMManaged.HasValue))
            {
                host.IsVRMManaged = true;
            }
        }

        /// <summary>
        /// Modifies the caller's object: after this returns, GroupManagers holds the normalized
        /// users that will be saved.
        /// </summary>
        private void ValidateEnterpriseGroup(BaseGroupView<EnterpriseAdminGroup> enterpriseGroup)
        {
            ValidateGroupExists(enterpriseGroup);

            // Make username or email address normalized
            enterpriseGroup.GroupManagers = UserService.ValidateAndNormalizeUsers(enterpriseGroup.GroupManagers);
        }

        #endregion
    }
}
