using System;
using System.Linq;
using System.Web;
using System.Web.Mvc;
using System.Web.Security;
using WellaNor.Web.Common.Services;

namespace WellaNor.Web.Common.Utilities
{
    /// <summary>
    /// The role provider named in the portal's roleManager: a user's roles are the tasks the security model gives the
    /// user of the current request (IUserService.GetRolesForUser: task names and their group-scoped names), so
    /// [Authorize(Roles=…)] and User.IsInRole check tasks.
    /// </summary>
    public class TaskRoleProvider : RoleProvider
    {
        public override string ApplicationName { get; set; }

        /// <summary>The tasks of the signed-in user of the current request; none for anyone else.</summary>
        public override string[] GetRolesForUser(string username)
        {
            var context = HttpContext.Current;
            if (context == null || context.User == null || !context.User.Identity.IsAuthenticated
                || !string.Equals(context.User.Identity.Name, username, StringComparison.OrdinalIgnoreCase))
            {
                return new string[0];
            }

            return DependencyResolver.Current.GetService<IUserService>().GetRolesForUser();
        }

        public override bool IsUserInRole(string username, string roleName)
        {
            return GetRolesForUser(username).Contains(roleName, StringComparer.Ordinal);
        }

        public override bool RoleExists(string roleName) { throw new NotSupportedException(); }
        public override void CreateRole(string roleName) { throw new NotSupportedException(); }
        public override bool DeleteRole(string roleName, bool throwOnPopulatedRole) { throw new NotSupportedException(); }
        public override void AddUsersToRoles(string[] usernames, string[] roleNames) { throw new NotSupportedException(); }
        public override void RemoveUsersFromRoles(string[] usernames, string[] roleNames) { throw new NotSupportedException(); }
        public override string[] GetUsersInRole(string roleName) { throw new NotSupportedException(); }
        public override string[] GetAllRoles() { throw new NotSupportedException(); }
        public override string[] FindUsersInRole(string roleName, string usernameToMatch) { throw new NotSupportedException(); }
    }
}
