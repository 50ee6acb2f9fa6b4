namespace WellaNor.Repository.SecurityModel
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Data.Services.Client;
    using System.Globalization;
    using System.Linq;
    using System.Security.Principal;

    /// <summary>
    /// Client context of the repository's SecurityModel: applications with their task and role
    /// definitions, scopes, and role assignments with the identities (users and groups) they hold.
    /// Besides the entity sets it finds, creates and deletes scopes and role assignments by name and
    /// makes the members of a role assignment match a list of names; those changes are queued and
    /// sent with the next SaveChanges. The server side is WellaNor.Repository.Runtime.SecurityModel.
    /// </summary>
    public class SecurityModelContext : RepositoryServiceContext
    {
        /// <summary>
        /// A delegate role assignment is named this prefix followed by the member it delegates for.
        /// </summary>
        private const string DelegateRolePrefix = "Delegate:";

        /// <summary>
        /// The role assignment of a machine template's users is named this prefix followed by the
        /// template id.
        /// </summary>
        private const string TemplateRolePrefix = "Template:";

        public SecurityModelContext(Uri serviceRoot)
            : base(serviceRoot)
        {
        }

        public RepositoryServiceQuery<Application> Applications
        {
            get { return new RepositoryServiceQuery<Application>(this, "Applications"); }
        }

        public RepositoryServiceQuery<RoleDefinition> RoleDefinitions
        {
            get { return new RepositoryServiceQuery<RoleDefinition>(this, "RoleDefinitions"); }
        }

        public RepositoryServiceQuery<Scope> Scopes
        {
            get { return new RepositoryServiceQuery<Scope>(this, "Scopes"); }
        }

        public RepositoryServiceQuery<RoleAssignment> RoleAssignments
        {
            get { return new RepositoryServiceQuery<RoleAssignment>(this, "RoleAssignments"); }
        }

        public RepositoryServiceQuery<Identity> Identities
        {
            get { return new RepositoryServiceQuery<Identity>(this, "Identities"); }
        }

        public RepositoryServiceQuery<TaskDefinition> TaskDefinitions
        {
            get { return new RepositoryServiceQuery<TaskDefinition>(this, "TaskDefinitions"); }
        }

        public RepositoryServiceQuery<IdentityTask> IdentityTasks
        {
            get { return new RepositoryServiceQuery<IdentityTask>(this, "IdentityTasks"); }
        }

        public void AddToApplications(Application application)
        {
            this.AddObject("Applications", application);
        }

        public void AddToRoleDefinitions(RoleDefinition roleDefinition)
        {
            this.AddObject("RoleDefinitions", roleDefinition);
        }

        public void AddToScopes(Scope scope)
        {
            this.AddObject("Scopes", scope);
        }

        public void AddToRoleAssignments(RoleAssignment roleAssignment)
        {
            this.AddObject("RoleAssignments", roleAssignment);
        }

        public void AddToTaskDefinitions(TaskDefinition taskDefinition)
        {
            this.AddObject("TaskDefinitions", taskDefinition);
        }

        /// <returns>The scope, or null when the application has none of that name.</returns>
        public Scope GetScope(string applicationName, string scopeName)
        {
            return Local<Scope>(s => s.Name == scopeName && s.ApplicationName == applicationName)
                ?? Find(this.Scopes.Where(s => s.Name == scopeName && s.ApplicationName == applicationName));
        }

        /// <summary>
        /// Returns the scope of that name, adding it when the application has none.
        /// </summary>
        public Scope CreateScope(string applicationName, string scopeName)
        {
            var scope = this.GetScope(applicationName, scopeName);
            if (scope == null)
            {
                scope = new Scope { Name = scopeName, ApplicationName = applicationName };
                this.AddToScopes(scope);
            }
            return scope;
        }

        /// <summary>
        /// Deletes the scope with its role assignments; a scope that does not exist is left alone.
        /// </summary>
        public void DeleteScope(string applicationName, string scopeName)
        {
            var scope = this.GetScope(applicationName, scopeName);
            if (scope == null)
            {
                return;
            }

            var roleAssignments = this.RoleAssignments.Where(r => r.ScopeName == scopeName && r.ApplicationName == applicationName).ToList();
            foreach (var roleAssignment in roleAssignments.Union(Locals<RoleAssignment>(r => r.ScopeName == scopeName && r.ApplicationName == applicationName)))
            {
                this.DeleteObject(roleAssignment);
            }
            this.DeleteObject(scope);
        }

        /// <returns>The role assignment, or null when the scope has none of that name.</returns>
        public RoleAssignment GetRoleAssignment(string applicationName, string scopeName, string roleAssignmentName)
        {
            return Local<RoleAssignment>(r => r.Name == roleAssignmentName && r.ScopeName == scopeName && r.ApplicationName == applicationName)
                ?? Find(this.RoleAssignments.Where(r => r.Name == roleAssignmentName && r.ScopeName == scopeName && r.ApplicationName == applicationName));
        }

        public RoleAssignment GetRoleAssignment(string applicationName, Scope scope, string roleAssignmentName)
        {
            return this.GetRoleAssignment(applicationName, scope.Name, roleAssignmentName);
        }

        public bool RoleAssignmentExists(string applicationName, string scopeName, string roleAssignmentName)
        {
            return this.GetRoleAssignment(applicationName, scopeName, roleAssignmentName) != null;
        }

        /// <summary>
        /// Returns the assignment of the role in the scope, adding it (named as the role) when the
        /// scope has none.
        /// </summary>
        public RoleAssignment CreateRoleAssignment(string applicationName, Scope scope, string roleName)
        {
            return this.CreateRoleAssignment(applicationName, scope.Name, roleName, roleName);
        }

        /// <summary>
        /// Returns the assignment of the role in the named scope, adding it (named as the role) when
        /// the scope has none.
        /// </summary>
        public RoleAssignment CreateRoleAssignment(string applicationName, string scopeName, string roleName)
        {
            return this.CreateRoleAssignment(applicationName, scopeName, roleName, roleName);
        }

        /// <summary>
        /// Returns the assignment of the role that delegates for the member in the scope, adding it
        /// when the scope has none.
        /// </summary>
        public RoleAssignment CreateDelegateRoleAssignment(string applicationName, string scopeName, string roleName, string member)
        {
            return this.CreateRoleAssignment(applicationName, scopeName, DelegateRolePrefix + member, roleName);
        }

        /// <returns>The names of the identities the role assignment holds; empty when there is no such assignment.</returns>
        public List<string> GetGroupMembersForRoleAssignment(string applicationName, string scopeName, string roleAssignmentName)
        {
            var roleAssignment = this.GetRoleAssignment(applicationName, scopeName, roleAssignmentName);
            if (roleAssignment == null)
            {
                return new List<string>();
            }

            this.LoadIdentities(roleAssignment);
            return roleAssignment.Identities.Select(i => i.Name).ToList();
        }

        /// <summary>
        /// Makes the members of the role assignment (created with its scope when missing) the given
        /// names.
        /// </summary>
        public void SynchronizeUsersInRoleAssignment(string applicationName, string scopeName, string roleAssignmentName, IEnumerable<string> members)
        {
            var roleAssignment = this.GetRoleAssignment(applicationName, scopeName, roleAssignmentName)
                ?? this.CreateRoleAssignment(applicationName, this.CreateScope(applicationName, scopeName), roleAssignmentName);
            this.SynchronizeUsersInRoleAssignment(roleAssignment, members);
        }

        /// <summary>
        /// Makes the members of the role assignment the given names (compared ignoring case): links
        /// to the others are deleted and the missing ones linked; a name the repository has no
        /// identity for is attached as one, with its account's SID where it resolves.
        /// </summary>
        public void SynchronizeUsersInRoleAssignment(RoleAssignment roleAssignment, IEnumerable<string> members)
        {
            var names = (members ?? Enumerable.Empty<string>()).Where(m => !string.IsNullOrWhiteSpace(m)).Select(m => m.Trim())
                .Distinct(StringComparer.OrdinalIgnoreCase).ToList();

            this.LoadIdentities(roleAssignment);
            foreach (var identity in roleAssignment.Identities.Where(i => !names.Contains(i.Name, StringComparer.OrdinalIgnoreCase)).ToList())
            {
                this.DeleteLink(roleAssignment, "Identities", identity);
                roleAssignment.Identities.Remove(identity);
            }

            foreach (var name in names.Where(n => !roleAssignment.Identities.Any(i => string.Equals(i.Name, n, StringComparison.OrdinalIgnoreCase))))
            {
                var identity = Local<Identity>(i => string.Equals(i.Name, name, StringComparison.OrdinalIgnoreCase))
                    ?? Find(this.Identities.Where(i => i.Name == name));
                if (identity == null)
                {
                    identity = new Identity { Sid = ResolveSid(name) ?? name, Name = name };
                    this.AttachTo("Identities", identity);
                }
                this.AddLink(roleAssignment, "Identities", identity);
                roleAssignment.Identities.Add(identity);
            }
        }

        /// <summary>
        /// The account name as the directory spells it (DOMAIN\user); a name that does not resolve
        /// comes back trimmed.
        /// </summary>
        public static string NormalizePrincipal(string principal)
        {
            if (principal == null)
            {
                return null;
            }

            string normalized;
            return TryNormalize(principal.Trim(), out normalized) ? normalized : principal.Trim();
        }

        /// <summary>
        /// Resolves each identifier to its account; the normalized names go to principals and the
        /// identifiers that do not resolve to invalidIdentifiers.
        /// </summary>
        /// <returns>True when every identifier resolved.</returns>
        public static bool TryValidatePrincipals(Collection<string> identifiers, out Collection<string> principals, out Collection<string> invalidIdentifiers)
        {
            principals = new Collection<string>();
            invalidIdentifiers = new Collection<string>();
            foreach (var identifier in identifiers ?? new Collection<string>())
            {
                string normalized;
                if (identifier != null && TryNormalize(identifier.Trim(), out normalized))
                {
                    principals.Add(normalized);
                }
                else
                {
                    invalidIdentifiers.Add(identifier);
                }
            }
            return invalidIdentifiers.Count == 0;
        }

        public static bool IsDelegateRole(string roleAssignmentName)
        {
            return roleAssignmentName != null && roleAssignmentName.StartsWith(DelegateRolePrefix, StringComparison.Ordinal);
        }

        /// <returns>The member a delegate role assignment delegates for, or null for another assignment.</returns>
        public static string GetMemberNameFromDelegateRole(string roleAssignmentName)
        {
            return IsDelegateRole(roleAssignmentName) ? roleAssignmentName.Substring(DelegateRolePrefix.Length) : null;
        }

        public static string GetTemplateRoleAssignmentName(Guid virtualMachineTemplateId)
        {
            return TemplateRolePrefix + virtualMachineTemplateId.ToString("D", CultureInfo.InvariantCulture);
        }

        private RoleAssignment CreateRoleAssignment(string applicationName, string scopeName, string roleAssignmentName, string roleName)
        {
            var roleAssignment = this.GetRoleAssignment(applicationName, scopeName, roleAssignmentName);
            if (roleAssignment != null)
            {
                return roleAssignment;
            }

            var roleDefinition = Local<RoleDefinition>(d => d.Name == roleName && d.ApplicationName == applicationName)
                ?? Find(this.RoleDefinitions.Where(d => d.Name == roleName && d.ApplicationName == applicationName));
            if (roleDefinition == null)
            {
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "The role '{0}' is not defined in '{1}'.", roleName, applicationName));
            }

            roleAssignment = new RoleAssignment { Name = roleAssignmentName, ScopeName = scopeName, ApplicationName = applicationName, RoleDefinition = roleDefinition };
            this.AddToRoleAssignments(roleAssignment);
            this.SetLink(roleAssignment, "RoleDefinition", roleDefinition);
            return roleAssignment;
        }

        private void LoadIdentities(RoleAssignment roleAssignment)
        {
            var descriptor = this.GetEntityDescriptor(roleAssignment);
            if (descriptor != null && descriptor.State != EntityStates.Added)
            {
                this.LoadProperty(roleAssignment, "Identities");
            }
        }

        /// <summary>
        /// An entity of the type that this context tracks and has not deleted, e.g. one added
        /// before the changes are saved.
        /// </summary>
        private T Local<T>(Func<T, bool> predicate) where T : class
        {
            return Locals(predicate).FirstOrDefault();
        }

        private IEnumerable<T> Locals<T>(Func<T, bool> predicate) where T : class
        {
            return this.Entities.Where(e => e.State != EntityStates.Deleted).Select(e => e.Entity).OfType<T>().Where(predicate).ToList();
        }

        /// <summary>
        /// The first result of the query, or null when there is none (also when the service answers
        /// a key lookup with "not found").
        /// </summary>
        private T Find<T>(IQueryable<T> query) where T : class
        {
            var ignore = this.IgnoreResourceNotFoundException;
            this.IgnoreResourceNotFoundException = true;
            try
            {
                return query.FirstOrDefault();
            }
            finally
            {
                this.IgnoreResourceNotFoundException = ignore;
            }
        }

        private static string ResolveSid(string accountName)
        {
            try
            {
                return new NTAccount(accountName).Translate(typeof(SecurityIdentifier)).Value;
            }
            catch (SystemException)
            {
                return null;
            }
        }

        private static bool TryNormalize(string accountName, out string normalized)
        {
            normalized = null;
            var sid = string.IsNullOrEmpty(accountName) ? null : ResolveSid(accountName);
            if (sid == null)
            {
                return false;
            }

            try
            {
                normalized = new SecurityIdentifier(sid).Translate(typeof(NTAccount)).Value;
            }
            catch (SystemException)
            {
                normalized = accountName;
            }
            return true;
        }
    }
}
