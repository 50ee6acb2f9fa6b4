namespace WellaNor.Tools.Common {
    using System;
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Text;
    using System.Xml;
    using System.Xml.Schema;
    using System.Xml.Serialization;

    using WellaNor.Repository;
    using WellaNor.Repository.RepositoryModel;

    using Ionic.Zip;

    /// <summary>
    /// Helper methods for packages.
    /// </summary>
    [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
    public static class PackageHelpers {
        #region Constants and Fields

        /// <summary>
        /// The package extension.
        /// </summary>
        private const string PackageExtension = ".model";

        /// <summary>
        /// The import config filename convention.
        /// </summary>
        private const string ImportConfigConvention = "-ImportConfig.xml";

        /// <summary>
        /// The security config filename convention.
        /// </summary>
        private const string SecurityConfigConvention = "{0}-SecurityConfig.xml";

        /// <summary>
        /// The event config filename convention.
        /// </summary>
        private const string EventConfigConvention = "{0}-EventConfig.xml";

        /// <summary>
        /// The schedule config filename convention.
        /// </summary>
        private const string ScheduleConfigConvention = "{0}-ScheduleConfig.xml";
       
        /// <summary>
        /// The workflow filename convention.
        /// </summary>
        private const string WorkflowConvention = "{0}.xaml";

        #endregion

        #region Public Methods and Operators

        /// <summary>
        /// Creates a package.
        /// </summary>
        /// <param name="packageDefinitionConfigFile">
        /// The package definition config file.
        /// </param>
        /// <param name="outputPath">
        /// The output path.
        /// </param>
        /// <param name="httpRootRepository">
        /// The http root repository.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// If packageDefinitionconfigFile is null or blank, then an exception is thrown.
        /// </exception>
        /// <exception cref="DirectoryNotFoundException">
        /// If outputPath is specified, then it must point to a directory that exists. Otherwise, and exception is thrown.
        /// </exception>
        /// <exception cref="InvalidOperationException">
        /// If outputPath is specified and points to a file, then an exception is thrown.
        /// </exception>
        [SuppressMessage("Microsoft.Maintainability", "CA1502:AvoidExcessiveComplexity")]
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
        [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "System.Boolean.TryParse(System.String,System.Boolean@)")]
        public static void CreatePackage(string packageDefinitionConfigFile, string outputPath, string httpRootRepository) {
            if (string.IsNullOrWhiteSpace(packageDefinitionConfigFile)) {
                throw new ArgumentNullException("packageDefinitionConfigFile");
            }

            // An empty outputPath is allowed and means the current directory, resolved later. A
            // non-empty outputPath must be an existing directory; a path to a file gets its own
            // exception.
            if (string.IsNullOrWhiteSpace(outputPath) == false && Directory.Exists(outputPath) == false) {
                if (File.Exists(outputPath)) {
                    throw new InvalidOperationException(ToolStrings.DirectoryPathExpected);
                }

                throw new DirectoryNotFoundException(
                    string.Format(CultureInfo.CurrentUICulture, ToolStrings.OutputPathNotFound, outputPath));
            }

            var definition = LoadPackageCreationConfigFile(packageDefinitionConfigFile);

            // Start constructing the new import config.
            var import = new packageImport {
                    name = definition.name,
                    packagedAssemblies = new packageImportAssembly[0],
                    packagedWorkflows = new packageImportWorkflow[0],
                    packagedFiles = new packageImportFile[0],
            };

            // These stay null unless includeEvents or includeSchedules is set. They are created
            // lazily on the first workflow, so a definition with no workflows writes no config
            // file.
            eventConfig ec = null;
            scheduleConfig sc = null;

            // Create temp directory.
            var pkgDir = GetPackageDirectory(definition.name);

            // Start working with the definition packagedAssemblies and retrieving the package contents.
            var pkgAssemblies = new List<packageImportAssembly>();
            
            foreach (var pkgAssembly in definition.packagedAssemblies) {
                // GetAssembly may return null for an unknown file name.
                var assembly = GetAssembly(pkgAssembly.Value, httpRootRepository);

                if (assembly == null) {
                    throw Diagnostics.InvalidOperationException(ToolStrings.FileNotFound, pkgAssembly.Value);
                }

                File.WriteAllBytes(Path.Combine(pkgDir.FullName, pkgAssembly.Value), assembly.Content);

                // Add to the import config list.
                pkgAssemblies.Add(new packageImportAssembly {
                        Value = pkgAssembly.Value,
                        model = pkgAssembly.model
                });

                // Determine whether the package is a model.
                bool model;
                // An absent or non-boolean model value is treated as false and ignored, which is
                // why CA1806 is suppressed.
                bool.TryParse(pkgAssembly.model, out model);

                if (model) {
                    // Returns an empty string when no model matches the assembly file name. That
                    // empty name is passed to ExportModelConfig unchanged.
                    var modelName = GetModelNameForAssembly(pkgAssembly.Value, httpRootRepository);
                    // Every model assembly exports to the same "{name}-SecurityConfig.xml" path.
                    // With more than one model assembly, only the config from the last one remains
                    // in the package.
                    ModelHelpers.ExportModelConfig(
                        modelName,
                        Path.Combine(pkgDir.FullName, string.Format(CultureInfo.InvariantCulture, SecurityConfigConvention, import.name)),
                        httpRootRepository);
                }
            }

            // Attach the packaged assemblies we've found to the import.
            import.packagedAssemblies = pkgAssemblies.ToArray();

            // Start working with the definition packagedWorkflows and retrieving the package contents.
            var pkgWorkflows = new List<packageImportWorkflow>();
            
            foreach (var pkgWorkflow in definition.packagedWorkflows.workflow) {
                var workflow = GetWorkflow(pkgWorkflow.Value, httpRootRepository);

                if (workflow == null) {
                    throw Diagnostics.InvalidOperationException(ToolStrings.WorkflowNotFound, pkgWorkflow.Value);
                }

                // Each workflow is stored as "{name}.xaml". ImportPackage rebuilds the same name
                // from the import config, so the two conventions must stay in step.
                File.WriteAllText(Path.Combine(pkgDir.FullName, string.Format(CultureInfo.InvariantCulture, WorkflowConvention, pkgWorkflow.Value)), workflow.XamlDefinition);

                // Add to the import config list.
                pkgWorkflows.Add(new packageImportWorkflow {
                        Value = pkgWorkflow.Value,
                        skills =
                            definition.packagedWorkflows.includeSkills
                                ? string.Join(",", workflow.Skills.Select(s => s.Name))
                                : null,
                        description = pkgWorkflow.description
                });

                // Determine whether events for this workflow should be packaged.
                if (definition.packagedWorkflows.includeEvents) {
                    if (ec == null) {
                        ec = new eventConfig {
                            entityEvent = new eventConfigEntityEvent[0]
                        };
                    }

                    var localEc = GetEventsForWorkflow(pkgWorkflow.Value, httpRootRepository);

                    if (localEc != null) {
                        // All per-workflow configs carry the fixed version "1.0", so overwriting
                        // the version on each merge leaves it unchanged.
                        ec.version = localEc.version;
                        // Union removes duplicates only by reference equality on these generated
                        // objects, so in practice it concatenates.
                        ec.entityEvent = ec.entityEvent.Union(localEc.entityEvent).ToArray();
                    }
                }

                // Determine whether schedules for this workflow should be packaged.
                if (definition.packagedWorkflows.includeSchedules) {
                    if (sc == null) {
                        sc = new scheduleConfig { scheduleWorkflow = new scheduleConfigScheduleWorkflow[0] };
                    }

                    var localSc = GetSchedulesForWorkflow(pkgWorkflow.Value, httpRootRepository);

                    if (localSc != null) {
                        sc.version = localSc.version;
                        sc.scheduleWorkflow = sc.scheduleWorkflow.Union(localSc.scheduleWorkflow).ToArray();
                    }
                }
            }

            import.packagedWorkflows = pkgWorkflows.ToArray();

            // Dump all files into the package.
            var pkgFiles = new List<packageImportFile>();
            
            foreach (var pkgFile in definition.packagedFiles) {
                var file = GetFile(pkgFile.Value, httpRootRepository);

                if (file == null) {
                    throw Diagnostics.InvalidOperationException(ToolStrings.FileNotFound, pkgFile.Value);
                }

                // Assemblies and files are written under their repository file names in the same
                // directory. If two of them share a name, the later one overwrites the earlier.
                File.WriteAllBytes(Path.Combine(pkgDir.FullName, pkgFile.Value), file.Content);

                // Add to the import config list.
                pkgFiles.Add(new packageImportFile {
                        description = pkgFile.description,
                        Value = pkgFile.Value
                });
            }

            import.packagedFiles = pkgFiles.ToArray();
            
            // If we picked up events for the associated workflows, then add them.
            if (ec != null && ec.entityEvent.Count() != 0) {
                // The event and schedule files use definition.name, while the import config and
                // archive use import.name. The two are set equal at the start of this method.
                var eventConfigFile = Path.Combine(pkgDir.FullName, string.Format(CultureInfo.InvariantCulture, EventConfigConvention, definition.name));
                using (var writer = XmlWriter.Create(eventConfigFile, new XmlWriterSettings { Encoding = Encoding.UTF8 })) {
                    var serializer = new XmlSerializer(typeof(eventConfig));
                    serializer.Serialize(writer, ec);
                    writer.Flush();
                }
            }

            // If we picked up schedules for the associated workflows, then add them.
            if (sc != null && sc.scheduleWorkflow.Count() != 0) {
                var scheduleConfigFile = Path.Combine(pkgDir.FullName, string.Format(CultureInfo.InvariantCulture, ScheduleConfigConvention, definition.name));
                using (var writer = XmlWriter.Create(scheduleConfigFile, new XmlWriterSettings { Encoding = Encoding.UTF8 })) {
                    var serializer = new XmlSerializer(typeof(scheduleConfig));
                    serializer.Serialize(writer, sc);
                    writer.Flush();
                }
            }

            // Add the import configuration.
            var importConfigFile = Path.Combine(pkgDir.FullName, string.Format(CultureInfo.InvariantCulture, "{0}{1}", import.name, ImportConfigConvention));

            using (var writer = XmlWriter.Create(importConfigFile, new XmlWriterSettings { Encoding = Encoding.UTF8 })) {
                var serializer = new XmlSerializer(typeof(packageImport));
                serializer.Serialize(writer, import);
                writer.Flush();
            }

            // Now move everything together.
            if (string.IsNullOrWhiteSpace(outputPath)) {
                // The archive is named "{package name}.model". An existing file at that path is
                // overwritten by Save.
                outputPath = Path.Combine(Environment.CurrentDirectory, string.Format(CultureInfo.InvariantCulture, "{0}{1}", import.name, PackageExtension));
            } else {
                outputPath = Path.Combine(outputPath, string.Format(CultureInfo.InvariantCulture, "{0}{1}", import.name, PackageExtension));
            }

            using (var zipFile = new ZipFile()) {
                // AddDirectory puts the directory contents at the archive root. ImportPackage
                // depends on this, since it looks up every entry directly under the extraction
                // directory.
                zipFile.AddDirectory(pkgDir.FullName);
                zipFile.Save(outputPath);
            }

            // The temp directory is removed only on success. If an exception occurs earlier, the
            // directory stays until the next run with the same name.
            pkgDir.Delete(true);
        }

        /// <summary>
        /// Imports a package into an environment.
        /// </summary>
        /// <param name="packageFilePath">
        /// The package file path.
        /// </param>
        /// <param name="server">
        /// The server.
        /// </param>
        /// <param name="catalog">
        /// The catalog.
        /// </param>
        /// <param name="userName">
        /// The user name.
        /// </param>
        /// <param name="password">
        /// The password.
        /// </param>
        /// <param name="httpRootRepository">
        /// The http root repository.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// If packageFilePath is null or blank, then an exception is thrown.
        /// </exception>
        /// <exception cref="FileNotFoundException">
        /// If the packageFilePath is not null, but points to a file location that is not found, then an exception is thrown.
        /// </exception>
        [SuppressMessage("Microsoft.Maintainability", "CA1506:AvoidExcessiveClassCoupling")]
        [SuppressMessage("Microsoft.Usage", "CA1806:DoNotIgnoreMethodResults", MessageId = "System.Boolean.TryParse(System.String,System.Boolean@)")]
        [SuppressMessage("Microsoft.Reliability", "CA2001:AvoidCallingProblematicMethods", MessageId = "System.Reflection.Assembly.LoadFrom")]
        public static void ImportPackage(
            string packageFilePath,
            string server,
            string catalog,
            string userName,
            string password,
            string httpRootRepository) {
            if (string.IsNullOrWhiteSpace(packageFilePath)) {
                throw new ArgumentNullException("packageFilePath");
            }

            if (File.Exists(packageFilePath) == false) {
                throw new FileNotFoundException("Package file not found.", packageFilePath);
            }

            var packageName = Path.GetFileNameWithoutExtension(packageFilePath);
            var tempPackageDir = GetPackageDirectory(packageName);

            using (var zip = new ZipFile(packageFilePath)) {
                foreach (var zipEntry in zip) {
                    // Each zip entry name is checked against the package directory before
                    // extraction. The return value is discarded; the call exists only so that a
                    // name escaping the directory throws before any file is written.
                    GetPackageEntryPath(tempPackageDir, zipEntry.FileName);
                    zipEntry.Extract(tempPackageDir.FullName, ExtractExistingFileAction.OverwriteSilently);
                }
            }

            // Find the import config.
            var importConfigFile =
                tempPackageDir.GetFiles().Where(fi => fi.Name.Contains(ImportConfigConvention)).FirstOrDefault().FullName;

            var config = LoadPackageImportConfigFile(importConfigFile);

            // If the package name is different from the config, then we want to believe the config.
            packageName = config.name;

            // Import the package as per the configuration.
            foreach (var assembly in config.packagedAssemblies) {
                // A missing or unparsable model flag leaves model false, so the assembly is
                // installed as a plain assembly.
                var model = false;
                bool.TryParse(assembly.model, out model);
                var assemblyPath = GetPackageEntryPath(tempPackageDir, assembly.Value);

                if (model) {
                    // All model assemblies in one package share a single security config named
                    // after the package.
                    var securityConfigPath = GetPackageEntryPath(tempPackageDir, string.Format(CultureInfo.InvariantCulture, SecurityConfigConvention, packageName));
                    ModelHelpers.InstallModel(assemblyPath, securityConfigPath, server, catalog, userName, password, httpRootRepository);
                }
                else {
                    AssemblyHelpers.InstallAssembly(assemblyPath, httpRootRepository);
                }
            }

            // If any skills are specified, we need to make sure they exist beforehand.
            var existingSkills = SkillHelpers.GetSkills(httpRootRepository).ToList().Select(s => s.Name).ToList();

            foreach (var workflow in config.packagedWorkflows) {
                // Create the skills we need first.
                var skills = CreateNecessarySkills(existingSkills, workflow.skills, httpRootRepository);

                // Import the workflow code.
                var workflowDefinition = GetPackageEntryPath(tempPackageDir, string.Format(CultureInfo.InvariantCulture, WorkflowConvention, workflow.Value));

                using (var reader = new StreamReader(workflowDefinition)) {
                    // Workflows install only after all assemblies, because their XAML may
                    // reference types from those assemblies.
                    WorkflowHelpers.InstallWorkflow(workflow.Value, reader.ReadToEnd(), false, false, workflow.description, skills, true, httpRootRepository);
                }
            }
            
            foreach (var file in config.packagedFiles) {
                var filePath = GetPackageEntryPath(tempPackageDir, file.Value);
                FileHelpers.ImportFile(filePath, file.Value, string.Empty, file.description, httpRootRepository);
            }

            // Determine whether the package had entity events or workflow configurations associated.
            var ecFile = GetPackageEntryPath(tempPackageDir, string.Format(CultureInfo.InvariantCulture, EventConfigConvention, packageName));

            // Event and schedule configs are optional. CreatePackage writes them only when at
            // least one entry was collected, so their absence is normal.
            if (File.Exists(ecFile)) {
                EventsHelpers.InstallEventConfig(ecFile, httpRootRepository);
            }

            var scFile = GetPackageEntryPath(tempPackageDir, string.Format(CultureInfo.InvariantCulture, ScheduleConfigConvention, packageName));

            if (File.Exists(scFile)) {
                ScheduleHelpers.InstallScheduleConfig(scFile, httpRootRepository);
            }

            // Remove attributes on all files.
            tempPackageDir.EnumerateFiles()
                .Where(f => f.Extension != ".dll")
                .ToList()
                .ForEach(f => { f.Attributes = FileAttributes.Normal; });
        }

        #endregion

        #region Methods

        /// <summary>
        /// Resolves a path relative to the package directory, ensuring it stays inside that directory.
        /// </summary>
        /// <param name="packageDirectory">The package directory.</param>
        /// <param name="relativePath">The relative path.</param>
        /// <returns>The full path inside the package directory.</returns>
        private static string GetPackageEntryPath(DirectoryInfo packageDirectory, string relativePath) {
            // Normalises the package directory to an absolute path ending in a separator. Without
            // the trailing separator, a sibling such as "pkgX" would pass the prefix test for
            // "pkg".
            var basePath = Path.GetFullPath(packageDirectory.FullName);
            if (basePath.EndsWith(Path.DirectorySeparatorChar.ToString(), StringComparison.Ordinal) == false) {
                basePath += Path.DirectorySeparatorChar;
            }

            // The combined path is resolved with GetFullPath so that ".." segments and rooted
            // entry names collapse before the prefix check. An absolute relativePath replaces
            // basePath in Path.Combine and then fails the check.
            var fullPath = Path.GetFullPath(Path.Combine(basePath, relativePath));
            // The comparison ignores case because the temp directory is on a case-insensitive file
            // system. Any entry that resolves outside the package directory is treated as a
            // corrupt package.
            if (fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase) == false) {
                throw Diagnostics.InvalidOperationException(ToolStrings.CannotImportPackageCorruptConfigurationFile);
            }

            return fullPath;
        }

        /// <summary>
        /// Loads the package creation config file.
        /// </summary>
        /// <param name="packageDefinitionConfigFile">
        /// The package definition config file.
        /// </param>
        /// <returns>
        /// Returns a package export if valid. Otherwise, an exception is thrown.
        /// </returns>
        /// <exception cref="InvalidOperationException">
        /// If the package file is invalid, then an exception is thrown.
        /// </exception>
        internal static packageExport LoadPackageCreationConfigFile(string packageDefinitionConfigFile) {
            IEnumerable<string> reasons;

            // Schema validation runs first, so XmlSerializer only ever sees a document that
            // matches the schema. Only the first validation message is reported.
            if (ValidatePackageCreationConfigFile(packageDefinitionConfigFile, out reasons) == false) {
                throw Diagnostics.InvalidOperationException(
                        ToolStrings.PackageExportFileFormattedIncorrectly,
                        packageDefinitionConfigFile,
                        reasons.First());
            }

            var serializer = new XmlSerializer(typeof(packageExport));
            packageExport result;
            using (var xmlReader = XmlReader.Create(packageDefinitionConfigFile)) {
                // "as" yields null when the root deserialises to another type. That case gets its
                // own error rather than an InvalidCastException.
                result = serializer.Deserialize(xmlReader) as packageExport;
            }

            if (result == null) {
                throw Diagnostics.InvalidOperationException(
                        ToolStrings.PackageExportFileCouldNotBeLoaded,
                        packageDefinitionConfigFile);
            }

            return result;
        }

        /// <summary>
        /// Gets a package directory based on package name.
        /// </summary>
        /// <param name="packageName">
        /// The package name.
        /// </param>
        /// <returns>
        /// The package temporary directory.
        /// </returns>
        /// <exception cref="ArgumentNullException">The package name is null.</exception>
        private static DirectoryInfo GetPackageDirectory(string packageName) {
            if (string.IsNullOrWhiteSpace(packageName)) {
                throw new ArgumentNullException("packageName");
            }

            // The working directory is the package name under the user temp path. Two runs with
            // the same package name share it, and each run wipes whatever the other left.
            var tempPackageDir = new DirectoryInfo(Path.Combine(Path.GetTempPath(), packageName));

            // A leftover directory from an earlier or failed run is deleted recursively, so stale
            // files never end up in a new archive or import.
            if (tempPackageDir.Exists) {
                tempPackageDir.Delete(true);
            }

            tempPackageDir.Create();

            return tempPackageDir;
        }

        /// <summary>
        /// The get assembly.
        /// </summary>
        /// <param name="assemblyName">The assembly name.</param>
        /// <param name="httpRootRepository">The http root repository.</param>
        /// <returns>Returns an assembly.</returns>
        private static RepositoryAssembly GetAssembly(string assemblyName, string httpRootRepository) {
            if (string.IsNullOrWhiteSpace(assemblyName)) {
                throw new ArgumentNullException("assemblyName");
            }

            var environment = ModelContextFactory.CreateModelContext<RepositoryModelEntities>(
                ModelContextFactory.GetModelDataUri("MetaModel", httpRootRepository));

            // The "&& true" does not change the filter. FirstOrDefault returns null when no
            // assembly has this exact file name.
            return environment.RepositoryAssemblies.Where(a => a.FileName == assemblyName && true).FirstOrDefault();
        }

        /// <summary>
        /// The get workflow.
        /// </summary>
        /// <param name="workflowName">The workflow name.</param>
        /// <param name="httpRootRepository">The http root repository.</param>
        /// <returns>Returns a workflow.</returns>
        private static WorkflowDefinition GetWorkflow(string workflowName, string httpRootRepository) {
            if (string.IsNullOrWhiteSpace(workflowName)) {
                throw new ArgumentNullException("workflowName");
            }

            var environment = ModelContextFactory.CreateModelContext<RepositoryModelEntities>(
                ModelContextFactory.GetModelDataUri("MetaModel", httpRootRepository));

            return
                environment.WorkflowDefinitions.Expand(wf => wf.Skills).Where(wf => wf.Name == workflowName && true).OrderByDescending(
                    wf => wf.Revision).FirstOrDefault();
        }

        /// <summary>
        /// The get file.
        /// </summary>
        /// <param name="fileName">The file name.</param>
        /// <param name="httpRootRepository">The http root repository.</param>
        /// <returns>Returns an instance of a file.</returns>
        private static ManagementModel.File GetFile(string fileName, string httpRootRepository) {
            if (string.IsNullOrWhiteSpace(fileName)) {
                throw new ArgumentNullException("fileName");
            }

            var environment = ModelContextFactory.CreateModelContext<ManagementModel.ManagementModelEntities>(
                ModelContextFactory.GetModelDataUri(typeof(ManagementModel.ManagementModelEntities).Name, httpRootRepository));

            // Only the newest revision of the file is packaged.
            return environment.Files.Where(f => f.FileName == fileName && true).OrderByDescending(f => f.Revision)
                .FirstOrDefault();
        }

        /// <summary>
        /// Gets entity events based on a workflow.
        /// </summary>
        /// <param name="workflowName">The workflow name.</param>
        /// <param name="httpRootRepository">The http root repository.</param>
        /// <returns>Returns entity events if they exists, otherwise null.</returns>
        private static eventConfig GetEventsForWorkflow(string workflowName, string httpRootRepository) {
            // A blank name means no events, not an error. The caller treats null as nothing to
            // merge.
            if (string.IsNullOrWhiteSpace(workflowName)) {
                return null;
            }

            var environment = ModelContextFactory.CreateModelContext<RepositoryModelEntities>(
                ModelContextFactory.GetModelDataUri("MetaModel", httpRootRepository));

            var entityEvents =
                environment.EntityEventDefinitions.Expand(e => e.EntityEventFilters).Expand(e => e.Entity.Model).Where(
                    e => e.WorkflowDefinition.Name == workflowName).ToList();

            // Returns null instead of an empty config, so the caller's null check is enough to
            // skip a workflow with no events.
            if (entityEvents.Any()) {
                return new eventConfig {
                    version = "1.0",
                    entityEvent = entityEvents.Select(e => new eventConfigEntityEvent {
                        create = e.Create,
                        delete = e.Delete,
                        update = e.Update,
                        entity = e.Entity.Name,
                        model = e.Entity.Model.Name,
                        workflow = workflowName,
                        entityFilter = e.EntityEventFilters.Select(ef => new eventConfigEntityEventEntityFilter {
                                expression = ef.Expression,
                                property = ef.PropertyName,
                                value = ef.Value
                        }).ToArray()
                    }).ToArray()
                };
            }

            return null;
        }

        /// <summary>
        /// Gets schedules for a workflow.
        /// </summary>
        /// <param name="workflowName">The workflow name.</param>
        /// <param name="httpRootRepository">The http root repository.</param>
        /// <returns>Returns an element containing the schedules.</returns>
        private static scheduleConfig GetSchedulesForWorkflow(string workflowName, string httpRootRepository) {
            if (string.IsNullOrWhiteSpace(workflowName)) {
                return null;
            }

            var environment = ModelContextFactory.CreateModelContext<RepositoryModelEntities>(
                ModelContextFactory.GetModelDataUri("MetaModel", httpRootRepository));

            var schedules =
                environment.WorkflowSchedules.Where(
                    sched => sched.WorkflowDefinition.Name == workflowName).ToList();

            if (schedules.Any()) {
                return new scheduleConfig {
                    version = "1.0",
                    scheduleWorkflow =
                        schedules.Select(
                            sched => new scheduleConfigScheduleWorkflow { workflow = workflowName, Item = GetConfigEntry(sched) }).
                            ToArray(),
                };
            }

            return null;
        }

        /// <summary>
        /// Gets the config entry based on a workflow schedule.
        /// </summary>
        /// <param name="schedule">The schedule.</param>
        /// <returns>Returns a config object based on the schedule type.</returns>
        private static object GetConfigEntry(WorkflowSchedule schedule) {
            // If the occurrence is set, then it's a monthly schedule.
            if ((int?)schedule.OccurrenceOfMonth != null) {
                // Create monthly schedule.
                var monthlySchedule = new scheduleConfigScheduleWorkflowMonthlySchedule {
                        timeOfDay = new DateTime().AddSeconds(schedule.TimeOfDay.Value),
                        occurrenceOfMonth = schedule.OccurrenceOfMonth.Value.ToString(CultureInfo.InvariantCulture),
                        dayOfWeek =
                            (scheduleConfigScheduleWorkflowMonthlyScheduleDayOfWeek)
                            Enum.GetValues(typeof(scheduleConfigScheduleWorkflowMonthlyScheduleDayOfWeek)).GetValue(
                                schedule.DayOfWeek.Value)
                };

                return monthlySchedule;
            }

            // If the day of week is set, then it's a weekly schedule.
            if ((int?)schedule.DayOfWeek != null) {
                // Create weekly schedule.
                var weeklySchedule = new scheduleConfigScheduleWorkflowWeeklySchedule {
                        timeOfDay = new DateTime().AddSeconds(schedule.TimeOfDay.Value),
                        dayOfWeek =
                            (scheduleConfigScheduleWorkflowWeeklyScheduleDayOfWeek)
                            Enum.GetValues(typeof(scheduleConfigScheduleWorkflowWeeklyScheduleDayOfWeek)).GetValue(
                                schedule.DayOfWeek.Value)
                };

                return weeklySchedule;
            }

            // If the time of day is set, then it's a daily schedule.
            if (schedule.TimeOfDay != null) {
                // Create daily schedule.
                var dailySchedule = new scheduleConfigScheduleWorkflowDailySchedule {
                        timeOfDay = new DateTime().AddSeconds(schedule.TimeOfDay.Value),
                };

                return dailySchedule;
            }

            // If this is a recurring schedule, then it'll have an interval.
            if (schedule.IntervalMinutes != null) {
                // Create recurring schedule.
                var recurring = new scheduleConfigScheduleWorkflowRecurringSchedule {
                        interval = new DateTime().AddMinutes(schedule.IntervalMinutes.Value),
                };

                return recurring;
            }

            // Otherwise, it will be a simple onetime schedule.
            return new scheduleConfigScheduleWorkflowOnceSchedule { dateTime = schedule.NextRunDatetime.GetValueOrDefault() };
        }

        /// <summary>
        /// Validates a package config file and returns reasons if it inalid.
        /// </summary>
        /// <param name="packageDefinitionConfigFile">
        /// The package definition config file.
        /// </param>
        /// <param name="reasonsInvalid">
        /// The reasons invalid.
        /// </param>
        /// <returns>
        /// Returns true or false. If false, places on output param validation errors.
        /// </returns>
        private static bool ValidatePackageCreationConfigFile(string packageDefinitionConfigFile, out IEnumerable<string> reasonsInvalid) {
            var validationStatus = true;
            var xmlReaderSettings = new XmlReaderSettings();
            var reasons = new List<string>();

            var assembly = Assembly.GetExecutingAssembly();
            var schemaStream = assembly.GetManifestResourceStream("WellaNor.Tools.Common.Schemas.PackageExportConfig.xsd");
            var xmlSchema = XmlSchema.Read(
                schemaStream,
                delegate(object o, ValidationEventArgs e) {
                    // A failure to read the embedded schema aborts validation with an exception,
                    // rather than being counted as a fault in the config file.
                    throw Diagnostics.InvalidOperationException(ToolStrings.FailedToLoadPackageExportConfigSchema);
                });

            xmlReaderSettings.Schemas.Add(xmlSchema);
            xmlReaderSettings.ValidationType = ValidationType.Schema;
            xmlReaderSettings.ValidationEventHandler +=
                delegate(object o, ValidationEventArgs args) { reasons.Add(args.Message); };

            using (var reader = XmlReader.Create(packageDefinitionConfigFile, xmlReaderSettings)) {
                // Reads the whole document only so that the validation handler sees every node.
                // Each schema error is collected rather than thrown, so all reasons come back
                // together.
                while (reader.Read()) {
                }

                if (reasons.Count > 0) {
                    validationStatus = false;
                    reasonsInvalid = reasons;
                }
                else {
                    // reasonsInvalid is null on success. Callers must read it only when the method
                    // returns false.
                    reasonsInvalid = null;
                }
            }

            return validationStatus;
        }

        /// <summary>
        /// Validates a package config file and returns reasons if it inalid.
        /// </summary>
        /// <param name="packageDefinitionConfigFile">
        /// The package definition config file.
        /// </param>
        /// <param name="reasonsInvalid">
        /// The reasons invalid.
        /// </param>
        /// <returns>
        /// Returns true or false. If false, places on output param validation errors.
        /// </returns>
        private static bool ValidatePackageImportConfigFile(string packageDefinitionConfigFile, out IEnumerable<string> reasonsInvalid) {
            var validationStatus = true;
            var xmlReaderSettings = new XmlReaderSettings();
            var reasons = new List<string>();

            var assembly = Assembly.GetExecutingAssembly();
            var schemaStream = assembly.GetManifestResourceStream("WellaNor.Tools.Common.Schemas.PackageImportConfig.xsd");
            var xmlSchema = XmlSchema.Read(
                schemaStream,
                delegate(object o, ValidationEventArgs e) {
                    // The import schema reuses the export schema's failure message.
                    throw Diagnostics.InvalidOperationException(ToolStrings.FailedToLoadPackageExportConfigSchema);
                });

            xmlReaderSettings.Schemas.Add(xmlSchema);
            xmlReaderSettings.ValidationType = ValidationType.Schema;
            xmlReaderSettings.ValidationEventHandler +=
                delegate(object o, ValidationEventArgs args) { reasons.Add(args.Message); };

            using (var reader = XmlReader.Create(packageDefinitionConfigFile, xmlReaderSettings)) {
                while (reader.Read()) {
                }

                if (reasons.Count > 0) {
                    validationStatus = false;
                    reasonsInvalid = reasons;
                }
                else {
                    reasonsInvalid = null;
                }
            }

            return validationStatus;
        }

        /// <summary>
        /// The get model name for assembly.
        /// </summary>
        /// <param name="modelAssemblyName">The model assembly name.</param>
        /// <param name="httpRootRepository">The http root repository.</param>
        /// <returns>Returns a model name based on an assembly name.</returns>
        private static string GetModelNameForAssembly(string modelAssemblyName, string httpRootRepository) {
            if (string.IsNullOrWhiteSpace(modelAssemblyName)) {
                throw new ArgumentNullException("modelAssemblyName");
            }

            var environment = ModelContextFactory.CreateModelContext<RepositoryModelEntities>(
                ModelContextFactory.GetModelDataUri("MetaModel", httpRootRepository));

            var model =
                environment.Models.Where(m => m.ClrType.Assembly.FileName == modelAssemblyName && true).FirstOrDefault();

            if (model != null) {
                return model.Name;
            }
            
            // An empty string signals that no model owns this assembly file.
            return string.Empty;
        }

        /// <summary>
        /// Loads the package import config file.
        /// </summary>
        /// <param name="packageDefinitionConfigFile">
        /// The package definition config file.
        /// </param>
        /// <returns>
        /// Returns a package import. Otherwise, an exception is thrown.
        /// </returns>
        /// <exception cref="InvalidOperationException">
        /// If the configuration file is not valid, then an exception is thrown.
        /// </exception>
        private static packageImport LoadPackageImportConfigFile(string packageDefinitionConfigFile) {
            IEnumerable<string> reasons;

            if (ValidatePackageImportConfigFile(packageDefinitionConfigFile, out reasons) == false) {
                throw Diagnostics.InvalidOperationException(
                        ToolStrings.CannotImportPackageCorruptConfigurationFile);
            }

            var serializer = new XmlSerializer(typeof(packageImport));
            packageImport result;
            using (var xmlReader = XmlReader.Create(packageDefinitionConfigFile)) {
                result = serializer.Deserialize(xmlReader) as packageImport;
            }

            if (result == null) {
                // This is reached when the deserialised root is not a packageImport.
                throw Diagnostics.InvalidOperationException(ToolStrings.CannotImportPackageConfigurationFileMissing);
            }

            return result;
        }

        /// <summary>
        /// Creates necessary skills and returns a list of those created.
        /// </summary>
        /// <param name="existingSkills">
        /// The existing skills.
        /// </param>
        /// <param name="commaDelimetedStrings">
        /// The comma delimeted strings.
        /// </param>
        /// <param name="httpRootRepository">
        /// The http root repository.
        /// </param>
        /// <exception cref="ArgumentNullException">
        /// If existingSkills is null, then an exception is thrown.
        /// </exception>
        /// <returns>
        /// Returns a list of skills.
        /// </returns>
        private static IEnumerable<string> CreateNecessarySkills(
            IList<string> existingSkills, string commaDelimetedStrings, string httpRootRepository) {
            if (existingSkills == null) {
                throw new ArgumentNullException("existingSkills");
            }

            // A null or blank skill list means the workflow carries no skills. This matches the
            // null that CreatePackage writes when includeSkills is false.
            if (string.IsNullOrWhiteSpace(commaDelimetedStrings)) {
                return new List<string>();
            }

            // Empty segments are dropped, so "a,,b" and "a," both yield only real names. Names are
            // not trimmed, so "a, b" produces the skill " b" with a leading space.
            var skills = commaDelimetedStrings.Split(",".ToCharArray(), StringSplitOptions.RemoveEmptyEntries);

            foreach (var s in skills) {
                if (existingSkills.Contains(s) == false) {
                    SkillHelpers.CreateSkill(s, httpRootRepository);
                }
            }

            // Returns every requested skill name, not just the newly created ones.
            return skills.AsEnumerable();
        }

        #endregion
    }
}
