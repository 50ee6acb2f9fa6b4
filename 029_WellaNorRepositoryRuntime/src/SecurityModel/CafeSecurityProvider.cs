/*
 * Exposes security-model entities (applications, identities, role assignments, role definitions,
 * scopes and task definitions) as in-memory queryables built from authorization-client listings.
 * Create, delete, link and property changes are not sent to the service at once: each becomes a
 * closure appended to ResourceActions, and each closure opens its own SecurityProvider when it
 * runs. LoadSecurityInformation expands a user into principal claims, groups them by tenant,
 * fetches a security context per tenant and turns authority ids into IdentityTasks through static
 * scope and permission caches. Those caches are shared by all instances, each guarded by its own
 * lock, filled with retries by RefreshScopesAndPermissionsCache and refreshed periodically by a
 * System.Timers timer that InitializeCache starts.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Configuration;
using System.Data.Services;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Security.Principal;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Timers;
using WellaNor.Common.Tracking;
using EvteTo.Cafe;
using EvteTo.Cafe.Authorization;
using EvteTo.Cafe.AuthenticationTypes;
using AuthorizationTypes = EvteTo.Cafe.Authorization;

namespace WellaNor.Repository.Runtime.SecurityModel
{
    /// <summary>
    /// Default implementation for a <see cref="AbstractSecurityProvider"/> abstract class
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling", Justification = "Need to reduce duplication in Authentication and Authorization high risk change.")]
    public class CafeSecurityProvider : AbstractSecurityProvider
    {
        /// <summary>
        /// Stamped as ApplicationName on every RoleAssignment and IdentityTask built here, whatever
        /// application the underlying scope belongs to.
        /// </summary>
        public const string DefaultApplicationName = "VMPS";
        /// <summary>
        /// Anchored at both ends: "S-", one digit, then 1 to 14 groups of digits each followed by a
        /// hyphen, then final digits. Trace "S-1-5-32-544": "S-1-" matches, then the groups "5-"
        /// and "32-", then "544", so it matches; a name such as "user@domain" does not.
        /// </summary>
        public const string SidPattern = "^S-\\d-(\\d+-){1,14}\\d+$";

        /// <summary>
        /// The Value strings of well-known SIDs are computed once per process. This one marks
        /// administrator claims, which take the permissions-cache shortcut in
        /// LoadSecurityInformation, and it is added as an extra claim for solution users.
        /// </summary>
        private static readonly string defaultMetaModelAdministratorSid = new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null).Value.ToString();
        /// <summary>
        /// Added as a claim for every user in GetAllPrincipalClaims; its default-tenant security
        /// context is fetched once and then reused.
        /// </summary>
        private static readonly string everyoneSid = new SecurityIdentifier(WellKnownSidType.WorldSid, null).Value.ToString();
        /// <summary>
        /// Like the administrators SID, a Network Service claim makes LoadSecurityInformation
        /// answer from the permissions cache.
        /// </summary>
        private static readonly string networkServiceSid = new SecurityIdentifier(WellKnownSidType.NetworkServiceSid, null).Value.ToString();

        /// <summary>
        /// Maps a scope id string to a scope name across all tenants. RefreshScopesCache clears and
        /// refills it under scopesCacheLock, and FindScopeNameById reads it under the same lock.
        /// </summary>
        private static Dictionary<string, string> scopesCache = new Dictionary<string, string>();
        /// <summary>
        /// Maps a permission id to a permission name. It is cleared and refilled under
        /// permissionsCacheLock and read under that lock by FindPermissionById and
        /// BuildIdentityTasksFromPermissionsCache.
        /// </summary>
        private static Dictionary<string, string> permissionsCache = new Dictionary<string, string>();
        /// <summary>
        /// Null until InitializeRefreshCacheTimer creates it; after that it is never replaced, so
        /// only one refresh timer exists per process.
        /// </summary>
        private static Timer refreshCacheCallbackTimer = null;
        /// <summary>
        /// Read once when the type is initialized, so a later change to the setting does not reach
        /// this field.
        /// </summary>
        private static int refreshMaxNumberOfRetries = ReadSettingsRefreshMaxNumberOfRetries();
        /// <summary>
        /// The page limit for the tenant, scope and permission listings made during cache refresh;
        /// like the retry count, it is read once at type initialization.
        /// </summary>
        private static int requestLimitSize = ReadSettingsRequestLimitSize();
        private static object scopesCacheLock = new object();
        private static object permissionsCacheLock = new object();
        /// <summary>
        /// The stored security context for the Everyone principal in the default tenant. Once set
        /// it is never cleared, so every later Everyone lookup in that tenant returns this same
        /// object.
        /// </summary>
        private static SecurityContextResult defaultTenantEveryoneSidSecurityContext = null;
        /// <summary>
        /// Serializes the first fetch of the Everyone context, so concurrent callers make only one
        /// GetPrincipalsSecurityContext call for it.
        /// </summary>
        private static object defaultTenantEveryoneTasksLock = new object();

        /// <summary>
        /// Read once per instance from the client factory. It is the fallback tenant for users and
        /// contexts that carry none, and the tenant that holds application scopes and new
        /// applications.
        /// </summary>
        private string defaultTenant;

        /// <summary>
        /// Initializes a new instance of the <see cref="CafeSecurityProvider"/> class
        /// </summary>
        /// <param name="currentContext">The security model context to use.</param>
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public CafeSecurityProvider(SecurityModelContext currentContext)
        {
            this.SecurityModelContext = currentContext;
            // Each change method appends a closure here instead of calling the service, so nothing
            // changes remotely until this list is executed.
            this.ResourceActions = new List<Action>();
            this.RunningInHAMode = true;
            // Taken from the shared factory at construction time; later changes to the factory's
            // default tenant do not reach this instance.
            defaultTenant = CafeClientAbstractFactory.Instance.ClientFactory.Factory.DefaultUserTenant;
        }

        public SecurityModelContext SecurityModelContext { get; set; }

        #region Queryable Entities

        /// <summary>
        /// Gets a value indicating the Applications 
        /// </summary>
        public override IQueryable<Application> Applications
        {
            get
            {
                // Every entity getter creates a fresh client synchronously via .Result and
                // disposes it on return. The service results are already materialized with ToList,
                // so enumerating the returned queryable later makes no further client calls.
                using (var authorizationClient = CafeClientAbstractFactory.Instance.ClientFactory.CreateAsync<AuthorizationClient>().Result)
                {
                    // Scopes whose Name equals their Description are treated as applications.
                    // RoleAssignments applies the opposite filter, so a scope named "X" with
                    // description "X" appears here and not there.
                    var scopes = authorizationClient.ListScopesByTenant(this.GetCurrentTenant()).Where(s => s.Name == s.Description).ToList();
                    var resourceApplications = scopes.Select(s => new Application { Name = s.Name }).Distinct();
                    return resourceApplications.AsQueryable();
                }
            }
        }

        /// <summary>
        /// Gets a value indicating the Identities 
        /// </summary>
        public override IQueryable<Identity> Identities
        {
            get
            {
                using (var authorizationClient = CafeClientAbstractFactory.Instance.ClientFactory.CreateAsync<AuthorizationClient>().Result)
                {
                    // This local constant shadows the static requestLimitSize, so the
                    // RequestLimitSize setting has no effect on the principal listing.
                    const int requestLimitSize = 5000;

                    var identities = authorizationClient.ListPrincipalsByTenant(this.GetCurrentTenant(), requestLimitSize).ToList();

                    // for principals coming from PSC Id == SID
                    identities.Where(p => Regex.IsMatch(p.PrincipalRef.Name, SidPattern)).ToList().ForEach(p => { p.Id = p.PrincipalRef.Name; });

                    // Sid comes from p.Id, which the step above overwrote with the principal name
                    // for SID-shaped names; other principals keep the Id the service returned.
                    var resourceIdentities = identities.Select(p => new Identity { Name = p.DisplayName, Sid = p.Id });
                    return resourceIdentities.AsQueryable();
                }
            }
        }

        /// <summary>
        /// Gets a value indicating the RoleAssignments 
        /// </summary>
        public override IQueryable<RoleAssignment> RoleAssignments
        {
            get
            {
                using (var authorizationClient = CafeClientAbstractFactory.Instance.ClientFactory.CreateAsync<AuthorizationClient>().Result)
                {
                    // Read once so that every listing in this getter uses the same tenant.
                    var tenant = this.GetCurrentTenant();
                    var scopes = authorizationClient.ListScopesByTenant(tenant).Where(s => s.Name != s.Description).ToList();
                    var scopeRoles = authorizationClient.ListScopeRoles().ToList();
                    var roleExtensions = authorizationClient.ListRoleExtensions().ToList();

                    var scopeRoleNames = scopeRoles.Select(sr => sr.Name).ToList();
                    // Union also removes repeats, so a role name that is both a scope role and a
                    // role extension appears only once.
                    scopeRoleNames = scopeRoleNames.Union(roleExtensions.Select(sre => sre.Name)).ToList();

                    // A full cross product: every non-application scope is paired with every role
                    // name. For example, 3 scopes and 4 role names yield 12 assignments, each
                    // carrying the scope's Id and Name.
                    var roleAssignments =
                        scopes.SelectMany(
                            scope => scopeRoleNames,
                            (scope, scopeRoleName) => new RoleAssignment
                            {
                                ApplicationName = DefaultApplicationName,
                                Name = scopeRoleName,
                                ScopeId = scope.Id,
                                ScopeName = scope.Name
                            });
                    return roleAssignments.AsQueryable();
                }
            }
        }

        /// <summary>
        /// Gets a value indicating the RoleDefinitions 
        /// </summary>
        public override IQueryable<RoleDefinition> RoleDefinitions
        {
            get
            {
                using (var authorizationClient = CafeClientAbstractFactory.Instance.ClientFactory.CreateAsync<AuthorizationClient>().Result)
                {
                    // Applications always come from the default tenant here, not from the current
                    // context tenant.
                    var applications = authorizationClient.ListScopesByTenant(this.defaultTenant).Where(s => s.Name == s.Description).Distinct().ToList();
                    // int.MaxValue lifts the page limit so that all system-tenant roles are
                    // returned in a single listing.
                    var roles = authorizationClient.ListSystemTenantRoles(int.MaxValue).ToList(); // CAVEATING this would always be default tenant roles (sizing should be ok)
                    
                    // Each application is paired with each system role, without a CafeRoleId; the
                    // role-extension definitions built below do carry one.
                    var roleDefinitions =
                        applications.SelectMany(
                            application => roles,
                            (application, role) =>
                                new RoleDefinition
                                {
                                    Name = role.Name,
                                    ApplicationName = application.Name,
                                });

                    var roleExtensions = authorizationClient.ListRoleExtensions().ToList();

                    // These definitions carry the extension's role id as CafeRoleId, which
                    // AddResource and AddReferenceToCollection pass on when they create roles or
                    // role permissions.
                    var roleExtensionDefinitions =
                        applications.SelectMany(
                            application => roleExtensions,
                            (application, role) =>
                                new RoleDefinition
                                {
                                    Name = role.Name,
                                    ApplicationName = application.Name,
                                    CafeRoleId = role.Role.Id
                                });

                    // Union concatenates the two sets and drops definitions that compare equal
                    // under RoleDefinition's equality.
                    return roleDefinitions.Union(roleExtensionDefinitions).AsQueryable();
                }
            }
        }

        /// <summary>
        /// Gets a value indicating the Scopes 
        /// </summary>
        public override IQueryable<Scope> Scopes
        {
            get
            {
                using (var authorizationClient = CafeClientAbstractFactory.Instance.ClientFactory.CreateAsync<AuthorizationClient>().Result)
                {
                    // Default-tenant applications are paired with every current-tenant scope,
                    // application scopes included.
                    var applications = authorizationClient.ListScopesByTenant(this.defaultTenant).Where(s => s.Name == s.Description).Distinct().ToList();
                    var scopes = authorizationClient.ListScopesByTenant(this.GetCurrentTenant()).ToList();

                    // With 2 applications and 5 scopes this yields 10 entries, and each scope Id
                    // appears once per application. If the default tenant has no application
                    // scope, the result is empty.
                    var resourceRoles =
                        applications.SelectMany(app => scopes,
                                                (app, scope) =>
                                                    new Scope { ApplicationName = app.Name, Name = scope.Name, Id = scope.Id });
                    return resourceRoles.AsQueryable();
                }
            }
        }

        /// <summary>
        /// Gets a value indicating the TaskDefinitions
        /// </summary>
        public override IQueryable<TaskDefinition> TaskDefinitions
        {
            get
            {
                using (var authorizationClient = CafeClientAbstractFactory.Instance.ClientFactory.CreateAsync<AuthorizationClient>().Result)
                {
                    var applications = authorizationClient.ListScopesByTenant(this.defaultTenant).Where(s => s.Name == s.Description).Distinct().ToList();

                    // CAVEATING sizing should be ok
                    var permissions = authorizationClient.GetPagedResource<AuthorizationTypes.Permission>(AuthorizationTypes.Permission.BaseUri, int.MaxValue).Result.ToList();

                    // Every permission is listed once under each default-tenant application.
                    var permissionAssignments =
                        applications.SelectMany(
                            application => permissions,
                            (application, permission) =>
                                new TaskDefinition
                                {
                                    Name = permission.Name,
                                    ApplicationName = application.Name
                                });

                    return permissionAssignments.AsQueryable();
                }
            }
        }

        #endregion

        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public static void RefreshScopesAndPermissionsCache()
        {
            // ReadSettingsRefreshMaxNumberOfRetries never returns less than 1, so the loop runs at
            // least once.
            int refreshTimesIdx = refreshMaxNumberOfRetries;
            for (int refreshTimesCounter = 1; refreshTimesCounter <= refreshTimesIdx; refreshTimesCounter++)
            {
                try
                {
                    RefreshScopesCache();
                    RefreshPermissionsCache();
                }
                catch (Exception e)
                {
                    AggregateException ag = e as AggregateException;
                    if (ag != null)
                    {
                        // Flattening unwraps the nested AggregateExceptions raised by .Result and
                        // Task.WaitAll, so the log shows the inner failures.
                        e = ag.Flatten();
                    }

                    // Only the last allowed attempt logs at error level and stops; earlier
                    // failures log a warning and retry.
                    if (refreshTimesCounter >= refreshTimesIdx)
                    {
                        Logs.WriteErrorFormatted(RuntimeStrings.RefreshScopesAndPermissionsCacheError, refreshTimesCounter, refreshTimesIdx, e);
                        break;
                    }

                    Logs.WriteWarningFormatted(RuntimeStrings.RefreshScopesAndPermissionsCacheError, refreshTimesCounter, refreshTimesIdx, e);
                    continue;
                }

                // Reached only when both refreshes returned, which ends the retries after the
                // first success.
                break;
            }
        }

        /// <summary>
        /// Fills the caches synchronously before starting the timer, so the first timer refresh
        /// comes one interval after a cache that is already populated.
        /// </summary>
        public static void InitializeCache()
        {
            CafeSecurityProvider.RefreshScopesAndPermissionsCache();
            CafeSecurityProvider.InitializeRefreshCacheTimer();
        }

        /// <summary>
        /// The interval comes from the RefreshSecurityCacheCallbackMilliseconds setting. A blank or
        /// unparsable value falls back to 300000 ms; any parsed value, including zero or a negative
        /// one, is returned as it is.
        /// </summary>
        public static double ReadSettingsRefreshSecurityCacheCallbackMilliseconds()
        {
            string value = ConfigurationManager.AppSettings["RefreshSecurityCacheCallbackMilliseconds"];
            double result;

            if (!string.IsNullOrWhiteSpace(value) && Double.TryParse(value, out result))
            {
                return result;
            }

            return 300000; // 300 seconds
        }

        /// <summary>
        /// Returns any parsed integer unchanged, including zero or a negative one; a blank or
        /// unparsable value yields 5000.
        /// </summary>
        public static int ReadSettingsRequestLimitSize()
        {
            string value = ConfigurationManager.AppSettings["RequestLimitSize"];
            int result;

            if (!string.IsNullOrWhiteSpace(value) && int.TryParse(value, out result))
            {
                return result;
            }

            return 5000;
        }

        /// <summary>
        /// Values below 1 are raised to 10, so "0" and "-2" both give 10, "3" gives 3 and "abc"
        /// gives 10.
        /// </summary>
        public static int ReadSettingsRefreshMaxNumberOfRetries()
        {
            string value = ConfigurationManager.AppSettings["RefreshMaxNumberOfRetries"];
            int result;

            if (!string.IsNullOrWhiteSpace(value) && int.TryParse(value, out result))
            {
                return result < 1 ? 10 : result;
            }

            return 10;
        }

        #region AbstractSecurityModelProvider

        /// <summary>
        /// Handles two pairings and ignores propertyName. A RoleDefinition with a TaskDefinition
        /// queues a role-permission creation; a RoleAssignment with an Identity queues a
        /// role-principal creation. Any other pairing queues nothing. The closures hold the objects
        /// themselves, so property values are read when the action runs, not when it is queued.
        /// </summary>
        public override void AddReferenceToCollection(object targetResource, string propertyName, object resourceToBeAdded)
        {
            RoleDefinition resourceRoleDefinition = targetResource as RoleDefinition;
            TaskDefinition resourceTaskDefinition = resourceToBeAdded as TaskDefinition;

            if (resourceRoleDefinition != null && resourceTaskDefinition != null)
            {
                this.ResourceActions.Add(() =>
                    {
                        using (var securityProvider = new AuthorizationTypes.SecurityProvider(CafeClientAbstractFactory.Instance.ClientFactory.CreateAsync<AuthorizationClient>().Result))
                        {
                            // Passes CafeRoleId, which only role-extension definitions from
                            // RoleDefinitions carry, together with the role name and the
                            // permission name.
                            securityProvider.CreateRolePermission(resourceRoleDefinition.CafeRoleId, resourceRoleDefinition.Name, resourceTaskDefinition.Name);
                        }
                    });
            }
            else
            {
                RoleAssignment resourceRoleAssignment = targetResource as RoleAssignment;
                Identity resourceIdentity = resourceToBeAdded as Identity;

                if (resourceRoleAssignment != null && resourceIdentity != null)
                {
                    this.ResourceActions.Add(() =>
                        {
                            using (var securityProvider = new AuthorizationTypes.SecurityProvider(CafeClientAbstractFactory.Instance.ClientFactory.CreateAsync<AuthorizationClient>().Result))
                            {
                                string tenant = this.GetCurrentTenant(); // can not rely on session id
                                securityProvider.CreateRolePrincipal(tenant, resourceIdentity.Sid, resourceRoleAssignment.ScopeName, resourceRoleAssignment.Name);
                            }
                        });
                }
            }
        }

        public override IEnumerable ApplyExpansions(IQueryable queryable, ICollection<ExpandSegmentCollection> expandPaths)
        {
            // The client is disposed when this method returns; the expansion receives it along
            // with the tenant resolved now.
            using (var authorizationClient = CafeClientAbstractFactory.Instance.ClientFactory.CreateAsync<AuthorizationClient>().Result)
            {
                return CafeExpansionHelpers.Expand(authorizationClient, queryable, expandPaths, this.GetCurrentTenant());
            }
        }

        public override object CreateResource(string containerName, string fullTypeName)
        {
            // Resolves the type name only inside the assembly that defines Application. An unknown
            // name gives a null type, and Activator.CreateInstance then throws
            // ArgumentNullException; containerName is ignored.
            Type resourceType = Type.GetType(fullTypeName + "," + typeof(Application).Assembly.FullName);
            object resourceInstance = Activator.CreateInstance(resourceType);

            // The new instance is still empty. AddResource queues its action now, but the action
            // reads the properties only when it runs, so values set afterwards through SetValue
            // are the ones sent.
            return this.AddResource(resourceInstance);
        }

        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        public override object AddResource(object targetResource)
        {
            var resourceApplication = targetResource as Application;
            if (resourceApplication != null)
            {
                this.ResourceActions.Add(() =>
                    {
                        using (var securityProvider = new AuthorizationTypes.SecurityProvider(CafeClientAbstractFactory.Instance.ClientFactory.CreateAsync<AuthorizationClient>().Result))
                        {
                            // Applications are created in the default tenant, matching where the
                            // entity getters look for them.
                            securityProvider.UpdateOrCreateApplication(resourceApplication.Name, defaultTenant);
                        }
                    });
                return resourceApplication;
            }

            var resourceScope = targetResource as Scope;
            if (resourceScope != null)
            {
                this.ResourceActions.Add(() =>
                    {
                        using (var securityProvider = new AuthorizationTypes.SecurityProvider(CafeClientAbstractFactory.Instance.ClientFactory.CreateAsync<AuthorizationClient>().Result))
                        {
                            // Unlike applications, scopes are created in the tenant resolved when
                            // the action runs.
                            string tenant = this.GetCurrentTenant();
                            securityProvider.UpdateOrCreateScope(resourceScope.Name, resourceScope.ApplicationName, tenant);
                        }
                    });
                return resourceScope;
            }

            var resourceTaskDefinition = targetResource as TaskDefinition;
            if (resourceTaskDefinition != null)
            {
                this.ResourceActions.Add(() =>
                    {
                        using (var securityProvider = new AuthorizationTypes.SecurityProvider(CafeClientAbstractFactory.Instance.ClientFactory.CreateAsync<AuthorizationClient>().Result))
                        {
                            // AdminPermission is passed on together with the name, so the
                            // permission is created or updated according to both.
                            securityProvider.UpdateOrCreateAdminPermission(resourceTaskDefinition.Name, resourceTaskDefinition.AdminPermission);
                        }
                    });
                return resourceTaskDefinition;
            }

            var resourceRoleDefinition = targetResource as RoleDefinition;
            if (resourceRoleDefinition != null)
            {
                this.ResourceActions.Add(() =>
                    {
                        using (var securityProvider = new AuthorizationTypes.SecurityProvider(CafeClientAbstractFactory.Instance.ClientFactory.CreateAsync<AuthorizationClient>().Result))
                        {
                            // Uses CafeRoleId, which stays unset on definitions that did not come
                            // from role extensions.
                            securityProvider.CreateRoleDefinition(resourceRoleDefinition.CafeRoleId, resourceRoleDefinition.Name);
                        }
                    });
                return resourceRoleDefinition;
            }

            var resourceRoleAssignment = targetResource as RoleAssignment;
            if (resourceRoleAssignment != null)
            {
                this.ResourceActions.Add(() =>
                    {
                        using (var securityProvider = new AuthorizationTypes.SecurityProvider(CafeClientAbstractFactory.Instance.ClientFactory.CreateAsync<AuthorizationClient>().Result))
                        {
                            // Only the assignment's Name is sent; its scope fields are not used by
                            // this call.
                            securityProvider.UpdateOrCreateRoleAssignment(resourceRoleAssignment.Name);
                        }
                    });
                return resourceRoleAssignment;
            }

            var resourceIdentity = targetResource as Identity;
            if (resourceIdentity != null)
            {
                this.ResourceActions.Add(() =>
                    {
                        using (var securityProvider = new AuthorizationTypes.SecurityProvider(CafeClientAbstractFactory.Instance.ClientFactory.CreateAsync<AuthorizationClient>().Result))
                        {
                            string tenant = this.GetCurrentTenant();
                            securityProvider.CreateIdentity(tenant, resourceIdentity.Sid);
                        }
                    });
                return resourceIdentity;
            }

            return targetResource;
        }

        /// <summary>
        /// Follows AddResource's type checks. A RoleAssignment queues an empty action, an Identity
        /// throws NotSupportedException at call time rather than when actions run, and any other
        /// type queues nothing.
        /// </summary>
        public override void DeleteResource(object targetResource)
        {
            var resourceApplication = targetResource as Application;
            if (resourceApplication != null)
            {
                this.ResourceActions.Add(() =>
                    {
                        using (var securityProvider = new AuthorizationTypes.SecurityProvider(CafeClientAbstractFactory.Instance.ClientFactory.CreateAsync<AuthorizationClient>().Result))
                        {
                            // The tenant is resolved when the action runs, not when the delete is
                            // requested.
                            securityProvider.DeleteApplication(this.GetCurrentTenant(), resourceApplication.Name);
                        }
                    });
                return;
            }

            var resourceScope = targetResource as Scope;
            if (resourceScope != null)
            {
                this.ResourceActions.Add(() =>
                    {
                        using (var securityProvider = new AuthorizationTypes.SecurityProvider(CafeClientAbstractFactory.Instance.ClientFactory.CreateAsync<AuthorizationClient>().Result))
                        {
                            securityProvider.DeleteScope(this.GetCurrentTenant(), resourceScope.Name);
                        }
                    });
                return;
            }

            var resourceTaskDefinition = targetResource as TaskDefinition;
            if (resourceTaskDefinition != null)
            {
                this.ResourceActions.Add(() =>
                    {
                        using (var securityProvider = new AuthorizationTypes.SecurityProvider(CafeClientAbstractFactory.Instance.ClientFactory.CreateAsync<AuthorizationClient>().Result))
                        {
                            securityProvider.DeletePermission(resourceTaskDefinition.Name);
                        }
                    });
                return;
            }

            RoleAssignment resourceRoleAssignment = targetResource as RoleAssignment;
            if (resourceRoleAssignment != null)
            {
                // The deletion is accepted and counted as a queued action, but it sends nothing to
                // the service.
                this.ResourceActions.Add(() => { });
                return;
            }

            var resourceRoleDefinition = targetResource as RoleDefinition;
            if (resourceRoleDefinition != null)
            {
                this.ResourceActions.Add(() =>
                    {
                        using (var securityProvider = new AuthorizationTypes.SecurityProvider(CafeClientAbstractFactory.Instance.ClientFactory.CreateAsync<AuthorizationClient>().Result))
                        {
                            // Role definitions are deleted by name alone; CafeRoleId is not used.
                            securityProvider.DeleteRoleDefinition(resourceRoleDefinition.Name);
                        }
                    });
                return;
            }

            if (targetResource is Identity)
            {
                throw new NotSupportedException();
            }
        }

        /// <summary>
        /// Ignores connectionString and goes to the service through Scopes. It returns true when
        /// any current-tenant scope has that name, but only if the default tenant has at least one
        /// application scope, because otherwise Scopes is empty.
        /// </summary>
        public override bool IsInitialized(string connectionString, string applicationName)
        {
            return this.Scopes.Any(s => s.Name == applicationName);
        }

        public override void Initialize()
        {
            // InitializeCache has already created the timer, so the second call finds it in place
            // and only rereads the interval setting.
            CafeSecurityProvider.InitializeCache();
            CafeSecurityProvider.InitializeRefreshCacheTimer();
        }

        /// <summary>
        /// Removes a reference to a given resource from a collection property
        /// </summary>
        /// <param name="targetResource">The resource whose collection is to be modified</param>
        /// <param name="propertyName">The name of the navigation property to modify</param>
        /// <param name="resourceToBeRemoved">The reference to resource that will be removed from the collection property</param>
        public override void RemoveReferenceFromCollection(object targetResource, string propertyName, object resourceToBeRemoved)
        {
            if (targetResource == null)
            {
                throw new ArgumentNullException("targetResource");
            }

            // propertyName must be non-empty, though the removal logic below never reads it.
            if (string.IsNullOrEmpty(propertyName))
            {
                throw new ArgumentNullException("propertyName");
            }

            if (resourceToBeRemoved == null)
            {
                throw new ArgumentNullException("resourceToBeRemoved");
            }

            // Reverses AddReferenceToCollection: a RoleAssignment with an Identity removes a role
            // principal, a RoleDefinition with a TaskDefinition removes a role permission, and any
            // other pairing queues nothing.
            Identity resourceIdentity = resourceToBeRemoved as Identity;
            RoleAssignment resourceRoleAssignment = targetResource as RoleAssignment;
            if (resourceRoleAssignment != null && resourceIdentity != null)
            {
                this.ResourceActions.Add(() =>
                    {
                        using (var securityProvider = new AuthorizationTypes.SecurityProvider(CafeClientAbstractFactory.Instance.ClientFactory.CreateAsync<AuthorizationClient>().Result))
                        {
                            string tenant = this.GetCurrentTenant(); // can not rely on session id
                            securityProvider.DeleteRolePrincipal(tenant, resourceIdentity.Sid, resourceRoleAssignment.ScopeName, resourceRoleAssignment.Name);
                        }
                    });
            }
            else
            {
                TaskDefinition resourceTaskDefinition = resourceToBeRemoved as TaskDefinition;
                RoleDefinition resourceRoleDefinition = targetResource as RoleDefinition;

                if (resourceTaskDefinition != null && resourceRoleDefinition != null)
                {
                    this.ResourceActions.Add(() =>
                        {
                            using (var securityProvider = new AuthorizationTypes.SecurityProvider(CafeClientAbstractFactory.Instance.ClientFactory.CreateAsync<AuthorizationClient>().Result))
                            {
                                // Removal goes by role name, whereas creation used CafeRoleId.
                                securityProvider.DeleteRolePermission(resourceRoleDefinition.Name, resourceTaskDefinition.Name);
                            }
                        });
                }
            }
        }

        [SuppressMessage("Microsoft.Globalization", "CA1308:NormalizeStringsToUppercase", Justification = "Cafe requires to normalize to lowercase for this method.")]
        public IQueryable<IdentityTask> LoadSecurityInformationExtended(UserIdentity userIdentity)
        {
            using (var authorizationClient = CafeClientAbstractFactory.Instance.ClientFactory.CreateAsync<AuthorizationClient>().Result)
            {
                Stopwatch timer = new Stopwatch();
                timer.Start();
                
                // Group expansion runs only for ids that are not SID-shaped and not solution
                // users; it adds the found groups to the caller's GroupSids.
                if (!(Regex.IsMatch(userIdentity.Id, SidPattern) || userIdentity.IsSolutionUser))
                {
                    LoadGroupInformation(userIdentity);
                }

                // This call also fills in a missing Tenant on userIdentity, so the caller's object
                // changes.
                List<UserIdentity> principalIds = GetAllPrincipalClaims(userIdentity);

                List<IdentityTask> identityTasks = new List<IdentityTask>();
                // One service call per tenant. A user in tenant "t1" with groups g1 and g2 gives a
                // group for "t1" holding the user, g1 and g2, and a default-tenant group holding
                // Everyone.
                foreach (var tenant in principalIds.GroupBy(p => p.Tenant))
                {
                    // Every claim is parsed as a principal of its group's tenant before the batch
                    // request.
                    List<PrincipalRef> principalRefs = tenant.Select(g => PrincipalRef.Parse(tenant.Key, g.Id)).ToList();

                    AuthoritiesExtended permissions = authorizationClient.GetPrincipalsAuthoritiesExtendedPermissions(tenant.Key, principalRefs);

                    foreach (var permission in permissions.Permissions)
                    {
                        IdentityTask identityTask = new IdentityTask                            
                        {
                            Sid = userIdentity.Id,
                            ApplicationName = DefaultApplicationName,
                            ScopeName = string.Empty,
                            RoleAssignmentName = permission.Name,
                            TaskDefinitionName = permission.Name,
                            TaskData = permission.Name,
                        };

                        identityTasks.Add(identityTask);
                    }

                    foreach (var scope in permissions.ScopeAuthoritiesExtended)
                    {
                        foreach (var permission in scope.Permissions)
                        {
                            IdentityTask identityTask = new IdentityTask                            
                            {
                                Sid = userIdentity.Id,
                                ApplicationName = DefaultApplicationName,
                                ScopeName = scope.Scope.Name,
                                RoleAssignmentName = permission.Name,
                                TaskDefinitionName = permission.Name,
                                TaskData = permission.Name,
                            };

                            identityTasks.Add(identityTask);
                        }
                    }
                }

                timer.Stop();
                Logs.WriteDebugFormatted(RuntimeStrings.LoadSecurityInformationExtendedExecutionTime, timer.Elapsed, userIdentity.Name);

                return identityTasks.AsQueryable();
            }
        }

        /// <summary>
        /// Get a queryable element over the Security Information (RoleAssignments or IdentityTasks)
        /// </summary>
        /// <param name="userIdentity">User's Identity</param>
        /// <returns>Queryable Tasks</returns>
        public override IQueryable<IdentityTask> LoadSecurityInformation(UserIdentity userIdentity)
        {
            using (var authenticationClient = CafeClientAbstractFactory.Instance.ClientFactory.CreateAsync<AuthenticationClient>().Result)
            {
                Stopwatch timer = new Stopwatch();
                timer.Start();

                List<IdentityTask> identityTasks = new List<IdentityTask>();
                List<UserIdentity> principalIds = GetAllPrincipalClaims(userIdentity);

                // meta model roles are scopeless hence the below check to use the permissions cache
                // we skip meta model check for "Administrators" and "NT AUTHORITY\NETWORK SERVICE"
                List<UserIdentity> sids = principalIds.Where(id => id.Id == defaultMetaModelAdministratorSid || id.Id == networkServiceSid).ToList();
                if (sids.Count > 0)
                {
                    var identityTasksFromPermissionCache = BuildIdentityTasksFromPermissionsCache(userIdentity);
                    if (identityTasksFromPermissionCache != null)
                    {
                        return identityTasksFromPermissionCache;
                    }
                }

                // GroupBy keeps first-seen order, so the user's own tenant comes first and the
                // user leads that group.
                foreach (var tenant in principalIds.GroupBy(p => p.Tenant))
                {
                    // defaultTenant is passed so that a group led by Everyone in the default
                    // tenant can reuse the stored context.
                    SecurityContextResult securityContexResult = LoadPrincipalsSecurityContextForUser(authenticationClient, tenant, defaultTenant);

                    var identityTasksResult = MapPermissionsIntoIdentityTasks(securityContexResult, userIdentity);
                    // An empty result is logged once per principal of that tenant, but processing
                    // continues with the other tenants.
                    if (identityTasksResult.Count == 0)
                    {
                        List<PrincipalRef> principalRefs = tenant.Select(g => PrincipalRef.Parse(tenant.Key, g.Id)).ToList();
                        principalRefs.ForEach(p =>
                        {
                            Logs.WriteWarningFormatted(RuntimeStrings.TasksEmptyListWarning, p);
                        });
                    }

                    identityTasks.AddRange(identityTasksResult);
                }

                timer.Stop();
                Logs.WriteDebugFormatted(RuntimeStrings.LoadSecurityInformationExecutionTime, timer.Elapsed, userIdentity.Name);

                return identityTasks.AsQueryable();
            }
        }

        /// <summary>
        /// Every cached permission becomes an unscoped task using its name. ToList runs inside the
        /// lock, so the projection finishes before a refresh can clear the dictionary. Null is
        /// returned only if the cache field is null.
        /// </summary>
        public static IQueryable<IdentityTask> BuildIdentityTasksFromPermissionsCache(UserIdentity userIdentity)
        {
            lock (permissionsCacheLock)
            {
                if (CafeSecurityProvider.permissionsCache != null)
                {
                    IQueryable<IdentityTask> result = CafeSecurityProvider.permissionsCache.Select(p => CreateIdentityTask(userIdentity.Id, DefaultApplicationName, string.Empty, p.Value, p.Value, p.Value)).ToList().AsQueryable(); // CAVEATING system level roles will have all permissions, therefore there is no point in filtering on scope ids here

                    if (!result.Any())
                    {
                        Logs.WriteDebugFormatted(RuntimeStrings.TasksNotFoundInPermissionsCache, userIdentity.Id);
                    }

                    return result;
                }
            }

            return null;
        }

        /// <summary>
        /// A RoleAssignment's TaskData change queues an empty action. Every other change sets the
        /// named public property at once through reflection. An unknown name makes GetProperty
        /// return null and the call throw NullReferenceException, and a value of the wrong type
        /// makes SetValue throw.
        /// </summary>
        public override void SetValue(object targetResource, string propertyName, object propertyValue)
        {
            if (targetResource == null)
            {
                throw new ArgumentNullException("targetResource");
            }

            if (propertyName == null)
            {
                throw new ArgumentNullException("propertyName");
            }

            RoleAssignment resourceRoleAssignment = targetResource as RoleAssignment;
            if (resourceRoleAssignment != null && propertyName.ToString() == "TaskData")
            {
                this.ResourceActions.Add(() => { });
                return;
            }

            // The in-memory object changes now, and queued actions that captured it read the new
            // value when they run.
            targetResource.GetType().GetProperty(propertyName).SetValue(targetResource, propertyValue, null);
        }

        /// <summary>
        /// Left empty: the caches are refreshed by RefreshScopesAndPermissionsCache, called from
        /// InitializeCache and the timer.
        /// </summary>
        public override void UpdateCache()
        {
        }

        #endregion

        /// <summary>
        /// Adds group ids to userIdentity.GroupSids in up to three passes: parent groups, when none
        /// were supplied; memberships of the user and its groups; then custom groups of those
        /// memberships. Each id is formed from a name and a domain.
        /// </summary>
        private static void LoadGroupInformation(UserIdentity userIdentity)
        {
            using (var authenticationClient = CafeClientAbstractFactory.Instance.ClientFactory.CreateAsync<AuthenticationClient>().Result)
            {
                // The single-argument Parse takes the tenant from the id itself, unlike the
                // tenant-qualified Parse used elsewhere.
                PrincipalRef principalRef = PrincipalRef.Parse(userIdentity.Id);

                PrincipalId principaIdFromRef = new PrincipalId { Name = principalRef.Name, Domain = principalRef.Domain };
                // Parent groups are looked up only when the caller supplied no groups; otherwise
                // the supplied list is the starting set.
                if (userIdentity.GroupSids.Count == 0)
                {
                    IEnumerable<string> groupSids =
                        authenticationClient.FindUserParentGroups(userIdentity.Tenant, userIdentity.Id)
                            .Result.Select(g => PrincipalRef.FormPrincipalId(g.Name, g.Domain));
                    userIdentity.GroupSids = userIdentity.GroupSids.Union(groupSids).ToList();
                }

                // principals should be unique principals to not break the call to FindPrincipalsMembership
                List<PrincipalId> principals =
                    userIdentity.GroupSids.Select(g => PrincipalRef.Parse(g) )
                                         .Select(g => new PrincipalId { Name = g.Name, Domain = g.Domain }).ToList();
                // The user is appended after its groups and also serves as CurrentUserId in the
                // request.
                principals.Add(principaIdFromRef);

                MembershipRequest membershipRequest = new MembershipRequest { CurrentUserId = principaIdFromRef };
                principals.ForEach(gp => membershipRequest.Principals.Add(gp));

                MembershipContext memberships = authenticationClient.FindPrincipalsMembership(userIdentity.Tenant, membershipRequest).Result;

                // load custom groups for principals
                IEnumerable<string> customGroupSids = authenticationClient.FindPrincipalsCustomGroups(userIdentity.Tenant, memberships.Principals).Result.Select(g => PrincipalRef.FormPrincipalId(g.Name, g.Domain));
                // Union keeps existing order and drops repeats: {a, b} united with memberships {b,
                // c} gives {a, b, c}, and custom groups are then united the same way.
                userIdentity.GroupSids = userIdentity.GroupSids.Union(memberships.Principals.Select(p => p.Id)).ToList();
                userIdentity.GroupSids = userIdentity.GroupSids.Union(customGroupSids).ToList();
            }
        }

        /// <summary>
        /// Lists tenants, then lists each tenant's scopes concurrently on one shared client. If any
        /// listing fails, WaitAll throws before the cache is touched, so the previous cache stays
        /// in place for the retry. The clear and refill happen under the lock, so readers never see
        /// a half-filled cache.
        /// </summary>
        private static void RefreshScopesCache()
        {
            var timer = new Stopwatch();
            timer.Start();

            List<Tenant> tenants;
            using (var authenticationClient = CafeClientAbstractFactory.Instance.ClientFactory.CreateAsync<AuthenticationClient>().Result)
            {
                tenants = authenticationClient.FindTenants(requestLimitSize).Result.ToList();
            }

            using (var authorizationClient = CafeClientAbstractFactory.Instance.ClientFactory.CreateAsync<AuthorizationClient>().Result)
            {
                List<AuthorizationTypes.Scope> scopes = new List<AuthorizationTypes.Scope>();

                if (tenants != null)
                {
                    var tasksFindScopes = new List<Task<IEnumerable<AuthorizationTypes.Scope>>>();
                    foreach (var tenant in tenants)
                    {
                        // The foreach variable is scoped to each iteration, so each task lists the
                        // scopes of its own tenant.
                        var findScopesTask = Task.Run(() => authorizationClient.ListScopesByTenant(tenant.Id, CafeSecurityProvider.requestLimitSize));
                        tasksFindScopes.Add(findScopesTask);
                    }

                    Task.WaitAll(tasksFindScopes.ToArray());

                    foreach (var findScopesTask in tasksFindScopes)
                    {
                        var scopesTask = findScopesTask.Result.ToList();
                        // Union drops scopes that compare equal, so a scope returned for more than
                        // one tenant is kept once.
                        scopes = scopes.Union(scopesTask).ToList();
                    }

                    if (scopes != null)
                    {
                        lock (scopesCacheLock)
                        {
                            CafeSecurityProvider.scopesCache.Clear();
                            foreach (AuthorizationTypes.Scope scope in scopes)
                            {
                                // The indexer overwrites, so if two scopes share an id, the last
                                // one listed sets the name.
                                CafeSecurityProvider.scopesCache[scope.Id] = scope.Name;
                            }
                        }

                        // When no scope was found at all, a warning is logged for each tenant, and
                        // the cache stays empty.
                        if (scopes.Count == 0)
                        {
                            tenants.ForEach(t =>
                                {
                                    Logs.WriteWarningFormatted(RuntimeStrings.ScopesNotFound, t.Name);
                                });

                        }
                    }
                }
            }

            timer.Stop();
            Logs.WriteDebugFormatted(RuntimeStrings.RefreshScopesCacheExecutionTime, timer.Elapsed);
        }

        /// <summary>
        /// One paged listing capped by requestLimitSize replaces the whole cache under its lock. A
        /// failing call throws before the lock, which leaves the old contents in place; an empty
        /// listing empties the cache and logs a warning.
        /// </summary>
        private static void RefreshPermissionsCache()
        {
            var timer = new Stopwatch();
            timer.Start();

            using (var authorizationClient = CafeClientAbstractFactory.Instance.ClientFactory.CreateAsync<AuthorizationClient>().Result)
            {
                var permissions = authorizationClient.GetPagedResource<AuthorizationTypes.Permission>(AuthorizationTypes.Permission.BaseUri, CafeSecurityProvider.requestLimitSize).Result.ToList();

                if (permissions != null)
                {
                    lock (permissionsCacheLock)
                    {
                        CafeSecurityProvider.permissionsCache.Clear();
                        foreach (AuthorizationTypes.Permission permission in permissions)
                        {
                            // Keyed by id, and the last duplicate wins, the same as in the scope
                            // cache.
                            CafeSecurityProvider.permissionsCache[permission.Id] = permission.Name;
                        }
                    }
                }

                if (permissions.Count == 0)
                {
                    Logs.WriteWarningFormatted(RuntimeStrings.NonePermissionsFound);
                }
            }

            timer.Stop();

            Logs.WriteDebugFormatted(RuntimeStrings.RefreshPermissionsCacheExecutionTime, timer.Elapsed);
        }

        private static string FindPermissionById(string permissionId)
        {
            string result = null;
            // The lookup runs under the lock, so it waits for any refresh in progress to finish
            // its Clear and refill before treating the permission as absent. A miss returns null,
            // and the caller drops that authority.
            lock (permissionsCacheLock)
            {
                lock (permissionsCacheLock)
                {
                    // when there are no changes we want to avoid additional call to GetPagedResource<Permission>
                    if (!permissionsCache.TryGetValue(permissionId, out result))
                    {
                        // Every miss is logged at error level; an empty cache adds a second error,
                        // because then every lookup misses.
                        Logs.WriteErrorFormatted(RuntimeStrings.PermissionNotFoundInCache, permissionId);
                        if (permissionsCache.Count == 0)
                        {
                            Logs.WriteErrorFormatted(RuntimeStrings.PermissionsNotFound, permissionId);
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// A plain builder. The callers here pass the permission name for the last three fields.
        /// </summary>
        private static IdentityTask CreateIdentityTask(string sid, string applicationName, string scopeName, string roleAssignmentName, string taskDefinitionName, string taskData)
        {
            return new IdentityTask()
                {
                    Sid = sid,
                    ApplicationName = applicationName,
                    ScopeName = scopeName,
                    RoleAssignmentName = roleAssignmentName,
                    TaskDefinitionName = taskDefinitionName,
                    TaskData = taskData,
                };
        }

        /// <summary>
        /// A null context yields an empty list and a warning. Tenant-wide authorities become
        /// unscoped tasks, and scope authorities become tasks carrying the resolved scope name. Ids
        /// missing from the permission cache are dropped; with authorities [p1, p2] and only p1
        /// cached as "Read", one task results, with ScopeName empty and every name set to "Read".
        /// </summary>
        private static IList<IdentityTask> MapPermissionsIntoIdentityTasks(SecurityContextResult authoritiesContext, UserIdentity userIdentity)
        {
            List<IdentityTask> result = new List<IdentityTask>();

            if (authoritiesContext != null)
            {
                foreach (var authority in authoritiesContext.AuthoritiesContext.Authorities)
                {
                    var permissionName = FindPermissionById(authority);
                    if (permissionName != null)
                    {
                        IdentityTask identityTask = CreateIdentityTask(userIdentity.Id, DefaultApplicationName, string.Empty, permissionName, permissionName, permissionName);

                        result.Add(identityTask);
                    }
                }

                // These warnings only log; processing of scope authorities continues.
                if (authoritiesContext.AuthoritiesContext.Authorities.Count == 0)
                {
                    Logs.WriteWarningFormatted(RuntimeStrings.AuthoritiesNotFound, userIdentity.Id);
                }

                // Subtenants from the membership context are tried before the scope cache for each
                // scope id.
                var subtenants = authoritiesContext.MembershipContext.Subtenants;
                foreach (var scopeAuthorities in authoritiesContext.AuthoritiesContext.ScopeAuthorities)
                {
                    // If the scope name cannot be found, every authority under that scope is
                    // skipped.
                    var scopeName = FindScopeNameById(subtenants, scopeAuthorities.Scope);
                    
                    if (scopeName != null)
                    {
                        foreach (var authority in scopeAuthorities.Authorities)
                        {
                            var permissionName = FindPermissionById(authority);
                            if (permissionName != null)
                            {
                                IdentityTask identityTask = CreateIdentityTask(userIdentity.Id, DefaultApplicationName, scopeName, permissionName, permissionName, permissionName);

                                result.Add(identityTask);
                            }
                        }
                    }
                }

                if (authoritiesContext.AuthoritiesContext.ScopeAuthorities.Count == 0)
                {
                    Logs.WriteWarningFormatted(RuntimeStrings.ScopeAuthoritiesNotFound, userIdentity.Id);
                }
            }

            if (result.Count == 0)
            {
                Logs.WriteWarningFormatted(RuntimeStrings.TasksEmptyListWarning, userIdentity.Id);
            }

            return result;
        }

        private static SecurityContextResult LoadPrincipalsSecurityContextForUser(AuthenticationClient authenticationClient, IGrouping<string, UserIdentity> tenant, string defaultTenant)
        {
            // A GroupBy group always has at least one element, so First() below always has an
            // item. For the user's own tenant it is the user, because GetAllPrincipalClaims lists
            // the user first.
            List<PrincipalRef> principalRefs = tenant.Select(g => PrincipalRef.Parse(tenant.Key, g.Id)).ToList();

            // PrincipalId currentUserId can't be null, select one of the principals assuming group is part of user (2 way relationship might not always be correct)
            PrincipalId currentUserId = new PrincipalId { Name = principalRefs.First().Name, Domain = principalRefs.First().Domain };
            MembershipRequest membershipRequest = new MembershipRequest { CurrentUserId = currentUserId };

            principalRefs.ForEach(principal => membershipRequest.Principals.Add(new PrincipalId { Name = principal.Name, Domain = principal.Domain }));

            // The stored context is used only when the first principal is Everyone in the default
            // tenant. For a user of another tenant this is the default-tenant group, which holds
            // Everyone alone unless that user is a solution user.
            if (currentUserId.Domain == defaultTenant && currentUserId.Name == everyoneSid)
            {
                // BASELINE: 2014-07-01; To access the providers and other internal tenant setup one needs to have an internal role scoped to 'Internal'.
                // If the permissions for 'Everyone' are not cached then a synchronous call would be needed. 
                // This is a temporary solution just to avoid long initial providers loading up to HA resync time of ~25seconds.
                if (defaultTenantEveryoneSidSecurityContext == null)
                {
                    Stopwatch timer = new Stopwatch();
                    timer.Start();

                    // Double-checked: a caller that waited while another thread filled the context
                    // returns that result without another call and without timing or logging it.
                    lock (defaultTenantEveryoneTasksLock)
                    {
                        if (defaultTenantEveryoneSidSecurityContext != null)
                        {
                            return defaultTenantEveryoneSidSecurityContext;
                        }

                        // The stored result is answered for this request's principals, and later
                        // calls receive it whatever the rest of their group contains.
                        defaultTenantEveryoneSidSecurityContext = authenticationClient.GetPrincipalsSecurityContext(tenant.Key, membershipRequest).Result;
                    }

                    timer.Stop();
                    Logs.WriteDebugFormatted(RuntimeStrings.GetPrincipalsSecurityContextExecutionTime, timer.Elapsed, tenant.Key);
                }

                return defaultTenantEveryoneSidSecurityContext;
            }

            Stopwatch getPrincipalsExecutionTimer = new Stopwatch();
            getPrincipalsExecutionTimer.Start();
            
            // Other groups always make a fresh blocking call, timed and logged per tenant.
            SecurityContextResult result = authenticationClient.GetPrincipalsSecurityContext(tenant.Key, membershipRequest).Result;
            
            getPrincipalsExecutionTimer.Stop();
            Logs.WriteDebugFormatted(RuntimeStrings.GetPrincipalsSecurityContextExecutionTime, getPrincipalsExecutionTimer.Elapsed, tenant.Key);

            return result;
        }

        /// <summary>
        /// The timer is created and started only once; AutoReset stays at its default of true, so
        /// the refresh repeats every interval.
        /// </summary>
        private static void InitializeRefreshCacheTimer()
        {
            var timeoutMilliseconds = ReadSettingsRefreshSecurityCacheCallbackMilliseconds();
            if (refreshCacheCallbackTimer == null)
            {
                refreshCacheCallbackTimer = new Timer();
                refreshCacheCallbackTimer.Elapsed += new ElapsedEventHandler(OnTimedRefreshCacheEvent);
                refreshCacheCallbackTimer.Interval = timeoutMilliseconds;
                refreshCacheCallbackTimer.Enabled = true;
            }
        }

        /// <summary>
        /// Runs on a timer thread. The refresh it calls catches and logs its own failures, so
        /// nothing is thrown from the timer callback.
        /// </summary>
        private static void OnTimedRefreshCacheEvent(object source, ElapsedEventArgs e)
        {
            
            CafeSecurityProvider.RefreshScopesAndPermissionsCache();
        }

        /// <summary>
        /// Looks the id up first in the session's subtenants and returns on a match; otherwise it
        /// reads the scope cache under its lock, and a miss logs an error and returns null.
        /// </summary>
        private static string FindScopeNameById(IList<Subtenant> subtenants, Guid? scopeId)
        {
            string result = null;

            // first check against the subtenants in the identity session context
            Subtenant subtenant = subtenants.Where(sub => sub.Id == scopeId).FirstOrDefault();
            if (subtenant != null)
            {
                return subtenant.Name;
            }
            
            string strScopeId = scopeId.ToString();
            
            // fallback to refresh scopes cache and check there
            lock (scopesCacheLock)
            {
                // Same locked lookup as FindPermissionById. A miss returns null, and
                // MapPermissionsIntoIdentityTasks then skips every authority under that scope.
                lock (scopesCacheLock)
                {
                    // when there are no changes we want to avoid additional call to ListScopesByTenant
                    if (!scopesCache.TryGetValue(strScopeId, out result))
                    {
                        Logs.WriteErrorFormatted(RuntimeStrings.ScopeNotFoundInCache, scopeId.ToString());
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Claims are the user, the administrators SID for solution users, Everyone in the default
        /// tenant, then each group in the user's tenant. A non-solution user in tenant "t" with
        /// groups g1 and g2 gives [user@t, Everyone@default, g1@t, g2@t].
        /// </summary>
        private List<UserIdentity> GetAllPrincipalClaims(UserIdentity userIdentity)
        {
            if (string.IsNullOrEmpty(userIdentity.Tenant))
            {
                // This changes the caller's object, so later code reading userIdentity.Tenant sees
                // the default tenant.
                userIdentity.Tenant = defaultTenant;
            }

            // The user comes first so that it leads its tenant group, which
            // LoadPrincipalsSecurityContextForUser uses as the current user.
            List<UserIdentity> principalIds = new List<UserIdentity> { userIdentity };

            // this is the runtime process. Will have to load Administrators SID role because SolutionUsers just normal ID
            if (userIdentity.IsSolutionUser)
            {
                // This claim always sends solution users through the permissions-cache shortcut in
                // LoadSecurityInformation.
                principalIds.Add(new UserIdentity { Id = defaultMetaModelAdministratorSid, Tenant = defaultTenant });
            }

            // everone SID is considered external (not defaultTenant) and we should skip any explicit authorization for this claim;
            principalIds.Add(new UserIdentity { Id = everyoneSid, Tenant = defaultTenant });
            userIdentity.GroupSids.ForEach(g =>
                {
                    principalIds.Add(new UserIdentity { Id = g, Tenant = userIdentity.Tenant });
                });

            return principalIds;
        }

        /// <summary>
        /// The context identity's tenant, or defaultTenant when it is null or empty. Queued actions
        /// call this when they run, so the tenant is resolved at execution time.
        /// </summary>
        private string GetCurrentTenant()
        {
            string tenant = this.SecurityModelContext.GetContextIdentityId().Tenant;

            if (!string.IsNullOrEmpty(tenant))
            {
                return tenant;
            }

            return defaultTenant;
        }
    }
}
