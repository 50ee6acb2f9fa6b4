/*
 * Contract for user lookups: all users, one user by name, the users available for a role within a
 * scope, and the Everyone account. The parameterless GetRolesForUser answers for the current
 * caller, whereas the group-membership and admin-membership task lists are built for the named
 * user. ValidateAndNormalizeUsers takes a batch of names and returns a sequence of names.
 */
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

namespace WellaNor.Web.Common.Services
{
    /// <summary>
    /// Looks up users, their roles and the groups they belong to.
    /// </summary>
    public interface IUserService
    {
        System.Collections.Generic.IEnumerable<User> GetAllUsers();
        IEnumerable<string> GetAvailableUsersForRole(string roleName, string scopeName);
        NTAccount GetEveryoneAccount();
        User GetByUserName(string userName);
        string NormalizeUserName(string userName);
        string[] GetRolesForUser();
        bool IsUserInAnyRole(IPrincipal user);
        bool IsUserInOtherUserGroup(string otherUser);
        IEnumerable<IdentityTask> GetUserGroupMembershipTasks(string user);
        IEnumerable<IdentityTask> GetUserAdminMembershipTasks(string user);
        IEnumerable<string> ValidateAndNormalizeUsers(IEnumerable<string> users);
    }
}
