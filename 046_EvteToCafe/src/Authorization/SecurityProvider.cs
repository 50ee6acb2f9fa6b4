namespace EvteTo.Cafe.Authorization
{
   using System;
   using System.Collections.Generic;
   using System.Diagnostics.CodeAnalysis;
   using System.Globalization;

   /// <summary>
   /// Wraps the authorization client so that each failed call to the identity service surfaces as
   /// an InvalidOperationException with a formatted message, instead of a false or null result the
   /// caller might ignore.
   /// </summary>
   public class SecurityProvider : IDisposable
   {
      /// <summary>
      /// Scope names that count as system scopes. For these, a principal is bound to the role by
      /// name alone, not to a named scope. The match is exact and case-sensitive, so "metamodel"
      /// takes the scoped path.
      /// </summary>
      private static readonly List<string> systemScopes = new List<string> { "MetaModel", "TrackingModel", "VMPS", "ManagementModel",
                                                                  "EvteToModel", "ScvmmModel", "UcsModel", "Amazon", "AmazonWSModel" };
      /// <summary>
      /// To detect redundant calls for the Dispose method.
      /// </summary>
      private bool disposed;

      /// <summary>
      /// The authorization client. Used to communicate with the identity service.
      /// </summary>
      private AuthorizationClient authorizationClient;


      /// <summary>
      /// Initializes a new instance of the <see cref="SecurityProvider"/> class.
      /// </summary>
      /// <param name="authorizationClient">The authorization client.</param>
      public SecurityProvider(AuthorizationClient authorizationClient)
      {
         // The provider takes ownership of this client: Dispose on the provider disposes it too,
         // so callers must not share one client between providers they dispose separately.
         this.authorizationClient = authorizationClient;
      }

      /// <summary>
      /// Creates a role principal.
      /// </summary>
      /// <param name="tenantId">The tenant identifier.</param>
      /// <param name="sid">The security identifier.</param>
      /// <param name="roleAssignmentScopeName">Name of the role assignment scope.</param>
      /// <param name="roleAssignmentName">Name of the role assignment.</param>
      /// <exception cref="InvalidOperationException"></exception>
      public void CreateRolePrincipal(string tenantId, string sid, string roleAssignmentScopeName, string roleAssignmentName)
      {
         // The sid is parsed together with the tenant. Only the resulting PrincipalId is sent to
         // the service, while the error messages below report that id and not the raw sid.
         var principalReference = PrincipalRef.Parse(tenantId, sid);
         string principalId = principalReference.PrincipalId;

         // Two paths with different failure signals: the system-scope path reports failure as
         // false, and the scoped path reports it as a null Scope.
         if (systemScopes.Contains(roleAssignmentScopeName))
         {
            // The roleAssignmentScopeName is not passed here, since system scopes are handled
            // without a named scope.
            bool response = this.authorizationClient.CreateRolePrincipalByName(tenantId, principalId, roleAssignmentName);

            if (!response)
            {
               throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, EvteToCafeStrings.RolePrincipalCreateError, roleAssignmentName, principalId));
            }
         }
         else
         {
               // For any scope name not listed in systemScopes, including null or empty, the
               // principal is bound to the role within that named scope.
               Scope response = this.authorizationClient.CreateScopeRolePrincipalByName(tenantId, principalId, roleAssignmentScopeName, roleAssignmentName);

               if ( response == null)
               {
                  throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, EvteToCafeStrings.ScopeRolePrincipalCreateError, roleAssignmentName, roleAssignmentScopeName, principalId ));
               }
         }
   }

      /// <summary>
      /// Creates a role permission. Adds an association between a role and a permission.
      /// </summary>
      /// <param name="cafeRoleId">The cafe role identifier for role extensions or null or empty for role creation.</param>
      /// <param name="roleDefinitionName">Name of the role definition.</param>
      /// <param name="taskDefinitionName">Name of the task definition.</param>
      /// <exception cref="InvalidOperationException"></exception>
      public void CreateRolePermission(string cafeRoleId, string roleDefinitionName, string taskDefinitionName)
      {
         // A null or empty cafeRoleId means the role is being created, so the permission goes on
         // the role itself. Any other value means a role extension. The id is only used to choose
         // the branch and is not sent to the service.
         if (string.IsNullOrEmpty(cafeRoleId))
         {
            bool response = this.authorizationClient.CreateRolePermission(roleDefinitionName, taskDefinitionName);

            if (!response)
            {
               throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, EvteToCafeStrings.RolePermissionCreateError, roleDefinitionName, taskDefinitionName));
            }
         }
         else
         {
            // Use this method only for role extensions.
            bool response = this.authorizationClient.CreateRoleExtensionPermission(roleDefinitionName, taskDefinitionName);

            // Both branches report failure with the same message, so the exception text does not
            // tell whether a role or a role extension was targeted.
            if (!response)
            {
               throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, EvteToCafeStrings.RolePermissionCreateError, roleDefinitionName, taskDefinitionName));
            }
         }
      }

      /// <summary>
      /// Updates application or creates the specified application.
      /// </summary>
      /// <param name="applicationName">Name of the application.</param>
      /// <param name="tenantId">The tenant identifier.</param>
      /// <exception cref="InvalidOperationException"></exception>
      public void UpdateOrCreateApplication(string applicationName, string tenantId)
      {
         // An application is stored as a scope of type CSP_SUBTENANT, with its own name reused as
         // the description.
         var newApplication = new Scope() { Name = applicationName, Description = applicationName, Tenant = tenantId, ScopeType = new ScopeType() { Id = "CSP_SUBTENANT" } };
         Scope response = this.authorizationClient.UpdateOrCreateScope(newApplication);

         if (response == null)
         {
            throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, EvteToCafeStrings.ApplicationCreateError, applicationName));
         }
      }

      /// <summary>
      /// Updates scope or creates the specified scope.
      /// </summary>
      /// <param name="scopeName">Name of the scope.</param>
      /// <param name="applicationName">Name of the application.</param>
      /// <param name="tenantId">The tenant identifier.</param>
      /// <exception cref="InvalidOperationException"></exception>
      public void UpdateOrCreateScope(string scopeName, string applicationName, string tenantId)
      {
         // Scopes use the same CSP_SUBTENANT type as applications. The description carries the
         // owning application's name, and that is the only link between the two shown here.
         var newScope = new Scope() { Name = scopeName, Description = applicationName, Tenant = tenantId, ScopeType = new ScopeType() { Id = "CSP_SUBTENANT" } };
         Scope response = this.authorizationClient.UpdateOrCreateScope(newScope);

         if (response == null)
         {
            throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, EvteToCafeStrings.ScopeCreateError, scopeName));
         }
      }

      /// <summary>
      /// Creates a permission and updates/create an admin permission associated with the permission.
      /// </summary>
      /// <param name="taskDefinitionName">Name of the task definition (Permission name).</param>
      /// <param name="adminPermission">The admin permission name.</param>
      /// <exception cref="InvalidOperationException"></exception>
      public void UpdateOrCreateAdminPermission(string taskDefinitionName, string adminPermission)
      {
         // Create a new task definition or returns the existing one with the same name.
         Permission response = this.authorizationClient.CreatePermissionByName(taskDefinitionName);

         // The admin permission step runs only after the base permission exists. A null result
         // stops it before anything is attached to a missing permission.
         if (response == null)
         {
            throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, EvteToCafeStrings.PermissionCreateError, taskDefinitionName));
         }

         // The result of this call is not checked, so a failure here does not throw.
         this.authorizationClient.UpdateOrCreateAdminPermission(taskDefinitionName, adminPermission);
      }

      /// <summary>
      /// Creates a new role with a specific name. Returns the role or role extension if it exists.
      /// </summary>
      /// <param name="cafeRoleId">The cafe role identifier for role extensions or null or empty for role creation.</param>
      /// <param name="roleDefinitionName">Name of the role definition (Role name or role extension name).</param>
      /// <exception cref="InvalidOperationException"></exception>
      public void CreateRoleDefinition(string cafeRoleId, string roleDefinitionName)
      {
         // Same rule as CreateRolePermission: with no cafeRoleId a system role is created,
         // otherwise a role extension is created under that id.
         if (string.IsNullOrEmpty(cafeRoleId))
         {
            Role response = this.authorizationClient.CreateSystemRoleByName(roleDefinitionName);

            if (response == null)
            {
               throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, EvteToCafeStrings.RoleCreateError, roleDefinitionName));
            }
         }
         else
         {
            RoleExtension response = this.authorizationClient.CreateRoleExtensionByName(roleDefinitionName, cafeRoleId);

            if (response == null)
            {
               throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, EvteToCafeStrings.RoleCreateError, roleDefinitionName));
            }
         }
      }

      /// <summary>
      /// Updates or creates a scope role.
      /// </summary>
      /// <param name="roleAssignmentName">Name of the role assignment.</param>
      /// <exception cref="InvalidOperationException"></exception>
      public void UpdateOrCreateRoleAssignment(string roleAssignmentName)
      {
         Role response = this.authorizationClient.UpdateOrCreateScopeRoleByName(roleAssignmentName);

         if (response == null)
         {
            throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, EvteToCafeStrings.ScopeRoleCreateError, roleAssignmentName));
         }
      }

      /// <summary>
      /// Creates a new identity.
      /// </summary>
      /// <param name="tenantId">The tenant identifier.</param>
      /// <param name="sid">The security identifier.</param>
      /// <exception cref="InvalidOperationException"></exception>
      public void CreateIdentity(string tenantId, string sid)
      {
         // The sid is resolved within the tenant before the principal extension is created, but
         // the error message reports the raw sid.
         PrincipalRef principalReference = PrincipalRef.Parse(tenantId, sid);
         PrincipalExtension response = this.authorizationClient.CreatePrincipalExtension(principalReference.PrincipalId);

         if (response == null)
         {
            throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, EvteToCafeStrings.PrincipalCreateError, sid));
         }
      }

      /// <summary>
      /// Deletes the application.
      /// </summary>
      /// <param name="tenantId">The tenant identifier.</param>
      /// <param name="applicationName">Name of the application.</param>
      /// <exception cref="InvalidOperationException"></exception>
      public void DeleteApplication(string tenantId, string applicationName)
      {
         // Applications are deleted as scopes by name within the tenant, like DeleteScope, and
         // differ only in the error message.
         bool response = this.authorizationClient.DeleteScopeByName(tenantId, applicationName);

         if (!response)
         {
            throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, EvteToCafeStrings.ApplicationDeleteError, applicationName));
         }
      }

      /// <summary>
      /// Deletes the scope.
      /// </summary>
      /// <param name="tenantId">The tenant identifier.</param>
      /// <param name="scopeName">Name of the scope.</param>
      /// <exception cref="InvalidOperationException"></exception>
      public void DeleteScope(string tenantId, string scopeName)
      {
         bool response = this.authorizationClient.DeleteScopeByName(tenantId, scopeName);

         if (!response)
         {
            throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, EvteToCafeStrings.ScopeDeleteError, scopeName));
         }
      }

      /// <summary>
      /// Deletes the permission.
      /// </summary>
      /// <param name="taskDefinitionName">Name of the task definition.</param>
      /// <exception cref="InvalidOperationException"></exception>
      public void DeletePermission(string taskDefinitionName)
      {
         bool response = this.authorizationClient.DeletePermissionByName(taskDefinitionName);

         if (!response)
         {
            throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, EvteToCafeStrings.PermissionDeleteError, taskDefinitionName));
         }
      }

      /// <summary>
      /// Deletes the role definition.
      /// </summary>
      /// <param name="roleDefinitionName">Name of the role definition.</param>
      /// <exception cref="InvalidOperationException"></exception>
      public void DeleteRoleDefinition(string roleDefinitionName)
      {
         bool response = this.authorizationClient.DeleteRoleByName(roleDefinitionName);

         if (!response)
         {
            throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, EvteToCafeStrings.RoleDeleteError, roleDefinitionName));
         }
      }

      /// <summary>
      /// Deletes the role permission.
      /// </summary>
      /// <param name="roleDefinitionName">Name of the role definition.</param>
      /// <param name="taskDefinitionName">Name of the task definition.</param>
      /// <exception cref="InvalidOperationException"></exception>
      public void DeleteRolePermission(string roleDefinitionName, string taskDefinitionName)
      {
         bool response = this.authorizationClient.DeleteRolePermission(roleDefinitionName, taskDefinitionName);

         if (!response)
         {
            throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, EvteToCafeStrings.RolePermissionDeleteError, roleDefinitionName, taskDefinitionName));
         }
      }
      /// <summary>
      /// Deletes the role extension permission.
      /// </summary>
      /// <param name="roleDefinitionName">Name of the role definition.</param>
      /// <param name="taskDefinitionName">Name of the task definition.</param>
      public void DeleteRoleExtensionPermission(string roleDefinitionName, string taskDefinitionName)
      {
         bool response = this.authorizationClient.DeleteRoleExtensionPermission(roleDefinitionName, taskDefinitionName);

         if (!response)
         {
            throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, EvteToCafeStrings.RoleExtensionPermissionDeleteError, roleDefinitionName, taskDefinitionName));
         }
      }

      /// <summary>
      /// Deletes the role principal.
      /// </summary>
      /// <param name="tenantId">The tenant identifier.</param>
      /// <param name="sid">The security identifier.</param>
      /// <param name="roleAssignmentScopeName">Name of the role assignment scope.</param>
      /// <param name="roleAssignmentName">Name of the role assignment.</param>
      /// <exception cref="InvalidOperationException"></exception>
      public void DeleteRolePrincipal(string tenantId, string sid, string roleAssignmentScopeName, string roleAssignmentName)
      {
         // Unlike CreateRolePrincipal, the raw sid is passed without parsing through PrincipalRef,
         // and no system-scope branch is taken.
         bool response = this.authorizationClient.DeleteScopeRolePrincipal(tenantId, sid, roleAssignmentScopeName, roleAssignmentName);

         if (!response)
         {
            throw new InvalidOperationException(string.Format(CultureInfo.CurrentCulture, EvteToCafeStrings.ScopeRolePrincipalDeleteError, sid, roleAssignmentScopeName, roleAssignmentName));
         }
      }

      /// <summary>
      /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
      /// </summary>
      public void Dispose()
      {
         this.Dispose(true);
         GC.SuppressFinalize(this);
      }

      /// <summary>
      /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
      /// </summary>
      /// <param name="disposing">Cleans up managed resources when <c>true</c> and just unmanaged otherwise.</param>
      protected virtual void Dispose(bool disposing)
      {
         // Makes repeated Dispose calls no-ops, so the wrapped client is disposed at most once.
         if (!this.disposed)
         {
            // When disposing is false, the client is not touched. This class declares no
            // finalizer, so no path here calls Dispose(false).
            if (disposing)
            {
               this.authorizationClient.Dispose();
            }

            this.disposed = true;
         }
      }
   }
}
