/*
 * Extension methods on AuthorizationClient keep a scope's "Enterprise Administrator" role in step
 * with a given set of users, read that role's principal IDs back, and delete a scope by name. Both
 * sync overloads hand their work to CreateOrUpdateScopeUsers and return only the Id of the scope
 * it gives back. DeleteScope is not an extension method: it builds its own client through the
 * factory on each call.
 */
using WellaNor.ManagementModel;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Threading.Tasks;
using EvteTo.Cafe.Authorization;
using WellaNor.Repository.Core;
using WellaNor.Repository;
using static WellaNor.Repository.CafeClientAbstractFactory;

namespace EvteTo.Cafe.Client
{
    public static class AuthorizationClientExtensions
    {
        public static string SyncEnterpriseGroupUsers(this AuthorizationClient authorizationClient, string tenantId, EnterpriseAdminGroup enterpriseAdminGroup, IEnumerable<string> users)
        { 
            // The scope is keyed by the group's EnterpriseAdminID as a string and named by
            // AdminName, with the role fixed to "Enterprise Administrator". ToList enumerates
            // users once and throws if users is null.
            var scope = authorizationClient.CreateOrUpdateScopeUsers(tenantId, enterpriseAdminGroup.EnterpriseAdminID.ToString(), enterpriseAdminGroup.AdminName, "VMPS", "Enterprise Administrator", users.ToList());
            return scope.Id;
        }

        public static string SyncEnterpriseGroupUsers(this AuthorizationClient authorizationClient, string tenantId, string groupName, IEnumerable<string> users)
        {
            // Unlike the other overload, only one string identifies the scope here, so the group
            // name is passed without a separate ID.
            var scope = authorizationClient.CreateOrUpdateScopeUsers(tenantId, groupName, "VMPS", "Enterprise Administrator", users.ToList());
            return scope.Id;
        }

        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "Not maintainable to add type for simple list of string.")]
        public static async Task<List<string>> ListEnterpriseGroupUsers(this AuthorizationClient authorizationClient, string tenantId, string scopeId)
        {
            // The role name must match the one used when syncing, or the returned principals
            // belong to a different role.
            var result = await authorizationClient.ListScopeRolePrincipalsByNameAsync(tenantId, scopeId, "Enterprise Administrator");
            var principals = result.Select(p => p.PrincipalId).ToList();

            return principals;
        }

        public static async Task<bool> DeleteScope(string tenantId, string scopeName)
        {
            // A new client is created and awaited before the synchronous delete, and the delete's
            // boolean is returned as is.
            var client = await ClientFactory.CreateAsync<AuthorizationClient>();
            return client.DeleteScopeByName(tenantId, scopeName);
        }
    }
}
