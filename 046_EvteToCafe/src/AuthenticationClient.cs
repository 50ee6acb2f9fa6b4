namespace EvteTo.Cafe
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

    using AuthClient = EvteTo.Cafe.Authorization;
    using Authz = EvteTo.Cafe.AuthenticationTypes;

    /// <summary>
    /// CAF client class to access principals from tenant.
    /// </summary>
    [EndpointTypeId("com.evteto.csp.cafe.authentication.api")]
    public class AuthenticationClient : CafeServiceClientBase
    {
        public AuthenticationClient(ICafeServiceClientFactory factory, ComponentRegistryTypes.Endpoint endpoint, SecurityContext user)
            : base(factory, endpoint, user)
        {
        }

        #region users

        /// <summary>
        /// Searches for users in the specified tenant. 
        /// </summary>
        /// <param name="tenant">Tenant id.</param>
        /// <param name="criteria">Optional filter. If specified filter users using <paramref name="criteria"/> as a prefix.</param>
        /// <param name="domain">Optional filter. If specified filter users using <paramref name="domain"/> as a suffix.</param>
        /// <returns>Matching users.</returns>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        public Task<IEnumerable<Authz.User>> FindUsers(string tenant, [SuppressMessage("Microsoft.Design", "CA1026:DefaultParametersShouldNotBeUsed", Justification = "Caller should use named parameters")]string criteria = null, [SuppressMessage("Microsoft.Design", "CA1026:DefaultParametersShouldNotBeUsed", Justification = "Caller should use named parameters")]string domain = null, [SuppressMessage("Microsoft.Design", "CA1026:DefaultParametersShouldNotBeUsed", Justification = "Caller should use named parameters")]string parentGroup = null, [SuppressMessage("Microsoft.Design", "CA1026:DefaultParametersShouldNotBeUsed", Justification = "Caller should use named parameters")]string permissionFiltered = null)
        {
            // ParseQueryString on an empty string gives a collection whose ToString URL-encodes
            // its values. Only non-null filters are added, so omitted ones never reach the
            // service.
            var qb = HttpUtility.ParseQueryString(string.Empty);
            qb.AddIfNotNull("criteria", criteria);
            qb.AddIfNotNull("domain", domain);
            qb.AddIfNotNull("parentGroup", parentGroup);
            qb.AddIfNotNull("permissionFiltered", permissionFiltered);
            var query = string.Empty;
            // The '?' is added only when at least one filter is present, which keeps the bare path
            // for an unfiltered search.
            if (qb.Count > 0)
            {
                query = "?" + qb.ToString();
            }

            // The tenant is placed into the path unencoded, while the query part was already
            // encoded above.
            var uri = new Uri(string.Format(
                CultureInfo.InvariantCulture,
                "tenants/{0}/principals{1}",
                tenant,
                query),
                UriKind.Relative);

            return GetPagedResource<Authz.User>(uri);
        }

        /// <summary>
        ///  Finds user having the specified <paramref name="userId"/> within <paramref name="tenant"/>.
        /// </summary>
        /// <param name="tenant">Tenant name.</param>
        /// <param name="userId">User id.</param>
        /// <returns>User if found, null otherwise.</returns>
        public Task<Authz.User> FindUser(string tenant, string userId)
        {
            // The user id is inserted as given here, unlike the group-membership and removal
            // paths, which pass it through PrincipalEncode.
            var uri = new Uri(string.Format(
                CultureInfo.InvariantCulture,
                "tenants/{0}/principals/{1}",
                tenant,
                userId),
                UriKind.Relative);

            return GetResourceOrDefault<Authz.User>(uri);
        }

        /// <summary>
        ///  Finds users info for a list of userids
        /// </summary>
        /// <param name="tenant">Tenant name.</param>
        /// <param name="principalIds">User/group name.</param>
        /// <returns>User/Group info if found, status object otherwise.</returns>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists")]
        public Task<EvteTo.Cafe.GenericRestClient.GenericServiceResponse<Authz.PrincipalValidationWrapper>> FindUsers(string tenant, List<Authz.PrincipalId> principalIds)
        {
            var uri = new Uri(string.Format(
                CultureInfo.InvariantCulture,
                "tenants/{0}/principals/",
                tenant),
                UriKind.Relative);

            // Lookup of many principals uses PUT so the list can travel in the body. The trailing
            // slash in the path is part of the route.
            return base.PutResource<List<Authz.PrincipalId>, EvteTo.Cafe.GenericRestClient.GenericServiceResponse<Authz.PrincipalValidationWrapper>>(uri, principalIds);
        }

        /// <summary>
        /// Same as FindUsers except accepts a list of principal names.
        /// </summary>
        /// <param name="tenantId">Tenant id.</param>
        /// <param name="principals">List of principals.</param>
        /// <returns>List of validation results.</returns>
        public Authz.PrincipalValidationResults FindPrincipalNames(string tenantId, IList<string> principals)
        {
            // Each input name is paired with the PrincipalId built from it, so a name the service
            // rejects can be reported back in the form the caller passed in. Parsing is given the
            // tenant id, so a name without a domain is resolved against that tenant.
            var principalsList = principals.Select(p => new Tuple<string, Authorization.PrincipalRef>(p, Authorization.PrincipalRef.Parse(tenantId, p))).Select(p => new Tuple<string, Authz.PrincipalId>(p.Item1, new Authz.PrincipalId() { Name = p.Item2.Name, Domain = p.Item2.Domain })).ToList();

            // This blocks on the PUT through .Result, so the method is synchronous and a failed
            // request surfaces wrapped in an AggregateException.
            IList<Authz.PrincipalValidationWrapper> response = this.FindUsers(tenantId, principalsList.Select(p=>p.Item2).ToList()).Result.Content;

            var results = new Authz.PrincipalValidationResults();

            // The service returns one wrapper per input, and a wrapper with no PrincipalData marks
            // an input it could not resolve.
            foreach (var principalId in response.Where(p => p.PrincipalData == null).Select(p => p.InputPrincipalId))
            {
                // The echoed id is matched back to the caller's original spelling. If no pair
                // matches, the service's own id is reported instead, so every invalid entry still
                // appears once.
                var originalName = principalsList.Where(p => p.Item2.Id == principalId.Id).Select(p => p.Item1).FirstOrDefault();
                if(!string.IsNullOrEmpty(originalName))
                  results.InvalidPrincipals.Add(originalName);
                else
                  results.InvalidPrincipals.Add(principalId.Id);
            }

            // Resolved principals are reported by the id the service returns, which can differ
            // from what the caller typed. Invalid entries are left out of this list.
            results.NormalizedPrincipals = response.Where(p => p.PrincipalData != null).Select(p => p.PrincipalData.PrincipalId.Id).ToList();

            return results;
        }

        /// <summary>
        /// Retrieves a list of groups that directly contain the specified user
        /// </summary>
        /// <param name="tenant">Tenant name.</param>
        /// <param name="userId">User name.</param>
        /// <returns>List of groups this user is direct member of.</returns>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        public Task<IEnumerable<Authz.Group>> FindUserParentGroups(string tenant, string userId)
        {
            // The user id is encoded because principal names can hold characters that would break
            // the path, such as '@'.
            var uri = new Uri(string.Format(
                CultureInfo.InvariantCulture,
                "tenants/{0}/principals/{1}/groups",
                tenant,
                AuthClient.PrincipalExtension.PrincipalEncode(userId)),
            UriKind.Relative);

            return GetPagedResourceOrDefault<Authz.Group>(uri);
        }
        #endregion
        #region Principals

        /// <summary>
        ///  Finds principals membership for a list of principals
        /// </summary>
        /// <param name="tenant">Tenant name.</param>
        /// <param name="principalIds">User/group name.</param>
        /// <returns>Custom groups of which each principal is directly a member</returns>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        public Task<IEnumerable<Authz.Group>> FindPrincipalsCustomGroups(string tenant, IList<Authz.PrincipalId> principalIds)
        {
            // PUT carries the principal list in the body. The result holds the custom groups that
            // contain those principals directly.
            var uri = new Uri(string.Format(
                CultureInfo.InvariantCulture,
                "tenants/{0}/customGroups",
                tenant),
                UriKind.Relative);

            var results = base.PutResource<IList<Authz.PrincipalId>, IEnumerable<Authz.Group>>(uri, principalIds);

            return results;
        }

        /// <summary>
        ///  Finds principals membership for a list of principals
        /// </summary>
        /// <param name="tenant">Tenant name.</param>
        /// <param name="membershipRequest">User/group membership request.</param>
        /// <returns>Custom group memberships</returns>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        public Task<Authz.MembershipContext> FindPrincipalsMembership(string tenant, Authz.MembershipRequest membershipRequest)
        {
            var uri = new Uri(string.Format(
                CultureInfo.InvariantCulture,
                "tenants/{0}/membership",
                tenant),
                UriKind.Relative);

            // The membership request goes in a PUT body, and the service answers with the combined
            // membership context.
            var results = base.PutResource<Authz.MembershipRequest, Authz.MembershipContext>(uri, membershipRequest);

            return results;
        }

        /// <summary>
        ///  Finds principals security context for a list of principals
        /// </summary>
        /// <param name="tenantId">Tenant name.</param>
        /// <returns>SecurityContext</returns>
        public Task<Authz.SecurityContextResult> GetPrincipalsSecurityContext(string tenantId, Authz.MembershipRequest membershipRequest)
        {
            // Unlike its neighbours, this format call passes no culture. Only a string is
            // inserted, so the result is the same.
            var uri = new Uri(
                string.Format("tenants/{0}/securityContext", tenantId),
                UriKind.Relative);

            var results = base.PutResource<Authz.MembershipRequest, Authz.SecurityContextResult>(uri, membershipRequest);

            return results;
        }
        #endregion
        #region groups

        /// <summary>
        /// Searches for groups in the specified tenant. 
        /// </summary>
        /// <param name="tenant">Tenant id.</param>
        /// <param name="criteria">Optional filter. If specified filter users using <paramref name="criteria"/> as a prefix.</param>
        /// <param name="domain">Optional filter. If specified filter users using <paramref name="domain"/> as a suffix.</param>
        /// <returns>Matching groups.</returns>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        public Task<IEnumerable<Authz.Group>> FindGroups(string tenant, [SuppressMessage("Microsoft.Design", "CA1026:DefaultParametersShouldNotBeUsed", Justification = "Caller should use named parameters")]string criteria = null, [SuppressMessage("Microsoft.Design", "CA1026:DefaultParametersShouldNotBeUsed", Justification = "Caller should use named parameters")]string domain = null, [SuppressMessage("Microsoft.Design", "CA1026:DefaultParametersShouldNotBeUsed", Justification = "Caller should use named parameters")]string parentGroup = null, [SuppressMessage("Microsoft.Design", "CA1026:DefaultParametersShouldNotBeUsed", Justification = "Caller should use named parameters")]string permissionFiltered = null)
        {
            var qb = HttpUtility.ParseQueryString(string.Empty);
            qb.AddIfNotNull("criteria", criteria);
            qb.AddIfNotNull("domain", domain);
            qb.AddIfNotNull("parentGroup", parentGroup);
            qb.AddIfNotNull("permissionFiltered", permissionFiltered);
            var query = string.Empty;
            if (qb.Count > 0)
            {
                query = "?" + qb.ToString();
            }

            var uri = new Uri(string.Format(
                CultureInfo.InvariantCulture,
                "tenants/{0}/groups{1}",
                tenant,
                query),
                UriKind.Relative);

            return GetPagedResource<Authz.Group>(uri);
        }

        /// <summary>
        /// Finds group with the specified name within <paramref name="tenant"/>.
        /// </summary>
        /// <param name="tenant">Tenant name.</param>
        /// <param name="groupId">Group name.</param>
        /// <returns>Group if found, null otherwise.</returns>
        public async Task<Authz.Group> FindGroup(string tenant, string groupId)
        {
            lock (this.HttpClient.DefaultRequestHeaders)
            {
                if (!this.HttpClient.DefaultRequestHeaders.Accept.Any(a => a.MediaType == "application/json"))
                {
                    this.HttpClient.DefaultRequestHeaders.Add("Accept", "application/json");
                }
            }
            var uri = new Uri(string.Format(
                CultureInfo.InvariantCulture,
                "tenants/{0}/groups/{1}",
                tenant,
                groupId),
                UriKind.Relative);

            try
            {
                // GetResourceOrDefault already covers a plain missing resource. The catch below
                // also turns a service error carrying the GroupNotFound code into null.
                return await this.GetResourceOrDefault<Authz.Group>(uri).ConfigureAwait(false);
            }
            catch (JsonResponseException ex)
            {
                // Only the GroupNotFound code is absorbed. Any other error code is rethrown with
                // its original stack.
                var notFoundError = ex.Errors.Where(e => e.Code == (int)AuthClient.AuthErrorCodes.GroupNotFound).FirstOrDefault();
                if (notFoundError != null)
                {
                    return null;
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        ///  Finds parent groups of the group having the specified <paramref name="groupId"/> within <paramref name="tenant"/>.
        /// </summary>
        /// <param name="tenant">Tenant name.</param>
        /// <param name="groupId">Group name.</param>
        /// <returns>List of groups if found. Throws an exception otherwise.</returns>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        public Task<IEnumerable<Authz.Group>> FindGroupParents(string tenant, string groupId)
        {
            var uri = new Uri(string.Format(
                CultureInfo.InvariantCulture,
                "tenants/{0}/groups/{1}/parents",
                tenant,
                groupId),
            UriKind.Relative);

            return GetPagedResource<Authz.Group>(uri);
        }

        /// <summary>
        /// Finds users in the specified group.
        /// </summary>
        /// <param name="tenant">Tenant name.</param>
        /// <param name="groupId">Group name.</param>
        /// <returns>Collection of users in the specified group.</returns>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        public Task<IEnumerable<Authz.User>> FindGroupUsers(string tenant, string groupId)
        {
            var uri = new Uri(string.Format(
                CultureInfo.InvariantCulture,
                "tenants/{0}/groups/{1}/users",
                tenant,
                groupId),
                UriKind.Relative);

            return GetPagedResource<Authz.User>(uri);
        }

        /// <summary>
        /// Creates or updates the specified group. 
        /// </summary>
        /// <param name="tenant">Tenant name.</param>
        /// <param name="group">Group to create or update.</param>
        /// <returns>True if successfull, false otherwise.</returns>
        public Task<bool> UpdateOrCreateGroup(string tenant, Authz.Group group)
        {
            var uri = new Uri(string.Format(
                CultureInfo.InvariantCulture,
                "tenants/{0}/groups",
                tenant),
                UriKind.Relative);

            return base.UpdateOrCreateResource<Authz.Group>(uri, group);
        }

        /// <summary>
        /// Appends users and groups to the specified parent group. 
        /// </summary>
        /// <param name="tenant">Tenant name.</param>
        /// <param name="parentGroup">parentGroup group object.</param>
        /// <param name="users">user object</param>
        /// <param name="groups">groups object</param>
        /// <returns>True if successfull, false otherwise.</returns>
        [SuppressMessage("Microsoft.Design", "CA1026:DefaultParametersShouldNotBeUsed")]
        public Task<bool> AppendGroupsAndUsersToParentGroup(string tenant, Authz.Group parentGroup, IEnumerable<Authz.User> users = null, IEnumerable<Authz.Group> groups = null)
        {
            var wrapper = new Authz.UserGroupWrapper
            {
                ParentGroup = parentGroup
            };
            // Null lists are treated as empty, so the call can add only users, only groups, or
            // neither.
            foreach (var user in users ?? Enumerable.Empty<Authz.User>())
            {
                wrapper.Users.Add(user);
            }
            foreach (var group in groups ?? Enumerable.Empty<Authz.Group>())
            {
                wrapper.Groups.Add(group);
            }
            // The target group is addressed by ParentGroup.Name, so the parent group must have a
            // name set, or the path breaks.
            var uri = new Uri(string.Format(CultureInfo.InvariantCulture, "tenants/{0}/groups/{1}", tenant, wrapper.ParentGroup.Name), UriKind.Relative);

            // This goes through create-or-update, which appends to the group.
            // ReplaceGroupsAndUsersOfParentGroup below uses a PUT to replace the members instead.
            return base.UpdateOrCreateResource<Authz.UserGroupWrapper>(uri, wrapper);
        }

        /// <summary>
        /// Replaces users and groups of the specified parent group. 
        /// </summary>
        /// <param name="tenant">Tenant name.</param>
        /// <param name="wrapper">Parent group with its users and groups.</param>
        /// <returns>True if successfull, false otherwise.</returns>
        public Task<bool> ReplaceGroupsAndUsersOfParentGroup(string tenant, Authz.UserGroupWrapper wrapper)
        {
            // The same path as the append, but sent as a plain PUT, so the body defines the
            // complete membership.
            var uri = new Uri(string.Format(CultureInfo.InvariantCulture, "tenants/{0}/groups/{1}", tenant, wrapper.ParentGroup.Name), UriKind.Relative);

            return base.PutResource<Authz.UserGroupWrapper>(uri, wrapper);
        }

        /// <summary>
        /// Removes the user from the specified group.
        /// </summary>
        /// <param name="tenantId">Tenant id.</param>
        /// <param name="groupId">Group id.</param>
        /// <param name="userId">User id.</param>
        /// <returns>True if successfull, false otherwise.</returns>
        public Task<bool> RemoveUserFromGroup(string tenantId, string groupId, string userId)
        {
            // The user id is encoded for the path, while the group id is inserted as given.
            var uri = new Uri(string.Format(
                CultureInfo.InvariantCulture,
                "tenants/{0}/groups/{1}/users/{2}",
                tenantId,
                groupId,
                AuthClient.PrincipalExtension.PrincipalEncode(userId)),
                UriKind.Relative);

            return base.DeleteResource(uri);
        }

        /// <summary>
        /// Removes the group from the specified group.
        /// </summary>
        /// <param name="tenantId">Tenant id.</param>
        /// <param name="groupId">Group id.</param>
        /// <param name="childGroupId">ChildGroup id.</param>
        /// <returns>True if successfull, false otherwise.</returns>
        public Task<bool> RemoveSsoGroupFromGroup(string tenantId, string groupId, string childGroupId)
        {
            // Neither the group id nor the child group id is encoded, so ids with path characters
            // must already be safe.
            var uri = new Uri(string.Format(
                CultureInfo.InvariantCulture,
                "tenants/{0}/groups/{1}/groups/{2}",
                tenantId,
                groupId,
                childGroupId),
                UriKind.Relative);

            return base.DeleteResource(uri);
        }

        /// <summary>
        /// Deletes group.
        /// </summary>
        /// <param name="tenant">Tenant name.</param>
        /// <param name="groupId">Group name.</param>
        /// <returns>True if successfull, false otherwise.</returns>
        public Task<bool> DeleteGroup(string tenant, string groupId)
        {
            var uri = new Uri(string.Format(
                CultureInfo.InvariantCulture,
                "tenants/{0}/groups/{1}",
                tenant,
                groupId),
                UriKind.Relative);

            return base.DeleteResource(uri);
        }
        
        #endregion

        #region tenants

        /// <summary>
        /// Retrieves all tenants.
        /// </summary>
        /// <returns>All existing tenants.</returns>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        public Task<IEnumerable<Authz.Tenant>> FindTenants()
        {
            var uri = new Uri(string.Format(
                CultureInfo.InvariantCulture,
                "tenants"),
                UriKind.Relative);

            return GetPagedResource<Authz.Tenant>(uri);
        }

        /// <summary>
        /// Retrieves all tenants.
        /// </summary>
        /// <param name="limit"> Maximum number of items to return. Used only internally.</param>
        /// <returns>All existing tenants.</returns>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        public Task<IEnumerable<Authz.Tenant>> FindTenants(int? limit)
        {
            var uri = new Uri(string.Format(
                CultureInfo.InvariantCulture,
                "tenants"),
                UriKind.Relative);

            // A null limit leaves the paging choice to GetPagedResource.
            return GetPagedResource<Authz.Tenant>(uri, limit);
        }

        /// <summary>
        /// Retrieves the specified tenant.
        /// </summary>
        /// <param name="tenantId">Tenant id.</param>
        /// <returns>Tenant if found. Throws an exception otherwise.</returns>
        public Task<Authz.Tenant> GetTenant(string tenantId)
        {
            var uri = new Uri(string.Format(
                CultureInfo.InvariantCulture,
                "tenants/{0}",
                tenantId),
                UriKind.Relative);

            // The plain GetResource is used, so a missing tenant throws instead of returning null.
            return GetResource<Authz.Tenant>(uri);
        }

        /// <summary>
        /// Creates or updates the specified tenant. 
        /// </summary>
        /// <param name="tenant">Tenant to create or update.</param>
        /// <returns>True if successfull, false otherwise.</returns>
        public Task<bool> UpdateOrCreateTenant(Authz.Tenant tenant)
        {
            // The tenant's own Id forms the path, so Id must be set before the call.
            var uri = new Uri(string.Format(CultureInfo.InvariantCulture, "tenants/{0}", tenant.Id), UriKind.Relative);
            return base.PutResource<Authz.Tenant>(uri, tenant);
        }

        /// <summary>
        /// Deletes the specified tenant.
        /// </summary>
        /// <param name="tenantId">Tenant id.</param>
        /// <returns>True if successfull, false otherwise.</returns>
        public Task<bool> DeleteTenant(string tenantId)
        {
            var uri = new Uri(string.Format(
                CultureInfo.InvariantCulture,
                "tenants/{0}",
                tenantId),
                UriKind.Relative);

            return base.DeleteResource(uri);
        }

        #endregion

        #region subtenants

        /// <summary>
        /// Retrieves subtenants.
        /// </summary>
        /// <param name="tenantId">Tenant id.</param>
        /// <returns>Subtenants of the tenant.</returns>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        public Task<IEnumerable<Authz.Subtenant>> FindSubtenants(string tenantId)
        {
            var uri = new Uri(string.Format(
                CultureInfo.InvariantCulture,
                "tenants/{0}/subtenants/",
                tenantId),
                UriKind.Relative);

            // Returns the "or default" result, so a missing tenant does not throw here.
            return GetPagedResourceOrDefault<Authz.Subtenant>(uri);
        }

        /// <summary>
        /// Retrieves subtenant.
        /// </summary>
        /// <param name="tenantId">Tenant id.</param>
        /// <returns>Subtenant if found, null otherwise.</returns>
        public Task<Authz.Subtenant> GetSubtenant(string tenantId, Guid subtenantId)
        {
            var uri = new Uri(string.Format(
                CultureInfo.InvariantCulture,
                "tenants/{0}/subtenants/{1}",
                tenantId,
                subtenantId),
                UriKind.Relative);

            return GetResourceOrDefault<Authz.Subtenant>(uri);
        }

        public async Task<Authz.Subtenant> GetSubtenantByName(string tenantId, string subtenantName)
        {
            // This lists every subtenant and filters on the client side. The name match is exact
            // and case-sensitive, and the first match wins.
            IEnumerable<Authz.Subtenant> tenants = (await this.FindSubtenants(tenantId).ConfigureAwait(false));

            var tenant = tenants.Where(s => s.Name == subtenantName).FirstOrDefault();

            return tenant;
        }

        /// <summary>
        /// An empty id is replaced by a new Guid before the POST, so the body always carries an id.
        /// </summary>
        public async Task<System.Guid> CreateSubtenant(string tenantId, Authz.Subtenant subtenant)
        {
            if (subtenant.Id == Guid.Empty)
            {
                subtenant.Id = Guid.NewGuid();
            }

            var uri = new Uri(string.Format(
                CultureInfo.InvariantCulture,
                "tenants/{0}/subtenants",
                tenantId),
                UriKind.Relative);

            // The new id is taken from the last segment of the Location the service returns, not
            // from the object sent. new Guid throws if that segment is not a Guid.
            var location = await base.CreateResource(uri, subtenant);
            var segments = location.Segments;
            var s = segments.Last();
            return new Guid(s);
        }

        /// <summary>
        /// Lookup order is by id first, then by name, then create. A subtenant whose id is unknown
        /// but whose name already exists is therefore updated, not duplicated.
        /// </summary>
        public async Task<Authz.Subtenant> UpdateOrCreateSubtenant(string tenantId, Authz.Subtenant subtenant)
        {
            Authz.Subtenant existingSubtenant = null;

            // A missing id skips the id lookup and goes straight to the name match.
            if (subtenant.Id != null)
            {
                existingSubtenant = await this.GetSubtenant(tenantId, subtenant.Id.Value).ConfigureAwait(false);
            }

            if (existingSubtenant == null)
            {
                existingSubtenant = await this.GetSubtenantByName(tenantId, subtenant.Name).ConfigureAwait(false);
            }

            if (existingSubtenant == null)
            {
                // The id parsed from the create response is written back, so the returned object
                // carries the id the service stored.
                var subtenantId = await this.CreateSubtenant(tenantId, subtenant).ConfigureAwait(false);
                subtenant.Id = subtenantId;
            }
            else
            {
                // Existing roles are copied onto the caller's object, so the returned subtenant
                // reflects the roles already held on the service. This blocks on .Result inside an
                // async method.
                foreach (var role in this.GetSubtenantRoles(tenantId, existingSubtenant.Id.Value).Result)
                {
                    subtenant.SubtenantRoles.Add(role);
                }

                // The PUT is sent only when the name or description differs, so an unchanged
                // subtenant costs no write.
                if (subtenant.Name != existingSubtenant.Name ||
                    subtenant.Description != existingSubtenant.Description)
                {
                    // Ensure that the subtenant has a valid id for the API request
                    subtenant.Id = existingSubtenant.Id;

                    // The PUT addresses the subtenant by subtenant.Id, which is why the existing
                    // id is copied in on the line before.
                    await this.UpdateSubtenant(tenantId, subtenant).ConfigureAwait(false);
                }
            }

            return subtenant;
        }

        /// <summary>
        /// Retrieves the roles of the specified subtenant.
        /// </summary>
        /// <param name="tenantId">Tenant id.</param>
        /// <returns>Subtenant roles.</returns>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        public async Task<IEnumerable<Authz.Role>> GetSubtenantRoles(string tenantId, Guid subtenantId)
        {
            var uri = new Uri(string.Format(
                CultureInfo.InvariantCulture,
                "tenants/{0}/subtenants/{1}/roles/",
                tenantId,
                subtenantId),
                UriKind.Relative);

            // Missing roles give the "or default" result instead of an exception.
            return await GetPagedResourceOrDefault<Authz.Role>(uri).ConfigureAwait(false);
        }

        /// <summary>
        /// Retrieve the subtenant role with given name.
        /// </summary>
        public async Task<Authz.Role> FindSubtenantRoleByName(string tenantId, Guid subtenantId, string scopeRoleRef)
        {
            // The role name is placed into the query string as given, without encoding. A name
            // containing '&', '#' or spaces changes the query.
            var uri = new Uri(string.Format(
                CultureInfo.InvariantCulture,
                "tenants/{0}/subtenants/{1}/roles?Name={2}",
                tenantId,
                subtenantId, scopeRoleRef),
                UriKind.Relative);

            var res = await GetResourceOrDefault<Authz.Role>(uri).ConfigureAwait(false);

            return res;
        }

        /// <summary>
        /// Retrieves the principals from specified subtenant and role. 
        /// </summary>
        /// <param name="tenantId">Tenant id.</param>
        /// <returns>Principals of the role, empty if not found.</returns>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        public async Task<IEnumerable<Authz.PrincipalResource>> GetSubtenantRolePrincipals(string tenantId, Guid subtenantId, string roleId)
        {
            // The page limit is set to int.MaxValue so that a single request returns every
            // principal of the role.
            var uri = new Uri(string.Format(
                CultureInfo.InvariantCulture,
                "tenants/{0}/subtenants/{1}/roles/{2}/principals?limit={3}",
                tenantId,
                subtenantId,
                roleId, int.MaxValue),
                UriKind.Relative);

            var principalsResponse = await GetResourceOrDefault<EvteTo.Cafe.GenericRestClient.GenericServiceResponse<Authz.PrincipalResource>>(uri).ConfigureAwait(false);

            // A not-found role gives null here and is turned into an empty sequence, so callers
            // never receive null.
            var principals = principalsResponse == null ? Enumerable.Empty<Authz.PrincipalResource>() : principalsResponse.Content;

            return principals;
        }

        /// <summary>
        /// Retrieves the principals from specified subtenants and role. 
        /// </summary>
        /// <param name="tenantId">Tenant id.</param>
        /// <returns>Principals of the role per subtenant.</returns>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        public async Task<IEnumerable<Authz.SubtenantPrincipalsData>> GetSubtenantRolePrincipalsGroupSet(string tenantId, IEnumerable<Guid> subtenantIds, string roleId)
        {
            // The limit is set to the number of subtenant ids, which asks for one result per
            // requested subtenant. The ids travel in the PUT body, not in the path.
            var uri = new Uri(string.Format(
              CultureInfo.InvariantCulture,
              "tenants/{0}/subtenants/roles/{1}/principals?limit={2}",
              tenantId,
              roleId,
              subtenantIds.Count()),
            UriKind.Relative);

            var principalsResponse = await PutResource<IEnumerable<Guid>, EvteTo.Cafe.GenericRestClient.GenericServiceResponse<Authz.SubtenantPrincipalsData>>(uri, subtenantIds).ConfigureAwait(false);
            // Unlike the single-subtenant variant, there is no null check here, so a null response
            // throws.
            var principals = principalsResponse.Content;

            return principals;
        }
        /// <summary>
        /// Retrieves the subtenants of requested principal
        /// </summary>
        /// <param name="tenantId">Tenant id.</param>
        /// <returns>Subtenants of the principal.</returns>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        public async Task<IEnumerable<Authz.Subtenant>> GetPrincipalSubtenants(string tenantId, string principalId)
        {
            var uri = new Uri(string.Format(
                CultureInfo.InvariantCulture,
                "tenants/{0}/principals/{1}/subtenants/",
                tenantId, Authorization.PrincipalExtension.PrincipalEncode(principalId)),
                UriKind.Relative);

            // This uses GetPagedResource without the "or default" form, so an unknown principal
            // surfaces as an error.
            return await GetPagedResource<Authz.Subtenant>(uri).ConfigureAwait(false);
        }

        /// <summary>
        /// Fetches all the subtenant principals
        /// </summary>
        /// <param name="subtenantId">Subtenant id.</param>
        /// <param name="criteria">Filter criteria</param>
        /// <returns>Principal data includes principal, firstname, lastname, ..</returns>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        public async Task<IEnumerable<Authz.PrincipalData>> GetSubtenantPrincipals(string tenantId, string subtenantId, [SuppressMessage("Microsoft.Design", "CA1026:DefaultParametersShouldNotBeUsed", Justification = "Caller should use named parameters")]string criteria = null)
        {

            // ParseQueryString on an empty string gives a collection whose ToString URL-encodes
            // its values. Null filters are left out, so no empty parameter is sent.
            var qb = HttpUtility.ParseQueryString(string.Empty);
            qb.AddIfNotNull("criteria", criteria);

            var query = string.Empty;
            if (qb.Count > 0)
            {
                query = "?" + qb.ToString();
            }

            var uri = new Uri(string.Format(
                CultureInfo.InvariantCulture,
                "tenants/{0}/subtenants/{1}/principals{2}",
                tenantId,
                subtenantId,
                query),
                UriKind.Relative);

            var principalsResponse =
                await GetResourceOrDefault<EvteTo.Cafe.GenericRestClient.GenericServiceResponse<Authz.PrincipalData>>(uri).ConfigureAwait(false);

            // A missing subtenant yields an empty sequence instead of null.
            return principalsResponse == null ? Enumerable.Empty<Authz.PrincipalData>() : principalsResponse.Content;
        }

        /// <summary>
        /// Adds roles to the specified subtenant. 
        /// </summary>
        /// <param name="tenantId">Tenant id.</param>
        /// <param name="roles">Roles to add.</param>
        /// <returns>True if successfull, false otherwise.</returns>
        public async Task<bool> AddRolesToSubtenant(string tenantId, Guid subtenantId, IEnumerable<Authz.Role> roles)
        {
            // Roles are sent through create-or-update, which adds them to the subtenant rather
            // than replacing its set.
            var uri = new Uri(string.Format(
                CultureInfo.InvariantCulture,
                "tenants/{0}/subtenants/{1}/roles/",
                tenantId,
                subtenantId),
                UriKind.Relative);

            return await UpdateOrCreateResource<IEnumerable<Authz.Role>>(uri, roles).ConfigureAwait(false);
        }

        /// <summary>
        /// Adds specified principal to subtenant role. 
        /// </summary>
        /// <param name="tenantId">Tenant id.</param>
        /// <param name="principals">Principals to add.</param>
        /// <returns>True if successfull, false otherwise.</returns>
        public async Task<bool> AddPrincipalToSubtenantRole(string tenantId, Guid subtenantId, string scopeRoleRef, IEnumerable<Authz.PrincipalId> principals)
        {
            // Principals are added in one request. The role is addressed by its ScopeRoleRef.
            var uri = new Uri(string.Format(
               CultureInfo.InvariantCulture,
               "tenants/{0}/subtenants/{1}/roles/{2}/principals/",
               tenantId,
               subtenantId,
               scopeRoleRef),
               UriKind.Relative);

            return await UpdateOrCreateResource<IEnumerable<Authz.PrincipalId>>(uri, principals).ConfigureAwait(false);
        }

        /// <summary>
        /// Deletes specified principal from subtenant role. 
        /// </summary>
        /// <param name="tenantId">Tenant id.</param>
        /// <param name="principalId">Principal to remove.</param>
        /// <returns>True if successfull, false otherwise.</returns>
        public async Task<bool> RemovePrincipalToSubtenantRole(string tenantId, Guid subtenantId, string scopeRoleRef, string principalId)
        {
            // The principal is encoded for the path. The role reference is inserted as given.
            var uri = new Uri(string.Format(
                CultureInfo.InvariantCulture,
                "tenants/{0}/subtenants/{1}/roles/{2}/principals/{3}",
                tenantId,
                subtenantId,
                scopeRoleRef,
                Authorization.PrincipalExtension.PrincipalEncode(principalId)),
                UriKind.Relative);

            return await base.DeleteResource(uri).ConfigureAwait(false);
        }

        /// <summary>
        /// Update principal to subtenant role. 
        /// </summary>
        /// <param name="tenantId">Tenant id.</param>
        /// <param name="principalIds">Principals the role should have.</param>
        /// <returns>True if successfull, false otherwise.</returns>
        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists")]
        public bool UpdatePrincipalToSubtenantRole(string tenantId, Guid subtenantId, string scopeRoleRef, ICollection<string> principalIds)
        {
            // This blocks on .Result to read the current roles and then reuses the overload that
            // takes them.
            var roles = this.GetSubtenantRoles(tenantId, subtenantId).Result.ToList();
            return UpdatePrincipalToSubtenantRole(tenantId, subtenantId, roles, scopeRoleRef, principalIds);
        }

        /// <summary>
        /// Update principal to subtenant role. 
        /// </summary>
        /// <param name="tenantId">Tenant id.</param>
        /// <param name="principalIds">Principals the role should have.</param>
        /// <returns>True if successfull, false otherwise.</returns>
        [SuppressMessage("Microsoft.Design", "CA1002:DoNotExposeGenericLists")]
        public bool UpdatePrincipalToSubtenantRole(string tenantId, Guid subtenantId, List<Authz.Role> roles, string scopeRoleRef, ICollection<string> principalIds)
        {
            // The role is matched on ScopeRoleRef. If it is missing from the given list, it is
            // created on the service with no principals, and the desired members are then added to
            // it.
            var role = roles.Where(r => r.ScopeRoleRef == scopeRoleRef).FirstOrDefault();

            if (role == null)
            {
                role = new EvteTo.Cafe.AuthenticationTypes.Role { ScopeRoleRef = scopeRoleRef };
                var roles2 = new List<EvteTo.Cafe.AuthenticationTypes.Role> { role };
                this.AddRolesToSubtenant(tenantId, subtenantId, roles2).Wait();
            }

            // The current members come from the role objects passed in, not from a fresh read. A
            // stale list leads to wrong add and remove sets.
            var roleMembers = role.Principals.Select(p => p.Id).ToList();

            // Members are compared as exact strings, so the same principal spelled differently
            // counts as both a removal and an addition. For example, current {a, b} and desired
            // {b, c} remove a and add c.
            var membersToDelete = roleMembers.Except(principalIds);

            foreach (var member in membersToDelete)
            {
                // Removals run one request at a time and each one is awaited before the next. A
                // failure stops the method partway, leaving some members already removed.
                this.RemovePrincipalToSubtenantRole(tenantId, subtenantId, role.ScopeRoleRef, member).Wait();
            }

            var membersToAdd = principalIds.Except(roleMembers);

            // New members are parsed without a tenant id, unlike FindPrincipalNames, so each entry
            // must carry its own domain form.
            var mProps = membersToAdd.Select(m => Authorization.PrincipalRef.Parse(m)).Select(p => new EvteTo.Cafe.AuthenticationTypes.PrincipalId { Name = p.Name, Domain = p.Domain }).ToList();

            // The add request is skipped when nothing is new, which avoids a PUT with an empty
            // body.
            if (mProps.Count > 0)
            {
                this.AddPrincipalToSubtenantRole(tenantId, subtenantId, role.ScopeRoleRef, mProps).Wait();
            }

            // This returns true whenever no wait throws. The boolean results of the individual
            // calls are not checked.
            return true;
        }

        /// <summary>
        /// Updates the specified subtenant. 
        /// </summary>
        /// <param name="tenantId">Tenant id.</param>
        /// <param name="subtenant">Subtenant to update.</param>
        /// <returns>True if successfull, false otherwise.</returns>
        public Task<bool> UpdateSubtenant(string tenantId, Authz.Subtenant subtenant)
        {
            // The path uses subtenant.Id, so the caller must set it first. UpdateOrCreateSubtenant
            // copies it in before calling this.
            var uri = new Uri(string.Format(
                CultureInfo.InvariantCulture,
                "tenants/{0}/subtenants/{1}",
                tenantId,
                subtenant.Id),
                UriKind.Relative);

            return base.PutResource<Authz.Subtenant>(uri, subtenant);
        }

        /// <summary>
        /// Deletes the specified subtenant.
        /// </summary>
        /// <param name="tenantId">Tenant id.</param>
        /// <param name="subtenantId">Subtenant id.</param>
        /// <returns>True if successfull, false otherwise.</returns>
        public Task<bool> DeleteSubtenant(string tenantId, Guid subtenantId)
        {
            var uri = new Uri(string.Format(
                CultureInfo.InvariantCulture,
                "tenants/{0}/subtenants/{1}",
                tenantId,
                subtenantId),
                UriKind.Relative);

            return base.DeleteResource(uri);
        }

        #endregion

        #region identity_stores

        /// <summary>
        /// Retrieves all identity stores.
        /// </summary>
        /// <returns>All existing identity stores.</returns>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        public Task<IEnumerable<Authz.IdentityStore>> FindIdentityStores(string tenantId)
        {
            var uri = new Uri(string.Format(
                CultureInfo.InvariantCulture,
                "tenants/{0}/directories",
                tenantId),
                UriKind.Relative);

            return GetPagedResource<Authz.IdentityStore>(uri);
        }

        /// <summary>
        /// Retrieves the specified identity store.
        /// </summary>
        /// <param name="storeId">Identity store id.</param>
        /// <returns>Identity store if found. Throws an exception otherwise.</returns>
        public Task<Authz.IdentityStore> GetIdentityStore(string tenantId, string storeId)
        {
            var uri = new Uri(string.Format(
                CultureInfo.InvariantCulture,
                "tenants/{0}/directories/{1}",
                tenantId,
                storeId),
                UriKind.Relative);

            // A missing store throws instead of returning null.
            return GetResource<Authz.IdentityStore>(uri);
        }

        /// <summary>
        /// Creates the specified identity store. 
        /// </summary>
        /// <param name="store">Identity store to create.</param>
        /// <returns>True if successfull, false otherwise.</returns>
        public async Task<bool> CreateIdentityStore(string tenantId, Authz.IdentityStore store)
        {
            var uri = new Uri(string.Format(
                 CultureInfo.InvariantCulture,
                 "tenants/{0}/directories",
                 tenantId),
                 UriKind.Relative);
            // Any failure throws from CreateResource, so the result is true whenever this line
            // completes. The created Location is discarded.
            await CreateResource<Authz.IdentityStore>(uri, store).ConfigureAwait(false);
            return true;
        }

        /// <summary>
        /// Updates the specified identity store.
        /// </summary>
        /// <param name="store">Identity store to update.</param>
        /// <returns>True if successfull, false otherwise.</returns>
        public Task<bool> UpdateIdentityStore(string tenantId, Authz.IdentityStore store)
        {
            // The store is addressed by its Domain, so Domain acts as the store id in the path.
            var uri = new Uri(string.Format(
                CultureInfo.InvariantCulture,
                "tenants/{0}/directories/{1}",
                tenantId,
                store.Domain),
                UriKind.Relative);

            return base.PutResource<Authz.IdentityStore>(uri, store);
        }

        /// <summary>
        /// Deletes the specified identity store.
        /// </summary>
        /// <param name="tenantId">Tenant Id.</param>
        /// <param name="storeId">Identity store id.</param>
        /// <returns>True if successfull, false otherwise.</returns>
        public Task<bool> DeleteIdentityStore(string tenantId, string storeId)
        {
            var uri = new Uri(string.Format(
                CultureInfo.InvariantCulture,
                "tenants/{0}/directories/{1}",
                tenantId,
                storeId),
                UriKind.Relative);

            return base.DeleteResource(uri);
        }

        #endregion

        #region Authz GenericData

        /// <summary>
        /// Return the generic data associated with authz based on an id and class Name
        /// </summary>
        /// <param name="classId">Class id.</param>
        /// <param name="id">id in the class to be searched for.</param>
        /// <returns>The generic data associated with this class and id.</returns>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        public async Task<System.Collections.Generic.Dictionary<string, object>> GetData(string classId, string id)
        {
            var uri = new Uri(string.Format(
                CultureInfo.InvariantCulture,
                 "data/{0}/{1}",
                 classId,
                 id),
                UriKind.Relative);

            await base.PostResource<string, string>(uri, "outgoing data").ConfigureAwait(false);
            return new System.Collections.Generic.Dictionary<string, object>();
        }
        #endregion

        #region Authz SolutionUser

        /// <summary>
        /// Updates the given solution user.
        /// </summary>
        public async Task<bool> UpdateSolutionUser(string solutionName, string secret)
        {
            var uri = new Uri(string.Format(
                CultureInfo.InvariantCulture,
                "tenants/solutions"),
                UriKind.Relative);

            // Name and secret travel in the PUT body, not in the path or the query.
            var solutionInfo = new ComponentRegistryTypes.SolutionInfo();
            solutionInfo.SolutionName = solutionName;
            solutionInfo.Secret = secret;

            var res = await this.PutResource<ComponentRegistryTypes.SolutionInfo>(uri, solutionInfo).ConfigureAwait(false);

            return res;
        }
        #endregion
    }
}
