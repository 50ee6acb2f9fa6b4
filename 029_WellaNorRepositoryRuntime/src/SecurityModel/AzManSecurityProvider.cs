/*
 * Exposes a Windows Authorization Manager store as queryable sets of applications, scopes, role
 * and task definitions, role assignments and member identities, and turns create, update, delete
 * and link requests into deferred store edits. Read properties go through the AuthorizationStore
 * property, which first probes the store and reloads it after a failure. They then flatten the COM
 * collections into in-memory objects. Write methods do not touch the store directly: each builds a
 * closure and appends it to ResourceActions, and that closure opens the needed application, scope
 * and role and submits when it is run. LoadSecurityInformation takes one client context per
 * application for a user and expands each of that user's role assignments into one row per task.
 */
namespace WellaNor.Repository.Runtime.SecurityModel
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Data.Services;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Runtime.InteropServices;
    using System.Security.Principal;

    using AZROLESLib;

    /// <summary>
    /// State is one live store object plus its connection string. The RunningInHAMode flag decides
    /// whether each read through AuthorizationStore probes that store first.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1709:IdentifiersShouldBeCasedCorrectly", MessageId = "Az")]
    [SuppressMessage("Microsoft.Naming", "CA1704:IdentifiersShouldBeSpelledCorrectly", MessageId = "Az")]
    public class AzManSecurityProvider : AbstractSecurityProvider
    {
        #region Fields

        /// <summary>
        /// Each provider keeps its own connection string, used when it initialises or reconnects.
        /// </summary>
        private string connectionString;
        /// <summary>
        /// The live store used by all reads and queued edits. The constructor creates it without
        /// loading it. Initialize, or a failed probe in EnsureAzManIsValid, replaces it with a
        /// newly initialized instance.
        /// </summary>
        private IAzAuthorizationStore authorizationStore;
        /// <summary>
        /// Compares identities by Sid only, so Identities keeps one entry per member SID however
        /// many role assignments list it.
        /// </summary>
        private IdentityComparer identityComparer;

        #endregion

        #region Constructors and Destructors

        /// <summary>
        /// Sets RunningInHAMode and ResourceActions, both declared on the base class, before any
        /// other member runs. The store object is created but not loaded here; loading happens in
        /// Initialize, or in the HA probe when reading the store throws.
        /// </summary>
        [SuppressMessage("Microsoft.Usage", "CA2214:DoNotCallOverridableMethodsInConstructors")]
        public AzManSecurityProvider(string connection)
        {
            // ReSharper disable DoNotCallOverridableMethodsInConstructors
            connectionString = connection;

            // The HA flag is true for any connection string that does not begin with "msxml",
            // compared ignoring case under the current culture, so a string starting "MSXML" turns
            // the probe off. A null connection throws NullReferenceException at this call.
            this.RunningInHAMode = !connectionString.StartsWith("msxml", StringComparison.CurrentCultureIgnoreCase);

            // Each write method appends one closure here instead of changing the store at once.
            // The list keeps the order of the calls.
            this.ResourceActions = new List<Action>();
            this.authorizationStore = new AzAuthorizationStore();
            this.identityComparer = new IdentityComparer();
            // ReSharper restore DoNotCallOverridableMethodsInConstructors
        }

        #endregion

        #region Properties

        /// <summary>
        /// Each read of the store through this property pays for a probe when RunningInHAMode is
        /// set. UpdateCache uses the field directly and so skips it.
        /// </summary>
        private IAzAuthorizationStore AuthorizationStore
        {
            get
            {
                this.EnsureAzManIsValid();
                return this.authorizationStore;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Probes the store by reading its application count and description; the two locals exist
        /// only to force those COM calls. Any exception, of whatever type, leads to a new store
        /// instance initialized from the saved connection string with flag 0. If that
        /// reinitialization throws, the exception reaches the caller of AuthorizationStore.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        [SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals")]
        private void EnsureAzManIsValid()
        {
            try
            {
                if (!this.RunningInHAMode)
                {
                    // Stores outside HA mode are never probed or reloaded here.
                    return;
                }

                int count = this.authorizationStore.Applications.Count;
                string description = this.authorizationStore.Description;
            }
            catch (Exception)
            {
                this.authorizationStore = new AzAuthorizationStore();
                this.authorizationStore.Initialize(0, connectionString, Type.Missing);
            }
        }

        /// <summary>
        /// Builds the task rows for one scope of one application. A non-empty scope name opens that
        /// scope and its roles; an empty name stands for the application level, whose roles are
        /// opened on the application itself. In both branches the role's first task names a role
        /// definition, and one row is emitted for each task name inside that definition. Example:
        /// role "Editors" with tasks ["EditorDef"], where EditorDef holds ["Read","Write"], yields
        /// two rows with RoleAssignmentName "Editors", TaskDefinitionName "Read" and "Write", and
        /// TaskData set to the role's description.
        /// </summary>
        private static IQueryable<IdentityTask> LoadScopeTask(Scope scope, UserIdentity userIdentity, IAzApplication application, IAzClientContext context)
        {
            var queryable = new List<IdentityTask>();

            if (!string.IsNullOrEmpty(scope.Name))
            {
                IAzScope scopeOpen = application.OpenScope(scope.Name, Type.Missing);

                // The client context decides which roles apply to the user, so only those roles
                // are opened, not every role in the scope.
                foreach (object contextRoleName in (object[])context.GetRoles(scope.Name))
                {
                    IAzRole roleAssignment = scopeOpen.OpenRole(contextRoleName.ToString(), Type.Missing);
                    // Only the first string entry in the role's task list is used as its role
                    // definition. Further entries are ignored, and a role with none is skipped.
                    string roleDefinitionName = ((object[])roleAssignment.Tasks).OfType<string>().FirstOrDefault();
                    if (roleDefinitionName == null)
                    {
                        continue;
                    }

                    // The role definition is opened among the application's tasks, not the
                    // scope's, so one definition serves every scope of the application.
                    foreach (object taskDefinitionName in (object[])application.OpenTask(roleDefinitionName, Type.Missing).Tasks)
                    {
                        var identityTask = new IdentityTask();

                        identityTask.Sid = userIdentity.Id;
                        identityTask.ApplicationName = application.Name;
                        identityTask.ScopeName = scope.Name;
                        identityTask.RoleAssignmentName = roleAssignment.Name;
                        identityTask.TaskDefinitionName = taskDefinitionName.ToString();
                        // TaskData carries the role assignment's description, the same field that
                        // SetValue and AddResource write for a RoleAssignment.
                        identityTask.TaskData = roleAssignment.Description;

                        queryable.Add(identityTask);
                    }
                }
            }
            else
            {
                // Same expansion as the scoped branch, but roles are opened on the application,
                // because the empty scope name selects the application level.
                foreach (object contextRoleName in (object[])context.GetRoles(scope.Name))
                {
                    IAzRole globalScopedRoleAssignment = application.OpenRole(contextRoleName.ToString(), Type.Missing);
                    string roleDefinitionName = ((object[])globalScopedRoleAssignment.Tasks).OfType<string>().FirstOrDefault();
                    if (roleDefinitionName == null)
                    {
                        continue;
                    }

                    foreach (object taskDefinitionName in (object[])application.OpenTask(roleDefinitionName, Type.Missing).Tasks)
                    {
                        var identityTask = new IdentityTask();

                        identityTask.Sid = userIdentity.Id;
                        identityTask.ApplicationName = application.Name;
                        identityTask.ScopeName = scope.Name;
                        identityTask.RoleAssignmentName = globalScopedRoleAssignment.Name;
                        identityTask.TaskDefinitionName = taskDefinitionName.ToString();
                        identityTask.TaskData = globalScopedRoleAssignment.Description;

                        queryable.Add(identityTask);
                    }
                }
            }

            // The rows live in memory; the returned IQueryable only wraps the list.
            return queryable.AsQueryable();
        }

        #endregion

        #region Public Properties

        /// <summary>
        /// Collects members of scope-level roles only; roles defined directly on an application are
        /// not visited. Duplicates are dropped by SID through identityComparer, which keeps the
        /// first occurrence and its resolved name. The store is reached, and probed, when the
        /// property is read, but applications, scopes and roles are walked only when the result is
        /// enumerated.
        /// </summary>
        public override IQueryable<Identity> Identities
        {
            get
            {
                IEnumerable<Identity> queryable =
                    (from application in this.AuthorizationStore.Applications.OfType<IAzApplication>()
                     from scope in application.Scopes.OfType<IAzScope>()
                     from roleAssignment in scope.Roles.OfType<IAzRole>()
                     from member in (object[])roleAssignment.Members
                     select new Identity
                     {
                         // Each member entry becomes a string SID, and the display name comes from
                         // IdentityIdentifierCache for that same SID.
                         Sid = member.ToString(),
                         Name = IdentityIdentifierCache.TryResolveAccountName(member.ToString())
                     }).Distinct(this.identityComparer);

                return queryable.AsQueryable();
            }
        }

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Collects every task row the user reaches across all applications. Within each
        /// application, scopes come first, then the application level, which is represented by a
        /// Scope with an empty name. Rows are concatenated in that order without removing
        /// duplicates, so a task granted through two role assignments appears twice.
        /// </summary>
        public override IQueryable<IdentityTask> LoadSecurityInformation(UserIdentity userIdentity)
        {
            var queryable = new List<IdentityTask>();

            foreach (IAzApplication application in this.AuthorizationStore.Applications)
            {
                // The context is created once per application and shared by every LoadScopeTask
                // call for it below.
                IAzClientContext context = AzManExtensions.CreateClientContext(application, userIdentity);

                foreach (IAzScope scope in application.Scopes)
                {
                    var sp = new Scope();
                    sp.Name = scope.Name;
                    sp.ApplicationName = application.Name;

                    IQueryable<IdentityTask> scopeTask = LoadScopeTask(sp, userIdentity, application, context);
                    queryable.AddRange(scopeTask);
                }

                // The empty name is what sends LoadScopeTask into its application-level branch.
                var gp = new Scope();
                gp.Name = string.Empty;
                gp.ApplicationName = application.Name;

                IQueryable<IdentityTask> globalScopeTask = LoadScopeTask(gp, userIdentity, application, context);
                queryable.AddRange(globalScopeTask);
            }

            return queryable.AsQueryable();
        }

        /// <summary>
        /// Works on its own temporary store opened from the connectionString argument, not the
        /// provider's field, so calling it neither loads nor replaces the live store. It returns
        /// true only when an application name equals applicationName exactly, using an ordinal,
        /// case-sensitive comparison. A COM or access failure while opening returns false, and
        /// other exceptions propagate.
        /// </summary>
        public override bool IsInitialized(string connectionString, string applicationName)
        {
            IAzAuthorizationStore authorizationStore = new AzAuthorizationStore();
            try
            {
                authorizationStore.Initialize(0, connectionString, Type.Missing);

                return authorizationStore.Applications.OfType<IAzApplication>().Any(a => a.Name == applicationName);
            }
            catch (COMException)
            {
                return false;
            }
            catch (UnauthorizedAccessException)
            {
                return false;
            }
        }

        public override void Initialize()
        {
            // Recomputed with the same prefix rule as the constructor, from the saved connection
            // string.
            this.RunningInHAMode = !connectionString.StartsWith("msxml", StringComparison.CurrentCultureIgnoreCase);

            // Opens the saved connection with flag 0. Only when that throws FileNotFoundException
            // does it retry with flag 1 and commit with Submit. A COMException in either attempt
            // becomes an InvalidOperationException that carries only the original message.
            try
            {
                this.authorizationStore = new AzAuthorizationStore();
                this.authorizationStore.Initialize(0, connectionString, Type.Missing);
            }
            catch (System.IO.FileNotFoundException)
            {
                try
                {
                    this.authorizationStore = new AzAuthorizationStore();
                    this.authorizationStore.Initialize(1, connectionString, Type.Missing);
                    this.authorizationStore.Submit(0, Type.Missing);
                }
                catch (COMException e)
                {
                    throw new InvalidOperationException(e.Message);
                }
            }
            catch (COMException e)
            {
                throw new InvalidOperationException(e.Message);
            }
        }

        /// <summary>
        /// Runs the same open-then-retry sequence as Initialize, but on a local store built from
        /// the argument, and returns this provider on both success paths. The authorizationStore
        /// field and RunningInHAMode are left as they were.
        /// </summary>
        public AbstractSecurityProvider InstallSecurityModel(string connectionString)
        {
            try
            {
                var authorizationStore = new AzAuthorizationStore();
                authorizationStore.Initialize(0, connectionString, Type.Missing);

                return this;
            }
            catch (System.IO.FileNotFoundException)
            {
                try
                {
                    var authorizationStore = new AzAuthorizationStore();
                    authorizationStore.Initialize(1, connectionString, Type.Missing);
                    authorizationStore.Submit(0, Type.Missing);

                    return this;
                }
                catch (COMException e)
                {
                    throw new InvalidOperationException(e.Message);
                }
            }
            catch (COMException e)
            {
                throw new InvalidOperationException(e.Message);
            }
        }

        /// <summary>
        /// One Application per store application, carrying only its name.
        /// </summary>
        public override IQueryable<Application> Applications
        {
            get
            {
                IEnumerable<Application> applications = from application in this.AuthorizationStore.Applications.OfType<IAzApplication>()
                    select new Application {Name = application.Name};

                return applications.AsQueryable();
            }
        }

        /// <summary>
        /// Application tasks whose IsRoleDefinition flag equals 1 are reported as role definitions,
        /// and TaskDefinitions takes those where it equals 0, so the two sets split one task list.
        /// AddResource sets the flag to 1 when it creates a RoleDefinition.
        /// </summary>
        public override IQueryable<RoleDefinition> RoleDefinitions
        {
            get
            {
                IEnumerable<RoleDefinition> roleDefinitions =
                    (from application in this.AuthorizationStore.Applications.OfType<IAzApplication>()
                     from roleDefinition in application.Tasks.OfType<IAzTask>()
                     where roleDefinition.IsRoleDefinition == 1
                     select new RoleDefinition
                     {
                         Name = roleDefinition.Name,
                         ApplicationName = application.Name
                     });

                return roleDefinitions.AsQueryable();
            }
        }

        public override IQueryable<TaskDefinition> TaskDefinitions
        {
            get
            {
                IEnumerable<TaskDefinition> taskDefinitions =
                    (from application in this.AuthorizationStore.Applications.OfType<IAzApplication>()
                     from taskDefinition in application.Tasks.OfType<IAzTask>()
                     where taskDefinition.IsRoleDefinition == 0
                     select new TaskDefinition
                     {
                         Name = taskDefinition.Name,
                         ApplicationName = application.Name
                     });

                return taskDefinitions.AsQueryable();
            }
        }

        /// <summary>
        /// Lists only the named scopes of each application; the application-level scope with an
        /// empty name used by LoadSecurityInformation is not included.
        /// </summary>
        public override IQueryable<Scope> Scopes
        {
            get
            {
                IEnumerable<Scope> scopes =
                    from application in this.AuthorizationStore.Applications.OfType<IAzApplication>()
                    from scope in application.Scopes.OfType<IAzScope>()
                    select new Scope
                    {
                        Name = scope.Name,
                        ApplicationName = application.Name
                    };

                return scopes.AsQueryable();
            }
        }

        /// <summary>
        /// Like Identities, this reads roles inside scopes only; TaskData is the role's
        /// description.
        /// </summary>
        public override IQueryable<RoleAssignment> RoleAssignments
        {
            get
            {
                IEnumerable<RoleAssignment> roleDefinitions =
                    (from application in this.AuthorizationStore.Applications.OfType<IAzApplication>()
                     from scope in application.Scopes.OfType<IAzScope>()
                     from roleAssignment in scope.Roles.OfType<IAzRole>()
                     select new RoleAssignment
                     {
                         Name = roleAssignment.Name,
                         ApplicationName = application.Name,
                         ScopeName = scope.Name,
                         TaskData = roleAssignment.Description
                     });

                return roleDefinitions.AsQueryable();
            }
        }

        /// <summary>
        /// Queues one of two links, chosen by the runtime types: a task definition added to a role
        /// definition, or an identity added as a member of a role assignment. Any other pairing
        /// queues nothing and returns silently, and propertyName is not consulted. The target
        /// objects are looked up by name in the store only when the action runs.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily")]
        [SuppressMessage("Microsoft.Usage", "CA1801:ReviewUnusedParameters", MessageId = "propertyName")]
        public override void AddReferenceToCollection(object targetResource, string propertyName, object resourceToBeAdded)
        {
            Action action = null;

            if (targetResource is RoleDefinition && resourceToBeAdded is TaskDefinition)
            {
                var roleDefinition = (RoleDefinition)targetResource;
                var taskDefinition = (TaskDefinition)resourceToBeAdded;

                action = () =>
                {
                    // Role and task definitions are both application tasks, so linking them is
                    // AddTask on the role definition's task.
                    IAzApplication appDefinition = this.AuthorizationStore.OpenApplication(roleDefinition.ApplicationName, Type.Missing);
                    IAzTask roleDefinitionTask = appDefinition.OpenTask(roleDefinition.Name, Type.Missing);

                    roleDefinitionTask.AddTask(taskDefinition.Name, Type.Missing);
                    roleDefinitionTask.Submit(0, Type.Missing);
                };
            }
            else if (targetResource is RoleAssignment && resourceToBeAdded is Identity)
            {
                var roleAssignment = targetResource as RoleAssignment;
                var identity = resourceToBeAdded as Identity;

                action = () =>
                {
                    IAzApplication appDefinition = this.AuthorizationStore.OpenApplication(roleAssignment.ApplicationName, Type.Missing);
                    IAzScope scopeDefinition = appDefinition.OpenScope(roleAssignment.ScopeName, Type.Missing);
                    IAzRole roleAssignmentDefinition = scopeDefinition.OpenRole(roleAssignment.Name, Type.Missing);
                    // The member is added by SID, the same value that Identities reads back from a
                    // role's Members.
                    roleAssignmentDefinition.AddMember(identity.Sid, Type.Missing);
                    roleAssignmentDefinition.Submit(0, Type.Missing);
                };
            }

            if (action != null)
            {
                this.ResourceActions.Add(action);
            }
        }

        /// <summary>
        /// Expansion of navigation paths is handed to AzManExpansionHelpers together with the
        /// probed store.
        /// </summary>
        public override IEnumerable ApplyExpansions(IQueryable queryable, ICollection<ExpandSegmentCollection> expandPaths)
        {
            return AzManExpansionHelpers.Expand(this.AuthorizationStore, queryable, expandPaths);
        }

        /// <summary>
        /// Refreshes the cached store data through the field, without the HA probe that
        /// AuthorizationStore performs.
        /// </summary>
        public override void UpdateCache()
        {
            this.authorizationStore.UpdateCache(Type.Missing);
        }

        /// <summary>
        /// Creates an empty instance of the named type from the WellaNor.Repository.Authorization
        /// assembly; for example "Ns.Scope" becomes "Ns.Scope,WellaNor.Repository.Authorization".
        /// It then queues that instance's creation through AddResource. If the type cannot be
        /// resolved, Type.GetType returns null and Activator.CreateInstance throws
        /// ArgumentNullException. containerName is not used.
        /// </summary>
        public override object CreateResource(string containerName, string fullTypeName)
        {
            Type type = Type.GetType(fullTypeName + ",WellaNor.Repository.Authorization");
            object resource = Activator.CreateInstance(type);
            return this.AddResource(resource);
        }

        /// <summary>
        /// Queues creation of one store object per resource type and returns the same resource
        /// instance. The closures read the resource's properties when they run, not when they are
        /// queued, so values assigned afterwards are the ones written, for instance through
        /// SetValue on an object from CreateResource. An Identity throws at once instead of being
        /// queued, and an object of any other type is returned with nothing queued.
        /// </summary>
        [SuppressMessage("Microsoft.Naming", "CA1725:ParameterNamesShouldMatchBaseDeclaration", MessageId = "0#")]
        [SuppressMessage("Microsoft.Naming", "CA2204:Literals should be spelled correctly", MessageId = "CannotCreateIdentity")]
        [SuppressMessage("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily")]
        public override object AddResource(object resource)
        {
            Action action = null;

            if (resource is Application)
            {
                var application = resource as Application;

                action = () =>
                {
                    IAzApplication appDefinition = this.AuthorizationStore.CreateApplication(application.Name, Type.Missing);
                    appDefinition.Submit(0, Type.Missing);
                };
            } 
            else if (resource is Scope)
            {
                var scope = resource as Scope;

                action = () =>
                {
                    IAzApplication appDefinition = this.AuthorizationStore.OpenApplication(scope.ApplicationName, Type.Missing);
                    IAzScope scopeDefinition = appDefinition.CreateScope(scope.Name, Type.Missing);
                    scopeDefinition.Submit(0, Type.Missing);
                };
            }
            else if (resource is TaskDefinition)
            {
                var taskDefinition = resource as TaskDefinition;
                action = () =>
                {
                    IAzApplication appDefinition = this.AuthorizationStore.OpenApplication(taskDefinition.ApplicationName, Type.Missing);
                    IAzTask taskDefinitionValue = appDefinition.CreateTask(taskDefinition.Name, Type.Missing);
                    taskDefinitionValue.Submit(0, Type.Missing);
                };
            }
            else if (resource is RoleDefinition)
            {
                var roleDefinition = resource as RoleDefinition;
                action = () =>
                {
                    IAzApplication appDefinition = this.AuthorizationStore.OpenApplication(roleDefinition.ApplicationName, Type.Missing);
                    IAzTask roleDefinitionValue = appDefinition.CreateTask(roleDefinition.Name, Type.Missing);
                    // Marking the new task as a role definition is what moves it from
                    // TaskDefinitions into RoleDefinitions.
                    roleDefinitionValue.IsRoleDefinition = 1;
                    roleDefinitionValue.Submit(0, Type.Missing);
                };
            }
            else if (resource is RoleAssignment)
            {
                var roleAssignment = resource as RoleAssignment;
                action = () =>
                {
                    IAzApplication appDefinition =
                        this.AuthorizationStore.OpenApplication(roleAssignment.ApplicationName, Type.Missing);

                    IAzScope scopeDefinition = appDefinition.OpenScope(roleAssignment.ScopeName, Type.Missing);
                    // The assignment becomes a role in the named scope. Its description stores
                    // TaskData, and the optional role definition is attached as its task, which is
                    // the entry LoadScopeTask later reads first.
                    IAzRole roleAssignmentDefinition = scopeDefinition.CreateRole(roleAssignment.Name, Type.Missing);
                    roleAssignmentDefinition.Description = roleAssignment.TaskData;
                    if (roleAssignment.RoleDefinition != null)
                    {
                        roleAssignmentDefinition.AddTask(roleAssignment.RoleDefinition.Name, Type.Missing);
                    }

                    roleAssignmentDefinition.Submit(0, Type.Missing);
                    scopeDefinition.Submit(0, Type.Missing);
                };
            }
            else if (resource is Identity)
            {
                throw new InvalidOperationException(RuntimeStrings.CannotCreateIdentity);
            }

            if (action != null)
            {
                this.ResourceActions.Add(action);
            }

            return resource;
        }

        /// <summary>
        /// Queues removal of a store object by type. Tasks and role definitions are both removed
        /// with DeleteTask, since both are application tasks. An Identity queues an action that
        /// does nothing, and any other type queues nothing.
        /// </summary>
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
        [SuppressMessage("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily")]
        public override void DeleteResource(object targetResource)
        {
            Action action = null;

            if (targetResource is Application)
            {
                // All children should have been deleted manually by API consumer
                Application application = targetResource as Application;
                action = () =>
                {
                    // Deleting an application is committed on the store itself, while the other
                    // cases commit on their application.
                    this.AuthorizationStore.DeleteApplication(application.Name, Type.Missing);
                    this.AuthorizationStore.Submit(0, Type.Missing);
                };
            }
            else if (targetResource is Scope)
            {
                // All children should have been deleted manually by API consumer
                Scope scope = targetResource as Scope;
                action = () =>
                {
                    IAzApplication appDefinition = this.AuthorizationStore.OpenApplication(scope.ApplicationName, Type.Missing);
                    appDefinition.DeleteScope(scope.Name, Type.Missing);
                    appDefinition.Submit(0, Type.Missing);
                };
            }
            else if (targetResource is TaskDefinition)
            {
                TaskDefinition taskDefinition = targetResource as TaskDefinition;
                action = () =>
                {
                    IAzApplication appDefinition = this.AuthorizationStore.OpenApplication(taskDefinition.ApplicationName, Type.Missing);
                    appDefinition.DeleteTask(taskDefinition.Name, Type.Missing);
                    appDefinition.Submit(0, Type.Missing);
                };
            }
            else if (targetResource is RoleDefinition)
            {
                RoleDefinition roleDefinition = targetResource as RoleDefinition;

                action = () =>
                {
                    IAzApplication appDefinition = this.AuthorizationStore.OpenApplication(roleDefinition.ApplicationName, Type.Missing);
                    appDefinition.DeleteTask(roleDefinition.Name, Type.Missing);
                    appDefinition.Submit(0, Type.Missing);
                };
            }
            else if (targetResource is RoleAssignment)
            {
                RoleAssignment roleAssignment = targetResource as RoleAssignment;
                action = () =>
                {
                    IAzApplication appDefinition = this.AuthorizationStore.OpenApplication(roleAssignment.ApplicationName, Type.Missing);
                    IAzScope scopeDefinition = appDefinition.OpenScope(roleAssignment.ScopeName, Type.Missing);
                    IAzRole roleAssignmentDefinition = scopeDefinition.OpenRole(roleAssignment.Name, Type.Missing);
                    // Members are read as strings from the role's member array, and each is
                    // removed before the role itself is deleted from its scope.
                    foreach (string roleMember in (object[])roleAssignmentDefinition.Members)
                    {
                        roleAssignmentDefinition.DeleteMember(roleMember);
                    }

                    roleAssignmentDefinition.Submit(0, Type.Missing);
                    scopeDefinition.DeleteRole(roleAssignment.Name, Type.Missing);
                    scopeDefinition.Submit(0, Type.Missing);
                };
            }
            else if (targetResource is Identity)
            {
                // Deleting an identity changes nothing in the store; a membership is removed only
                // through RemoveReferenceFromCollection.
                action = () => { return; };
            }

            if (action != null)
            {
                this.ResourceActions.Add(action);
            }
        }

        /// <summary>
        /// Checks all three arguments, rejecting an empty propertyName like a null one, then queues
        /// removal of one member SID from a role assignment. Only the RoleAssignment and Identity
        /// pairing does anything; other pairings pass the checks and queue nothing.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily")]
        public override void RemoveReferenceFromCollection(object targetResource, string propertyName, object resourceToBeRemoved)
        {
            if (targetResource == null)
            {
                throw new ArgumentNullException("targetResource");
            }

            if (string.IsNullOrEmpty(propertyName))
            {
                throw new ArgumentNullException("propertyName");
            }

            if (resourceToBeRemoved == null)
            {
                throw new ArgumentNullException("resourceToBeRemoved");
            }

            if (targetResource is RoleAssignment && resourceToBeRemoved is Identity)
            {
                var identity = (Identity)resourceToBeRemoved;
                var roleAssignment = (RoleAssignment)targetResource;

                Action action = () =>
                {
                    IAzApplication appDefinition = this.AuthorizationStore.OpenApplication(roleAssignment.ApplicationName, Type.Missing);
                    IAzScope scopeDefinition = appDefinition.OpenScope(roleAssignment.ScopeName, Type.Missing);
                    IAzRole roleAssignmentDefinition = scopeDefinition.OpenRole(roleAssignment.Name, Type.Missing);

                    roleAssignmentDefinition.DeleteMember(identity.Sid, Type.Missing);
                    roleAssignmentDefinition.Submit(0, Type.Missing);
                };

                this.ResourceActions.Add(action);
            }
        }

        /// <summary>
        /// Only TaskData on a RoleAssignment is deferred into the store, as the role's description,
        /// with null stored as an empty string. Every other property is set at once on the
        /// in-memory object by reflection, giving the values that queued closures read when they
        /// run. A propertyName the type does not declare makes GetProperty return null, and the
        /// call then throws NullReferenceException.
        /// </summary>
        [SuppressMessage("Microsoft.Performance", "CA1800:DoNotCastUnnecessarily")]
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

            // propertyName is compared ordinally, so "taskdata" takes the reflection branch.
            if ((targetResource is RoleAssignment) && (propertyName.ToString() == "TaskData"))
            {
                RoleAssignment roleAssignment = targetResource as RoleAssignment;
                Action action = () =>
                {
                    IAzApplication appDefinition = this.AuthorizationStore.OpenApplication(roleAssignment.ApplicationName, Type.Missing);
                    IAzScope scopeDefinition = appDefinition.OpenScope(roleAssignment.ScopeName, Type.Missing);
                    IAzRole roleAssignmentDefinition = scopeDefinition.OpenRole(roleAssignment.Name, Type.Missing);
                    roleAssignmentDefinition.Description = (propertyValue == null)
                        ? string.Empty
                        : propertyValue.ToString();
                    roleAssignmentDefinition.Submit(0, Type.Missing);

                    scopeDefinition.Submit(0, Type.Missing);
                };

                this.ResourceActions.Add(action);
            }
            else
            {
                targetResource.GetType().GetProperty(propertyName).SetValue(targetResource, propertyValue, null);
            }
        }

        #endregion

        /// <summary>
        /// Equality and hashing both use only Sid, compared as ordinal strings; null identities
        /// throw ArgumentNullException instead of comparing equal.
        /// </summary>
        private class IdentityComparer : IEqualityComparer<Identity>
        {
            public int GetHashCode(Identity identity)
            {
                if (identity == null)
                {
                    throw new ArgumentNullException("identity");
                }

                return identity.Sid.GetHashCode();
            }

            public bool Equals(Identity left, Identity right)
            {
                if (left == null)
                {
                    throw new ArgumentNullException("left");
                }

                if (right == null)
                {
                    throw new ArgumentNullException("right");
                }

                return left.Sid == right.Sid;
            }
        }
    }
}
