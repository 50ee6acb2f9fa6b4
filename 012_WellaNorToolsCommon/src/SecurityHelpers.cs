using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Security.Principal;
using System.Reflection;
using WellaNor.Repository.RepositoryModel;
using WellaNor.Repository;
using WellaNor.Repository.SecurityModel;

namespace WellaNor.Tools.Common
{
    /// <summary>
    /// Utility class for working with security configuration settings and resources
    /// </summary>
    [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability",
        "CA1506:AvoidExcessiveClassCoupling", Justification = "Common utility class")]
    public static class SecurityHelpers
    {
        #region Public Methods

        /// <summary>
        /// Helper method to load a security configuration file and validate all contained settings
        /// </summary>
        /// <param name="configFileName">Configuration file to load and validate</param>
        /// <param name="httpRootRepository">Http Root Repository which defaults to null</param>
        /// <returns>Fully validated security configuration object</returns>
        public static securityConfig LoadAndValidateConfig(string configFileName, string httpRootRepository)
        {
            securityConfig config = GetSecurityConfig(configFileName);

            RepositoryModelEntities repositoryModelContext =
                ModelContextFactory.CreateModelContext<RepositoryModelEntities>(
                ModelContextFactory.GetModelDataUri("MetaModel", httpRootRepository));
            // With an unknown model name this is null, and the private overload dereferences
            // model.Name, which throws NullReferenceException rather than an argument error.
            var model = (from m in repositoryModelContext.Models.Expand(m => m.Entities)
                        where m.Name == config.model
                        select m).FirstOrDefault();

            return LoadAndValidateConfig(config, model);
        }

        /// <summary>
        /// Helper method to validate a security configuration object
        /// </summary>
        /// <param name="configFileName">File to load security configuration settings from</param>
        /// <param name="model">Model used for validation</param>
        /// <returns>Fully validated security configuration object</returns>
        public static securityConfig LoadAndValidateConfig(string configFileName, Model model)
        {
            securityConfig config = GetSecurityConfig(configFileName);
            return LoadAndValidateConfig(config, model);
        }

        /// <summary>
        /// Installs the given security configuration into the given security store
        /// </summary>
        /// <param name="config">Security configuration to install</param>
        /// <param name="httpRootRepository">Http Root Repository which defaults to null</param>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        public static void InstallSecurityConfig(securityConfig config, string httpRootRepository)
        {
            SecurityModelContext securityContext =
                ModelContextFactory.CreateModelContext<SecurityModelContext>(
                ModelContextFactory.GetModelDataUri("SecurityModel", httpRootRepository));
            // The application lookup below is by key: one that does not exist yet is a 404.
            securityContext.IgnoreResourceNotFoundException = true;

            RepositoryModelEntities dataContext =
                ModelContextFactory.CreateModelContext<RepositoryModelEntities>(
                ModelContextFactory.GetModelDataUri("MetaModel", httpRootRepository));

            // The expands load the task, role, scope, assignment and identity graphs that the Add
            // methods below compare against. Without them the existing-item checks see empty
            // collections and add duplicates.
            Application application = (from a in securityContext.Applications.Expand(a => a.TaskDefinitions)
                                              .Expand(a => a.RoleDefinitions.First().TaskDefinitions)
                                              .Expand(a => a.Scopes.First().RoleAssignments.First().RoleDefinition)
                                              .Expand(a => a.Scopes.First().RoleAssignments.First().Identities)
                                       where a.Name == config.application
                                       select a).FirstOrDefault();

            // First, not FirstOrDefault, so an unknown model name throws here before anything is
            // changed. Entities and their permissions are expanded so the entity lookup in
            // AddTaskDefinitions works on loaded data.
            Model model = (from m in dataContext.Models.Expand(m => m.Entities.First().EntityPermissions)
                          where m.Name == config.model
                          select m).First();

            // An application that does not exist yet is created under the config name and saved
            // along with everything else.
            if (application == null)
            {
                application = new Application()
                {
                    Name = config.application,
                };

                securityContext.AddToApplications(application);
            }

            // The order matters: roles link to tasks, and role assignments look up roles, so each
            // step needs the one before it.
            AddTaskDefinitions(securityContext, dataContext, config, application, model);
            AddRoleDefinitions(securityContext, config, application);
            AddRoleAssignments(securityContext, config, application);

            // Entity permissions are saved before the security store. If the second save fails,
            // the permissions written by the first stay in place.
            dataContext.SaveChanges();
            securityContext.SaveChanges();
        }

        /// <summary>
        /// Returns the security application associated with a model
        /// </summary>
        /// <param name="model">Model object to retrieve</param>
        /// <param name="httpRootRepository">Http Root Repository which defaults to null</param>
        /// <returns>Application associated with a model</returns>
        public static Application GetApplicationByModel(Model model, string httpRootRepository)
        {
            SecurityModelContext securityContext =
                ModelContextFactory.CreateModelContext<SecurityModelContext>(
                ModelContextFactory.GetModelDataUri("SecurityModel", httpRootRepository));

            // Name is the application's key, so the query is a key lookup: a missing application
            // is a 404, taken here as no result.
            securityContext.IgnoreResourceNotFoundException = true;
            var application = (from a in securityContext.Applications.Expand(a => a.TaskDefinitions)
                               where a.Name == model.AuthorizationStore
                               select a).FirstOrDefault();
            if (application == null)
            {
                throw Diagnostics.ArgumentException(
                    ToolStrings.ApplicationNotFoundForModel, model.Name, model.AuthorizationStore);
            }
            return application;
        }

        /// <summary>
        /// Returns the security application associated with a model
        /// </summary>
        /// <param name="model">Model object to retrieve</param>
        /// <returns>Application associated with a model</returns>
        public static Application GetApplicationByModel(Model model)
        {
            return GetApplicationByModel(model, null);
        }

        /// <summary>
        /// Returns the task definitions given an application
        /// </summary>
        /// <param name="model">Model to retrieve permissions information for</param>
        /// <param name="application">Security application to retrieve</param>
        /// <returns>Task definitions for the provided application</returns>
        public static securityConfigTask[] GetTaskDefinitions(Model model, Application application)
        {
            return GetTaskDefinitions(model, application, null);
        }

        /// <summary>
        /// Returns the task definitions given an application
        /// </summary>
        /// <param name="model">Model to retrieve permissions information for</param>
        /// <param name="application">Security application to retrieve</param>
        /// <param name="httpRootRepository">Http Root Repository which defaults to null</param>
        /// <returns>Task definitions for the provided application</returns>
        public static securityConfigTask[] GetTaskDefinitions(Model model, Application application,
            string httpRootRepository)
        {
            List<securityConfigTask> allTasks = new List<securityConfigTask>();

            RepositoryModelEntities dataContext =
                ModelContextFactory.CreateModelContext<RepositoryModelEntities>(
                ModelContextFactory.GetModelDataUri("MetaModel", httpRootRepository));

            foreach (var taskDefinition in application.TaskDefinitions)
            {
                var configTask = new securityConfigTask()
                {
                    name = taskDefinition.Name,
                };

                var configTaskPermissions = new List<securityConfigTaskPermission>();

                var entityPermissions = from ea in dataContext.EntityPermissions
                                                                .Expand(ea => ea.EntityPermissionFilters)
                                                                .Expand(ea => ea.Entity)
                                        where ea.TaskName == taskDefinition.Name &&
                                              ea.Entity.Model.Name == model.Name
                                        select ea;
                foreach (var ea in entityPermissions)
                {
                    var permission = new securityConfigTaskPermission()
                    {
                        type = (securityConfigTaskPermissionType)Enum.Parse(
                            typeof(securityConfigTaskPermissionType), ea.PermissionType, true),
                        entity = ea.Entity.Name,
                    };

                    var permissionFilters = new List<securityConfigTaskPermissionEntityFilter>();
                    foreach (var eaf in ea.EntityPermissionFilters)
                    {
                        securityConfigTaskPermissionEntityFilter permissionFilter =
                            new securityConfigTaskPermissionEntityFilter()
                            {
                                property = eaf.PropertyName,
                                expression = eaf.Expression,
                                value = eaf.Value
                            };
                        permissionFilters.Add(permissionFilter);
                    }
                    permission.entityFilter = permissionFilters.ToArray();

                    configTaskPermissions.Add(permission);
                }
                configTask.permission = configTaskPermissions.ToArray();

                allTasks.Add(configTask);
            }

            return allTasks.ToArray();
        }

        /// <summary>
        /// Returns all the role definitions for the given model.
        /// </summary>
        /// <param name="model">Model to retrieve roles from.</param>
        /// <returns>Roles found</returns>
        public static securityConfigRole[] GetRoleDefinitions(Model model)
        {
            return GetRoleDefinitions(model, null);
        }

        /// <summary>
        /// Returns all the role definitions for the given model.
        /// </summary>
        /// <param name="model">Model to retrieve roles from.</param>
        /// <param name="httpRootRepository">Http Root Repository which defaults to null</param>
        /// <returns>Roles found</returns>
        public static securityConfigRole[] GetRoleDefinitions(Model model, string httpRootRepository)
        {
            List<securityConfigRole> allRoles = new List<securityConfigRole>();

            SecurityModelContext securityContext =
                ModelContextFactory.CreateModelContext<SecurityModelContext>(
                ModelContextFactory.GetModelDataUri("SecurityModel", httpRootRepository));

            var roleDefinitions = from rd in securityContext.RoleDefinitions
                                                                .Expand(rd => rd.TaskDefinitions)
                           where rd.ApplicationName == model.AuthorizationStore
                           select rd;

            foreach (var roleDefinition in roleDefinitions)
            {
                var taskNames = new List<string>();
                foreach (var taskDefinition in roleDefinition.TaskDefinitions)
                {
                    taskNames.Add(taskDefinition.Name);
                }
                allRoles.Add(new securityConfigRole()
                    {
                        name = roleDefinition.Name,
                        task = taskNames.ToArray(),
                    });
            }

            return allRoles.ToArray();
        }

        /// <summary>
        /// Returns all the roles and identity assignments for scopes associated with
        /// a given model
        /// </summary>
        /// <param name="model">Model to retrieve roles from.</param>
        /// <returns>Scopes, Roles and identities found</returns>
        public static securityConfigRoleAssignments[] GetRoleAssignments(Model model)
        {
            return GetRoleAssignments(model, null);
        }

        /// <summary>
        /// Returns all the roles and identity assignments for scopes associated with
        /// a given model
        /// </summary>
        /// <param name="model">Model to retrieve roles from.</param>
        /// <param name="httpRootRepository">Http Root Repository which defaults to null</param>
        /// <returns>Scopes, Roles and identities found</returns>
        public static securityConfigRoleAssignments[] GetRoleAssignments(Model model, string httpRootRepository)
        {
            List<securityConfigRoleAssignments> allAssignments = new List<securityConfigRoleAssignments>();

            SecurityModelContext securityContext =
                ModelContextFactory.CreateModelContext<SecurityModelContext>(
                ModelContextFactory.GetModelDataUri("SecurityModel", httpRootRepository));

            var scopes = from s in securityContext.Scopes.Expand(s => s.RoleAssignments.First().Identities)
                                                         .Expand(s => s.RoleAssignments.First().RoleDefinition)
                                               where s.ApplicationName == model.AuthorizationStore
                         select s;

            foreach (Scope scope in scopes)
            {
                var allRoleAssignments = new List<securityConfigRoleAssignmentsRoleAssignment>();
                foreach (RoleAssignment roleAssignment in scope.RoleAssignments)
                {
                    var allIdentities = new List<string>();
                    foreach (Identity identity in roleAssignment.Identities)
                    {
                        allIdentities.Add(identity.Name);
                    }
                    var assignment = new securityConfigRoleAssignmentsRoleAssignment()
                    {
                        role = roleAssignment.RoleDefinition.Name,
                        identity = allIdentities.ToArray(),
                    };

                    allRoleAssignments.Add(assignment);
                }
                securityConfigRoleAssignments roleAssignments = new securityConfigRoleAssignments()
                    {
                        scope = scope.Name,
                        roleAssignment = allRoleAssignments.ToArray(),
                    };
                allAssignments.Add(roleAssignments);
            }
            return allAssignments.ToArray();
        }

        /// <summary>
        /// Outputs a security configuration object to the requested XML file.
        /// </summary>
        /// <param name="config">Configuration object to serialize</param>
        /// <param name="fileName">File name to output contents to</param>
        public static void OutputSecurityConfig(securityConfig config, string fileName)
        {
            // Output should be indented and new lines on each discrete section
            var settings = new XmlWriterSettings
            {
                Indent = true
            };

            // XmlWriter.Create overwrites an existing file.
            using (XmlWriter writer = XmlWriter.Create(fileName, settings))
            {
                XmlSerializer serializer = new XmlSerializer(typeof(securityConfig));

                // Use default xmlns
                serializer.Serialize(writer, config);
            }
        }

        /// <summary>
        /// Converts a user name into a SID representation.  Handles three special cases.  "Everyone",
        /// and "World" are now the same sid.  "BUILTIN\Administrators" was special cased because
        /// Hyper-V uses this as a default for some ACLs, but this won't resolve to the proper SID.  We
        /// just special case it instead.
        /// </summary>
        /// <param name="userName">User name of account to look up</param>
        /// <returns>SID for the given account</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Naming", "CA2204:Literals should be spelled correctly", MessageId = "DetermineSid")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", MessageId = "System.Console.WriteLine(System.String,System.Object,System.Object)")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Globalization", "CA1303:Do not pass literals as localized parameters", MessageId = "System.Console.WriteLine(System.String,System.Object)")]
        public static string DetermineSid(string userName)
        {
            // An exact, case-sensitive match, so "everyone" goes through the normal account lookup
            // instead.
            if (userName == "Everyone" || userName == "World")
            {
                return new SecurityIdentifier(WellKnownSidType.WorldSid, null).Value;
            }
            if (userName == "BUILTIN\\Administrators")
            {
                return new SecurityIdentifier(WellKnownSidType.BuiltinAdministratorsSid, null).Value;
            }
            // Translate throws IdentityNotMappedException when the account cannot be resolved;
            // callers depend on that exception.
            return new NTAccount(userName).Translate(typeof(SecurityIdentifier)).Value;
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Method with the intent of validating that a security configuration setting matches all requirements.
        /// </summary>
        /// <returns>Whether or not the provided configuration object is valid</returns>
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "sid")]
        private static securityConfig LoadAndValidateConfig(securityConfig config, Model model)
        {
            // Check that the given model name matches the configuration model name
            if (model.Name != config.model)
            {
                // This runs before the null checks below. It also assumes model is not null.
                throw Diagnostics.ArgumentException(ToolStrings.SecurityConfigModelNameMustMatch);
            }

            if (config.tasks != null)
            {
                foreach (var task in config.tasks)
                {
                    if (task.permission != null)
                    {
                        foreach (var permission in task.permission)
                        {
                            // Check to make sure that all entities specified as part of permission collections
                            // exist as part of the provided model.
                            if (!model.Entities.Any(e => e.Name == permission.entity))
                            {
                                throw Diagnostics.ArgumentException(ToolStrings.SecurityConfigEntityNotFound,
                                    permission.entity, config.model);
                            }

                            // Property expressions are validated when loaded as part of the model
                            // because individual entity properties are not easily discoverable 
                            // or parsable without extensive reflection.
                        }
                    }
                }

                // RepositoryModelValidatorBase.cs will assume the Task roles have been added. 
                // For this reason validation that TaskDefinitions contain the required roles will fail. Therefore
                // we need to assume the roles are in TaskDefinitions by using ToolStrings.TaskManage....
                var allTasks = from t in config.tasks select t.name;
                if (config.roles != null)
                {
                    var distinctTasks = allTasks.Distinct();
                    foreach (var configRoleDefinition in config.roles)
                    {
                        if (configRoleDefinition.task != null)
                        {
                            foreach (string taskName in configRoleDefinition.task)
                            {
                                // Ensure that all tasks have a valid task definition
                                if (!distinctTasks.Any(t => t == taskName) &&
                                    (taskName != ToolStrings.TaskManageApplicationSecurityInformation &&
                                     taskName != ToolStrings.TaskManageScopeSecurityInformation &&
                                     taskName != ToolStrings.TaskManageModelSecurityInformation))
                                {
                                    throw Diagnostics.ArgumentException(ToolStrings.SecurityConfigTaskInRoleNotFound,
                                        taskName);
                                }
                            }
                        }
                    }
                }
            }
            if (config.roleAssignments != null)
            {
                // Flattens every identity across all scopes and assignments, skipping null arrays
                // at each level.
                var allIdentities = from ra in config.roleAssignments
                                    where ra.roleAssignment != null
                                    from r in ra.roleAssignment
                                    where r.identity != null
                                    from i in r.identity
                                    select i;

                foreach (var identity in allIdentities)
                {
                    try
                    {
                        // The SID is not used; this call only proves that the name resolves. Any
                        // exception is reported as a SID resolution error for that identity.
                        var sid = SecurityHelpers.DetermineSid(identity);
                    }
                    catch
                    {
                        throw Diagnostics.ArgumentException(ToolStrings.SecurityConfigCannotResolveSid, identity);
                    }
                }
            }

            return config;
        }

        /// <summary>
        /// Internal helper method to load a security configuration object from file
        /// </summary>
        /// <param name="configFilename">File to load</param>
        /// <returns>Configuration information present in file</returns>
        private static securityConfig GetSecurityConfig(string configFilename)
        {
            securityConfig configInfo;
            IEnumerable<string> reasonsInvalid;

            // When the file is invalid, only the first schema message is reported.
            if (!IsValidSecurityConfig(configFilename, out reasonsInvalid))
            {
                throw Diagnostics.InvalidOperationException(
                    ToolStrings.SecurityFileFormattedIncorrectly, configFilename, reasonsInvalid.First());
            }

            XmlSerializer serializer = new XmlSerializer(typeof(securityConfig));
            using (XmlReader reader = XmlReader.Create(configFilename))
            {
                // With "as", a root element of another type yields null rather than an exception,
                // and the check below handles that case.
                configInfo = serializer.Deserialize(reader) as securityConfig;
            }

            if (configInfo == null)
            {
                throw Diagnostics.InvalidOperationException(ToolStrings.SecurityConfigFileNotLoaded, configFilename);
            }

            return configInfo;
        }

        /// <summary>
        /// Determines if a security configuration file contains properties which match the XSD schema provided
        /// </summary>
        /// <param name="configFilename">Name of the file containing the security configuration data</param>
        /// <param name="reasonsInvalid">List of exceptions thrown while trying to load the file with schema</param>
        /// <returns>True if the file complies to the schema provided, false if any issues are present</returns>
        private static bool IsValidSecurityConfig(string configFilename,
            out IEnumerable<string> reasonsInvalid)
        {
            bool isValid = true;
            XmlReaderSettings settings = new XmlReaderSettings();

            var reasons = new List<string>();

            Assembly assembly = Assembly.GetExecutingAssembly();
            // Returns null if the embedded resource name does not match. The name has to stay in
            // step with the project's default namespace and folder.
            Stream stream = assembly.GetManifestResourceStream(
                "WellaNor.Tools.Common.Schemas.SecurityConfig.xsd");

            // Any problem reading the schema, including warnings, stops the load.
            XmlSchema schema = XmlSchema.Read(stream,
                (object o, ValidationEventArgs e) =>
                {
                    throw Diagnostics.InvalidOperationException(ToolStrings.FailedToLoadSecurityConfigSchema);
                });

            settings.Schemas.Add(schema);
            // This handler gets both errors and warnings, so a warning also marks the file
            // invalid.
            settings.ValidationType = System.Xml.ValidationType.Schema;

            // Build our list of reasons why this fails based on the schema engine 
            // See http://msdn.microsoft.com/en-us/library/system.xml.schema.xmlschemavalidationexception.aspx
            // for further details
            settings.ValidationEventHandler += delegate(
                object o, ValidationEventArgs args)
            {
                reasons.Add(args.Message);
            };

            using (XmlReader reader = XmlReader.Create(configFilename, settings))
            {
                // The whole document has to be read for the validator to report every error.
                while (reader.Read())
                {
                    // No need to do anything here since the delegate will do the work for us
                }

                if (reasons.Count > 0)
                {
                    isValid = false;
                    reasonsInvalid = reasons;
                }
                else
                {
                    // The out value is null when the file is valid, so callers read it only after
                    // a false return.
                    reasonsInvalid = null;
                }
            }

            return isValid;
        }

        /// <summary>
        /// Adds the reserved tasks to the given application.  This method requires that both the security store context 
        /// and a given application exist.
        /// </summary>
        /// <param name="securityContext">Context holding application to add tasks into</param>
        /// <param name="application">Security application where tasks will be stored</param>
        private static void AddDefaultTasks(SecurityModelContext securityContext, Application application)
        {
            var taskDefinitions =
                (from t in application.TaskDefinitions select t).ToList();

            // Checked against a snapshot, so a reserved task that is already present is never
            // added a second time. The new task is added to both the context and the in-memory
            // collection so later lookups in this call can see it.
            if (!taskDefinitions.Exists(t => t.Name == ToolStrings.TaskManageScopeSecurityInformation))
            {
                var task = new TaskDefinition()
                {
                    Name = ToolStrings.TaskManageScopeSecurityInformation,
                    ApplicationName = application.Name
                };
                securityContext.AddToTaskDefinitions(task);
                application.TaskDefinitions.Add(task);
            }

            if (!taskDefinitions.Exists(t => t.Name == ToolStrings.TaskManageApplicationSecurityInformation))
            {
                var task = new TaskDefinition()
                {
                    Name = ToolStrings.TaskManageApplicationSecurityInformation,
                    ApplicationName = application.Name

                };
                securityContext.AddToTaskDefinitions(task);
                application.TaskDefinitions.Add(task);
            }
            if (!taskDefinitions.Exists(t => t.Name == ToolStrings.TaskManageModelSecurityInformation))
            {
                var task = new TaskDefinition()
                {
                    Name = ToolStrings.TaskManageModelSecurityInformation,
                    ApplicationName = application.Name
                };
                securityContext.AddToTaskDefinitions(task);
                application.TaskDefinitions.Add(task);
            }
        }

        /// <summary>
        /// Adds the tasks in the configuration settings to the given application in the provided model 
        /// </summary>
        /// <param name="securityContext">Context where task objects will be added to</param>
        /// <param name="dataContext">Context where formal data models have been stored</param>
        /// <param name="config">Configuration information to get task definitions from</param>
        /// <param name="application">Application where task definitions will be added to</param>
        /// <param name="model">Model where permissions will be defined based on all the entities it contains</param>
        private static void AddTaskDefinitions(SecurityModelContext securityContext,
            RepositoryModelEntities dataContext, securityConfig config, Application application, Model model)
        {
            // Snapshot taken before AddDefaultTasks runs, so reserved tasks added there are not in
            // this list; the config task loop below only checks names against it.
            var taskDefinitions = (from t in application.TaskDefinitions select t).ToList();

            // ToDictionary throws if two entities share a name. The lookup into it below throws
            // KeyNotFoundException for an unknown entity, which validation rules out by checking
            // every permission entity against model.Entities first.
            var modelEntities = (from me in model.Entities select me)
                                .ToDictionary(e => e.Name, e => e);

            if (config.tasks != null)
            {
                // Reserved tasks are added only when the config has a tasks section, so a config
                // with roles but no tasks installs none of them.
                AddDefaultTasks(securityContext, application);

                foreach (securityConfigTask configTask in config.tasks)
                {
                    // Existing task definitions are reused by name. Adding the new one to the
                    // local list keeps a name repeated in the config from creating a second
                    // definition.
                    if (!taskDefinitions.Exists(t => t.Name == configTask.name))
                    {
                        var taskDefinition = new TaskDefinition()
                        {
                            Name = configTask.name,
                            ApplicationName = application.Name
                        };
                        securityContext.AddToTaskDefinitions(taskDefinition);
                        taskDefinitions.Add(taskDefinition);
                        application.TaskDefinitions.Add(taskDefinition);
                    }

                    if (configTask.permission != null)
                    {
                        foreach (var permission in configTask.permission)
                        {
                            // A permission already stored on the entity for this task and type is
                            // kept as it is, so installing the same config twice stores each
                            // permission once.
                            if (modelEntities[permission.entity].EntityPermissions.Any(p =>
                                p.TaskName == configTask.name &&
                                string.Equals(p.PermissionType, permission.type.ToString(),
                                    StringComparison.OrdinalIgnoreCase)))
                            {
                                continue;
                            }
                            var entityPermission = new EntityPermission()
                                {
                                    Entity = modelEntities[permission.entity],
                                    TaskName = configTask.name,
                                    PermissionType = permission.type.ToString(),
                                };
                            dataContext.AddToEntityPermissions(entityPermission);
                            // SetLink records the Entity navigation on the service. Without it,
                            // only the in-memory reference is set and the association is not
                            // saved.
                            dataContext.SetLink(entityPermission, p => p.Entity, entityPermission.Entity);

                            if (permission.entityFilter != null)
                            {
                                foreach (var entityFilter in permission.entityFilter)
                                {
                                    var repositoryEntityFilter = new EntityPermissionFilter()
                                        {
                                            EntityPermission = entityPermission,
                                            PropertyName = entityFilter.property,
                                            Expression = entityFilter.expression,
                                            Value = entityFilter.value
                                        };
                                    dataContext.AddToEntityPermissionFilters(repositoryEntityFilter);
                                    // The filter is linked to its parent permission the same way.
                                    // Both are new in this context and are saved together by
                                    // dataContext.SaveChanges.
                                    dataContext.SetLink(repositoryEntityFilter, ef => ef.EntityPermission,
                                        entityPermission);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Updates a security store information to include role definition information
        /// </summary>
        /// <param name="securityContext">Context for security store object</param>
        /// <param name="config">Configuration information to include in the store</param>
        /// <param name="application">Application to place the role information under</param>
        private static void AddRoleDefinitions(SecurityModelContext securityContext,
            securityConfig config, Application application)
        {
            if (config.roles != null)
            {
                // Local copy so that roles created in this loop are found again if a later config
                // entry has the same name.
                var roleDefinitions = (from r in application.RoleDefinitions select r).ToList();
                var taskDefinitions = (from t in application.TaskDefinitions select t).ToList();

                foreach (securityConfigRole configRoleDefinition in config.roles)
                {
                    var roleDefinition = roleDefinitions.FirstOrDefault(
                        rd => rd.Name == configRoleDefinition.name);
                    if (roleDefinition == null)
                    {
                        roleDefinition = new RoleDefinition()
                        {
                            Name = configRoleDefinition.name,
                            ApplicationName = application.Name
                        };
                        securityContext.AddToRoleDefinitions(roleDefinition);
                        application.RoleDefinitions.Add(roleDefinition);
                    }
                    if (configRoleDefinition.task != null)
                    {
                        // Distinct keeps a task that is listed twice in one role from being linked
                        // twice.
                        foreach (string configTask in configRoleDefinition.task.Distinct())
                        {
                            // Only links that were loaded through the Expand in
                            // InstallSecurityConfig are seen here. Links added earlier in this
                            // call are not, but Distinct covers repeats within one role.
                            TaskDefinition roleTask =
                                roleDefinition.TaskDefinitions.Where(t => t.Name == configTask).FirstOrDefault();

                            if (roleTask == null)
                            {
                                // First throws InvalidOperationException if the role names a task
                                // that is neither already on the application nor in config.tasks;
                                // the reserved manage tasks pass validation but exist here only if
                                // config.tasks was non-null, because AddDefaultTasks runs only
                                // then.
                                var taskDefinition = taskDefinitions.First(t => t.Name == configTask);
                                securityContext.AddLink(roleDefinition, rd => rd.TaskDefinitions, taskDefinition);
                            }
                        }
                    }
                    // This adds the role again even when it was found in the list, so the list can
                    // hold duplicates; FirstOrDefault still returns the first match.
                    roleDefinitions.Add(roleDefinition);
                }
            }
        }

        /// <summary>
        /// Updates a security store information to include role assignment information
        /// </summary>
        /// <param name="securityContext">Context for security store object</param>
        /// <param name="config">Configuration information to include in the store</param>
        /// <param name="application">Application to place the role information under</param>
        private static void AddRoleAssignments(SecurityModelContext securityContext,
            securityConfig config, Application application)
        {
            if (config.roleAssignments != null)
            {
                var scopes = (from s in application.Scopes select s).ToList();
                var identities = new List<Identity>();
                // Queried straight from the store rather than through application.Scopes, so
                // assignments that already exist are matched by role name and scope name.
                // Assignments created in this call are not added to this list, so the same role
                // and scope listed twice in the config create two assignments.
                var roleAssignments = (from r in securityContext.RoleAssignments
                                                .Expand(r => r.Identities)
                                       where r.ApplicationName == application.Name
                                       select r).ToList();

                foreach (securityConfigRoleAssignments configRoleAssignments in config.roleAssignments)
                {
                    var scope = scopes.Where(s => s.Name == configRoleAssignments.scope).FirstOrDefault();
                    if (scope == null)
                    {
                        scope = new Scope()
                        {
                            Name = configRoleAssignments.scope,
                            ApplicationName = application.Name
                        };

                        scopes.Add(scope);
                        securityContext.AddToScopes(scope);
                    }

                    if (configRoleAssignments.roleAssignment != null)
                    {
                        foreach (var configInnerRoleAssigments in configRoleAssignments.roleAssignment)
                        {
                            // RoleDefinition must have been expanded on each loaded assignment; if
                            // it is null, this throws NullReferenceException.
                            var roleAssignment = roleAssignments.FirstOrDefault(ra => (ra.RoleDefinition.Name == configInnerRoleAssigments.role
                                && ra.ScopeName == scope.Name));
                            if (roleAssignment == null)
                            {
                                // First throws if the role is not defined on the application.
                                // AddRoleDefinitions runs before this method so that roles defined
                                // in the same config are found here.
                                var roleDefinition = application.RoleDefinitions
                                            .Where(rd => rd.Name == configInnerRoleAssigments.role).First();

                                roleAssignment = new RoleAssignment()
                                {
                                    Name = configInnerRoleAssigments.role,
                                    ApplicationName = application.Name,
                                    ScopeName = scope.Name,
                                    RoleDefinition = roleDefinition,
                                };

                                securityContext.AddToRoleAssignments(roleAssignment);
                                // SetLink is needed so the reference to the role definition is
                                // saved along with the new assignment.
                                securityContext.SetLink(roleAssignment, ra => ra.RoleDefinition,
                                    roleAssignment.RoleDefinition);
                            }

                            if (configInnerRoleAssigments.identity != null)
                            {
                                foreach (var configIdentity in configInnerRoleAssigments.identity)
                                {
                                    // DetermineSid throws for a name that cannot be resolved;
                                    // validation has already resolved every identity once, so a
                                    // failure here means the account lookup changed between the
                                    // two calls.
                                    string sid = DetermineSid(configIdentity);
                                    // The comparison is by SID rather than by name, so "Everyone"
                                    // and "World" count as the same identity.
                                    if (!roleAssignment.Identities.Any(i => i.Sid == sid))
                                    {
                                        // Runs one store query for each identity that is not yet
                                        // linked.
                                        Identity identity = (from i in securityContext.Identities
                                                             where i.Sid == sid
                                                             select i).FirstOrDefault();
                                        if (identity == null)
                                        {
                                            // Identities created earlier in this call are not in
                                            // the store until SaveChanges, so the local list stops
                                            // a second Identity with the same SID being created.
                                            identity = identities.FirstOrDefault(s => s.Sid == sid);
                                            if (identity == null)
                                            {
                                                identity = new Identity()
                                                {
                                                    Name = configIdentity,
                                                    Sid = sid
                                                };
                                                // The new Identity is attached rather than added, so
                                                // the context tracks it as an existing entity and
                                                // issues no insert for it.
                                                securityContext.AttachTo("Identities",
                                                    identity);
                                                identities.Add(identity);
                                            }

                                        }
                                        roleAssignment.Identities.Add(identity);
                                        // The collection add updates the in-memory graph so the
                                        // Any check above sees it; AddLink is what records the
                                        // association for SaveChanges.
                                        securityContext.AddLink(roleAssignment, ra => ra.Identities, identity);
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }
        #endregion
    }
}
