namespace EvteTo.Cafe.Client
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Threading.Tasks;

    using static WellaNor.Repository.CafeClientAbstractFactory;
    using WellaNor.Repository.Runtime;
    using WellaNor.ManagementModel;

    using EvteTo.Cafe.AuthenticationTypes;

    /// <summary>
    /// Authentication client extensions.
    /// </summary>
    public static class AuthenticationClientExtensions
    {
        /// <summary>
        /// Sync provisioning group users.
        /// </summary>
        /// <param name="authenticationClient">The authentication client.</param>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="group">The group.</param>
        /// <param name="administrators">The administrators.</param>
        /// <param name="supportUsers">The support users.</param>
        /// <param name="users">The users.</param>
        /// <returns>The <see cref="Task"/>.</returns>
        public static async Task<Guid> SyncProvisioningGroupUsers(
            this AuthenticationClient authenticationClient,
            string tenantId,
            ProvisioningGroup group,
            ICollection<string> administrators,
            ICollection<string> supportUsers,
            ICollection<string> users)
        {
            return await authenticationClient.CreateOrUpdateSubtenantUsers(
                tenantId,
                group.GroupID,
                group.GroupName,
                group.GroupDescription,
                group.BuildExtensionDataFromGroup(),
                administrators,
                supportUsers,
                users);
        }

        /// <summary>
        /// Sync provisioning group users.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="group">The group.</param>
        /// <param name="administrators">The administrators.</param>
        /// <param name="supportUsers">The support users.</param>
        /// <param name="users">The users.</param>
        /// <returns>The <see cref="Task"/>.</returns>
        public static async Task<Guid> SyncProvisioningGroupUsers(
            string tenantId,
            ProvisioningGroup group,
            ICollection<string> administrators,
            ICollection<string> supportUsers,
            ICollection<string> users)
        {
            return await CreateOrUpdateSubtenantUsers(
                tenantId,
                group.GroupID,
                group.GroupName,
                group.GroupDescription,
                group.BuildExtensionDataFromGroup(),
                administrators,
                supportUsers,
                users);
        }

        /// <summary>
        /// Sync provisioning group users.
        /// </summary>
        /// <param name="tenantId">The tenant id.</param>
        /// <param name="group">The group.</param>
        /// <param name="administrators">The administrators.</param>
        /// <param name="supportUsers">The support users.</param>
        /// <param name="users">The users.</param>
        /// <param name="version">repository version</param>
        /// <returns>The <see cref="Task"/>.</returns>
        public static async Task<Guid> SyncProvisioningGroupUsers(
            string tenantId,
            ProvisioningGroup group,
            ICollection<string> administrators,
            ICollection<string> supportUsers,
            ICollection<string> users,
            string version)
        {
            return await CreateOrUpdateSubtenantUsers(
                tenantId,
                group.GroupID,
                group.GroupName,
                group.GroupDescription,
                group.BuildExtensionDataFromGroup(),
                administrators,
                supportUsers,
                users,
                version);
        }

        /// <summary>
        /// Syncs the provisioning group users.
        /// </summary>
        /// <param name="tenantId">The tenant identifier.</param>
        /// <param name="groupName">Name of the group.</param>
        /// <param name="administrators">The administrators.</param>
        /// <param name="supportUsers">The support users.</param>
        /// <param name="users">The users.</param>
        /// <returns>The subtenant id.</returns>
        public static async Task<Guid> SyncProvisioningGroupUsers(
            string tenantId,
            string groupName,
            ICollection<string> administrators,
            ICollection<string> supportUsers,
            ICollection<string> users)
        {
            // A new Guid is generated on every call, so this overload always targets a fresh
            // subtenant id rather than updating an existing one by name; the description is fixed
            // to "VMPS".
            return await CreateOrUpdateSubtenantUsers(
                tenantId,
                Guid.NewGuid(),
                groupName,
                "VMPS",
                administrators,
                supportUsers,
                users);
        }

        /// <summary>
        /// Lists the subtenant manager principal ids.
        /// </summary>
        /// <param name="authenticationClient">The authentication client.</param>
        /// <param name="tenantId">The tenant identifier.</param>
        /// <param name="subtenantId">The subtenant identifier.</param>
        /// <returns>The subtenant Manager Principal Ids.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = @"Not maintainable to add type for simple list of string.")]
        public static async Task<List<string>> ListSubtenantManagerPrincipalIds(this AuthenticationClient authenticationClient, string tenantId, Guid subtenantId)
        {
            // Role ids must match those used in CreateOrUpdateSubtenantUsers for listings to
            // reflect what was assigned.
            return await ListSubtenantRolePrincipalIds(authenticationClient, tenantId, subtenantId, "CSP_SUBTENANT_MANAGER");
        }

        /// <summary>
        /// Lists the subtenant support principal ids.
        /// </summary>
        /// <param name="authenticationClient">The authentication client.</param>
        /// <param name="tenantId">The tenant identifier.</param>
        /// <param name="subtenantId">The subtenant identifier.</param>
        /// <returns>The subtenant Support Principal Ids.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = @"Not maintainable to add type for simple list of string.")]
        public static async Task<List<string>> ListSubtenantSupportPrincipalIds(this AuthenticationClient authenticationClient, string tenantId, Guid subtenantId)
        {
            return await ListSubtenantRolePrincipalIds(authenticationClient, tenantId, subtenantId, "CSP_SUPPORT");
        }

        /// <summary>
        /// Lists the subtenant consumer principal ids.
        /// </summary>
        /// <param name="authenticationClient">The authentication client.</param>
        /// <param name="tenantId">The tenant identifier.</param>
        /// <param name="subtenantId">The subtenant identifier.</param>
        /// <returns>The subtenant Consumer Principal Ids.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = @"Not maintainable to add type for simple list of string.")]
        public static async Task<List<string>> ListSubtenantConsumerPrincipalIds(this AuthenticationClient authenticationClient, string tenantId, Guid subtenantId)
        {
            return await ListSubtenantRolePrincipalIds(authenticationClient, tenantId, subtenantId, "CSP_CONSUMER");
        }

        /// <summary>
        /// Lists the subtenant role principal ids.
        /// </summary>
        /// <param name="authenticationClient">The authentication client.</param>
        /// <param name="tenantId">The tenant identifier.</param>
        /// <param name="subtenantId">The subtenant identifier.</param>
        /// <param name="roleId">The role identifier.</param>
        /// <returns>The subtenant role Principal Ids.</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = @"Not maintainable to add type for simple list of string.")]
        public static async Task<List<string>> ListSubtenantRolePrincipalIds(this AuthenticationClient authenticationClient, string tenantId, Guid subtenantId, string roleId)
        {
            var principals = await authenticationClient.GetSubtenantRolePrincipals(tenantId, subtenantId, roleId);
            // Ids are sorted ordinally by string so callers get a stable order regardless of how
            // the service returns principals.
            return principals.Select(u => u.PrincipalId.Id).OrderBy(u => u).ToList();
        }

        /// <summary>
        /// Create or update the subtenant and its roles and users.
        /// </summary>
        /// <param name="authenticationClient">The authentication client.</param>
        /// <param name="tenantId">The tenant identifier.</param>
        /// <param name="subtenantId">The subtenant identifier.</param>
        /// <param name="subtenantName">The subtenant name.</param>
        /// <param name="subtenantDescription">The subtenant description.</param>
        /// <param name="extensionData">The extension data of subtenant.</param>
        /// <param name="administrators">The administrators.</param>
        /// <param name="supportUsers">The support users.</param>
        /// <param name="users">The users.</param>
        /// <returns>The subtenant Guid.</returns>
        public static async Task<Guid> CreateOrUpdateSubtenantUsers(
            this AuthenticationClient authenticationClient,
            string tenantId,
            Guid subtenantId,
            string subtenantName,
            string subtenantDescription,
            LiteralMap extensionData,
            ICollection<string> administrators,
            ICollection<string> supportUsers,
            ICollection<string> users)
        {
            // The subtenant is sent with the caller's id; the role assignments below use that same
            // subtenantId rather than an id from the returned subtenant.
            var createdSubtenant = await authenticationClient.UpdateOrCreateSubtenant(
                tenantId,
                new Subtenant
            {
                Id = subtenantId,
                Name = subtenantName,
                Description = subtenantDescription,
                ExtensionData = extensionData
            });

            // The role list from the create/update response is materialised once and shared by all
            // three role updates.
            var roles = createdSubtenant.SubtenantRoles.ToList();

            // These three calls are synchronous and block until their role updates finish, so
            // they end before this method returns and a using block around it disposes the client.
            authenticationClient.UpdatePrincipalToSubtenantRole(
                tenantId,
                subtenantId,
                roles,
                "CSP_SUBTENANT_MANAGER",
                administrators);

            authenticationClient.UpdatePrincipalToSubtenantRole(
                tenantId,
                subtenantId,
                roles,
                "CSP_SUPPORT",
                supportUsers);

            authenticationClient.UpdatePrincipalToSubtenantRole(
                tenantId,
                subtenantId,
                roles,
                "CSP_CONSUMER",
                users);

            // Returns the id passed in, which the callers also used to create the subtenant.
            return subtenantId;
        }

        /// <summary>
        /// Create or update the subtenant and its roles and users.
        /// </summary>
        /// <param name="tenantId">The tenant identifier.</param>
        /// <param name="subtenantId">The subtenant identifier.</param>
        /// <param name="subtenantName">The subtenant name.</param>
        /// <param name="subtenantDescription">The subtenant description.</param>
        /// <param name="extensionData">The extension data of subtenant.</param>
        /// <param name="administrators">The administrators.</param>
        /// <param name="supportUsers">The support users.</param>
        /// <param name="users">The users.</param>
        /// <returns>The subtenant Guid.</returns>
        public static async Task<Guid> CreateOrUpdateSubtenantUsers(
            string tenantId,
            Guid subtenantId,
            string subtenantName,
            string subtenantDescription,
            LiteralMap extensionData,
            ICollection<string> administrators,
            ICollection<string> supportUsers,
            ICollection<string> users)
        {
            using (var client = await ClientFactory.CreateAsync<AuthenticationClient>())
            {
                return await CreateOrUpdateSubtenantUsers(
                    client,
                    tenantId,
                    subtenantId,
                    subtenantName,
                    subtenantDescription,
                    extensionData,
                    administrators,
                    supportUsers,
                    users);
            }
        }

        /// <summary>
        /// Create or update the subtenant and its roles and users.
        /// if version is null, create or update the subtenant and its roles and users use default api.
        /// if version is not null, use repository api.
        /// </summary>
        /// <param name="tenantId">The tenant identifier.</param>
        /// <param name="subtenantId">The subtenant identifier.</param>
        /// <param name="subtenantName">The subtenant name.</param>
        /// <param name="subtenantDescription">The subtenant description.</param>
        /// <param name="extensionData">The extension data of subtenant.</param>
        /// <param name="administrators">The administrators.</param>
        /// <param name="supportUsers">The support users.</param>
        /// <param name="users">The users.</param>
        /// <param name="version">repository version</param>
        /// <returns>The subtenant Guid.</returns>
        public static async Task<Guid> CreateOrUpdateSubtenantUsers(
            string tenantId,
            Guid subtenantId,
            string subtenantName,
            string subtenantDescription,
            LiteralMap extensionData,
            ICollection<string> administrators,
            ICollection<string> supportUsers,
            ICollection<string> users,
            string version)
        {
            // The client comes from CreateAsync with SkipXsdLoading and is disposed in finally
            // only if it implements IDisposable.
            var client = await ClientFactory.CreateAsync<AuthenticationClient>(CreateOptions.SkipXsdLoading);
            try
            {
                // The version header must be changed before the create/update call so that every
                // request in it uses the requested version.
                ChangeDefaultVersionHeader(client, version);
                return await CreateOrUpdateSubtenantUsers(
                    client,
                    tenantId,
                    subtenantId,
                    subtenantName,
                    subtenantDescription,
                    extensionData,
                    administrators,
                    supportUsers,
                    users);
            }
            finally
            {
                (client as IDisposable)?.Dispose();
            }
        }

        /// <summary>
        /// Create or update the subtenant and its roles and users.
        /// </summary>
        /// <param name="tenantId">The tenant identifier.</param>
        /// <param name="subtenantId">The subtenant identifier.</param>
        /// <param name="subtenantName">The subtenant name.</param>
        /// <param name="subtenantDescription">The subtenant description.</param>
        /// <param name="administrators">The administrators.</param>
        /// <param name="supportUsers">The support users.</param>
        /// <param name="users">The users.</param>
        /// <returns>The subtenant Guid.</returns>
        public static async Task<Guid> CreateOrUpdateSubtenantUsers(
            string tenantId,
            Guid subtenantId,
            string subtenantName,
            string subtenantDescription,
            ICollection<string> administrators,
            ICollection<string> supportUsers,
            ICollection<string> users)
        {
            using (var client = await ClientFactory.CreateAsync<AuthenticationClient>())
            {
                // No extension data is sent for subtenants created through this overload.
                return await CreateOrUpdateSubtenantUsers(
                    client,
                    tenantId,
                    subtenantId,
                    subtenantName,
                    subtenantDescription,
                    null,
                    administrators,
                    supportUsers,
                    users);
            }
        }

        /// <summary>
        /// Deletes the subtenant.
        /// </summary>
        /// <param name="tenantId">The tenant identifier.</param>
        /// <param name="subtenantId">The subtenant identifier.</param>
        /// <returns>
        /// If deletion is success return true; otherwise return false.
        /// </returns>
        public static async Task<bool> DeleteSubtenant(string tenantId, Guid subtenantId)
        {
            // Passing null selects the default API path with no version header change.
            return await DeleteSubtenant(tenantId, subtenantId, null);
        }

        /// <summary>
        ///  Deletes the subtenant.   
        /// if version is null, delete the subtenant and its roles and users use default api.
        /// if version is not null, use repository api.
        /// </summary>
        /// <param name="tenantId">The tenant identifier.</param>
        /// <param name="subtenantId">The subtenant identifier.</param>
        /// <param name="version">repository api version</param>
        /// <returns>
        ///  If deletion is success return true;otherwise return false.
        /// </returns>
        public static async Task<bool> DeleteSubtenant(string tenantId, Guid subtenantId, string version)
        {
            try
            {
                // .Result blocks here, so a failure in creating the AppDirector client surfaces as
                // an AggregateException; the catch below depends on that wrapping to recognise
                // EndpointNotFoundException. Awaiting instead would throw the inner exception
                // directly and bypass the catch.
                var managerClient = ClientFactory.CreateAsync<AppDirectorClient>().Result;
                // DeleteBusinessGroup returns false when the application service still uses the
                // subtenant; the identity-side delete below runs only after this returns true or
                // the endpoint is missing.
                var isSubtenantNotInUse = await managerClient.DeleteBusinessGroup(tenantId, subtenantId);
                if (!isSubtenantNotInUse)
                {
                    string errorMsg = string.Format(CultureInfo.CurrentCulture, CafeClientStrings.BusinessGroupInUseByAppDirector);
                    // SubtenantInUseException is thrown from inside the try but is not an
                    // AggregateException, so it passes through the catch to the caller.
                    throw new SubtenantInUseException(errorMsg);
                }
            }
            catch (AggregateException aggEx)
            {
                // Flatten unwraps nested AggregateExceptions so an EndpointNotFoundException
                // buried at any depth still counts as "service not present".
                var innerExceptions = aggEx.Flatten().InnerExceptions;
                // When the application service endpoint does not exist, the subtenant cannot be in
                // use by it, so deletion proceeds; any other failure is rethrown and the subtenant
                // is left untouched.
                if (innerExceptions.Any(e => e is EndpointNotFoundException))
                {
                    // Manager service not publish yet, thus the subtenant is sure not in use.
                }
                else
                {
                    // A bare throw keeps the original AggregateException and its stack trace for
                    // the caller.
                    throw;
                }
            }

            // A null or empty version uses the client's default headers; any other value rewrites
            // the JSON Accept header's version parameter before the call.
            if (string.IsNullOrEmpty(version))
            {
                var authClient = await ClientFactory.CreateAsync<AuthenticationClient>();
                // This client is not disposed, unlike the versioned branch below.
                return await authClient.DeleteSubtenant(tenantId, subtenantId);
            }
            else
            {
                // SkipXsdLoading is used only on the versioned path; the client is released in
                // finally whether the delete succeeds or throws.
                var client = await ClientFactory.CreateAsync<AuthenticationClient>(CreateOptions.SkipXsdLoading);
                try
                {
                    ChangeDefaultVersionHeader(client, version);
                    return await client.DeleteSubtenant(tenantId, subtenantId);
                }
                finally
                {
                    (client as IDisposable)?.Dispose();
                }
            }
        }

        /// <summary>
        /// Determines whether [the subtenant can be deleted].
        /// </summary>
        /// <param name="tenantId">The tenant identifier.</param>
        /// <param name="subtenantId">The subtenant identifier.</param>
        /// <returns>If the subtenant can be delete </returns>
        public static async Task<bool> CanDeleteSubtenant(string tenantId, Guid subtenantId)
        {
            try
            {
                // Same blocking creation as in DeleteSubtenant, so endpoint absence arrives
                // wrapped in an AggregateException and is caught below.
                var managerClient = ClientFactory.CreateAsync<AppDirectorClient>().Result;
                return await managerClient.CanDeleteBusinessGroup(tenantId, subtenantId);
            }
            catch (AggregateException aggEx)
            {
                // Manager service not publish yet, the subtenant can be deleted safely.
                var innerExceptions = aggEx.Flatten().InnerExceptions;
                if (innerExceptions.Any(e => e is EndpointNotFoundException))
                {
                    // With no application service endpoint, nothing can hold the subtenant, so it
                    // is reported as deletable.
                    return true;
                }
                else
                {
                    throw;
                }
            }
        }

        /// <summary>
        /// Changes the default version header.
        /// </summary>
        /// <param name="client">The client.</param>
        /// <param name="version">The version.</param>
        private static void ChangeDefaultVersionHeader(AuthenticationClient client, string version)
        {
            // Only an existing "version" parameter on an existing application/json Accept entry is
            // changed; if either is absent the headers are left as they are and no parameter is
            // added.
            foreach (var header in client.HttpClient.DefaultRequestHeaders.Accept)
            {
                if (header.MediaType == "application/json")
                {
                    foreach (var param in header.Parameters)
                    {
                        if (param.Name == "version")
                        {
                            // Setting the value in place changes the client's default headers, so
                            // every later request from this client carries the new version.
                            param.Value = version;
                        }
                    }
                }
            }
        }
    }

}
