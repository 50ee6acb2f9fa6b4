namespace WellaNor.Tools.Common
{
    using System;
    using System.Collections.Generic;
    using System.Data.Metadata.Edm;
    using System.Data.Services.Client;
    using System.Data.SqlClient;
    using System.Globalization;
    using System.IO;
    using System.Linq;
    using System.Reflection;
    using System.Data.Objects;
    using WellaNor.Common.Entity;
    using WellaNor.Repository;
    using WellaNor.Repository.RepositoryModel;
    using WellaNor.Repository.SecurityModel;
    using System.Security.Cryptography;
    using System.Data.Entity;

    /// <summary>
    /// Provides methods to view and update models in the MetaModel.
    /// </summary>
    public static class ModelHelpers
    {
        /// <summary>
        /// Installs the specified model in the MetaModel.
        /// </summary>
        /// <param name="assemblyFileName">File name for the file containing the assembly with the Model.</param>
        /// <param name="securityFileName">File name for the security configuration file.</param>
        /// <param name="server">SQL database server to connect to.</param>
        /// <param name="catalog">Database catalog to connect to.</param>
        /// <param name="userName">User name for SQL authentication.</param>
        /// <param name="password">Password for SQL authentication.</param>
        /// <exception cref="ArgumentNullException">If <paramref name="assemblyFileName"/>, <paramref name="securityFileName"/>,
        /// <paramref name="server"/> or <paramref name="catalog"/> is <see langword="null"/>.</exception>
        /// <exception cref="ArgumentException">If no types inheriting from <see cref="WellaNor.Common.Entity.WellaNorContext"/> is found in the assembly. More than
        /// one type inheriting from <see cref="WellaNor.Common.Entity.WellaNorContext"/> is found in the assembly.</exception>
        /// <exception cref="InvalidOperationException">If <paramref name="assemblyFileName"/> or <paramref name="securityFileName"/> is not found.
        /// The model has already been installed.</exception>
        public static void InstallModel(string assemblyFileName, string securityFileName, string server, string catalog, string userName, string password)
        {
            InstallModel(assemblyFileName, securityFileName, server, catalog, userName, password, null);
        }

        /// <summary>
        /// Installs the specified model in the MetaModel.
        /// </summary>
        /// <param name="assemblyFileName">File name for the file containing the assembly with the Model.</param>
        /// <param name="securityFileName">File name for the security configuration file.</param>
        /// <param name="server">SQL database server to connect to.</param>
        /// <param name="catalog">Database catalog to connect to.</param>
        /// <param name="userName">User name for SQL authentication.</param>
        /// <param name="password">Password for SQL authentication.</param>
        /// <param name="httpRootRepository">HTTP root for the repository.</param>
        /// <exception cref="ArgumentNullException">If <paramref name="assemblyFileName"/>, <paramref name="securityFileName"/>,
        /// <paramref name="server"/> or <paramref name="catalog"/> is <see langword="null"/>.</exception>
        /// <exception cref="ArgumentException">If no types inheriting from <see cref="WellaNor.Common.Entity.WellaNorContext"/> is found in the assembly. More than
        /// one type inheriting from <see cref="WellaNor.Common.Entity.WellaNorContext"/> is found in the assembly.</exception>
        /// <exception cref="InvalidOperationException">If <paramref name="assemblyFileName"/> or <paramref name="securityFileName"/> is not found.
        /// The model has already been installed.</exception>
        public static void InstallModel(string assemblyFileName, string securityFileName, string server, string catalog, string userName, string password, string httpRootRepository)
        {
            // userName and password are not checked and are passed on as given.
            if (assemblyFileName == null)
            {
                throw new ArgumentNullException("assemblyFileName");
            }

            if (securityFileName == null)
            {
                throw new ArgumentNullException("securityFileName");
            }

            if (server == null)
            {
                throw new ArgumentNullException("server");
            }

            if (catalog == null)
            {
                throw new ArgumentNullException("catalog");
            }

            // The files are checked before any context is created or assembly loaded, so a missing
            // file fails without side effects.
            if (!File.Exists(assemblyFileName))
            {
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, ToolStrings.FileNotFound, assemblyFileName));
            }
            if (!File.Exists(securityFileName))
            {
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, ToolStrings.FileNotFound, securityFileName));
            }

            var dataContext = ModelContextFactory.CreateModelContext<RepositoryModelEntities>(ModelContextFactory.GetModelDataUri("MetaModel", httpRootRepository));
            // LoadFile needs an absolute path, so a relative file name is resolved against the
            // current directory.
            var assembly = Assembly.LoadFile(Path.GetFullPath(assemblyFileName));
            // The model is saved inside ValidateAndInstallModel before the security configuration
            // is installed. A failure in InstallSecurityConfig therefore leaves the model
            // installed.
            var securityConfig = ValidateAndInstallModel(dataContext, assembly, securityFileName, server, userName, password, catalog);
            SecurityHelpers.InstallSecurityConfig(securityConfig, httpRootRepository);

            // Give warning if creating a DbContext and missing certain DB Configuration
            DisplayCodeFirstWarnings(assembly);
        }

        /// <summary>
        /// Returns all installed Models in the MetaModel.
        /// </summary>
        /// <returns>A collection of all installed models.</returns>
        public static IQueryable<Model> GetModels()
        {
            return ModelHelpers.GetModels(null);
        }

        /// <summary>
        /// Returns all installed Models in the MetaModel.
        /// </summary>
        /// <param name="httpRootRepository">HTTP root for the repository.</param>
        /// <returns>A collection of all installed models.</returns>
        public static IQueryable<Model> GetModels(string httpRootRepository)
        {
            var dataContext = ModelContextFactory.CreateModelContext<RepositoryModelEntities>(ModelContextFactory.GetModelDataUri("MetaModel", httpRootRepository));
            return dataContext.Models;
        }

        /// <summary>
        /// Import the Model Configuration file into the Repository (this does not install the Model itself).
        /// </summary>
        /// <param name="securityFileName">File name for the security configuration file.</param>
        /// <exception cref="ArgumentNullException">If <paramref name="securityFileName"/> is <see langword="null"/>.</exception>
        /// <exception cref="InvalidOperationException">If <paramref name="securityFileName"/> is not found.</exception>
        public static void ImportModelConfig(string securityFileName)
        {
            ImportModelConfig(securityFileName, null);
        }

        /// <summary>
        /// Import the Model Configuration file into the Repository (this does not install the Model itself).
        /// </summary>
        /// <param name="securityFileName">File name for the security configuration file.</param>
        /// <param name="httpRootRepository">HTTP root for the repository.</param>
        /// <exception cref="ArgumentNullException">If <paramref name="securityFileName"/> is <see langword="null"/>.</exception>
        /// <exception cref="InvalidOperationException">If <paramref name="securityFileName"/> is not found.</exception>
        public static void ImportModelConfig(string securityFileName, string httpRootRepository)
        {
            if (securityFileName == null)
            {
                throw new ArgumentNullException("securityFileName");
            }

            if (!File.Exists(securityFileName))
            {
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, ToolStrings.FileNotFound, securityFileName));
            }
            // Here the file is validated against the repository rather than a model in memory, so
            // the model must already be installed.
            var securityConfig = SecurityHelpers.LoadAndValidateConfig(securityFileName, httpRootRepository);
            SecurityHelpers.InstallSecurityConfig(securityConfig, httpRootRepository);
        }

        /// <summary>
        /// Exports the Model Configuration file from the Repository.
        /// </summary>
        /// <param name="modelName">Name of the model.</param>
        /// <param name="outFileName">File name where to output the Model Configuration file.</param>
        /// <exception cref="ArgumentNullException">If <paramref name="modelName"/> is <see langword="null"/>.</exception>
        /// <exception cref="ArgumentException">If <paramref name="modelName"/> is not found.</exception>
        public static void ExportModelConfig(string modelName, string outFileName)
        {
            ExportModelConfig(modelName, outFileName, null);
        }

        /// <summary>
        /// Exports the Model Configuration file from the Repository.
        /// </summary>
        /// <param name="modelName">Name of the model.</param>
        /// <param name="outFileName">File name where to output the Model Configuration file.</param>
        /// <param name="httpRootRepository">HTTP root for the repository.</param>
        /// <exception cref="ArgumentNullException">If <paramref name="modelName"/> is <see langword="null"/>.</exception>
        /// <exception cref="ArgumentException">If <paramref name="modelName"/> is not found.</exception>
        public static void ExportModelConfig(string modelName, string outFileName, string httpRootRepository)
        {
            if (modelName == null)
            {
                throw new ArgumentNullException("modelName");
            }

            var dataContext = ModelContextFactory.CreateModelContext<RepositoryModelEntities>(ModelContextFactory.GetModelDataUri("MetaModel", httpRootRepository));
            // Model names are looked up exactly. If several models share a name, the first
            // returned is used.
            var model = dataContext.Models.Where(m => m.Name == modelName).FirstOrDefault();

            if (model == null)
            {
                throw new ArgumentException(string.Format(CultureInfo.CurrentCulture, ToolStrings.ModelNotFound, modelName));
            }

            var application = SecurityHelpers.GetApplicationByModel(model, httpRootRepository);

            // The version written to the file is this tool's assembly version, not the model's.
            var securityConfig = new securityConfig()
            {
                application = application.Name,
                model = model.Name,
                tasks = SecurityHelpers.GetTaskDefinitions(model, application, httpRootRepository),
                roles = SecurityHelpers.GetRoleDefinitions(model, httpRootRepository),
                roleAssignments = SecurityHelpers.GetRoleAssignments(model, httpRootRepository),
                version = Assembly.GetExecutingAssembly().GetName().Version.ToString()
            };
            // The configuration is written only after every part has been read, so a failure above
            // leaves no partial file.
            SecurityHelpers.OutputSecurityConfig(securityConfig, outFileName);
        }

        /// <summary>
        /// Uninstalls the model from the Repository for the specified assembly.
        /// </summary>
        /// <param name="fileName">Name of the file containing the Model assembly.</param>
        /// <exception cref="ArgumentNullException">If <paramref name="fileName"/> is <see langword="null"/>.</exception>
        /// <exception cref="InvalidOperationException">If <paramref name="fileName"/> does not represent an installed model.</exception>
        public static void UninstallModel(string fileName)
        {
            ModelHelpers.UninstallModel(fileName, null);
        }

        /// <summary>
        /// Uninstalls the model from the Repository for the specified assembly.
        /// </summary>
        /// <param name="fileName">Name of the file containing the Model assembly.</param>
        /// <param name="httpRootRepository">HTTP root for the repository.</param>
        /// <exception cref="ArgumentNullException">If <paramref name="fileName"/> is <see langword="null"/>.</exception>
        /// <exception cref="InvalidOperationException">If <paramref name="fileName"/> does not represent an installed model.</exception>
        public static void UninstallModel(string fileName, string httpRootRepository)
        {
            if (fileName == null)
            {
                throw new ArgumentNullException("fileName");
            }

            // Delete application, if found
            var dataContext = ModelContextFactory.CreateModelContext<RepositoryModelEntities>(ModelContextFactory.GetModelDataUri("MetaModel", httpRootRepository));
            var securityContext = ModelContextFactory.CreateModelContext<SecurityModelContext>(ModelContextFactory.GetModelDataUri("SecurityModel", httpRootRepository));

            // Lookup is by the stored file name, so the caller must pass the bare file name and
            // not a path.
            var assembly = dataContext.RepositoryAssemblies.Where(f => f.FileName == fileName).FirstOrDefault();
            if (assembly == null)
            {
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, ToolStrings.FileNotFound, fileName));
            }

            // Gather references to delete manually, because of circular dependency that
            //  can't be configured to cascade delete
            var models = dataContext.Models.Expand(m => m.Entities).Where(m => m.ClrType.Assembly.FileName == assembly.FileName).ToList();
            foreach (var model in models)
            {
                foreach (var entities in model.Entities)
                {
                    dataContext.DeleteObject(entities);
                }
                // The model's application is the one its install stored as its authorization store.
                // A model without an application is skipped rather than failing (Name is the key:
                // the lookup's 404 is no result).
                securityContext.IgnoreResourceNotFoundException = true;
                var application = securityContext.Applications.Where(a => a.Name == model.AuthorizationStore).FirstOrDefault();
                if (application != null)
                {
                    securityContext.DeleteObject(application);
                }
            }
            // Security applications are saved before the MetaModel changes. The MetaModel entity
            // deletions are saved next, and only then is the assembly deleted. If the assembly
            // went in the same batch as its dependent rows, the circular reference would need a
            // cascade that cannot be configured.
            securityContext.SaveChanges();
            dataContext.SaveChanges();

            // This is a separate SaveChanges, so the entity rows removed above are already gone
            // when the assembly row is deleted.
            dataContext.DeleteObject(assembly);
            dataContext.SaveChanges();
        }

        private static securityConfig ValidateAndInstallModel(RepositoryModelEntities dataContext, Assembly modelAssembly, string securityFilename, string server, string userName, string password, string catalog)
        {
            var contextType = ModelHelpers.GetModelContextType(modelAssembly);
            var metadata = ContextHelpers.GetMetadataWorkspace(contextType, server, catalog, userName, password);
            // This takes the first conceptual container. If the metadata has none, First throws.
            var entityContainer = metadata.GetItems<EntityContainer>(DataSpace.CSpace).First();
            ModelHelpers.ValidateModel(dataContext, contextType, entityContainer, server, catalog, userName, password);
            var assemblyEntry = ModelHelpers.AddRepositoryAssembly(dataContext, modelAssembly);
            ModelHelpers.AddReferencedAssemblies(dataContext, modelAssembly);
            var clrType = ModelHelpers.AddClrType(dataContext, contextType, assemblyEntry);

            // Check for CSDL resource or CodeFirst enabled DbContext
            var connectionString = string.Empty;
            var modelMetadataResource = modelAssembly.GetManifestResourceNames().Where(name => name.EndsWith(".csdl", StringComparison.OrdinalIgnoreCase));
            // A DbContext whose assembly embeds a .csdl resource gets an Entity Framework
            // connection string built from the container name. Every other context, including a
            // DbContext with no .csdl, gets a plain SqlClient connection string.
            if ((typeof(DbContext).IsAssignableFrom(contextType)) && (modelMetadataResource.Count() > 0))
            {
                // Code First will include Metadata as an embedded resource
                // Use EF connection
                connectionString = ConnectionFactory.GetEntityFrameworkConnectionString(entityContainer.Name, ConnectionFactory.GetAdoConnectionString(server, catalog, false, userName, password));
            }
            else
            {
                // Use SqlClient connection
                connectionString = ConnectionFactory.GetAdoConnectionString(server, catalog, false, userName, password);
            }

            var model = ModelHelpers.AddRepositoryModel(
                dataContext,
                entityContainer.Name.Replace("Context", string.Empty),
                null,
                clrType,
                connectionString);

            var entities = metadata.GetItems<EntityType>(DataSpace.CSpace);
            // The set names are keyed by element type name. Two sets over the same element type
            // make ToDictionary throw. An entity type with no set of its own makes the lookup in
            // AddRepositoryEntities throw.
            var entitySets = entityContainer.BaseEntitySets.OfType<EntitySet>().ToDictionary(es => es.ElementType.Name, es => es.Name);

            ModelHelpers.AddRepositoryEntities(dataContext, entities, model, entitySets);

            var securityConfig = SecurityHelpers.LoadAndValidateConfig(securityFilename, model);

            // The authorization store is taken from the application named in the security file.
            // The model must already exist here because LoadAndValidateConfig checks the file
            // against it.
            model.AuthorizationStore = securityConfig.application;

            // This is the single save for everything queued above: the assembly, its references,
            // the CLR type, the model and its entities. If validation throws earlier, nothing is
            // written.
            dataContext.SaveChanges();

            return securityConfig;
        }

        private static void ValidateModel(RepositoryModelEntities dataContext, Type contextType, EntityContainer container, string server, string catalog, string userName, string password)
        {
            // Duplicates are detected by the context type's assembly-qualified name, so the same
            // type from a different assembly version counts as new.
            if (dataContext.ClrTypes.Where(c => c.TypeName == contextType.AssemblyQualifiedName).Count() > 0)
            {
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, ToolStrings.TypeAlreadyExists, contextType.AssemblyQualifiedName));
            }

            var modelName = container.Name.Replace("Context", string.Empty);
            if (dataContext.Models.Where(m => m.Name == modelName).Count() > 0)
            {
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, ToolStrings.ModelAlreadyExists, container.Name));
            }

            // The object context is built only for this check and is disposed straight after.
            using (var objectContext = ContextHelpers.CreateObjectContextFromType(contextType, server, catalog, userName, password))
            {
                // Cannot support DataContext's that are modeled by POCO Proxy objects
                if (typeof(DbContext).IsAssignableFrom(contextType) && objectContext.ContextOptions.ProxyCreationEnabled)
                {
                    throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, ToolStrings.ProxyCreationEnabledNotSupported, contextType.Assembly));
                }
            }
        }

        private static RepositoryAssembly AddRepositoryAssembly(RepositoryModelEntities dataContext, Assembly assembly)
        {
            // The file name comes from the manifest module, so it is the name on disk without the
            // path. UninstallModel later looks the assembly up by this name.
            string fileName = assembly.GetModules().First().Name;
            var assemblyEntry = new RepositoryAssembly()
            {
                Content = File.ReadAllBytes(assembly.Location),
                FileName = fileName,
                FullyQualifiedName = assembly.FullName
            };
            dataContext.AddToRepositoryAssemblies(assemblyEntry);
            return assemblyEntry;
        }

        /// <summary>
        /// This method adds into the database all the assemblies referenced by modelAssembly if
        /// those assemblies were not added for other models.
        /// </summary>
        private static void AddReferencedAssemblies(RepositoryModelEntities dataContext, Assembly modelAssembly)
        {
            var referencedAssemblies = modelAssembly.GetReferencedAssemblies();
            string path = Path.GetDirectoryName(modelAssembly.Location);
            foreach (var referencedAssembly in referencedAssemblies)
            {
                // Check if this assembly has already been added.
                if (dataContext.RepositoryAssemblies.Where(a => a.FullyQualifiedName == referencedAssembly.FullName).Count() == 0)
                {
                    // First look in the directory of the modelAssembly
                    string fullAssemblyName = Path.Combine(path, referencedAssembly.Name + ".dll");
                    // The model assembly's directory is searched first, then the current
                    // directory. Framework references not found in either place are skipped
                    // without error.
                    if (!File.Exists(fullAssemblyName))
                    {
                        // Then look in the current directory
                        fullAssemblyName = Path.Combine(Environment.CurrentDirectory, referencedAssembly.Name + ".dll");
                    }

                    // A reference that cannot be found is silently left out of the repository.
                    if (File.Exists(fullAssemblyName))
                    {
                        var toInstallAssemble = Assembly.LoadFile(fullAssemblyName);
                        ModelHelpers.AddRepositoryAssembly(dataContext, toInstallAssemble);
                    }
                }
            }
        }

        /// <summary>
        /// Add a new item to the ClrTypes entity set and links it to the passed Assembly.
        /// </summary>
        /// <param name="dataContext">Context for working with MetaModel.</param>
        /// <param name="contextType">The WellaNor context type that was found when installing a Model.</param>
        /// <param name="assemblyEntry">The Assembly that the context type belongs to.</param>
        /// <returns>Newly created ClrType.</returns>
        private static ClrType AddClrType(RepositoryModelEntities dataContext, Type contextType, RepositoryAssembly assemblyEntry)
        {
            var clrTypeEntry = new ClrType()
            {
                TypeName = contextType.AssemblyQualifiedName,
                Namespace = contextType.Namespace,
                Assembly = assemblyEntry
            };

            dataContext.AddToClrTypes(clrTypeEntry);
            // The client context only sends the association if the link is registered. Setting the
            // navigation property alone is not enough.
            dataContext.SetLink(clrTypeEntry, c => c.Assembly, assemblyEntry);
            return clrTypeEntry;
        }

        /// <summary>
        /// Add a new item to the Model entity set and links it to the passed Type and the Assembly that the Type converts from.
        /// </summary>
        /// <param name="context">Context for working with MetaModel.</param>
        /// <param name="modelName">Name for the new Model. Must be unique within the WellaNor context's Model.</param>
        /// <param name="storeName">Name for the security model's authorization store.</param>
        /// <param name="clrType">The ContextType that was found when installing a Model.</param>
        /// <param name="connectionString">SQL connection string to use when connecting to the Data Model.</param>
        /// <returns>Newly created Model.</returns>
        /// <remarks>The Model becomes the program-level representation of a WellaNor context, which maps to the
        /// the Entity Framework conceptual model.</remarks>
        /// <seealso cref="RepositoryEntity"/>
        private static Model AddRepositoryModel(RepositoryModelEntities context, string modelName, string storeName, ClrType clrType, string connectionString)
        {
            var modelEntry = new Model()
            {
                ClrType = clrType,
                Name = modelName,
                AuthorizationStore = storeName,
                ConnectionString = connectionString
            };

            context.AddToModels(modelEntry);
            // As with the CLR type, the link must be registered so the model is saved with its
            // ClrType reference.
            context.SetLink(modelEntry, m => m.ClrType, clrType);
            return modelEntry;
        }

        /// <summary>
        /// Add new items to the RepositoryEntity entity set and links it to the passed Model.
        /// </summary>
        /// <param name="dataContext">Context for working with MetaModel.</param>
        /// <param name="entities">The WellaNor EntityTypes that were found when installing a Model. These maps to CLR types in the context type.</param>
        /// <param name="model">The Model that the entities belong to.</param>
        /// <param name="entitySets">The WellaNor EntitySets that were found when installing a Model. These maps to properties (typically DbSet) on the context type.</param>
        /// <seealso cref="ModelHelpers.AddRepositoryModel(RepositoryModelEntities, string, string, ClrType, string)"/>
        private static void AddRepositoryEntities(RepositoryModelEntities dataContext, IEnumerable<EntityType> entities, Model model, Dictionary<string, string> entitySets)
        {
            RepositoryEntity entityEntry;
            foreach (var entityType in entities)
            {
                entityEntry = new RepositoryEntity()
                {
                    Model = model,
                    Name = entityType.Name,
                    EntitySetName = entitySets[entityType.Name],
                    Namespace = entityType.NamespaceName
                };

                dataContext.AddToRepositoryEntities(entityEntry);
                // The link is registered for the service. Adding to model.Entities only keeps the
                // local object graph consistent.
                dataContext.SetLink(entityEntry, e => e.Model, model);
                model.Entities.Add(entityEntry);
            }
        }

        /// <summary>
        /// Gets the type inheriting from <see cref="WellaNorContext"/> from an assembly
        /// if there is only one.
        /// </summary>
        /// <param name="modelAssembly">Assembly to check</param>
        /// <exception cref="ArgumentException">If no types inheriting from <see cref="WellaNorContext"/> is found in the assembly.
        /// More than one type inheriting from <see cref="WellaNorContext"/> is found in the assembly.</exception>
        /// <seealso cref="WellaNor.Common.Entity.ContextHelpers.GetContextTypesFromAssembly(Assembly)"/>
        private static Type GetModelContextType(Assembly modelAssembly)
        {
            var modelTypes = ContextHelpers.GetContextTypesFromAssembly(modelAssembly);

            // Only exactly one context type is accepted. Zero or several throw ArgumentException
            // before anything is added to the MetaModel.
            if (modelTypes.Count() > 1)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, ToolStrings.AssemblyMustContainOneModel, modelAssembly.Location, modelTypes.Count()));
            }

            if (modelTypes.Count() < 1)
            {
                throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, ToolStrings.NoModelFoundInAssembly, modelAssembly.Location));
            }

            return modelTypes.First();
        }

        private static void DisplayCodeFirstWarnings(Assembly modelAssembly)
        {
            // If Code First, these warnings may be useful for the user
            var contextType = WellaNor.Common.Entity.ContextHelpers.GetContextTypesFromAssembly(modelAssembly).First();
            var modelMetadataResource = modelAssembly.GetManifestResourceNames().Where(name => name.EndsWith(".csdl", StringComparison.OrdinalIgnoreCase));
            // This is the opposite of the test in ValidateAndInstallModel. Warnings are printed
            // only for a DbContext with no embedded .csdl, which is the case that was given a
            // SqlClient connection string.
            if ((typeof(DbContext).IsAssignableFrom(contextType)) && (modelMetadataResource.Count() == 0))
            {
                Console.WriteLine(ToolStrings.CodeFirstRemoveIncludeMetadataConvention);
                Console.WriteLine(ToolStrings.CodeFirstDatabaseSetAllowSnapshotIsolationEnabled);
            }
        }
    }
}
