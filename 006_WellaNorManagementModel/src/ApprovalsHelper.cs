namespace WellaNor.ManagementModel
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Xml.Linq;

    using WellaNor.Repository;
    using WellaNor.Repository.SecurityModel;

    /// <summary>
    /// Builds approval instances (one item per approving group, in priority order), answers their
    /// items, and tells who may approve for a group. The groups' members are the identities of the
    /// group's "Group Administrator" and "Approver" role assignments in the VMPS security model.
    /// </summary>
    public static class ApprovalsHelper
    {
        private const string SecurityApplicationName = "VMPS";
        private const string GroupAdministratorRole = "Group Administrator";
        private const string ApproverRole = "Approver";

        /// <summary>
        /// A pending approval with one item, answered by the managers of the given group. The
        /// instance and its item are added to the context; the caller links the rest and saves.
        /// </summary>
        public static ApprovalInstance CreateFromProvisioningGroup(ManagementModelEntities dataContext, ProvisioningGroup provisioningGroup)
        {
            return Create(dataContext, new[] { provisioningGroup });
        }

        /// <summary>
        /// A pending approval following the approval policy of the given name: first the managers of
        /// the machine's group when the policy asks for them, then each group of the policy's
        /// configuration (its VrmGroup ids) in order.
        /// </summary>
        /// <exception cref="InvalidOperationException">The policy or one of its groups does not exist.</exception>
        public static ApprovalInstance CreateFromPolicy(ManagementModelEntities dataContext, string policyName, Guid provisioningGroupId)
        {
            var policy = dataContext.ApprovalPolicies.Where(p => p.PolicyName == policyName).FirstOrDefault();
            if (policy == null)
            {
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Approval policy '{0}' not found.", policyName));
            }

            var groupIds = new List<Guid>();
            if (policy.GroupAdminApproval == true)
            {
                groupIds.Add(provisioningGroupId);
            }

            if (!string.IsNullOrEmpty(policy.XmlConfiguration))
            {
                var configuration = XDocument.Load(new StringReader(policy.XmlConfiguration));
                groupIds.AddRange(configuration.Root.Elements("VrmGroup").Select(g => new Guid(g.Value)));
            }

            var groups = new List<ProvisioningGroup>();
            foreach (var groupId in groupIds)
            {
                var id = groupId;
                var group = dataContext.ProvisioningGroups.Where(g => g.GroupID == id).FirstOrDefault();
                if (group == null)
                {
                    throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "The group {0} of approval policy '{1}' does not exist.", id, policyName));
                }

                groups.Add(group);
            }

            return Create(dataContext, groups);
        }

        /// <summary>
        /// Records the approval of an item by the given user; the caller saves.
        /// </summary>
        public static void ApproveItem(ManagementModelEntities dataContext, ApprovalInstanceItem item, string comments, string userName)
        {
            Answer(dataContext, item, ApprovalState.Approved, comments, userName);
        }

        /// <summary>
        /// Records the rejection of an item by the given user; the caller saves.
        /// </summary>
        public static void RejectItem(ManagementModelEntities dataContext, ApprovalInstanceItem item, string comments, string userName)
        {
            Answer(dataContext, item, ApprovalState.Rejected, comments, userName);
        }

        /// <summary>
        /// Whether the user is a manager (Group Administrator) of the named group.
        /// </summary>
        public static bool IsGroupAdmin(string groupName, string userName)
        {
            return GetMembers(groupName, GroupAdministratorRole).Contains(userName, StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Whether the user is the one and only approver of the named group.
        /// </summary>
        public static bool IsOnlyGroupApprover(string groupName, string userName)
        {
            var approvers = GetMembers(groupName, ApproverRole);
            return approvers.Count == 1 && string.Equals(approvers[0], userName, StringComparison.OrdinalIgnoreCase);
        }

        private static ApprovalInstance Create(ManagementModelEntities dataContext, IEnumerable<ProvisioningGroup> approvingGroups)
        {
            var instance = new ApprovalInstance { ApprovalResult = ApprovalResult.Pending };
            dataContext.AddToApprovalInstances(instance);

            int priority = 1;
            foreach (var group in approvingGroups)
            {
                var item = new ApprovalInstanceItem
                {
                    ApprovalInstance = instance,
                    ApprovalState = ApprovalState.Undetermined,
                    Priority = priority++,
                    ProvisioningGroup = group,
                };
                dataContext.AddToApprovalInstanceItems(item);
                dataContext.SetLink(item, i => i.ApprovalInstance, instance);
                dataContext.SetLink(item, i => i.ProvisioningGroup, group);
                dataContext.AddLink(instance, i => i.ApprovalInstanceItems, item);
                instance.ApprovalInstanceItems.Add(item);
            }

            return instance;
        }

        private static void Answer(ManagementModelEntities dataContext, ApprovalInstanceItem item, byte state, string comments, string userName)
        {
            item.ApprovalState = state;
            item.ResponseComments = comments;
            item.RespondedBy = userName;
            item.RespondedDatetime = DateTime.UtcNow;
            dataContext.UpdateObject(item);
        }

        private static List<string> GetMembers(string groupName, string roleName)
        {
            var securityContext = ModelContextFactory.CreateModelContext<SecurityModelContext>();
            return securityContext.GetGroupMembersForRoleAssignment(SecurityApplicationName, groupName, roleName);
        }
    }
}
