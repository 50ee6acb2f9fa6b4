namespace EvteTo.Cafe.Authorization
{
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.Linq;
    using System.Net;
    using System.Net.Http;
    using System.Threading.Tasks;
    using System.Web;
    using Newtonsoft.Json;
    using EvteTo.Cafe;
    using EvteTo.Cafe.ComponentRegistryTypes;
    using EvteTo.Cafe.GenericRestClient;

    /// <summary>
    /// Encapsulates usage of the Authorization API
    /// </summary>
    [EndpointTypeId("com.evteto.csp.cafe.authorization.api")]
    public class AuthorizationClient : CafeServiceClientBase
    {
        /// <summary>
        /// The authorization namespace
        /// </summary>
        public const string AuthorizationNamespace = "COM_EVTETO_RALDAVIK";

        #region ..  Constructor  ..

        /// <summary>
        /// AuthorizationClient Constructor
        /// </summary>
        public AuthorizationClient(ICafeServiceClientFactory factory, Endpoint endpoint, SecurityContext user)
            : base(factory, endpoint, user)
        {
        }

        #endregion

        #region .. Public Api  ..

        /// <summary>
        /// Get a resource by its id.
        /// </summary>
        /// <typeparam name="T">The resource type</typeparam>
        /// <param name="resource">The base uri of the resource</param>
        /// <param name="id">The resource id</param>
        /// <returns>The resource; default if not found</returns>
        public async Task<T> GetResourceById<T>(Uri resource, string id)
        {
            // The id is appended to the text form of the base URI with nothing in between, so the
            // base must already end with the separator the service expects.
            var resourceUri = new Uri(resource + id, UriKind.Relative);
            return await this.GetResourceOrDefault<T>(resourceUri);
        }

        /// <summary>
        /// Delete a resource by its id.
        /// </summary>
        /// <param name="resource">The base uri of the resource</param>
        /// <param name="id">The resource id</param>
        /// <returns>True if deleted.</returns>
        public async Task<bool> DeleteResourceById(Uri resource, string id)
        {
            var resourceUri = new Uri(resource + id, UriKind.Relative);
            return await this.DeleteResource(resourceUri);
        }

        /// <summary>
        /// Get a principal extension with the permissions of its system roles' extensions added to those roles.
        /// </summary>
        /// <param name="tenantId">tenant id</param>
        /// <param name="principalId">principal id</param>
        /// <returns>principal extension; null if not found</returns>
        public PrincipalExtension GetPrincipalPermissions(string tenantId, string principalId)
        {
            Uri principalUri = PrincipalExtension.FormPrincipalUri(tenantId, principalId);
            // This blocks on the async call with .Result, so a failure surfaces as an
            // AggregateException rather than the original exception.
            PrincipalExtension principal = this.GetResourceOrDefault<PrincipalExtension>(principalUri).Result;
            if (principal != null)
            {
                foreach (Role systemRole in principal.SystemRoles)
                {
                    // Each system role's extensions are fetched one at a time, so the cost grows
                    // with the number of system roles on the principal.
                    var roleExtensions = this.GetResourceOrDefault<GenericServiceResponse<RoleExtension>>(systemRole.RoleExtensionsUrl).Result;
                    foreach (RoleExtension roleExtension in roleExtensions.Content)
                    {
                        foreach (Permission permission in roleExtension.AssignedPermissions)
                        {
                            // The extension permissions are added only to the local Role objects;
                            // nothing is written back to the service. A role that already holds a
                            // permission may end up with it listed twice.
                            systemRole.AssignedPermissions.Add(permission);
                        }
                    }
                }
            }

            return principal;
        }

        /// <summary>
        /// Create or Update scopeName to principalIds mapping.
        /// </summary>
        /// <param name="tenantId">tanant for scope and principal</param>
        /// <param name="scopeName">scope name</param>
        /// <param name="scopeDescription">scope description</param>
        /// <param name="roleName">scope role name</param>
        /// <param name="principalIds">the principal ids</param>
        /// <returns>the scope; null if failed</returns>
        public Scope CreateOrUpdateScopeUsers(string tenantId, string scopeName, string scopeDescription, string roleName, IList<string> principalIds)
        {
            // With a null scope id the scope is found by name only. If a new scope has to be
            // created, CreateScope gives it a fresh GUID.
            return CreateOrUpdateScopeUsers(tenantId, null, scopeName, scopeDescription, roleName, principalIds);
        }

        /// <summary>
        /// Create or Update scopeName to principalIds mapping.
        /// </summary>
        /// <param name="tenantId">tanant for scope and principal</param>
        /// <param name="scopeId">scope id</param>
        /// <param name="scopeName">scope name</param>
        /// <param name="scopeDescription">scope description</param>
        /// <param name="roleName">scope role name</param>
        /// <param name="principalIds">the principal ids</param>
        /// <returns>the scope; null if failed</returns>
        public Scope CreateOrUpdateScopeUsers(string tenantId, string scopeId, string scopeName, string scopeDescription, string roleName, IList<string> principalIds)
        {
            // Create the role as necessary
            var scopeRole = FindOrCreateScopeRoleByName(roleName);

            // Look for this scope
            Scope scope = null;
            // An explicit id is tried first. If it is missing or not found, the lookup falls back
            // to the scope name.
            if (!string.IsNullOrEmpty(scopeId))
            {
                scope = GetResourceById<Scope>(Scope.FormBaseUri(tenantId), scopeId).Result;
            }

            if (scope == null)
            {
                scope = GetScopeByName(tenantId, scopeName);
            }

            // If the scope doesn't exist or has been changed, then (re)create it.
            if (scope == null || scope.Name != scopeName || scope.Description != scopeDescription)
            {
                // This branch replaces the scope object. Existing principal assignments are
                // neither listed nor removed here, and every id in principalIds is assigned in the
                // loop below. The scope type is always CSP_SUBTENANT.
                scope = new Scope()
                {
                    Id = scope != null ? scope.Id : scopeId,
                    Tenant = tenantId,
                    Name = scopeName, 
                    Description = scopeDescription,
                    ScopeType = new ScopeType() 
                    {
                        Id = "CSP_SUBTENANT"
                    }
                };

                // CreateScope fills in a GUID when Id is null or empty, so scope.Id is set before
                // the assignments below use it.
                scope = CreateScope(scope);
            }
            else
            {
                // This is a set difference between current and wanted principals. For example,
                // existing {a, b} and wanted {b, c} deletes a, leaves b alone and adds c. Except
                // also drops duplicates.
                List<string> existingPrincipalIds = this.ListScopeRolePrincipals(tenantId, scope.Id, roleName).Select(p => p.PrincipalId).ToList();

                // Remove non matching existing principal ids
                foreach (string principalId in existingPrincipalIds.Except(principalIds))
                {
                    // The delete uses the role id from FindOrCreateScopeRoleByName, while the
                    // listing above derives its role id from roleName inside
                    // ListScopeRolePrincipals.
                    DeleteScopeRolePrincipal(tenantId, principalId, scope.Id, scopeRole.Id);
                }

                // Compare and only add new principals 
                principalIds = principalIds.Except(existingPrincipalIds).ToList();
            }

            foreach (string principalId in principalIds)
            {
                // Each assignment is a separate blocking PUT. A failure partway leaves the earlier
                // assignments in place.
                CreateScopeRolePrincipal(tenantId, principalId, scope.Id, scopeRole.Id);
            }

            // The returned scope carries the id used for the assignments, including a GUID
            // generated during creation.
            return scope;
        }

        /// <summary>
        /// Return all role principals for a given scope.
        /// </summary>
        /// <param name="tenantId">tenantId</param>
        /// <param name="scopeId">scopeId</param>
        /// <param name="roleName">roleName</param>
        /// <returns>A collection of role principals for a given scope.</returns>
        public IEnumerable<PrincipalRef> ListScopeRolePrincipals(string tenantId, string scopeId, string roleName)
        {
            // Blocks on the async version with .Result.
            return ListScopeRolePrincipalsByNameAsync(tenantId, scopeId, roleName).Result;
        }

        /// <summary>
        /// Return all principal with the given system role.
        /// </summary>
        /// <param name="tenantId">tenantId</param>
        /// <param name="roleName">roleName</param>
        /// <returns>A collection of principalExtensions</returns>
        public IEnumerable<PrincipalExtension> ListSystemRolePrincipalsByName(string tenantId, string roleName)
        {
            return ListSystemRolePrincipalsByNameAsync(tenantId, roleName).Result;
        }

        /// <summary>
        /// Return all principals for a given scope and role extension.
        /// </summary>
        /// <param name="tenantId">tenantId</param>
        /// <param name="scopeId">scopeId</param>
        /// <param name="roleExtensionName">roleExtensionName</param>
        /// <returns>A collection of role principals for a given scope and roleExtension</returns>
        public IEnumerable<PrincipalRef> ListScopeRoleExtensionPrincipals(string tenantId, string scopeId, string roleExtensionName)
        {
            // The role extension is looked up by name, and its underlying role id is used to
            // filter the scope principals.
            var roleExtension = FindRoleExtensionByName(roleExtensionName);
            if (roleExtension == null)
            {
                // A missing role extension yields an empty sequence, not null.
                return Enumerable.Empty<PrincipalRef>();
            }

            return ListScopeRolePrincipalsAsync(tenantId, scopeId, roleExtension.Role.Id).Result;
        }

        /// <summary>
        /// Return all role principals for a given scope role.
        /// </summary>
        /// <param name="tenantId">tenantId</param>
        /// <param name="scopeId">scopeId</param>
        /// <param name="roleId">roleId</param>
        /// <returns>A collection of role principals for a given scope.</returns>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        public async Task<IEnumerable<PrincipalRef>> ListScopeRolePrincipalsAsync(string tenantId, string scopeId, string roleId)
        {
            var scopeUri = Scope.FormScopeUri(tenantId, scopeId);
            // The limit of int.MaxValue asks the service for every match in one response instead
            // of paging.
            var filteredUri = new Uri(scopeUri + "/" + PrincipalExtension.PrincipalChildUrl + "?roleId=" + roleId + "&limit=" + int.MaxValue, UriKind.Relative);
            GenericServiceResponse<PrincipalRef> response = await this.GetResourceOrDefault<GenericServiceResponse<PrincipalRef>>(filteredUri);

            // A missing response becomes an empty sequence, so callers never get null.
            return response != null ? response.Content : Enumerable.Empty<PrincipalRef>();
        }

        /// <summary>
        /// Return role principals for multiple given scopes.
        /// </summary>
        /// <param name="tenantId">The tenant Id</param>
        /// <param name="scopeIds">A collection of scope ids</param>
        /// <param name="roleId">The role id</param>
        /// <returns>A collection of role principals for the given scopes data</returns>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        public async Task<IEnumerable<ScopePrincipalsData>> ListScopeRolePrincipalsGroupSetAsync(string tenantId, IEnumerable<Guid> scopeIds, string roleId)
        {
            // The limit equals the number of scope ids, so one page can hold a result for every
            // requested scope.
            var url = new Uri(
                string.Format(CultureInfo.InvariantCulture, "tenants/{0}/scopes-principals?roleId={1}&limit={2}", tenantId, roleId, scopeIds.Count()),
                UriKind.Relative);

            // PUT is used so the list of scope ids travels in the request body.
            // ConfigureAwait(false) lets the continuation run off the caller's context.
            var response = await this.PutResource<IEnumerable<Guid>, GenericServiceResponse<ScopePrincipalsData>>(url, scopeIds).ConfigureAwait(false);

            // Unlike the GET-based lists, the response is used directly with no null check.
            return response.Content;
        }

        /// <summary>
        /// Return all principals for a given system role.
        /// </summary>
        /// <param name="tenantId">tenantId</param>
        /// <param name="roleId">roleId</param>
        /// <returns>A collection of role principals</returns>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        public async Task<IEnumerable<PrincipalExtension>> ListSystemRolePrincipalsAsync(string tenantId, string roleId)
        {
            // hasRole filters tenant principals by a role assigned to them globally. The limit of
            // int.MaxValue again fetches everything in one response.
            var filteredUri = new Uri("tenants/" + tenantId + "/" + PrincipalExtension.PrincipalChildUrl + "?hasRole=" + roleId + "&limit=" + int.MaxValue, UriKind.Relative);
            GenericServiceResponse<PrincipalExtension> response = await this.GetResourceOrDefault<GenericServiceResponse<PrincipalExtension>>(filteredUri);

            // A missing response becomes an empty sequence.
            return response != null ? response.Content : Enumerable.Empty<PrincipalExtension>();
        }

        /// <summary>
        /// Return all role principals for a given scope role by name.
        /// </summary>
        /// <param name="tenantId">tenantId</param>
        /// <param name="scopeId">scopeId</param>
        /// <param name="roleName">roleName</param>
        /// <returns>A collection of role principals for a given scope.</returns>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        public async Task<IEnumerable<PrincipalRef>> ListScopeRolePrincipalsByNameAsync(string tenantId, string scopeId, string roleName)
        {
            var scopeUri = Scope.FormScopeUri(tenantId, scopeId);
            var roleId = Role.FormScopeRoleIdByName(roleName);

            return await this.ListScopeRolePrincipalsAsync(tenantId, scopeId, roleId);
        }

        /// <summary>
        /// Return all principals with the given system role.
        /// </summary>
        /// <param name="tenantId">tenantId</param>
        /// <param name="roleName">roleName</param>
        /// <returns>A collection of principalExtensions</returns>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        public async Task<IEnumerable<PrincipalExtension>> ListSystemRolePrincipalsByNameAsync(string tenantId, string roleName)
        {
            // System roles use FormRoleIdByName, while scope roles use FormScopeRoleIdByName. The
            // two must not be swapped.
            var roleId = Role.FormRoleIdByName(roleName);

            return await this.ListSystemRolePrincipalsAsync(tenantId, roleId);
        }

        /// <summary>
        /// Get an authorities which contains permissions for the list of principals
        /// </summary>
        /// <param name="tenantId">Tenant id</param>
        /// <param name="principalRefs">List of principals</param>
        /// <returns>authorities context object</returns>
        public AuthoritiesContext GetPrincipalsAuthoritiesPermissions(string tenantId, IList<PrincipalRef> principalRefs)
        {
            var url = new Uri("tenants/" + tenantId + "/authorities/permissions", UriKind.Relative);
            // These authority queries send the principal list in a PUT body and block on .Result.
            return PutResource<IList<PrincipalRef>, AuthoritiesContext>(url, principalRefs).Result;
        }

        /// <summary>
        /// Get an authorities which contains roles for the list of principals
        /// </summary>
        /// <param name="tenantId">Tenant id</param>
        /// <param name="principalRefs">List of principals</param>
        /// <returns>authorities context object</returns>
        public AuthoritiesContext GetPrincipalsAuthoritiesRoles(string tenantId, IList<PrincipalRef> principalRefs)
        {
            var url = new Uri("tenants/" + tenantId + "/authorities/roles", UriKind.Relative);
            return PutResource<IList<PrincipalRef>, AuthoritiesContext>(url, principalRefs).Result;
        }

        /// <summary>
        /// Get an authorities which contains roles and permissions for the list of principals
        /// </summary>
        /// <param name="tenantId">Tenant id</param>
        /// <param name="principalRefs">List of principals</param>
        /// <returns>authorities context object</returns>
        public AuthoritiesExtended GetPrincipalsAuthoritiesExtended(string tenantId, IList<PrincipalRef> principalRefs)
        {
            var url = new Uri("tenants/" + tenantId + "/authorities/extended", UriKind.Relative);
            return PutResource<IList<PrincipalRef>, AuthoritiesExtended>(url, principalRefs).Result;
        }

        /// <summary>
        /// Get an authorities which contains roles and permissions for the list of principals
        /// </summary>
        /// <param name="tenantId">Tenant id</param>
        /// <param name="principalRefs">List of principals</param>
        /// <returns>authorities context object</returns>
        public AuthoritiesExtended GetPrincipalsAuthoritiesExtendedPermissions(string tenantId, IList<PrincipalRef> principalRefs)
        {
            var url = new Uri("tenants/" + tenantId + "/authorities/extended/permissions", UriKind.Relative);
            return PutResource<IList<PrincipalRef>, AuthoritiesExtended>(url, principalRefs).Result;
        }

        /// <summary>
        /// Get an authorities which contains roles and permissions for the list of principals
        /// </summary>
        /// <param name="tenantId">Tenant id</param>
        /// <param name="principalRefs">List of principals</param>
        /// <returns>authorities context object</returns>
        public AuthoritiesExtended GetPrincipalsAuthoritiesExtendedRoles(string tenantId, IList<PrincipalRef> principalRefs)
        {
            Uri url = new Uri("tenants/" + tenantId + "/authorities/extended/roles", UriKind.Relative);
            return PutResource<IList<PrincipalRef>, AuthoritiesExtended>(url, principalRefs).Result;
        }

        /// <summary>
        /// Get or create principal extension
        /// </summary>
        /// <param name="tenantId">tenant id</param>
        /// <param name="principalId">principal id</param>
        /// <returns>principal extension</returns>
        public PrincipalExtension FindOrCreatePrincipalExtension(string tenantId, string principalId)
        {
            Uri principalUri = PrincipalExtension.FormPrincipalUri(tenantId, principalId);
            // A missing principal extension comes back as null from GetResourceOrDefault, which
            // triggers creation below.
            PrincipalExtension principal = this.GetResourceOrDefault<PrincipalExtension>(principalUri).Result;
            if (principal == null)
            {
                // Creation parses principalId into a PrincipalRef, so an id that
                // PrincipalRef.Parse rejects fails here rather than returning null.
                principal = this.CreatePrincipalExtension(tenantId, principalId);
            }

            return principal;
        }

        /// <summary>
        /// Find principal extension
        /// </summary>
        /// <param name="tenantId">tenant id</param>
        /// <param name="principalId">principal id</param>
        /// <returns>principal extension</returns>
        public PrincipalExtension FindPrincipalExtension(string tenantId, string principalId)
        {
            Uri principalUri = PrincipalExtension.FormPrincipalUri(tenantId, principalId);
            return this.GetResourceOrDefault<PrincipalExtension>(principalUri).Result;
        }

        /// <summary>
        /// Get a scope of the given tenant by its name.
        /// </summary>
        /// <param name="tenantId">tenant</param>
        /// <param name="scopeName">Scope name</param>
        /// <returns>scope</returns>
        public Scope GetScopeByName(string tenantId, string scopeName)
        {
            // Single quotes are doubled to escape them inside the quoted filter literal, and the
            // result is then URL-encoded. For example, O'Brien becomes O''Brien before encoding. A
            // null scopeName throws here.
            var filter = string.Format(CultureInfo.InvariantCulture, "$filter=name eq '{0}'", HttpUtility.UrlEncode(scopeName.Replace("'", "''")));
            var scopeUri = new Uri("tenants/" + tenantId + "/scopes?" + filter, UriKind.Relative);

            // ToList forces the whole paged result to be read before the first match is taken.
            var result = this.GetPagedResource<Scope>(scopeUri).Result.ToList();

            // Only the first scope with this name is returned. Callers rely on names being unique
            // within a tenant.
            return result.FirstOrDefault();
        }

        /// <summary>
        /// Return all roles for a principal based on a scope id.
        /// </summary>
        /// <param name="tenantId">Tenant id</param>
        /// <param name="principalId">Principal id</param>
        /// <param name="scopeId">Scope id</param>
        /// <returns>principal role</returns>
        public IEnumerable<Role> ListPrincipalRolesByScopeId(string tenantId, string principalId, string scopeId)
        {
            var principalUri = PrincipalExtension.FormPrincipalUri(tenantId, principalId);
            // The scope id is appended without encoding.
            var principalRoleUri = new Uri(principalUri + "/roles?type=SCOPE&scopeId=" + scopeId, UriKind.Relative);
            return this.GetPagedResource<Role>(principalRoleUri).Result;
        }

        /// <summary>
        /// Return all roles for a principal based on a scope id.
        /// </summary>
        /// <param name="tenantId">Tenant id</param>
        /// <param name="principalId">Principal id</param>
        /// <returns>principal role</returns>
        public IEnumerable<Role> ListPrincipalScopeRoles(string tenantId, string principalId)
        {
            var principalUri = PrincipalExtension.FormPrincipalUri(tenantId, principalId);
            var principalRoleUri = new Uri(principalUri + "/roles?type=SCOPE", UriKind.Relative);
            return this.GetPagedResource<Role>(principalRoleUri).Result;
        }

        /// <summary>
        /// Return all scope roles.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<Role> ListScopeRoles()
        {
            // The server filter uses the lowercase type 'scope', while the client filter below
            // compares against the RoleType value "ScopeRole".
            var scopeRoleUri = new Uri(Role.BaseUri + "?$filter=type eq 'scope'", UriKind.Relative);
            // The Where runs lazily on the already fetched list, so the filter is applied on each
            // enumeration.
            return this.GetPagedResource<Role>(scopeRoleUri).Result.Where(sr => sr.RoleType == "ScopeRole");
        }

        /// <summary>
        /// Return all system tenant roles.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<Role> ListSystemTenantRoles()
        {
            return ListSystemTenantRoles(null);
        }

        public IEnumerable<Role> ListSystemTenantRoles(int? limit)
        {
            // Parsing an empty string gives a writable query collection whose ToString encodes the
            // values.
            var uriQueryParams = HttpUtility.ParseQueryString(string.Empty);
            uriQueryParams["$filter"] = "(type eq 'system' or type eq 'tenant')";
            // For a null limit, int?.ToString() returns an empty string, not null.
            uriQueryParams.AddIfNotNull("limit", limit.ToString());

            var systemTenantRoleUri = new Uri(Role.BaseUri + "?" + uriQueryParams.ToString(), UriKind.Relative);
            // The server filter is repeated on the client, keeping only roles whose RoleType is
            // SystemRole or TenantRole.
            return this.GetPagedResource<Role>(systemTenantRoleUri).Result.Where(sr => sr.RoleType == "SystemRole" || sr.RoleType == "TenantRole");
        }

        /// <summary>
        /// Return all role extensions.
        /// </summary>
        /// <returns></returns>
        public IEnumerable<RoleExtension> ListRoleExtensions()
        {
            return GetPagedResource<RoleExtension>(RoleExtension.BaseUri).Result;
        }

        /// <summary>
        /// Return all roles for a given scope.
        /// </summary>
        /// <param name="tenantId">Tenant id</param>
        /// <param name="scopeName">scope name</param>
        /// <returns>collection of roles</returns>
        public IEnumerable<Role> ListScopeRolesByName(string tenantId, string scopeName)
        {
            var scope = GetScopeByName(tenantId, scopeName);   
            if (scope == null)
            {
                 // A missing scope gives null here, not an empty sequence, so callers must check
                 // for it.
                 return null;
            }

            // The scope id is added as a separate query parameter next to the type filter.
            var scopeRoleUri = new Uri(Role.BaseUri + "?$filter=type eq 'scope'&scopeId=" + scope.Id, UriKind.Relative);
            return this.GetPagedResource<Role>(scopeRoleUri).Result;
        }

        /// <summary>
        /// Return all scopes for a given tenant.
        /// </summary>
        /// <param name="tenantId">Tenant id</param>
        /// <param name="limit">The max number of scopes to return</param>
        /// <returns>collection of roles</returns>
        public IEnumerable<Scope> ListScopesByTenant(string tenantId, int? limit)
        {
            var scopesByTenantUri = Scope.FormBaseUri(tenantId);
            return this.GetPagedResource<Scope>(scopesByTenantUri, limit).Result;
        }

        /// <summary>
        /// Return all scopes for a given tenant.
        /// </summary>
        /// <param name="tenantId">Tenant id</param>
        /// <returns>collection of roles</returns>
        public IEnumerable<Scope> ListScopesByTenant(string tenantId)
        {
            var scopesByTenantUri = Scope.FormBaseUri(tenantId);
            return this.GetPagedResource<Scope>(scopesByTenantUri).Result;
        }

        /// <summary>
        /// Return all principals for a given tenant.
        /// </summary>
        /// <param name="tenantId">Tenant id</param>
        /// <returns>collection of principals</returns>
        public IEnumerable<PrincipalExtension> ListPrincipalsByTenant(string tenantId)
        {
            return this.ListPrincipalsByTenant(tenantId, null);
        }

        /// <summary>
        /// Return all principals for a given tenant.
        /// </summary>
        /// <param name="tenantId">Tenant id</param>
        /// <param name="limit">Wanted max results count</param>
        /// <returns>collection of principals</returns>
        public IEnumerable<PrincipalExtension> ListPrincipalsByTenant(string tenantId, int? limit)
        {
            // A null limit means no limit, sent as int.MaxValue.
            int resultLimit = int.MaxValue;
            if (limit.HasValue)
            {
                resultLimit = limit.Value;
            }

            var principalsUri = new Uri(PrincipalExtension.FormBaseUri(tenantId) + "?limit=" + resultLimit, UriKind.Relative);
            return this.GetPagedResource<PrincipalExtension>(principalsUri).Result;
        }

        /// <summary>
        /// Assign a scoped role to a principal, by scope and role name.
        /// </summary>
        /// <param name="tenantId">The tenant of the scope, role and principal.</param>
        /// <param name="principalId">The principal id.</param>
        /// <param name="scopeName">The scope name.</param>
        /// <param name="roleName">The role name.</param>
        /// <returns>the scope; null if the principal, scope or role was not found</returns>
        public Scope CreateScopeRolePrincipalByName(string tenantId, string principalId, string scopeName, string roleName)
        {
            // The principal extension is created if missing, so this step may write even when the
            // scope or role lookup then fails.
            var principal = FindOrCreatePrincipalExtension(tenantId, principalId);
            var scope = GetScopeByName(tenantId, scopeName);
            // A scoped role id comes from FormScopeRoleIdByName, not from FormRoleIdByName.
            string roleId = Role.FormScopeRoleIdByName(roleName);
            var role = this.GetResourceById<Role>(Role.BaseUri, roleId).Result;
            // Any missing part means null is returned and nothing is assigned, though a newly
            // created principal extension remains.
            if (principal == null || scope == null || role == null)
            {
                return null;
            }

            // principal.Id, scope.Id and role.Id come from the service objects, not from the
            // caller's inputs.
            CreateScopeRolePrincipal(tenantId, principal.Id, scope.Id, role.Id);
            return scope;
        }

        /// <summary>
        /// Assign a scoped role to a principal.
        /// </summary>
        /// <param name="tenantId">The tenant of the scope, role and principal.</param>
        /// <param name="principalId">The principal id</param>
        /// <param name="scopeId">The scope id for the role</param>
        /// <param name="roleId">The role id</param>
        public void CreateScopeRolePrincipal(string tenantId, string principalId, string scopeId, string roleId)
        {
            var principalUri = PrincipalExtension.FormPrincipalUri(tenantId, principalId);
            // The path is principal, then the scope child segment and scope id, then the role base
            // and role id, joined by plain concatenation.
            var createUri = new Uri(principalUri + "/" + Scope.ScopeChildUrl + scopeId + "/" + Role.BaseUri + roleId, UriKind.Relative);
            // Wait blocks until the PUT completes. A failure is raised wrapped in an
            // AggregateException.
            this.PutResource(createUri).Wait();
        }

        /// <summary>
        /// Assign a role to a principal, by role name.
        /// </summary>
        /// <param name="tenantId">The tenant of the role and principal.</param>
        /// <param name="principalId">The principal id.</param>
        /// <param name="roleName">The role name.</param>
        /// <returns>true if the role was assigned; otherwise false</returns>
        public bool CreateRolePrincipalByName(string tenantId, string principalId, string roleName)
        {
            // The default is to verify the principal and role first.
            return CreateRolePrincipalByName(tenantId, principalId, roleName, true);
        }

        /// <summary>
        /// Assign a role to a principal, by role name.
        /// </summary>
        /// <param name="tenantId">The tenant of the role and principal.</param>
        /// <param name="principalId">The principal id.</param>
        /// <param name="roleName">The role name.</param>
        /// <param name="verifyChildren">Whether to verify the principal and role before assigning</param>
        /// <returns>true if the role was assigned; otherwise false</returns>
        public bool CreateRolePrincipalByName(string tenantId, string principalId, string roleName, bool verifyChildren)
        {
            string roleId = Role.FormRoleIdByName(roleName);
            return CreateRolePrincipal(tenantId, principalId, roleId, verifyChildren);
        }

        /// <summary>
        /// Assign a role to a principal.
        /// </summary>
        /// <param name="tenantId">The tenant of the role and principal.</param>
        /// <param name="principalId">The principal id.</param>
        /// <param name="roleId">The role id.</param>
        /// <returns>true if the role was assigned; otherwise false</returns>
        public bool CreateRolePrincipal(string tenantId, string principalId, string roleId)
        {
            return CreateRolePrincipal(tenantId, principalId, roleId, true);
        }

        /// <summary>
        /// Assign a role to a principal.
        /// </summary>
        /// <param name="tenantId">The tenant of the role and principal.</param>
        /// <param name="principalId">The principal id.</param>
        /// <param name="roleId">The role id.</param>
        /// <param name="verifyChildren">Whether to verify the principal and role before assigning</param>
        /// <returns>true if the role was assigned; otherwise false</returns>
        public bool CreateRolePrincipal(string tenantId, string principalId, string roleId, bool verifyChildren)
        {
            if (verifyChildren)
            {
                // Verification creates the principal extension if it is missing, so this step can
                // write even when the role turns out not to exist.
                var principal = FindOrCreatePrincipalExtension(tenantId, principalId);
                var role = this.GetResourceById<Role>(Role.BaseUri, roleId).Result;
                if (principal == null || role == null)
                {
                    // Returning false means nothing was assigned.
                    return false;
                }
            }

            // With verifyChildren false, the PUT is sent without checking that the principal or
            // role exists.
            var createUri = new Uri(PrincipalExtension.FormPrincipalUri(tenantId, principalId) + "/" + Role.BaseUri + roleId, UriKind.Relative);
            this.PutResource(createUri).Wait();
            // True means only that the PUT completed. An error surfaces as an exception, not as
            // false.
            return true;
        }

        /// <summary>
        /// Assign a role to a principal and the same role within a scope.
        /// </summary>
        /// <param name="tenantId">The tenant Id</param>
        /// <param name="principalId">The principal Id</param>
        /// <param name="scopeName">The scope name</param>
        /// <param name="roleName">The role name</param>
        /// <returns>the scope; null if the scoped role was not assigned</returns>
        public Scope CreateAllRolePrincipal(string tenantId, string principalId, string scopeName, string roleName)
        {
            // The global assignment runs first and its result is ignored, so it can succeed even
            // when the scoped assignment below returns null.
            CreateRolePrincipalByName(tenantId, principalId, roleName);
            return CreateScopeRolePrincipalByName(tenantId, principalId, scopeName, roleName);
        }

        /// <summary>
        /// Create a role to permission mapping if there are any missing mappings.
        /// </summary>
        ///<param name="roleName">role name</param>
        ///<param name="permissionName">permission name</param>
        /// <returns>true if no errors were encountered</returns>
        public bool CreateRolePermission(string roleName, string permissionName)
        {
            // The system role is created if it does not exist yet.
            var systemRole = this.CreateSystemRoleByName(roleName);
            var permissionId = Permission.FormPermissionIdByName(permissionName);
            // The permission is sent with a null status.
            const string AdminPermissionStatus = null;
            var permission = new Permission() { Id = permissionId, Name = permissionName, Description = permissionName, Status = AdminPermissionStatus };
            // The permission id is appended to the role's assigned permission URI.
            var permissionUri = new Uri(systemRole.AssignedPermissionUri + permission.Id, UriKind.Relative);
            this.PutResource(permissionUri, permission).Wait();
            // Only the local role object is updated here. The service was already updated by the
            // PUT.
            systemRole.AssignedPermissions.Add(permission);
            // Always true once the PUT returns; failures throw instead.
            return true;
        }

        /// <summary>
        /// Create a role to permission mapping if there are any missing mappings.
        /// </summary>
        ///<param name="roleExtensionName">role extension name</param>
        ///<param name="permissionName">permission name</param>
        /// <returns>true if no errors were encountered</returns>
        public bool CreateRoleExtensionPermission(string roleExtensionName, string permissionName)
        {
            // Role extension ids are formed the same way as role ids, from the name.
            var roleExtensionId = Role.FormRoleIdByName(roleExtensionName);
            var roleExtension = GetResourceById<RoleExtension>(RoleExtension.BaseUri, roleExtensionId).Result;
            var permissionId = Permission.FormPermissionIdByName(permissionName);
            const string AdminPermissionStatus = null;
            var permission = new Permission() { Id = permissionId, Name = permissionName, Description = permissionName, Status = AdminPermissionStatus };
            // A missing role extension leaves roleExtension null, and this line then throws
            // NullReferenceException.
            var permissionUri = new Uri(roleExtension.AssignedPermissionUri + permission.Id, UriKind.Relative);
            this.PutResource(permissionUri, permission).Wait();
            roleExtension.AssignedPermissions.Add(permission);

            return true;
        }

        /// <summary>
        /// Create a principal extension.    
        /// </summary>
        ///<param name="principal">The PrincipalExtension including PrincipalRef</param>
        /// <returns>The created principal extension</returns>
        public PrincipalExtension CreatePrincipalExtension(PrincipalExtension principal)
        {
            // PutResource with the object's own ResourceUri serves as create-or-replace, and the
            // same instance is returned.
            this.PutResource(principal.ResourceUri, principal).Wait();
            return principal;
        }

        /// <summary>
        /// Create a principal extension for the given tenant using the principal ref parsed from Id
        /// </summary>  
        /// <param name="principalId">Principal Id. Id of principal to get i.e cn=sample_user,ou=Users,dc=tenant,dc=local</param>
        /// <returns>The created principal extension for the given tenant using the principal ref parsed from Id</returns>
        public PrincipalExtension CreatePrincipalExtension(string principalId)
        {
            return CreatePrincipalExtension(Factory.Factory.Tenant, principalId);
        }

        /// <summary>
        /// Create a principal extension for the given tenant using the principal ref parsed from Id.    
        /// </summary>  
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="principalId">The Principal id(i.e cn=sample_user,ou=Users,dc=tenant,dc=local)</param>
        /// <returns>The created principal extension for the given tenant using the principal ref parsed from Id</returns>
        public PrincipalExtension CreatePrincipalExtension(string tenantId, string principalId)
        {
            PrincipalRef principal = PrincipalRef.Parse(tenantId, principalId);
            // The display name comes from the parsed principal reference, and the raw principalId
            // becomes the extension id.
            var principalExtension = new PrincipalExtension() { Id = principalId, DisplayName = principal.Name, Tenant = tenantId, PrincipalRef = principal };
            return CreatePrincipalExtension(principalExtension);
        }

        /// <summary>
        /// Create a permission
        ///
        /// Note, the Authorization service does not support filtering permissions by name. This function is really a no-op
        /// as we do not store any actual data here. The error Response.Conflict can be ignored when it returns.
        /// </summary>
        ///<param name="permissionName">permission name</param>
        /// <returns>the existing or created permission</returns>
        public Permission CreatePermissionByName(string permissionName)
        {
            var permissionId = Permission.FormPermissionIdByName(permissionName);
            // An existing permission is returned as the service holds it, and nothing is written.
            var response = this.GetResourceById<Permission>(Permission.BaseUri, permissionId).Result;
            if (response != null)
            {
                return response;
            }

            var permission = new Permission() { Id = permissionId, Name = permissionName, Description = permissionName };
            // The new permission gets its name as its description, with no status set.
            this.PutResource(permission.ResourceUri, permission).Wait();
            return permission;
        }

        /// <summary>
        /// Create admin permission for a given permission
        /// </summary>
        ///<param name="permissionName">permission</param>
        ///<param name="adminPermissionId">adminPermission id</param>
        /// <returns></returns>
        public bool UpdateOrCreateAdminPermission(string permissionName, string adminPermissionId)
        {
            bool result = true;
            // If either argument is null, nothing is sent and the result is true.
            if (permissionName != null && adminPermissionId != null)
            {
                var permissionId = Permission.FormPermissionIdByName(permissionName);
                // This links the admin permission under the named permission's admin sub-path.
                var permissionUri = new Uri(Permission.BaseUri + permissionId + "/permissions/admin/" + adminPermissionId, UriKind.Relative);
                // Unlike most writes here, this returns the PUT's boolean result.
                result = this.PutResource(permissionUri).Result;
            }

            return result;
        }

        /// <summary>
        /// Create a scope.
        /// </summary>
        ///<param name="scope">the scope to create</param>
        /// <returns>the created scope</returns>
        public Scope CreateScope(Scope scope)
        {
            // The caller's object is modified. An empty id is replaced by a new GUID before the
            // PUT.
            if (string.IsNullOrEmpty(scope.Id))
            {
                scope.Id = Guid.NewGuid().ToString();
            }

            this.PutResource(scope.ResourceUri, scope).Wait();
            return scope;
        }

        /// <summary>
        /// Update a  Scope
        /// </summary>
        ///<param name="scope">the scope to create</param>
        /// <returns>the updated scope</returns>
        public Scope UpdateOrCreateScope(Scope scope)
        {
            // A scope with the same name takes precedence: its id overwrites whatever id the
            // caller set.
            var existingScope = GetScopeByName(scope.Tenant, scope.Name);
            if (existingScope != null)
            {
                scope.Id = existingScope.Id;
            }
            else if (string.IsNullOrEmpty(scope.Id))
            {
                scope.Id = Guid.NewGuid().ToString();
            }

            this.PutResource(scope.ResourceUri, scope).Wait();
            return scope;
        }

        /// <summary>
        /// Create a role.
        /// </summary>
        ///<param name="role">the role</param>
        /// <returns>the role created</returns>
        public Role CreateRole(Role role)
        {
            // Any caller-supplied id is overwritten with the id derived from the name.
            role.Id = Role.FormRoleIdByName(role.Name);
            var roleUri = new Uri(Role.BaseUri + role.Id, UriKind.Relative);
            this.PutResource(roleUri, role).Wait();            
            return role;
        }

        /// <summary>
        /// Create a role.
        /// </summary>
        /// <param name="role">the role</param>
        /// <returns>the role created</returns>
        public Role CreateScopeRole(Role role)
        {            
            // Scope roles get their id from FormScopeRoleIdByName, so the same name yields a
            // different id than CreateRole.
            role.Id = Role.FormScopeRoleIdByName(role.Name);
            var roleUri = new Uri(Role.BaseUri + role.Id, UriKind.Relative);
            this.PutResource(roleUri, role).Wait();
            return role;
        }

        /// <summary>
        /// Find a scope role by name
        /// </summary>
        ///<param name="scopeRoleName">scopeRoleName</param>
        /// <returns>the role created</returns>
        public Role FindOrCreateScopeRoleByName(string scopeRoleName)
        {
            var scopeRoleId = Role.FormScopeRoleIdByName(scopeRoleName);
            // An existing scope role is returned unchanged, without updating its name or type.
            var role = this.GetResourceById<Role>(Role.BaseUri, scopeRoleId).Result;
            if (role != null)
            {
                return role;
            }

            return UpdateOrCreateScopeRoleByName(scopeRoleName);
        }

        /// <summary>
        /// Find a scope role by name
        /// </summary>
        ///<param name="roleExtensionName">roleExtensionName</param>
        /// <returns>the role created</returns>
        public RoleExtension FindRoleExtensionByName(string roleExtensionName)
        {
            var roleExtensionId = Role.FormRoleIdByName(roleExtensionName);
            return GetResourceById<RoleExtension>(RoleExtension.BaseUri, roleExtensionId).Result;
        }

        /// <summary>
        /// Update scope default name when creating the roles
        /// </summary>
        ///<param name="scopeRoleName">scopeRoleName</param>
        /// <returns>the role created</returns>
        public Role UpdateOrCreateScopeRoleByName(string scopeRoleName)
        {
            // The lookup uses the plain role id. If a role is found, its other fields carry over
            // into the scope role written below.
            var scopeRoleId = Role.FormRoleIdByName(scopeRoleName);
            var role = GetResourceById<Role>(Role.BaseUri, scopeRoleId).Result;
            if (role == null)
            {
                role = new Role();
            }

            // The written id is always the scope role id, whatever the lookup found.
            role.Id = Role.FormScopeRoleIdByName(scopeRoleName);
            role.Name = scopeRoleName;
            role.Description = scopeRoleName;
            // RoleType is forced to ScopeRole, which ListScopeRoles filters on.
            role.RoleType = "ScopeRole";
            this.PutResource(role.ResourceUri, role).Wait();
            return role;
        }

         /// <summary>
        /// Update scope default name when creating the roles
        /// </summary>
        ///<param name="roleName">role</param>
        /// <returns>the role created</returns>
         public Role CreateSystemRoleByName(string roleName)
         {
             var searchId = Role.FormRoleIdByName(roleName);
             // An existing role is returned as is, even if its RoleType is not SystemRole.
             var role = this.GetResourceById<Role>(Role.BaseUri, searchId).Result;
             if (role != null)
             {
                 return role;
             }

             role = new Role() { Id = searchId, Name = roleName, Description = roleName, RoleType = "SystemRole" };
             this.PutResource(role.ResourceUri, role).Wait();
             return role;
         }

         /// <summary>
         /// Create a role extension from an existing role by name.
         /// </summary>
         /// <param name="roleExtensionName">The role name.</param>
         /// <param name="roleId">The role id.</param>
         /// <returns>roleExtension created</returns>
         [SuppressMessage("Microsoft.Globalization", "CA1308:NormalizeStringsToUppercase", Justification = "Explicitely need lower case for roleType.")]
         public RoleExtension CreateRoleExtensionByName(string roleExtensionName, string roleId)
         {
             // An existing extension is returned unchanged, and roleId is not checked against it.
             var roleExtension = FindRoleExtensionByName(roleExtensionName);
             if (roleExtension != null)
             {
                 return roleExtension;
             }

             var role = this.GetResourceById<Role>(Role.BaseUri, roleId).Result;
             if (role == null)
             {
                 // The role must exist and have a type, or an ArgumentException is thrown before
                 // anything is written.
                 throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, EvteToCafeStrings.RoleNotFoundError, roleId));
             }

             if (string.IsNullOrEmpty(role.RoleType))
             {
                 throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, EvteToCafeStrings.RoleWithNoType, roleId));
             }

             // Only the first character is lowercased, for example SystemRole becomes systemRole.
             // This changes only the local Role object that is embedded in the extension.
             role.RoleType = role.RoleType[0].ToString().ToLowerInvariant() + role.RoleType.Substring(1);
             // The extension id is formed from its name like a role id, matching
             // FindRoleExtensionByName.
             roleExtension = new RoleExtension() { Id = Role.FormRoleIdByName(roleExtensionName), Name = roleExtensionName, Description = roleExtensionName, Role = role, RoleExtensionType = "RoleExtension" };
             this.PutResource(roleExtension.ResourceUri, roleExtension).Wait();
             return roleExtension;
         }

        /// <summary>
        /// Create a scopeType
        /// </summary>
        ///<param name="scopeType">scope type</param>
        /// <returns>true if the mapping was successfully created. False otherwise</returns>
        public bool CreateScopeType(ScopeType scopeType)
        {
            var scopeTypeUri = new Uri(ScopeType.BaseUri + scopeType.Id, UriKind.Relative);
            this.PutResource(scopeTypeUri, scopeType).Wait();
            return true;
        }

        /// <summary>
        /// Delete a scope given the scope name.
        /// </summary>
        /// <param name="tenantId">The tenant for the scope.</param>
        /// <param name="scopeName">The name of the scope to delete</param>
        /// <returns>True if deleted.</returns>
        public bool DeleteScopeByName(string tenantId, string scopeName)
        {
            var scope = this.GetScopeByName(tenantId, scopeName);
            if (scope == null)
            {
                // A scope that is not found counts as already deleted.
                return true;
            }

            return this.DeleteResource(scope.ResourceUri).Result;
        }

        /// <summary>
        /// Delete a scope given the scope name.
        /// </summary>
        /// <param name="scopeName">The name of the scope to delete</param>
        /// <param name="roleName">The role to delete from the scope</param>
        /// <returns>True if deleted.</returns>
        public bool DeleteScopeRoleByName(string scopeName, string roleName)
        {
            // All roles are fetched and searched on the client side.
            var scopeRoles = GetPagedResource<Role>(Role.BaseUri).Result;
            // The match requires both the role name and a description equal to the scope name.
            var scopeRole = scopeRoles.Where(r => r.Name == roleName && r.Description == scopeName).FirstOrDefault();
            // If no role matches, nothing is deleted and false is returned.
            if (scopeRole == null)
            {
                return false;
            }

            var deleteUri = new Uri(Role.BaseUri + scopeRole.Id, UriKind.Relative);
            return this.DeleteResource(deleteUri).Result;
        }

        /// <summary>
        /// Delete a role given the role name.
        /// </summary>
        /// <param name="roleName">The name of the role to delete</param>
        /// <returns>True if deleted.</returns>
        public bool DeleteRoleByName(string roleName)
        {
            string roleId = Role.FormRoleIdByName(roleName);
            var deleteUri = new Uri(Role.BaseUri + roleId, UriKind.Relative);
            return this.DeleteResource(deleteUri).Result;
        }

        /// <summary>
        /// Delete a role to permission mapping given the names.
        /// </summary>
        /// <param name="roleName">The name of the role that contained the permission.</param>
        /// <param name="permissionName">The permission to revoke from the role.</param>
        /// <returns>True if deleted.</returns>
        public bool DeleteRolePermission(string roleName, string permissionName)
        {
            string roleId = Role.FormRoleIdByName(roleName);
            var role = this.GetResourceById<Role>(Role.BaseUri, roleId).Result;
            string permissionId = Permission.FormPermissionIdByName(permissionName);
            var permission = this.GetResourceById<Permission>(Permission.BaseUri, permissionId).Result;
            // The role and permission must both exist, or false is returned with nothing deleted.
            if (role == null || permission == null)
            {
                return false;
            }

            var url = new Uri(role.AssignedPermissionUri + permission.Id, UriKind.Relative);
            return this.DeleteResource(url).Result;
        }

        /// <summary>
        /// Delete a permission from the service.
        /// </summary>
        /// <param name="permissionName">The name of the permission to delete</param>
        /// <returns>True if deleted.</returns>
        public bool DeletePermissionByName(string permissionName)
        {
            string permissionId = Permission.FormPermissionIdByName(permissionName);
            return this.DeleteResourceById(Permission.BaseUri, permissionId).Result;
        }

        /// <summary>
        /// Delete a role to permission mapping given the names.
        /// </summary>
        /// <param name="roleExtensionName">The name of the role extension that contained the permission.</param>
        /// <param name="permissionName">The permission to revoke from the role.</param>
        /// <returns>True if deleted.</returns>
        public bool DeleteRoleExtensionPermission(string roleExtensionName, string permissionName)
        {
            var roleExtensionId = Role.FormRoleIdByName(roleExtensionName);
            var roleExtension = this.GetResourceById<RoleExtension>(RoleExtension.BaseUri, roleExtensionId).Result;
            string permissionId = Permission.FormPermissionIdByName(permissionName);
            var permission = this.GetResourceById<Permission>(Permission.BaseUri, permissionId).Result;
            // The role extension and permission must both exist, as with DeleteRolePermission.
            if (roleExtension == null || permission == null)
            {
                return false;
            }

            var url = new Uri(roleExtension.AssignedPermissionUri + permission.Id, UriKind.Relative);
            return this.DeleteResource(url).Result;
        }

        /// <summary>
        /// Delete a scoped role to principal mapping.
        /// </summary>
        /// <param name="tenantId">The tenant of the scope, role and principal.</param>
        /// <param name="principalId">The principal id to remove.</param>
        /// <param name="scopeName">The scope for the role.</param>
        /// <param name="roleName">The role name.</param>
        /// <returns>true if the principal/scoped role mapping was successfully deleted; otherwise false</returns>
        public bool DeleteScopeRolePrincipalByName(string tenantId, string principalId, string scopeName, string roleName)
        {
            // Each of the role, principal and scope must exist, or false is returned with nothing
            // deleted.
            string roleId = Role.FormScopeRoleIdByName(roleName);
            var role = this.GetResourceById<Role>(Role.BaseUri, roleId).Result;
            if (role == null)
            {
                return false;
            }

            var principalUri = PrincipalExtension.FormPrincipalUri(tenantId, principalId);
            var principal = this.GetResourceOrDefault<PrincipalExtension>(principalUri).Result;
            if (principal == null)
            {
                return false;
            }

            var scope = GetScopeByName(tenantId, scopeName);
            if (scope == null)
            {
                return false;
            }

            return DeleteScopeRolePrincipal(tenantId, principal.Id, scope.Id, role.Id);
        }

        /// <summary>
        /// Delete a scoped role to principal mapping.
        /// </summary>
        /// <param name="tenantId">The tenant of the scope, role and principal.</param>
        /// <param name="principalId">The principal id to remove</param>
        /// <param name="scopeId">The scope id for the role</param>
        /// <param name="roleId">The role id</param>
        /// <returns>true if the principal exists; otherwise false</returns>
        public bool DeleteScopeRolePrincipal(string tenantId, string principalId, string scopeId, string roleId)
        {
            var principalUri = PrincipalExtension.FormPrincipalUri(tenantId, principalId);
            var deleteUri = new Uri(principalUri + "/" + Scope.ScopeChildUrl + scopeId + "/" + Role.BaseUri + roleId, UriKind.Relative);

            // The result is DeleteResource's boolean for the mapping path.
            return this.DeleteResource(deleteUri).Result;
        }

        /// <summary>
        /// Delete a role to principal mapping.
        /// </summary>
        /// <param name="tenantId">The tenant of the role and principal.</param>
        /// <param name="principalId">The principal id to remove.</param>
        /// <param name="roleName">The role name.</param>
        /// <returns>true if the principal/role mapping was successfully deleted; otherwise false</returns>
        public bool DeleteRolePrincipalByName(string tenantId, string principalId, string roleName)
        {
            string roleId = Role.FormRoleIdByName(roleName);
            return this.DeleteRolePrincipal(tenantId, principalId, roleId);
        }

        /// <summary>
        /// Delete a role to principal mapping.
        /// </summary>
        /// <param name="tenantId">The tenant of the scope, role and principal.</param>
        /// <param name="principalId">The principal id to remove.</param>
        /// <param name="roleId">The role id.</param>
        /// <returns>true if the principal/role mapping was successfully deleted; otherwise false</returns>
        public bool DeleteRolePrincipal(string tenantId, string principalId, string roleId)
        {
            var principalUri = PrincipalExtension.FormPrincipalUri(tenantId, principalId);
            var principal = this.GetResourceOrDefault<PrincipalExtension>(principalUri).Result;
            // Both lookups always run before the existence check.
            var role = this.GetResourceById<Role>(Role.BaseUri, roleId).Result;
            if (principal == null || role == null)
            {
                return false;
            }

            // The id in the path comes from the fetched role, not from the argument.
            var deleteUri = new Uri(principalUri + "/" + Role.BaseUri + role.Id, UriKind.Relative);
            return this.DeleteResource(deleteUri).Result;
        }

        /// <summary>
        /// Delete a scope role and delete from scope.
        /// </summary>
        /// <param name="tenantId">The tenant Id</param>
        /// <param name="principalId">The principal Id</param>
        /// <param name="scopeName">The scope name</param>
        /// <param name="roleName">The role to delete.</param>
        /// <returns>Always true.</returns>
        public bool DeleteAllRolePrincipal(string tenantId, string principalId, string scopeName, string roleName)
        {
            // The scoped assignment goes first, so the count below reflects what remains after it
            // is removed.
            DeleteScopeRolePrincipalByName(tenantId, principalId, scopeName, roleName);
            
            // The global role is removed only when no scope role with the same name is still held
            // in any scope. The match is by name, not id.
            var existingRoleCount = ListPrincipalScopeRoles(tenantId, principalId).Where(r => r.Name == roleName).Count();
            if (existingRoleCount == 0)
            {
                DeleteRolePrincipalByName(tenantId, principalId, roleName);
            }

            // Always true. Outcomes of the individual deletes are not reported.
            return true;
        }

        /// <summary>
        /// Update a  Role
        /// </summary>
        ///<param name="role">the role to update</param>
        /// <returns>the updated role</returns>
        public Role UpdateRole(Role role)
        {
            // The role is written back as is to its own ResourceUri.
            this.PutResource(role.ResourceUri, role).Wait();
            return role;
        }

        /// <summary>
        /// Given a list of principal ids, update the role to the role principals against those principal ids.
        /// </summary>
        /// <param name="tenantId">tenant Id</param>
        /// <param name="roleId">role Id</param>
        /// <param name="principals">A collection of principal ids</param>
        /// <param name="verifyChildren">A flag indicating whether the principal or role prior to the operation</param>
        /// <returns>a summary object of the results of the operation.</returns>
        public async Task<PrincipalSynchronizationResults> UpdateOrCreateRolePrincipals(string tenantId, string roleId, ICollection<string> principals, bool verifyChildren)
        {
            var results = new PrincipalSynchronizationResults();

            // Get all the system role principals.
            var existingPrincipals = await ListSystemRolePrincipalsAsync(tenantId, roleId);

            // Create new principals.
            var existingPrincipalIds = existingPrincipals.Select(p => p.Id);
            // Only additions happen. Principals that hold the role but are missing from the given
            // collection keep it.
            var principalsToAdd = principals.Except(existingPrincipalIds);
            foreach (var principalId in principalsToAdd)
            {
                // These calls block inside an async method. With verification on, missing
                // principal extensions are created.
                bool actionResult = this.CreateRolePrincipal(tenantId, principalId, roleId, verifyChildren);
                if (!actionResult)
                {
                    // Only principals that failed verification are recorded. A failed PUT throws
                    // instead.
                    results.UnassignedPrincipals.Add(principalId);
                }
            }

            // The results list only the unassigned principals.
            return results;
        }
        #endregion
       
    }
}
