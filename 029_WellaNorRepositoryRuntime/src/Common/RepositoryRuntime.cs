namespace WellaNor.Repository.Runtime.Common
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Data.Objects;
    using System.Linq;
    using System.Web.Hosting;
    using WellaNor.Common.Entity;
    using WellaNor.Common.Tracking;
    using WellaNor.Repository.Runtime.Configuration;
    using WellaNor.Repository.Runtime.RepositoryModel;
    using WellaNor.Repository.Runtime.SecurityModel;
    using WellaNor.Repository.Runtime.ServiceModel.Activation;

    /// <summary>
    /// Start of the repository web application (called from Application_Start): connects the
    /// caches, the component registry client, the event broker switch and the security store,
    /// and serves "Data/&lt;model&gt;.svc" for every model registered in the repository.
    /// </summary>
    public static class RepositoryRuntime
    {
        /// <summary>
        /// The model whose connection string names the security store.
        /// </summary>
        private const string SecurityModelName = "SecurityModel";

        private static readonly object ModelsLock = new object();

        private static Dictionary<string, Model> models = new Dictionary<string, Model>(StringComparer.OrdinalIgnoreCase);

        private static string repositoryConnectionString;

        /// <summary>
        /// Gets or sets the table of cache dependency objects shared by the SQL dependant caches.
        /// </summary>
        internal static CacheDependencyTable CacheDependencyTable { get; set; }

        public static void Initialize()
        {
            try
            {
                repositoryConnectionString = ConnectionFactory.GetEntityFrameworkConnectionString(
                    "RepositoryModel.RepositoryModelEntities", ConnectionFactory.GetAdoConnectionString());

                SecurityModelContext.InitializeCacheDependency(repositoryConnectionString);
                LoadModels();

                CafeClientAbstractFactory.InitializeFromConfig();
                EventBrokerConfig.Initialize();
                SecurityModelContext.Initialize(GetSecurityStoreConnectionString());

                HostingEnvironment.RegisterVirtualPathProvider(new RepositoryServiceVirtualPathProvider());
            }
            catch (Exception ex)
            {
                Logs.WriteException(RuntimeStrings.FailedToInitializeRuntime, ex);
                throw;
            }
        }

        /// <summary>
        /// Gets a registered model by name (case-insensitive). A name not yet cached reloads the
        /// models once, so a model registered after start is found.
        /// </summary>
        /// <returns>The model with its CLR type and entities loaded; null when there is none.</returns>
        public static Model GetCachedModel(string modelName)
        {
            if (string.IsNullOrEmpty(modelName))
            {
                return null;
            }

            Model model;
            if (models.TryGetValue(modelName, out model))
            {
                return model;
            }

            LoadModels();
            models.TryGetValue(modelName, out model);
            return model;
        }

        private static void LoadModels()
        {
            lock (ModelsLock)
            {
                using (var context = new RepositoryModelEntities(repositoryConnectionString))
                {
                    context.Models.MergeOption = MergeOption.NoTracking;
                    var loaded = context.Models.Include("ClrType").Include("Entities").ToList();

                    // A new dictionary replaces the old one, so readers never see it half filled.
                    models = loaded.ToDictionary(m => m.Name, StringComparer.OrdinalIgnoreCase);
                }
            }
        }

        /// <summary>
        /// The "repository" section (AzMan installs) names the store; without it the SecurityModel
        /// model's connection string does, and an empty one selects the SSO authorization service.
        /// </summary>
        private static string GetSecurityStoreConnectionString()
        {
            if (ConfigurationManager.GetSection("repository") != null)
            {
                return RepositoryConfigurationSection.GetAzManConnectionString();
            }

            var securityModel = GetCachedModel(SecurityModelName);
            return securityModel == null ? null : securityModel.ConnectionString;
        }
    }
}
