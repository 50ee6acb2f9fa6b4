/*
 * Manages approval groups and approval policies, opening a business session from the injected
 * factory for each read or write. A group is a ProvisioningGroup row. Its managers are the users
 * of an "Approver" role assignment in the "VMPS" role space, scoped by the group's name. Role
 * delegates are read or written only when the advanced-approval flag is passed. A policy keeps its
 * member group IDs in its XmlConfiguration string as a serialized VrmApprovalConfiguration, which
 * SaveApprovalPolicyGroups writes before each save and GetApprovalPolicyGroups reads back. Every
 * create, update and delete validates first and throws ServiceValidationException on failure; a
 * delete is refused while the group is named by a policy, or while a VirtualMachineTemplate uses
 * the policy.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using System.Xml.Serialization;
using WellaNor.ManagementModel;
using WellaNor.Repository.SecurityModel;
using VrmApprovalConfiguration = WellaNor.VMPS.Model.VrmApprovalConfiguration;
using WellaNor.Web.Common.Models;
using WellaNor.Web.Common.Repositories;
using WellaNor.Web.Common.Resources;
using WellaNor.Web.Common.Utilities;

namespace WellaNor.Web.Common.Services
{
    /// <summary>
    /// Public operations do not share a session: validation helpers open their own, so the checks
    /// and the later write run in separate sessions.
    /// </summary>
    public class ApprovalService : IApprovalService
    {
        /// <summary>
        /// Dependencies are stored as given, without null checks.
        /// </summary>
        public ApprovalService(IBusinessSessionFactory sessionFactory, IUserService userService, IRoleDelegationService roleDelegationService)
        {
            this.SessionFactory = sessionFactory;
            this.UserService = userService;
            this.RoleDelegationService = roleDelegationService;
        }

        protected IBusinessSessionFactory SessionFactory { get; set; }
        protected IUserService UserService { get; set; }
        protected IRoleDelegationService RoleDelegationService { get; set; }

        /// <summary>
        /// Only rows with GroupType 1 and a null Flags are returned. Each projected view loads its
        /// sorted managers through GetApprovalGroupManagers, using the session created here and
        /// captured by the projection.
        /// </summary>
        public virtual IServerBackedCollection<ApprovalGroupView> GetAllApprovalGroups()
        {
            var session = this.SessionFactory.CreateSession();

            return session.GetRepository<ProvisioningGroup>().GetAll().Filter(pg => pg.GroupType == 1 && pg.Flags == null)
                .Project(pg => new ApprovalGroupView { Group = pg, GroupManagers = GetApprovalGroupManagers(pg.GroupName, session) });
        }

        /// <summary>
        /// Gets Approval group with given guid
        /// </summary>
        /// <param name="groupId">group id of approval group</param>
        /// <param name="isAdvancedApprovalEnabled">flag to indicate if role delegation is on</param>
        /// <returns>Approval group</returns>
        public virtual ApprovalGroupView GetApprovalGroup(Guid? groupId, bool isAdvancedApprovalEnabled)
        {
            // These defaults make a group without managers or delegates come back with empty lists
            // rather than nulls.
            ProvisioningGroup group = null;
            var groupManagers = new List<string>();
            var roleDelegates = new List<RoleDelegation>();

            // With no id, a new unsaved group with a fresh GUID and GroupType 1 is built in
            // memory, and nothing is read from storage.
            if (!groupId.HasValue)
            {
                group = new ProvisioningGroup { GroupID = Guid.NewGuid(), GroupType = 1 };
            }
            else
            {
                IBusinessSession session = this.SessionFactory.CreateSession();
                
                group = session.GetRepository<ProvisioningGroup>().GetById(groupId);
                // An unknown id leaves group null, so the method returns null below.
                if (group != null)
                {
                    String groupName = group.GroupName;
                    groupManagers = GetApprovalGroupManagers(groupName, session);                   

                    if (isAdvancedApprovalEnabled)
                    {
                        roleDelegates = RoleDelegationService.GetRoleDelegates(session, groupName).ToList();
                    }
                }
            }

            if (group != null)
            {
                var approvalGroup = new ApprovalGroupView { Group = group, GroupManagers = groupManagers };
                // ApprovalDelegates is cleared and refilled from roleDelegates. For a new group
                // that list is empty, so the view ends up with no delegates.
                if (isAdvancedApprovalEnabled)
                {
                    approvalGroup.ApprovalDelegates.Clear();
                    roleDelegates.ForEach(d => approvalGroup.ApprovalDelegates.Add(d));
                }
                return approvalGroup;
            }

            return null;
        }

        public void CreateApprovalGroup(ApprovalGroupView approvalGroup, bool isAdvancedApprovalEnabled)
        {
            // Validation also replaces GroupManagers and each delegate's names with their
            // normalized forms, and those forms are what get written below.
            ValidateApprovalGroup(approvalGroup);

            IBusinessSession session = this.SessionFactory.CreateSession();
            session.GetRepository<ProvisioningGroup>().Add(approvalGroup.Group);

            // These role and role-space strings must match the ones used by
            // GetApprovalGroupManagers, UpdateApprovalGroup and
            // GetAvailableGroupManagersForApprovalGroup, or the managers will not be found again.
            string role = "Approver";
            string roleSpace = "VMPS";

            SecurityModelContext context = session.GetContext<SecurityModelContext>();
            // The scope is named after the group, which is how DeleteApprovalGroup later finds it
            // to remove it.
            Scope scope = context.CreateScope(roleSpace, approvalGroup.Group.GroupName);
            RoleAssignment roleAssignment = context.CreateRoleAssignment(roleSpace, scope, role);
            context.SynchronizeUsersInRoleAssignment(roleAssignment, approvalGroup.GroupManagers);

            //This is here so the delegates that are added right after will have a role assignment to link to
            session.Save();

            // A new session is opened after the first Save, so the delegates are written only once
            // the group and its role assignment have been stored. The second Save runs even when
            // the flag is off.
            session = this.SessionFactory.CreateSession();
            if (isAdvancedApprovalEnabled)
            {
                RoleDelegationService.UpdateRoleDelegates(session, approvalGroup.ApprovalDelegates, approvalGroup.Group.GroupName, role);
            }
            session.Save();
        }

        public void UpdateApprovalGroup(ApprovalGroupView approvalGroup, bool isAdvancedApprovalEnabled)
        {
            ValidateApprovalGroup(approvalGroup);

            IBusinessSession session = this.SessionFactory.CreateSession();
            // Unlike create, no scope is made here: the role assignment is looked up by role
            // space, group name and role, and everything is saved in one session.
            session.GetRepository<ProvisioningGroup>().Update(approvalGroup.Group);

            SecurityModelContext context = session.GetContext<SecurityModelContext>();
            string role = "Approver";
            string roleSpace = "VMPS";
            string name = approvalGroup.Group.GroupName;
            context.SynchronizeUsersInRoleAssignment(roleSpace, name, role, approvalGroup.GroupManagers);

            if (isAdvancedApprovalEnabled)
            {
                RoleDelegationService.UpdateRoleDelegates(session, approvalGroup.ApprovalDelegates, name, role);
            }

            session.Save();
        }

        public void DeleteApprovalGroup(Guid groupId, bool isAdvancedApprovalEnabled)
        {
            // The group is reloaded to get its name. If the id is unknown the view is null, and
            // ValidateDeleteApprovalGroup throws CannotFindApprovalGroup.
            ApprovalGroupView approvalGroup = GetApprovalGroup(groupId, isAdvancedApprovalEnabled);

            //Validate that Group may be deleted (Can't be deleted if used)
            ValidateDeleteApprovalGroup(approvalGroup);

            var session = this.SessionFactory.CreateSession();
            session.GetRepository<ProvisioningGroup>().Delete(approvalGroup.Group);

            SecurityModelContext context = session.GetContext<SecurityModelContext>();
            string groupName = approvalGroup.Group.GroupName;

            // Only the first scope whose name equals the group name is deleted. If none matches,
            // only the group row is removed.
            Scope scope = context.Scopes.Where(s => s.Name == groupName).FirstOrDefault();
            if (scope != null)
            {
                context.DeleteObject(scope);
            }

            session.Save();
        }

        public virtual IEnumerable<string> GetAvailableGroupManagersForApprovalGroup(ApprovalGroupView group)
        {
            // A null view or a view with a null Group sends a null group name to the user service.
            string approvalGroupName = group != null && group.Group != null ? group.Group.GroupName : null;
            return UserService.GetAvailableUsersForRole("Approver", approvalGroupName);
        }

        public virtual IServerBackedCollection<ApprovalPolicyView> GetAllApprovalPolicies()
        {
            var session = this.SessionFactory.CreateSession();

            // Each projected policy view deserializes its XmlConfiguration and queries groups
            // through the captured session.
            return session.GetRepository<ApprovalPolicy>().GetAll()
                .Project(policy => new ApprovalPolicyView
                                                {
                                                    ApprovalPolicy = policy,
                                                    ApprovalGroups =
                                                        GetApprovalPolicyGroups(session, policy)
                                                });
        }

        public virtual ApprovalPolicyView GetApprovalPolicy(Guid? policyId)
        {
            ApprovalPolicy policy = null;
            IEnumerable<ProvisioningGroup> groups = new List<ProvisioningGroup>();

            // As with groups, no id means a new in-memory policy with a fresh GUID, and an unknown
            // id returns null.
            if (!policyId.HasValue)
            {
                policy = new ApprovalPolicy { PolicyId = Guid.NewGuid() };
            }
            else
            {
                var session = this.SessionFactory.CreateSession();

                policy = session.GetRepository<ApprovalPolicy>().GetById(policyId);

                if (policy != null)
                {
                    groups = GetApprovalPolicyGroups(session, policy);
                }
            }

            if (policy != null)
            {
                return new ApprovalPolicyView { ApprovalPolicy = policy, ApprovalGroups = groups };
            }

            return null;
        }

        public virtual void CreateApprovalPolicy(ApprovalPolicyView approvalPolicy)
        {
            // The order matters: XmlConfiguration is rebuilt from ApprovalGroups before the Add,
            // so the stored XML always reflects the view's groups at save time.
            ValidateApprovalPolicy(approvalPolicy);
            SaveApprovalPolicyGroups(approvalPolicy);

            var session = this.SessionFactory.CreateSession();
            session.GetRepository<ApprovalPolicy>().Add(approvalPolicy.ApprovalPolicy);
            session.Save();
        }

        public virtual void UpdateApprovalPolicy(ApprovalPolicyView approvalPolicy)
        {
            ValidateApprovalPolicy(approvalPolicy);
            SaveApprovalPolicyGroups(approvalPolicy);

            var session = this.SessionFactory.CreateSession();
            session.GetRepository<ApprovalPolicy>().Update(approvalPolicy.ApprovalPolicy);
            session.Save();
        }

        public virtual void DeleteApprovalPolicy(Guid policyId)
        {
            // If the id is unknown, approvalPolicy is null when it reaches the usage check.
            ApprovalPolicyView approvalPolicy = GetApprovalPolicy(policyId);

            //Validate that Policy may be deleted (Can't be deleted if used)
            ValidateDeleteApprovalPolicy(approvalPolicy);

            var session = this.SessionFactory.CreateSession();
            session.GetRepository<ApprovalPolicy>().Delete(approvalPolicy.ApprovalPolicy);
            session.Save();
        }

        public virtual IEnumerable<ProvisioningGroup> GetAvailableApprovalGroupsForPolicy(bool isAdvancedApprovalEnabled)
        {
            IBusinessSession session = this.SessionFactory.CreateSession();
            // All GroupType 1 groups are loaded into a list, including flagged ones, which the
            // branch below may then drop.
            var result = session.GetRepository<ProvisioningGroup>().GetAll().Filter(pg => pg.GroupType == 1).ToList();

            if(!isAdvancedApprovalEnabled)
            {
                // Groups whose Flags has bit 2 set are removed. For example, Flags 3 gives 3 & 2 =
                // 2, so the group is removed; Flags 1 or null is kept.
                result.RemoveAll(g => g.Flags.HasValue && (g.Flags & 2L) == 2L);
            }

            return result;
        }

        /// <summary>
        /// Get the approval groups in the approval policy config.
        /// </summary>
        private static IEnumerable<ProvisioningGroup> GetApprovalPolicyGroups(IBusinessSession session, ApprovalPolicy approvalPolicy)
        {
            // The XmlConfiguration is parsed into a VrmApprovalConfiguration, and its VrmGroup
            // GUIDs are matched against stored groups.
            string xmlConfiguration = approvalPolicy.XmlConfiguration;
            var serializer = new XmlSerializer(typeof(VrmApprovalConfiguration));

            var approvalConfiguration = new VrmApprovalConfiguration();
            using (var reader = new StringReader(xmlConfiguration))
            using (var xmlReader = XmlReader.Create(reader, new XmlReaderSettings { DtdProcessing = DtdProcessing.Prohibit, XmlResolver = null }))
            {
                approvalConfiguration = serializer.Deserialize(xmlReader) as VrmApprovalConfiguration;
            }
            // A missing VrmGroup element deserializes to null, which becomes an empty array and
            // returns an empty list without querying groups.
            Guid[] groupIds = approvalConfiguration.VrmGroup ?? new Guid[0];

            if (groupIds.Length == 0)
            {
                return new List<ProvisioningGroup>();
            }

            // Matching is done in memory over all GroupType 1 groups. IDs with no stored group are
            // dropped, and the result follows the loaded list's order, not the order in the XML.
            var groups = session.GetRepository<ProvisioningGroup>().GetAll().Filter(g => g.GroupType == 1).ToList();
            return groups.Where(g => groupIds.Contains(g.GroupID)).ToList();
        }

        /// <summary>
        /// Saves the config into the provided approval policy object.
        /// Uses the GroupIds set on the ApprovalPolicy.
        /// </summary>
        private static void SaveApprovalPolicyGroups(ApprovalPolicyView approvalPolicy)
        {
            var xmlConfiguration = string.Empty;
            // A null ApprovalGroups list is written as an empty VrmGroup array. For example, two
            // selected groups give a two-element GUID array.
            Guid[] groupIds = approvalPolicy.ApprovalGroups == null ? new Guid[0] : approvalPolicy.ApprovalGroups.Select(g => g.GroupID).ToArray();

            var approvalConfiguration = new VrmApprovalConfiguration
                                            {
                                                Name = approvalPolicy.ApprovalPolicy.PolicyName,
                                                VrmGroup = groupIds
                                            };

            var serializer = new XmlSerializer(typeof(VrmApprovalConfiguration));

            // Writing through a StringWriter makes the XML declaration report UTF-16, the writer's
            // encoding.
            using (var writer = new StringWriter(CultureInfo.CurrentCulture))
            {
                serializer.Serialize(writer, approvalConfiguration);
                xmlConfiguration = writer.ToString();
            }

            // Only the in-memory policy object is changed here; the caller's Add or Update
            // persists it.
            approvalPolicy.ApprovalPolicy.XmlConfiguration = xmlConfiguration;
        }

        private static List<String> GetApprovalGroupManagers(String groupName, IBusinessSession session)
        {
            var context = session.GetContext<SecurityModelContext>();
            // The list is sorted in place with the default string comparer, so views list managers
            // in a stable order.
            List<string> groupManagers = context.GetGroupMembersForRoleAssignment("VMPS", groupName, "Approver");
            groupManagers.Sort();
            return groupManagers;
        }

        private static void ValidateGroupExists(ApprovalGroupView approvalGroup)
        {
            // A null view and a view with a null Group are both treated as a missing group.
            if (approvalGroup==null || approvalGroup.Group==null)
            {
                throw new ServiceValidationException { ValidationErrors = new[] { ValidationMessages.CannotFindApprovalGroup } };
            }
        }

        private static void ValidatePolicyExists(ApprovalPolicyView approvalPolicy)
        {
            if (approvalPolicy==null || approvalPolicy.ApprovalPolicy==null)
            {
                throw new ServiceValidationException { ValidationErrors = new[] { ValidationMessages.CannotFindApprovalPolicy } };
            }
        }

        private void ValidateApprovalGroup(ApprovalGroupView approvalGroup)
        {
            ValidateGroupExists(approvalGroup);

            var session = this.SessionFactory.CreateSession();
            // Names must be unique across all ProvisioningGroup rows, whatever their GroupType,
            // excluding the row with the same GroupID. For example, renaming group A to "Ops"
            // fails if group B is already called "Ops", while saving A with its own name passes.
            if(session.GetRepository<ProvisioningGroup>().GetAll().Filter(pg=>pg.GroupName==approvalGroup.Group.GroupName && pg.GroupID != approvalGroup.Group.GroupID).FirstOrDefault() != null)
            {
                throw new ServiceValidationException { ValidationErrors = new[] { ValidationMessages.NameAlreadyInUse } };
            }

            // The empty check runs on the raw list, before normalization below.
            if (approvalGroup.GroupManagers==null || approvalGroup.GroupManagers.Count()==0)
            {
                throw new ServiceValidationException { ValidationErrors = new[] { ValidationMessages.ApprovalGroupRequiresAtLeastOneMember } };
            }

            string adminEmail = approvalGroup.Group.AdministratorEmail;
            // An administrator email is required and must pass IsValidEmail. The rejected value is
            // put into the error message.
            if (String.IsNullOrEmpty(adminEmail) || !adminEmail.IsValidEmail())
            {
                throw new ServiceValidationException { ValidationErrors = new[] { String.Format(CultureInfo.CurrentCulture, ValidationMessages.EmailNotValid, adminEmail) } };
            }

            // Normalize list of group approvers.
            approvalGroup.GroupManagers = this.UserService.ValidateAndNormalizeUsers(approvalGroup.GroupManagers);

            foreach (RoleDelegation d in approvalGroup.ApprovalDelegates)
            {
                // Each member is normalized as a one-item list; FirstOrDefault leaves Member null
                // if the call returns no entries.
                d.Member = this.UserService.ValidateAndNormalizeUsers(new[] { d.Member }).FirstOrDefault();
                d.Delegates = this.UserService.ValidateAndNormalizeUsers(d.Delegates);
            }
        }

        private void ValidateApprovalPolicy(ApprovalPolicyView approvalPolicy)
        {
            ValidatePolicyExists(approvalPolicy);

            //Name must not be empty
            if (String.IsNullOrEmpty(approvalPolicy.ApprovalPolicy.PolicyName))
            {
                throw new ServiceValidationException { ValidationErrors = new[] { ValidationMessages.NameIsRequired } };
            }

            //Name must not already be in use by another approval policy
            var session = this.SessionFactory.CreateSession();
            // As for groups, the policy's own PolicyId is excluded, so an update that keeps the
            // name passes.
            if (session.GetRepository<ApprovalPolicy>().GetAll().Filter(p => p.PolicyName == approvalPolicy.ApprovalPolicy.PolicyName && p.PolicyId != approvalPolicy.ApprovalPolicy.PolicyId).FirstOrDefault() != null)
            {
                throw new ServiceValidationException { ValidationErrors = new[] { ValidationMessages.NameAlreadyInUse } };
            }
        }

        private void ValidateDeleteApprovalGroup(ApprovalGroupView group)
        {
            ValidateGroupExists(group);

            // Every policy's XML is parsed to find references. For example, a group listed in two
            // policies gives usageCount 2, which is put into the error message.
            var approvalPolicies = GetAllApprovalPolicies().ToList();
            int usageCount = approvalPolicies.Where(p => p.ApprovalGroups.Select(g => g.GroupID).Contains(group.Group.GroupID)).Count();

            if(usageCount > 0)
            {
                throw new ServiceValidationException { ValidationErrors = new[] { String.Format(CultureInfo.CurrentCulture, ValidationMessages.ErrorDeletingApprovalGroup, group.Group.GroupName, usageCount) } };
            }
        }

        private void ValidateDeleteApprovalPolicy(ApprovalPolicyView approvalPolicy)
        {
            var session = this.SessionFactory.CreateSession();
            // Templates are matched on their ApprovalPolicy's PolicyId, and the count of matches
            // becomes the usage count.
            List<VirtualMachineTemplate> templates = session.GetRepository<VirtualMachineTemplate>().GetAll()
                .Filter(vmt => vmt.ApprovalPolicy.PolicyId == approvalPolicy.ApprovalPolicy.PolicyId).ToList();

            int usageCount = templates.Count;

            if (usageCount > 0)
            {
                throw new ServiceValidationException { ValidationErrors = new[] { String.Format(CultureInfo.CurrentCulture, ValidationMessages.ErrorDeletingApprovalPolicy, approvalPolicy.ApprovalPolicy.PolicyName, usageCount) } };
            }
        }
    }
}
