namespace WellaNor.Repository.Runtime.Common
{
    using System;
    using System.Collections.Generic;
    using WellaNor.Repository.Runtime.RepositoryModel;

    /// <summary>
    /// Caches of the data services, valid across the web farm through the cache dependency table.
    /// </summary>
    internal static class RepositoryDataServiceCache
    {
        /// <summary>
        /// Entity permissions and entity event definitions.
        /// </summary>
        public static readonly SqlDependantCache ModelConfiguration = new SqlDependantCache("ModelConfiguration");

        /// <summary>
        /// Read filters built from the permissions, per entity type and identity tasks.
        /// </summary>
        public static readonly SqlDependantCache ReadExpressions = new SqlDependantCache("ReadExpressions");

        /// <summary>
        /// Write filters built from the permissions, per entity type and identity tasks.
        /// </summary>
        public static readonly SqlDependantCache WriteExpressions = new SqlDependantCache("WriteExpressions");

        /// <summary>
        /// Entity types whose changes alter the model configuration (and so the filters built from it).
        /// </summary>
        public static readonly IEnumerable<Type> ModelConfigurationDependantEntities = new[]
        {
            typeof(Model),
            typeof(RepositoryEntity),
            typeof(EntityPermission),
            typeof(EntityPermissionFilter),
            typeof(EntityEventDefinition),
            typeof(EntityEventFilter),
            typeof(WorkflowDefinition),
        };

        static RepositoryDataServiceCache()
        {
            // The filters are built from the permissions, so they go when the configuration goes.
            ModelConfiguration.CacheInvalidated += (sender, args) =>
            {
                ReadExpressions.Invalidate();
                WriteExpressions.Invalidate();
            };
        }
    }
}
