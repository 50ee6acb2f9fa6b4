/*
 * Fills navigation properties of the same security-model objects, loading them through an
 * AuthorizationClient for one tenant. Expand walks each expand path over a list copy of the
 * resources. ExpandSegment loads a property only while it is null, using the loader registered in
 * expandFunctionLookup for the item's type and segment name, and the tenant id travels with every
 * call. Scopes are matched to an application by their Description, and role assignments carry the
 * scope Id so principals can be listed. Roles and permissions come from the client's role and
 * permission resources.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Web;
using System.ServiceModel;
using System.ServiceModel.Web;
using Microsoft.CSharp.RuntimeBinder;
using System.Security.Principal;
using System.Data.Services;
using EvteTo.Cafe;
using WellaNor.Repository.Runtime.SecurityModel;
using EvteTo.Cafe.Authorization;

namespace WellaNor.Repository.Runtime.SecurityModel
{
    /// <summary>
    /// Holds no state besides the read-only table; the client and the tenant id come in with each
    /// call.
    /// </summary>
    internal static class CafeExpansionHelpers
    {
        /// <summary>
        /// Keys are runtime type, then property name; loaders take the client, the object being
        /// expanded and the tenant id. A type or name with no entry makes the indexers throw
        /// KeyNotFoundException.
        /// </summary>
        private static readonly Dictionary<Type, Dictionary<string, Func<AuthorizationClient, object, string, object>>> expandFunctionLookup = new Dictionary<Type, Dictionary<string, Func<AuthorizationClient, object, string, object>>> 
        {
            { typeof(Application),      new Dictionary<string, Func<AuthorizationClient, object, string, object>> 
                                            { 
                                                { "Scopes",                 ExpandApplicationScopes }, 
                                                { "RoleDefinitions",        ExpandApplicationRoleDefinitions }, 
                                                { "TaskDefinitions",        ExpandApplicationTaskDefinitions }, 
                                            } 
                                        },
            { typeof(Scope),            new Dictionary<string, Func<AuthorizationClient, object, string, object>> 
                                            { 
                                                { "RoleAssignments",        ExpandScopeRoleAssignments }, 
                                            } 
                                        },
            { typeof(RoleAssignment),   new Dictionary<string, Func<AuthorizationClient, object, string, object>> 
                                            { 
                                                { "Identities",             ExpandRoleAssignmentIdentities }, 
                                                { "RoleDefinition",         ExpandRoleAssignmentRoleDefinition }, 
                                            } 
                                        },
            { typeof(RoleDefinition),   new Dictionary<string, Func<AuthorizationClient, object, string, object>> 
                                            { 
                                                { "TaskDefinitions",        ExpandRoleDefinitionTaskDefinition }, 
                                            } 
                                        },
            { typeof(IdentityTask),     new Dictionary<string, Func<AuthorizationClient, object, string, object>>
                                            {
                                                { "Identity",               ExpandIdentityTaskIdentity }
                                            }
                                        },
        };

        /// <summary>
        /// Returns the same object instances it received, with the requested properties set. Paths
        /// share results: once Scopes is loaded for one path, a later path starting with Scopes
        /// reuses it and only loads deeper segments.
        /// </summary>
        public static IEnumerable Expand(
            AuthorizationClient store,
            IEnumerable resources,
            ICollection<ExpandSegmentCollection> expandPaths,
            string tenantId)
        {
            // One list is built so that all paths mutate the same instances.
            IEnumerable expandables = resources.OfType<object>().ToList();
            foreach (ExpandSegmentCollection path in expandPaths)
            {
                expandables = (IEnumerable)ExpandSegment(store, expandables, path, tenantId);
            }
            return expandables;
        }

        /// <summary>
        /// Walks one expand path recursively: the first segment is loaded onto the sender, then the
        /// remaining segments are applied to what was loaded. With an empty path, or a null sender
        /// such as a missing role definition, the sender is returned untouched.
        /// </summary>
        private static object ExpandSegment(AuthorizationClient store, object sender, IEnumerable<ExpandSegment> segment, string tenantId)
        {
            ExpandSegment expandSegment = segment.FirstOrDefault();
            if (expandSegment != null && sender != null)
            {
                IEnumerable<ExpandSegment> remainingExpandSegments = segment.Skip(1);

                // A collection applies the segment to each element; a single object, such as the
                // RoleDefinition of an assignment, takes it directly.
                if (sender is IEnumerable)
                {
                    foreach (object item in (IEnumerable)sender)
                    {
                        Type itemType = item.GetType();
                        // The segment name has to be a public property of the item's type; that
                        // PropertyInfo both reads and writes the value.
                        PropertyInfo propertyInfo = itemType.GetProperty(expandSegment.Name);
                        object expandedItem = propertyInfo.GetValue(item, null);

                        // A property that is already set is not fetched again.
                        if (expandedItem == null)
                        {
                            // The loader receives the element itself, not the collection, together
                            // with the tenant id.
                            expandedItem = expandFunctionLookup[itemType][expandSegment.Name](store, item, tenantId);
                        }

                        // Recursing with the loaded value lets a path such as
                        // Scopes/RoleAssignments/Identities reach every level. A null result
                        // comes back as it is.
                        expandedItem = ExpandSegment(store, expandedItem, remainingExpandSegments, tenantId);
                        // Writing back is what the caller sees, because ExpandSegment returns the
                        // original sender rather than the loaded value.
                        propertyInfo.SetValue(item, expandedItem, null);
                    }
                }
                else
                {
                    Type senderType = sender.GetType();
                    PropertyInfo propertyInfo = senderType.GetProperty(expandSegment.Name);
                    object expandedItem = propertyInfo.GetValue(sender, null);

                    if (expandedItem == null)
                    {
                        expandedItem = expandFunctionLookup[senderType][expandSegment.Name](store, sender, tenantId);
                    }

                    expandedItem = ExpandSegment(store, expandedItem, remainingExpandSegments, tenantId);
                    propertyInfo.SetValue(sender, expandedItem, null);
                }
            }

            return sender;
        }

        /// <summary>
        /// Lists all scopes of the tenant and keeps those whose Description equals the application
        /// name. Id is copied onto each Scope because the role-assignment and identity loaders
        /// address the scope by Id.
        /// </summary>
        private static object ExpandApplicationScopes(AuthorizationClient store, object sender, string tenantId)
        {
            Application application = (Application)sender;

            var scopes = store.ListScopesByTenant(tenantId).Where(s => s.Description == application.Name);
            if (scopes == null)
            {
                return Enumerable.Empty<Scope>();
            }
            else
            {
                return scopes
                    .Select(scope => new Scope
                        {
                            Name = scope.Name,
                            ApplicationName = application.Name,
                            Id = scope.Id,
                        })
                    .ToList();
            }
        }

        /// <summary>
        /// Every role returned by ListSystemTenantRoles becomes a RoleDefinition under this
        /// application's name; tenantId is not passed on.
        /// </summary>
        private static object ExpandApplicationRoleDefinitions(AuthorizationClient store, object sender, string tenantId)
        {
            Application application = (Application)sender;
            var roles = store.ListSystemTenantRoles();
            if (roles == null)
            {
                return Enumerable.Empty<RoleDefinition>();
            }
            else
            {
                return roles
                    .Select(role => new RoleDefinition
                    {
                        Name = role.Name,
                        ApplicationName = application.Name,
                    })
                    .ToList();
            }
        }

        /// <summary>
        /// Permissions are fetched with GetPagedResource from Permission.BaseUri, and .Result waits
        /// for that task before the list is built; each permission becomes a TaskDefinition named
        /// after it.
        /// </summary>
        private static object ExpandApplicationTaskDefinitions(AuthorizationClient store, object sender, string tenantId)
        {
            Application application = (Application)sender;
            var permissions = store.GetPagedResource<Permission>(Permission.BaseUri, 500).Result;
            if (permissions == null)
            {
                return Enumerable.Empty<TaskDefinition>();
            }
            else
            {
                return permissions
                    .Select(permission => new TaskDefinition
                    {
                        Name = permission.Name,
                        ApplicationName = application.Name,
                    })
                    .ToList();
            }
        }

        /// <summary>
        /// Every role from ListScopeRoles is paired with this scope to form a RoleAssignment.
        /// ScopeId is what ExpandRoleAssignmentIdentities later passes to the client, with the role
        /// name, to list principals.
        /// </summary>
        private static object ExpandScopeRoleAssignments(AuthorizationClient store, object sender, string tenantId)
        {
            Scope scope = (Scope)sender;
            var roles = store.ListScopeRoles();
            if (roles == null)
            {
                return Enumerable.Empty<RoleAssignment>();
            }
            else
            {
                return roles
                    .Select(sr => new RoleAssignment
                    {
                        ApplicationName = scope.ApplicationName,
                        Name = sr.Name,
                        ScopeId = scope.Id,
                        ScopeName = scope.Name,
                    })
                    .ToList();
            }
        }

        /// <summary>
        /// Principals come from two client calls, the scope role's principals and its extension
        /// principals, both addressed by tenant, scope Id and role name.
        /// </summary>
        private static object ExpandRoleAssignmentIdentities(AuthorizationClient store, object sender, string tenantId)
        {

            RoleAssignment roleAssignment = (RoleAssignment)sender;
            var principalRefs = store.ListScopeRolePrincipals(tenantId, roleAssignment.ScopeId, roleAssignment.Name);
            var scopeExtension = store.ListScopeRoleExtensionPrincipals(tenantId, roleAssignment.ScopeId, roleAssignment.Name);
            // Union joins both lists and yields each equal entry only once.
            principalRefs = principalRefs.Union(scopeExtension);

            if (principalRefs == null)
            {
                return Enumerable.Empty<Identity>();
            }
            else
            {
                // The principal id fills both Sid and Name; no account-name lookup is made here.
                return principalRefs
                    .Select(p => new Identity
                    {
                        Name = p.PrincipalId,
                        Sid = p.PrincipalId,
                    })
                    .ToList();
            }
        }

        /// <summary>
        /// The role id is formed from the assignment's name, and the role is fetched by it,
        /// blocking on .Result. A missing role gives null, which ExpandSegment writes to
        /// RoleDefinition and does not expand further.
        /// </summary>
        private static object ExpandRoleAssignmentRoleDefinition(AuthorizationClient store, object sender, string tenantId)
        {
            RoleAssignment roleAssignment = (RoleAssignment)sender;

            string roleId = Role.FormRoleIdByName(roleAssignment.Name);
            var role = store.GetResourceById<Role>(Role.BaseUri, roleId).Result;

            if (role == null)
            {
                return null;
            }
            else
            { 
                return new RoleDefinition 
                {
                    Name = role.Name,
                    ApplicationName = roleAssignment.ApplicationName,
                }; 
            }
        }

        /// <summary>
        /// Uses the same role lookup by name as ExpandRoleAssignmentRoleDefinition. Each of the
        /// role's AssignedPermissions becomes a TaskDefinition, and a missing role gives an empty
        /// sequence instead of null.
        /// </summary>
        private static object ExpandRoleDefinitionTaskDefinition(AuthorizationClient store, object sender, string tenantId)
        {
            RoleDefinition roleDefinition = (RoleDefinition)sender;

            string roleId = Role.FormRoleIdByName(roleDefinition.Name);
            var role = store.GetResourceById<Role>(Role.BaseUri, roleId).Result;

            if (role == null)
            {
                return Enumerable.Empty<TaskDefinition>();
            }
            else
            {
                return role.AssignedPermissions
                    .Select(permission => new TaskDefinition
                        {
                            Name = permission.Name,
                            ApplicationName = roleDefinition.ApplicationName,
                        })
                    .ToList();
            }
        }

        /// <summary>
        /// Only the SID stored on the identity task is used, for both Sid and Name; neither the
        /// client nor the tenant id is consulted.
        /// </summary>
        private static object ExpandIdentityTaskIdentity(AuthorizationClient store, object sender, string tenantId)
        {
            IdentityTask identityTask = (IdentityTask)sender;

            return new Identity
            {
                Sid = identityTask.Sid,
                Name = identityTask.Sid,
            };
        }
    }
}
