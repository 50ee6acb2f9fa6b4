/*
 * Answers user, role and group-membership questions by reading repositories through business
 * sessions from the injected factory, and validates principal names. Most methods open a fresh
 * session, either a default one or one created for a named user, then materialize the query with
 * ToList and do set operations in memory. Role and task queries concern the application name
 * "VMPS". Principal validation turns unresolved names into a ServiceValidationException carrying
 * localized messages.
 */
#define CODE_ANALYSIS

namespace WellaNor.Web.Common.Services
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Linq;
    using System.Security;
    using System.Security.Principal;
    using WellaNor.ManagementModel;
    using WellaNor.Repository.SecurityModel;
    using WellaNor.Web.Common.Utilities;
    using WellaNor.Web.Common.Models;
    using WellaNor.Web.Common.Repositories;
    using WellaNor.Web.Common.Resources;

    public class UserService : IUserService
    {
        public UserService(IBusinessSessionFactory sessionFactory)
        {
            SessionFactory = sessionFactory;
        }

        /// <summary>
        /// Each query method opens its own session from this factory rather than holding one open.
        /// </summary>
        protected IBusinessSessionFactory SessionFactory { get; set; }

        public virtual System.Collections.Generic.IEnumerable<User> GetAllUsers()
        {
            var session = this.SessionFactory.CreateSession();
            return session.GetRepository<User>().GetAll().ToList(); 
        }

        public virtual IEnumerable<string> GetAvailableUsersForRole(string roleName, string scopeName)
        {
            // Starts from every known user name. When a scope is given, it adds the group members
            // eligible for the role in that scope. Union drops duplicates, so users [b, a] plus
            // members [a, c] give [a, b, c] after sorting.
            var users = this.GetAllUsers().Select(u => u.UserName).ToList();

            var session = this.SessionFactory.CreateSession();
            if (!string.IsNullOrEmpty(scopeName))
            {
                var groupMembers = session.GetContext<SecurityModelContext>().GetGroupMembersForRoleAssignment("VMPS", scopeName, roleName);
                users = (users).Union(groupMembers).ToList();
            }

            return users.OrderBy(u => u).ToList();
        }

        [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
        public virtual NTAccount GetEveryoneAccount()
        {
            // The well-known World SID is translated to the local account name, which can differ
            // by system language. Translate throws IdentityNotMappedException when the SID cannot
            // be mapped.
            var sid = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
            return sid.Translate(typeof(NTAccount)) as NTAccount;
        }

        public virtual User GetByUserName(string userName)
        {
            // A null name returns null without opening a session. Otherwise the first user with
            // that name is returned, or null if none exists.
            if (userName != null)
            {
                return this.SessionFactory.CreateSession().GetRepository<User>().GetAll().Filter(u => u.UserName == userName).FirstOrDefault();
            }

            return null;
        }
        
        public virtual string NormalizeUserName(string userName)
        {
            return SecurityModelContext.NormalizePrincipal(userName);
        }

        public virtual string[] GetRolesForUser()
        {
            var session = this.SessionFactory.CreateSession();
            // All identity tasks are loaded, then filtered to the "VMPS" application in memory.
            var identityItems = session.GetRepository<IdentityTask>().GetAll().ToList().Where(it => it.ApplicationName == "VMPS").OrderBy(it => it.TaskDefinitionName).Distinct();

            var identities =
                from it in identityItems
                select it.TaskDefinitionName;

            // Each task also yields a group-scoped name built from its scope and task name. Union
            // merges plain and scoped names and drops duplicates.
            var groupScopedIdentities =
                from it in identityItems
                select it.ScopeName.ToGroupScopedTaskName(it.TaskDefinitionName);

            return identities.Union(groupScopedIdentities).ToArray();
        }

        public virtual bool IsUserInAnyRole(IPrincipal user)
        {
            if (user == null || user.Identity == null) return false;

            // The network service account name is resolved from its well-known SID and used to
            // open a session, giving a baseline set of task names.
            var netServiceUserName = new SecurityIdentifier(WellKnownSidType.NetworkServiceSid, null).Translate(typeof(NTAccount)).ToString();

            var service = this.SessionFactory.CreateSessionForUser(netServiceUserName);

            var serviceIdentityItems = service.GetRepository<IdentityTask>().GetAll().ToList().Select(it => it.TaskDefinitionName).Distinct();

            var session = this.SessionFactory.CreateSessionForUser(user.Identity.Name);
            var identityItems = (session.GetRepository<IdentityTask>()).GetAll().ToList().Select(it => it.TaskDefinitionName).Distinct();

            // The user counts as being in a role when they hold at least one task name the network
            // service account lacks. Service {A, B} and user {A, C} give a difference of 1, so the
            // result is true. A user holding only {A} gives false.
            var diff = identityItems.Except(serviceIdentityItems).Count();

            return (diff > 0);
        }

        public virtual bool IsUserInOtherUserGroup(string otherUser)
        {
            var session = this.SessionFactory.CreateSession();
            // Only groups of type 0 are compared. The default session's group IDs are intersected
            // with those visible to the other user's session, and any shared ID means a common
            // group.
            var userSessionUserGroups = session.GetRepository<ProvisioningGroup>().GetAll().Filter(pg => pg.GroupType == 0).ToList().Select(pg => pg.GroupID);

            var otherUserSession = this.SessionFactory.CreateSessionForUser(otherUser);
            var otherUserGroups = otherUserSession.GetRepository<ProvisioningGroup>().GetAll().Filter(pg => pg.GroupType == 0).ToList().Select(pg => pg.GroupID);
            var intersectCount = userSessionUserGroups.Intersect(otherUserGroups).Count();
            return intersectCount > 0;
        }

        public virtual IEnumerable<IdentityTask> GetUserGroupMembershipTasks(string user)
        {
            var session = this.SessionFactory.CreateSessionForUser(user);
            // The listed role assignments are those this method treats as able to see indirect
            // group membership.
            var tasksThatCanSeeIndirectMembership = session.GetRepository<IdentityTask>().GetAll().Filter(it => 
                it.RoleAssignmentName == "Group Administrator" 
                || it.RoleAssignmentName == "VRM Support" 
                || it.RoleAssignmentName == "VRM User").ToList();

            // Results are deduplicated by the pair of scope name and role assignment name.
            return tasksThatCanSeeIndirectMembership.Distinct((it1, it2) => 
                it1.ScopeName == it2.ScopeName && it1.RoleAssignmentName == it2.RoleAssignmentName);
        }

        public virtual IEnumerable<IdentityTask> GetUserAdminMembershipTasks(string user)
        {
            var session = this.SessionFactory.CreateSessionForUser(user);

            // The administrative role assignments are gathered and deduplicated by scope and role
            // name, the same way as in GetUserGroupMembershipTasks.
            var tasksThatCanSeeAllMemberships = session.GetRepository<IdentityTask>().GetAll().Filter(it => 
                it.RoleAssignmentName == "AccessControlAdmin" 
                || it.RoleAssignmentName == "Enterprise Administrator" 
                || it.RoleAssignmentName == "VRM Administrator").ToList();

            return tasksThatCanSeeAllMemberships.Distinct((it1, it2) =>
                it1.ScopeName == it2.ScopeName && it1.RoleAssignmentName == it2.RoleAssignmentName);
        }

        public IEnumerable<string> ValidateAndNormalizeUsers(IEnumerable<string> users)
        {
            if (users != null)
            {
                var serviceErrors = new List<string>();
                Collection<string> output;
                Collection<string> unresolvedNames;
                // Validation normalizes the resolvable names into output and reports the rest in
                // unresolvedNames when it fails.
                if (!SecurityModelContext.TryValidatePrincipals(new Collection<string>(users.ToList()), out output, out unresolvedNames))
                {
                    foreach (var user in unresolvedNames)
                    {
                        output.Add(user);
                    }

                    // One unresolved name uses the singular message. Several are joined with the
                    // localized list separator into the plural message.
                    if (unresolvedNames.Count == 1)
                    {
                        serviceErrors.Add(string.Format(CultureInfo.CurrentCulture, ValidationMessages.UserOrGroupDoesNotExist, unresolvedNames[0]));
                    }
                    else
                    {
                        serviceErrors.Add(string.Format(CultureInfo.CurrentCulture, ValidationMessages.UsersDoNotExist, string.Join(ValidationMessages.ListItemSeparator, unresolvedNames.ToArray())));
                    }
                }

                // Any unresolved name ends the call with a ServiceValidationException, so the
                // caller gets either an error or only resolved names.
                if (serviceErrors.Any())
                {
                    throw new ServiceValidationException
                    {
                        ValidationErrors = serviceErrors
                    };
                }

                if (output != null)
                {
                    // Resolved names are returned sorted. A null input, or a null output after
                    // successful validation, returns null.
                    return output.OrderBy(u => u).ToList();
                }
            }

            return null;
        }
    }
}
