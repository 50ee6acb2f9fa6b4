using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

using WellaNor.Repository.SecurityModel;
using WellaNor.Web.Common.Models;
using WellaNor.Web.Common.Utilities;

namespace WellaNor.Web.Common.Services
{
    /// <summary>
    /// Service for configuring and querying role delegation
    /// </summary>
    public class RoleDelegationService : IRoleDelegationService
    {
        /// <summary>
        /// Gets the role delegates configured for a scope.
        /// </summary>
        /// <param name="session">
        /// The business session.
        /// </param>
        /// <param name="scopeName">
        /// Name of the scope the delegation is configured against.
        /// </param>
        /// <returns>The role delegates in the environment.
        /// </returns>
        public IEnumerable<RoleDelegation> GetRoleDelegates(
            Repositories.IBusinessSession session, 
            string scopeName)
        {
            // Returns one entry per delegate role assignment in the scope; a null or empty scope
            // name gives an empty list.
            var securityContext = session.GetContext<SecurityModelContext>();
            var members = GetRoleDelegateMembers(securityContext, scopeName);

            var roleDelegateItems = new List<RoleDelegation>();
            RoleDelegation rd;
            
            foreach (RoleAssignment ra in members)
            {
                rd = new RoleDelegation();
                rd.Member = SecurityModelContext.GetMemberNameFromDelegateRole(ra.Name);

                // Delegates are sorted so that each member's list comes back in a stable order.
                rd.Delegates = securityContext.GetGroupMembersForRoleAssignment(
                    "VMPS", 
                    scopeName, 
                    ra.Name)
                    .OrderBy(s => s)
                    .ToList();

                roleDelegateItems.Add(rd);
            }

            return roleDelegateItems;
        }

        /// <summary>
        /// Updates the role delegates.
        /// </summary>
        /// <param name="session">
        /// The business session.
        /// </param>
        /// <param name="roleDelegates">
        /// The role Delegates.
        /// </param>
        /// <param name="scopeName">
        /// Name of the scope the delegation is configured against.
        /// </param>
        /// <param name="roleName">
        /// Name of the delegation role
        /// </param>
        public virtual void UpdateRoleDelegates(
            Web.Common.Repositories.IBusinessSession session,
            IEnumerable<RoleDelegation> roleDelegates,
            string scopeName,
            string roleName)
        {
            var securityContext = session.GetContext<SecurityModelContext>();

            // Delete all of our cached role assignments first so we don't delete any new ones we create
            DeleteRemovedRoleAssignments(securityContext, roleDelegates, scopeName);

            // Entries sharing a Member are processed only once, compared exactly here, while the
            // deletion step matches names ignoring case.
            foreach (RoleDelegation rd in roleDelegates.Distinct(
                (rd1, rd2) => rd1.Member == rd2.Member))
            {
                var roleAssignment = securityContext.CreateDelegateRoleAssignment(
                    "VMPS", 
                    scopeName, 
                    roleName, 
                    rd.Member);

                // Makes the assignment's users match rd.Delegates, so an empty Delegates list
                // leaves a member with no delegates.
                securityContext.SynchronizeUsersInRoleAssignment(roleAssignment, rd.Delegates);
            }
        }

        /// <summary>
        /// Gets the delegate members for role.
        /// </summary>
        /// <param name="securityContext">The security context.</param>
        /// <returns>The list of members with delegated roles.</returns>
        static IEnumerable<RoleAssignment> GetRoleDelegateMembers(
            SecurityModelContext securityContext,
            string scopeName)
        {
            var members = new List<RoleAssignment>();

            // With no scope name, nothing is queried and callers see no existing delegate
            // assignments, so the update deletes nothing.
            if (!String.IsNullOrEmpty(scopeName))
            {
                foreach (RoleAssignment ra in securityContext.RoleAssignments.Where(r => r.ScopeName == scopeName))
                {
                    if (SecurityModelContext.IsDelegateRole(ra.Name))
                    {
                        members.Add(ra);        // Only save the delegate role assignments
                    }
                }
            }

            return members;
        }

        /// <summary>
        /// Removes the role delegates that are no longer in the list of delegates.
        /// This method is necessary to remove the role delegates that we cached earlier because
        ///     they are required to run queries using the security context
        /// </summary>
        /// <param name="securityContext">
        /// The security context.
        /// </param>
        /// <param name="delegates">
        /// The delegates.
        /// </param>
        static void DeleteRemovedRoleAssignments(
            SecurityModelContext securityContext,
            IEnumerable<RoleDelegation> delegates,
            string scopeName)
        {
            var members = GetRoleDelegateMembers(securityContext, scopeName);

            var toDelete = new List<RoleAssignment>();

            foreach (var member in members)
            {
                var memberName = SecurityModelContext.GetMemberNameFromDelegateRole(member.Name);
                // A stored member is kept if any input entry names it, ignoring case under the
                // current culture; otherwise it is deleted.
                if (delegates.FirstOrDefault(d => d.Member.Equals(memberName, StringComparison.CurrentCultureIgnoreCase)) == null)
                {
                    // Remove this from the role delegation since if it's not in the input, the user removed it from the list
                    toDelete.Add(member);
                }
            }

            foreach (var member in toDelete)
            {
                securityContext.DeleteObject(member);
            }

            // Runs even when nothing was deleted, and commits the deletions before the update loop
            // creates assignments.
            securityContext.SaveChanges();
        }
    }
}
