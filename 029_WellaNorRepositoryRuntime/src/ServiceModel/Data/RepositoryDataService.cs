using System.Diagnostics.CodeAnalysis;
namespace WellaNor.Repository.Runtime.ServiceModel.Data
{
    using System;
    using System.Collections;
    using System.Collections.Concurrent;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Data;
    using System.Data.Common;
    using System.Data.Entity;
    using System.Data.Entity.Infrastructure;
    using System.Data.EntityClient;
    using System.Data.Metadata.Edm;
    using System.Data.Objects;
    using System.Data.Objects.DataClasses;
    using System.Data.Services;
    using System.Data.SqlClient;
    using System.Diagnostics;
    using System.Globalization;
    using System.Linq;
    using System.Linq.Expressions;
    using System.Net;
    using System.Reflection;
    using System.ServiceModel;
    using System.ServiceModel.Configuration;
    using System.ServiceModel.Web;
    using System.Threading.Tasks;
    using System.Transactions;
    using System.Web;
    using WellaNor.Common.Entity;
    using WellaNor.Common.Tracking;
    using WellaNor.Common.Tracking.DistributedTracing;
    using WellaNor.Common.Utils;
    using WellaNor.Repository.Runtime.Common;
    using WellaNor.Repository.Runtime.RepositoryModel;
    using WellaNor.Repository.Runtime.SecurityModel;
    using WellaNor.Repository.Runtime.Tracking;

    using EvteTo.Cafe;
    using EvteTo.Cafe.EventBrokerTypes;

    using EntityState = System.Data.EntityState;
    using IsolationLevel = System.Transactions.IsolationLevel;

    /// <summary>
    /// The base class to use for all data services.  This class provides functionality for:
    ///     Caching configuration for model.
    ///     Filtering/securing queries/responses.
    ///     Securing writes.
    ///     Creating workflows based on events.
    /// </summary>
    /// <typeparam name="TModel">The Model associated with this Data Service.</typeparam>
    /// <typeparam name="TDataService">The class inheriting from this generic class.</typeparam>
    [SuppressMessage(
                     "Microsoft.Maintainability",
                     "CA1506:AvoidExcessiveClassCoupling")]
    public class RepositoryDataService<TModel, TDataService> : DataService<TDataService>, IDisposable
        where TModel : class
        where TDataService : class
    {
        /// <summary>
        /// The permission type name for 'Read'.
        /// </summary>
        private const string ReadPermissionType = "Read";

        /// <summary>
        /// The permission type  name for 'Write'.
        /// </summary>
        private const string WritePermissionType = "Write";

        /// <summary>
        /// The permission type name for 'ReadWrite'.
        /// </summary>
        private const string ReadWritePermissionType = "ReadWrite";

        /// <summary>
        /// Lookup for permissions by entity Id.  Will have configuration cached in http runtime cache.
        /// </summary>
        private static ILookup<int, EntityPermission> permissionLookup;

        /// <summary>
        /// Lookup for entityEvents based in namespace.  Will have configuration cached in http runtime cache.
        /// </summary>
        private static ILookup<string, EntityEventDefinition> entityEventsLookup;

        /// <summary>
        /// Specific Model configuration for the data service instance.
        /// </summary>
        private static Model model;

        /// <summary>
        /// Dictionary to hold the write security expressions which are generated in <see cref="InternalOnChangeEntity{TEntity}"/>>.
        /// </summary>
        private Dictionary<Type, Func<object, bool>> writeSecurityExpressions = new Dictionary<Type, Func<object, bool>>();

        /// <summary>
        /// Dictionary to hold the write events expressions which are generated in <see cref="InternalOnChangeEntity{TEntity}"/>>.
        /// </summary>
        private Dictionary<Type, Action<EntityState, object, DbDataRecord>> writeEventsExpressions = new Dictionary<Type, Action<EntityState, object, DbDataRecord>>();

        /// <summary>
        /// Collection to hold write event information for each post-save.
        /// </summary>
        private IEnumerable<Tuple<EntityState, object, Type, DbDataRecord>> writeEvents;

        /// <summary>
        /// TransactionScope used to mimic an ACID transaction.
        /// </summary>
        private TransactionScope transaction;

        /// <summary>
        /// Determine if this is the first filter.
        /// </summary>
        private bool firstFilter = true;

        /// <summary>
        /// isomorphic DataContext path Connection string.
        /// </summary>
        private static readonly string RepositoryAdoConnectionString = ConnectionFactory.GetAdoConnectionString();

        /// <summary>
        /// EntityFramework-based DataContext Connection string.
        /// </summary>
        private static readonly string RepositoryConnectionString = ConnectionFactory.GetEntityFrameworkConnectionString("RepositoryModel.RepositoryModelEntities", ConnectionFactory.GetAdoConnectionString());
        
        /// <summary>
        /// The command timeout period for the repository DataContext object.
        /// </summary>
        private static readonly int RepositorySqlCommandTimeout = GetRepositorySqlCommandTimeout();

        /// <summary>
        /// Entity type lookup for EntityFramework Entities.
        /// </summary>
        private static IDictionary<Type, EntityType> typeEntityLookup = new ConcurrentDictionary<Type, EntityType>();

        /// <summary>
        /// Cached MetaData Work spaces.
        /// </summary>
        private static IDictionary<Type, MetadataWorkspace> metadataWorkspaces = new Dictionary<Type, MetadataWorkspace>();

        /// <summary>
        /// Create a new instance of a RepositoryDataService, and create a transaction for the entire service to be wrapped in.
        /// </summary>
        public RepositoryDataService()
        {
            // The whole request runs in one new Snapshot transaction; ProcessChanges completes it
            // and Dispose ends it, so a request that never reaches ProcessChanges is rolled back
            // when the scope is disposed.
            this.transaction = new TransactionScope(TransactionScopeOption.RequiresNew, new TransactionOptions { IsolationLevel = IsolationLevel.Snapshot });

            // Hooking ProcessedChangeset here is what runs queued write checks and events after a
            // changeset and then ends the request transaction; without it writes would never be
            // committed.
            this.ProcessingPipeline.ProcessedChangeset += this.ProcessedChangeset;
        }

        /// <summary>
        /// Gets the model associated with this RepositoryDataService.
        /// </summary>
        [SuppressMessage(
                         "Microsoft.Design",
                         "CA1000:DoNotDeclareStaticMembersOnGenericTypes")]
        public static Model Model
        {
            get
            {
                // The check is not locked, so two first requests may both load the model; the last
                // assignment wins and both values come from the same query.
                if (model == null)
                {
                    // The outer Suppress scope detaches from the request transaction so the
                    // configuration read opens its own connection and does not enlist in or
                    // promote the Snapshot transaction.
                    using (var scope = new TransactionScope(TransactionScopeOption.Suppress))
                    {
                        using (var transactionScope = new TransactionScope(TransactionScopeOption.RequiresNew, new TransactionOptions { IsolationLevel = IsolationLevel.ReadUncommitted }))
                        {
                            using (var context = new RepositoryModelEntities(RepositoryConnectionString))
                            {
                                ObjectQuery<Model> query = context.Models.Include("Entities.EntityPermissions.EntityPermissionFilters");
                                var parameter = Expression.Parameter(typeof(Model), "m");
                                // The predicate is built by hand as m => m.ClrType.TypeName ==
                                // typeof(TModel).AssemblyQualifiedName so it translates to SQL;
                                // First throws if no Model row matches this TModel.
                                model = query.First(
                                    Expression.Lambda<Func<Model, bool>>(
                                        Expression.Equal(
                                            Expression.Property(
                                                Expression.Property(parameter, typeof(Model).GetMethod("get_ClrType")),
                                                typeof(ClrType).GetMethod("get_TypeName")),
                                            Expression.Property(
                                                Expression.Constant(typeof(TModel), typeof(Type)),
                                                typeof(Type).GetMethod("get_AssemblyQualifiedName")),
                                            false,
                                            typeof(string).GetMethod("op_Equality", new Type[] { typeof(string), typeof(string) })),
                                        new ParameterExpression[] { parameter }));
                            }
                        }
                    }
                }

                return model;
            }
        }

        /// <summary>
        /// Gets the DataSource object to be retunrend as an unprocessed stream to the consumer.
        /// </summary>
        public TModel OriginalDataSource
        {
            get;
            private set;
        }

        /// <summary>
        /// Gets lookup for entity permissions, this will either contain cached values, or will grab the values from repository.
        /// </summary>
        private static ILookup<int, EntityPermission> PermissionLookup
        {
            get
            {
                // The static field is refreshed from the cache on every get, so invalidating
                // ModelConfiguration is seen by the next caller.
                permissionLookup = RepositoryDataServiceCache.ModelConfiguration.Get("PermissionLookup") as ILookup<int, EntityPermission>;

                if (permissionLookup == null)   // First check (no locking)
                {
                    lock (RepositoryDataServiceCache.ModelConfiguration)
                    {
                        permissionLookup = RepositoryDataServiceCache.ModelConfiguration.Get("PermissionLookup") as ILookup<int, EntityPermission>;

                        // Re-reading under the lock keeps concurrent callers from each querying
                        // the store after an invalidation.
                        if (permissionLookup == null)   // Second check, but with lock
                        {
                            using (var scope = new TransactionScope(TransactionScopeOption.Suppress))
                            {
                                using (var transactionScope = new TransactionScope(TransactionScopeOption.RequiresNew, new TransactionOptions { IsolationLevel = IsolationLevel.ReadCommitted }))
                                {
                                    using (var context = new RepositoryModelEntities(RepositoryConnectionString))
                                    {
                                        // ToList materializes the permissions before the context
                                        // is disposed; the lookup is keyed by entity Id and an
                                        // unknown Id yields an empty group, not an exception.
                                        permissionLookup = context.EntityPermissions.Include("EntityPermissionFilters").Include("Entity").ToList().ToLookup(p => p.Entity.Id);

                                        RepositoryDataServiceCache.ModelConfiguration.Set("PermissionLookup", permissionLookup);
                                    }
                                }
                            }
                        }
                    }
                }

                return permissionLookup;
            }
        }

        /// <summary>
        /// Gets lookup for entity events, this will either contain cached values, or will grab the values from repository.
        /// </summary>
        private static ILookup<string, EntityEventDefinition> EntityEventsLookup
        {
            get
            {
                entityEventsLookup = RepositoryDataServiceCache.ModelConfiguration.Get("EntityEventsLookup") as ILookup<string, EntityEventDefinition>;

                if (entityEventsLookup == null)   // First check (no locking)
                {
                    lock (RepositoryDataServiceCache.ModelConfiguration)
                    {
                        entityEventsLookup = RepositoryDataServiceCache.ModelConfiguration.Get("EntityEventsLookup") as ILookup<string, EntityEventDefinition>;

                        if (entityEventsLookup == null)   // Second check, but with lock
                        {
                            // This must occur as a suppressed transaction since it will be starting a new connection
                            using (var scope = new TransactionScope(TransactionScopeOption.Suppress))
                            {
                                using (var transactionScope = new TransactionScope(TransactionScopeOption.RequiresNew, new TransactionOptions { IsolationLevel = IsolationLevel.ReadUncommitted }))
                                {
                                    using (var context = new RepositoryModelEntities(RepositoryConnectionString))
                                    {
                                        // Keys take the form "Namespace.Name", matching the full
                                        // names used by the event expression when it looks up
                                        // definitions.
                                        entityEventsLookup = context.EntityEventDefinitions.Include("WorkflowDefinition").Include("Entity").Include("EntityEventFilters").ToLookup(e => string.Format(CultureInfo.InvariantCulture, "{0}.{1}", e.Entity.Namespace, e.Entity.Name));

                                        RepositoryDataServiceCache.ModelConfiguration.Set("EntityEventsLookup", entityEventsLookup);
                                    }
                                }
                            }
                        }
                    }
                }

                return entityEventsLookup;
            }
        }

        /// <summary>
        /// An equivalent of a Dispose method.  Disposes of transactions and rethrows exceptions if in scope when the service method is invoked.
        /// </summary>
        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose objects managed in this class.
        /// </summary>
        /// <param name="disposing">deterministically with another Dispose.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (this.transaction != null)
            {
                try
                {
                    // Disposing a scope that was never completed rolls back; the abort exception
                    // that may surface is only logged so Dispose does not throw.
                    this.transaction.Dispose();
                }
                catch (TransactionAbortedException tae)
                {
                    Logs.WriteWarningFormatted(
                                               "TransactionAbortedException occured indicating the server forcefully aborted or rolled back the distributed transaction : ",
                                               tae);
                }

                // Clearing the field makes later Dispose calls no-ops, since both HandleException
                // and ProcessedChangeset call Dispose(false).
                this.transaction = null;
            }
        }

        /// <summary>
        /// The governing method to filter data sets on every instance of <see cref="InternalOnQueryEntity{TEntity}"/>
        /// </summary>
        /// <typeparam name="TEntity">The entity type to filter.</typeparam>
        /// <param name="entityId">The Id of the entity to be filtered.</param>
        /// <returns><see cref="Expression"/> to be used to filter TEntity</returns>
        [SuppressMessage(
                         "Microsoft.Design",
                         "CA1006:DoNotNestGenericTypesInMemberSignatures")]
        protected Expression<Func<TEntity, bool>> InternalOnQueryEntity<TEntity>(int entityId)
            where TEntity : class
        {
            // Only the first filter of a GET request is checked; non-GET requests and every later
            // filter in the same instance get an always-true predicate.
            if (WebOperationContext.Current.IncomingRequest.Method != "GET" || !this.firstFilter)
            {
                var parameter = Expression.Parameter(typeof(TEntity), "e");

                return Expression.Lambda<Func<TEntity, bool>>(
                    Expression.Constant(true, typeof(bool)),
                    new ParameterExpression[] { parameter });
            }

            // Only want to validate that we have permissions at entity level for the read to exist on entities at the root query.
            // We only need to do this once per DataService instance (C# request), so set the firstFilter flag to false.
            this.firstFilter = false;

            // Throws Forbidden below when the user has no Read or ReadWrite permission joined to
            // one of their identity tasks.
            var permissionScopes = CalculateReadPermissionScopes(entityId);

            var contextUserName = SecurityModelContext.CurrentStore.ContextUserName;

            if (!permissionScopes.Any())
            {
                throw RepositoryExceptions.DataServiceException(HttpStatusCode.Forbidden, RuntimeStrings.AccessDeniedEntity, contextUserName, typeof(TEntity).Name);
            }

            // Create a cacheable key that represents ability to read the entity of a certain type, which is represented by an expression to do so.
            // If a user with multiple identity tasks logs in, then it will use the HashCode of the distinct identity tasks, to reference a different context.
            var key = Tuple.Create(typeof(TEntity), SecurityModelContext.CurrentStore.IdentityTasks.GetHashCode());

            var readExpression = RepositoryDataServiceCache.ReadExpressions.Get(key) as Expression<Func<TEntity, bool>>;

            // Double-checked locking is employed here, since constructing the expressions is expensive
            if (readExpression == null)
            {
                lock (RepositoryDataServiceCache.ReadExpressions)
                {
                    readExpression = RepositoryDataServiceCache.ReadExpressions.Get(key) as Expression<Func<TEntity, bool>>;
                    if (readExpression == null)
                    {
                        // Building the filter happens under the lock, so only one thread builds it
                        // per key.
                        readExpression = permissionScopes.GenerateEntityFilterExpressions<TEntity>(contextUserName);

                        RepositoryDataServiceCache.ReadExpressions.Set(key, readExpression);
                    }
                }
            }

            return readExpression;
        }

        /// <summary>
        /// The governing method to filter data sets on every instance of <see cref="InternalOnChangeEntity{TEntity}"/>
        /// We will build and run the WriteExpressions to validate if we can Insert/Update/Delete the entity based on the Write permissions that exist for the given entity
        /// </summary>
        /// <typeparam name="TEntity">The entity type to evaluate for write.</typeparam>
        /// <param name="entityId">The Id of the entity to be filtered.</param>
        /// <param name="entity">The entity that will be inserted/updated/deleted in the query.</param>
        /// <param name="entitySet">The set of entities to be filtered with write permissions.</param>
        /// <param name="operation">The operation to be performed on the entity.</param>
        protected void InternalOnChangeEntity<TEntity>(int entityId, TEntity entity, IQueryable<TEntity> entitySet, UpdateOperations operation)
            where TEntity : class
        {
            // Only Write and ReadWrite permissions count for changes.
            var permissionScopes = CalculateWritePermissionScopes(entityId);

            var contextUserName = SecurityModelContext.CurrentStore.ContextUserName;

            // Verify that the current user has WRITE access to the Entity, if they don't throw an exception to refuse write access and prevent a data payload from being delivered.
            if (!permissionScopes.Any())
            {
                throw RepositoryExceptions.DataServiceException(HttpStatusCode.Forbidden, RuntimeStrings.AccessDeniedEntity, contextUserName, typeof(TEntity).Name);
            }

            Func<object, bool> objectWriteValidationExpression = GetEntityWriteValidationExpression(permissionScopes, entitySet);

            // We need to validate that the entity being written will not be orphaned.
            // So in addition to validating that the identity issuing the call has permissions to delete the entity,
            // we need to validate that the entity doesn't leak from existing state after the write.  If this would happen
            // throw an exception
            if (operation == UpdateOperations.Delete && !objectWriteValidationExpression.Invoke(entity))
            {
                throw RepositoryExceptions.DataServiceException(HttpStatusCode.Forbidden, RuntimeStrings.AccessDeniedEntity, contextUserName, typeof(TEntity).Name);
            }

            // Expressions are created once per entity type per service instance; the first
            // captured entitySet is reused for later entities of that type.
            if (!this.writeSecurityExpressions.ContainsKey(typeof(TEntity)))
            {
                this.writeSecurityExpressions.Add(typeof(TEntity), objectWriteValidationExpression);
            }

            if (!this.writeEventsExpressions.ContainsKey(typeof(TEntity)))
            {
                var generateEntityEventExpression = GetEntityEventExpression(entity, entitySet);

                this.writeEventsExpressions.Add(typeof(TEntity), generateEntityEventExpression);
            }

            // Delete events are raised here because the deleted row can no longer be matched by
            // the event filter after the save.
            if (operation == UpdateOperations.Delete)
            {
                this.writeEventsExpressions[typeof(TEntity)].Invoke(EntityState.Deleted, entity, null);
            }
        }

        /// <summary>
        /// Throws an exception describing the error that occurred during processing.
        /// This method is responsible for logging exceptions to configured targets for out of band debugging/diagnostics which are caught in OnStartProcessingRequest or OnProcessingException and thrown here.
        /// </summary>
        /// <param name="args">Details about the exception as shown in the section Constructing the Error Payload in the <see href="http://astoria.odata.org/2007/08/request">request/error response specification</see></param>
        protected override void HandleException(HandleExceptionArgs args)
        {
            // Use verbose errors so that exception raised at service authoring layer are 
            // properly translated to HTTP status codes with meaningful error code in response.
            if (null != args)
            {
                args.UseVerboseErrors = true;

                if (null != args.Exception)
                {
                    TraceEventType eventType = TraceEventType.Error;
                    SqlException sqlException = args.Exception.InnerException as SqlException;
                    if (null != sqlException)
                    {
                        args.Exception = new RepositorySqlException(sqlException.Number.ToString(CultureInfo.InvariantCulture), args.Exception);
                        // These SQL error numbers are logged as warnings instead of errors; the
                        // exception is still wrapped and returned.
                        if (sqlException.Number == 3960 || sqlException.Number == 1205)
                        {
                            eventType = TraceEventType.Warning;
                        }
                    }

                    InternalRepoLogging.Instance.WriteException(args.Exception, eventType);
                }

                // If inner exception is DataServiceException, propagate that information in outer exception to allow
                // service authoring layer to turn this into user visible HTTP status code and error code.
                if (null != args.Exception && args.Exception is TargetInvocationException && args.Exception.InnerException != null)
                {
                    if (args.Exception.InnerException.GetType() == typeof(DataServiceException))
                    {
                        args.Exception = args.Exception.InnerException;
                    }
                    else
                    {
                        args.Exception = new DataServiceException(
                                                                  400,
                                                                  args.Exception.InnerException.Message);
                    }
                }
            }

            // Any handled exception ends the request transaction without completing it, so its
            // writes roll back.
            this.Dispose(false);
        }

        /// <summary>
        /// When overriden in a derived class, performs processing needed to start a service method.
        /// </summary>
        /// <param name="args">Arguments regarding the request processing being started.</param>
        [SuppressMessage(
                        "Microsoft.Performance",
                        "CA1804:RemoveUnusedLocals",
                        MessageId = "context")]
        protected override void OnStartProcessingRequest(ProcessRequestArgs args)
        {
            if (HttpContext.Current != null &&
                HttpContext.Current.Request != null &&
                HttpContext.Current.Request.Headers != null)
            {
                // The incoming trace-id header, possibly null, seeds the trace context for this
                // request.
                var traceId = HttpContext.Current.Request.Headers["trace-id"];

                TraceContextProvider.Create(traceId);
            }

            base.OnStartProcessingRequest(args);
        }

        /// <summary>
        /// Creates the data source.
        /// </summary>
        /// <returns>The data source to use for the request.</returns>
        [SuppressMessage(
                         "Microsoft.Reliability",
                         "CA2000:Dispose objects before losing scope")]
        protected override TDataService CreateDataSource()
        {
            // DataSource object should by objectContext unless it's a SecurityModelContext
            TModel dataSource;
            var type = typeof(TModel);
            // A SecurityModelContext source is the current store itself, with no connection,
            // timeout or save hooks.
            if (typeof(SecurityModelContext) == type)
            {
                dataSource = SecurityModelContext.CurrentStore as TModel;
                this.OriginalDataSource = dataSource;
                return dataSource as TDataService;
            }

            try
            {
                if (typeof(DbContext).IsAssignableFrom(type))
                {
                    // EntityFramework Context
                    string sqlConnection = GetConnection(type);
                    // The context type must have a constructor taking one connection string; a
                    // failure there arrives as TargetInvocationException and is unwrapped below.
                    dataSource = (TModel)Activator.CreateInstance(type, sqlConnection);
                    var dbContext = dataSource as DbContext;
                    var innerObjectContext = ((IObjectContextAdapter)dbContext).ObjectContext;

                    // A non-positive timeout, including the -1 from a missing or bad setting,
                    // keeps the default command timeout.
                    if (RepositorySqlCommandTimeout > 0)
                    {
                        innerObjectContext.CommandTimeout = RepositorySqlCommandTimeout;
                    }

                    // Without this hook no write events are queued, so no post-save permission
                    // checks or events run.
                    innerObjectContext.SavingChanges += this.OnSavingChangesTrigger;
                    this.OriginalDataSource = dbContext as TModel;
                    innerObjectContext.MetadataWorkspace.LoadFromAssembly(type.Assembly);

                    // For a DbContext the underlying ObjectContext is returned as the data source,
                    // while OriginalDataSource keeps the DbContext.
                    return innerObjectContext as TDataService;
                }

                if (typeof(ObjectContext).IsAssignableFrom(type))
                {
                    // Linq2EF OBjectContext
                    var workspace = GetMetadataWorkspace(type);
                    var conn = GetAdoConnection(type);
                    // The connection is built from embedded metadata plus a fresh SqlConnection,
                    // so the context does not need an EF connection string.
                    var entityConnection = new EntityConnection(workspace, conn);
                    dataSource = (TModel)Activator.CreateInstance(type, entityConnection);
                    var objectContext = dataSource as ObjectContext;

                    if (RepositorySqlCommandTimeout > 0)
                    {
                        objectContext.CommandTimeout = RepositorySqlCommandTimeout;
                    }

                    objectContext.SavingChanges += this.OnSavingChangesTrigger;
                    // Only ObjectContext sources mask encrypted values on materialization.
                    objectContext.ObjectMaterialized += this.ObjCtxOnVirtualMachinePropertyMaterialized;
                    this.OriginalDataSource = objectContext as TModel;

                    return dataSource as TDataService;
                }

                // Any other source type is built from the Model connection string.
                dataSource = (TModel)Activator.CreateInstance(type, Model.ConnectionString);
                this.OriginalDataSource = dataSource;
                return dataSource as TDataService;
            }
            catch (System.Reflection.TargetInvocationException ex)
            {
                // Avoid wrapping by unwrapping.
                throw ex.InnerException;
            }
        }

        /// <summary>
        /// Returns a <see cref="MetadataWorkspace"/> for a given .Net type.
        /// </summary>
        /// <param name="contextType">The .NET type.</param>
        /// <returns>teh <see cref="MetadataWorkspace"/> used for introspection.</returns>
        private static MetadataWorkspace GetMetadataWorkspace(Type contextType)
        {
            // Code derived from EF DataService.GetMetadataWorkspace
            MetadataWorkspace workspace;
            if (!metadataWorkspaces.TryGetValue(contextType, out workspace))
            {
                lock (metadataWorkspaces)
                {
                    if (!metadataWorkspaces.TryGetValue(contextType, out workspace))
                    {
                        var resources = contextType.Assembly.GetManifestResourceNames();
                        // Only resources whose name contains the context type name are used, so
                        // one assembly can hold metadata for several contexts.
                        workspace = new MetadataWorkspace(
                            resources.Where(r => (r.EndsWith(".csdl", StringComparison.OrdinalIgnoreCase) || r.EndsWith(".ssdl", StringComparison.OrdinalIgnoreCase) || r.EndsWith(".msl", StringComparison.OrdinalIgnoreCase)) && r.Contains(contextType.Name)).Select(r => string.Format(CultureInfo.InvariantCulture, "res://*/{0}", r)), 
                            new Assembly[] { contextType.Assembly });

                        metadataWorkspaces.Add(contextType, workspace);
                    }
                }
            }

            return workspace;
        }

        /// <summary>
        /// Determines the EntityType for a given .Net type.
        /// </summary>
        /// <param name="type">The .Net type.</param>
        /// <returns>The <see cref="EntityType"/>.</returns>
        private static EntityType ResolveEntityType(Type type)
        {
            EntityType entityType = null;

            if (!typeEntityLookup.TryGetValue(type, out entityType))
            {
                lock (typeEntityLookup)
                {
                    if (!typeEntityLookup.TryGetValue(type, out entityType))
                    {
                        // Entity types are always resolved against TModel's workspace.
                        var workspace = GetMetadataWorkspace(typeof(TModel));
                        entityType = workspace.GetItems<EntityType>(DataSpace.CSpace).FirstOrDefault(p => p.Name == type.Name);

                        // A failed lookup is not cached, so it is retried on the next call.
                        if (entityType != null)
                        {
                            typeEntityLookup.Add(type, entityType);
                        }
                    }
                }
            }

            return entityType;
        }
       
        /// <summary>
        /// Defines a TimeOut to be used with the ObjectContext being used
        /// </summary>
        /// <returns>The RepositorySqlCommandTimeout from the SysConfig file</returns>
        [SuppressMessage(
                            "Microsoft.Design",
                            "CA1031:DoNotCatchGeneralExceptionTypes")]
        private static int GetRepositorySqlCommandTimeout()
        {
            int RepositorySqlCommandTimeoutValue;

            try
            {
                // A missing setting converts to 0, which leaves the default timeout in place; a
                // non-numeric value falls to the catch and -1.
                RepositorySqlCommandTimeoutValue = Convert.ToInt32(
                    ConfigurationManager.AppSettings.Get("sqlCommandTimeout"),
                    CultureInfo.InvariantCulture);
            }
            catch
            {
                RepositorySqlCommandTimeoutValue = -1; // -1 indicates using the default sql command based of the current context;
            }

            return RepositorySqlCommandTimeoutValue;
        }

        /// <summary>
        /// Gets the connection string to be used for creating new connections
        /// </summary>
        /// <param name="contextType">
        /// ClrType for context being created.
        /// </param>
        /// <returns>
        /// The connection string to be used for creating new connections
        /// </returns>
        private static string GetConnection(Type contextType)
        {
            string RepositorySqlConnection;

            // The repository configuration context always uses the repository store; other
            // contexts use the model's own store when set.
            if (contextType == typeof(RepositoryModelEntities))
            {
                RepositorySqlConnection = RepositoryAdoConnectionString;
            }
            else
            {
                RepositorySqlConnection = GetModelConnectionString();
            }

            return RepositorySqlConnection;
        }

        /// <summary>
        /// Gets the ado connection to be used by the ObjectContext.
        /// </summary>
        /// <param name="contextType">
        /// The context type.
        /// </param>
        /// <returns>
        /// The System.Data.SqlClient.SqlConnection.
        /// </returns>
        private static DbConnection GetAdoConnection(Type contextType)
        {
            string RepositorySqlConnection;

            if (contextType == typeof(RepositoryModelEntities))
            {
                RepositorySqlConnection = RepositoryAdoConnectionString;
            }
            else
            {
                RepositorySqlConnection = GetModelConnectionString();
            }

            return new SqlConnection(RepositorySqlConnection);
        }

        /// <summary>
        /// Gets the connection string to use for connections with the repository.
        /// </summary>
        /// <returns>SQL Connection String as a string</returns>
        private static string GetModelConnectionString()
        {
            // A null model connection string falls back to the repository store.
            if (Model.ConnectionString != null)
            {
                return Model.ConnectionString;
            }

            return RepositoryAdoConnectionString;
        }

        /// <summary>
        /// The governing method to validate if a given object can be written/persisted into the Datasource.
        /// </summary>
        /// <typeparam name="TEntity">The entity type to check write access for.</typeparam>
        /// <param name="permissionScopes">the permission scopes</param>
        /// <param name="queryable">the set of entities that the object will be filtered against</param>
        /// <returns>a <see cref="Func{TEntity, TResult}"/> to be used to validate write access.</returns>
        private static Func<object, bool> GetEntityWriteValidationExpression<TEntity>(IEnumerable<Tuple<EntityPermission, string, string, string>> permissionScopes, IQueryable<TEntity> queryable)
                where TEntity : class
        {
            // The returned function checks permission after the change: the entity must still be
            // found in the write-filtered set by its identity.
            return entityObject =>
            {
                // Create a cacheable key that represents ability to write the entity of a certain type, which is represented by an expression to do so.
                // If a user with multiple identity tasks logs in, then it will use the HashCode of the distinct identity tasks, to reference a different context.
                var key = Tuple.Create(typeof(TEntity), SecurityModelContext.CurrentStore.IdentityTasks.GetHashCode());
                Expression<Func<TEntity, bool>> writeExpression = RepositoryDataServiceCache.WriteExpressions.Get(key) as Expression<Func<TEntity, bool>>;

                // Double-checked locking is employed here, since constructing the expressions is expensive
                if (writeExpression == null)
                {
                    lock (RepositoryDataServiceCache.WriteExpressions)
                    {
                        writeExpression = RepositoryDataServiceCache.WriteExpressions.Get(key) as Expression<Func<TEntity, bool>>;

                        if (writeExpression == null)
                        {
                            writeExpression = permissionScopes.GenerateEntityFilterExpressions<TEntity>(SecurityModelContext.CurrentStore.ContextUserName);

                            RepositoryDataServiceCache.WriteExpressions.Set(key, writeExpression);
                        }
                    }
                }

                // The reference comparison treats the shared default expression as no write access
                // at all.
                if ((object)writeExpression != (object)ExpressionHelpers.DefaultExpression)
                {
                    var identityExpression = ExpressionHelpers.GenerateEntityIdentityFunc<TEntity>(entityObject);

                    // This runs a database query per check, inside the request transaction.
                    return queryable.Where(writeExpression).Any(identityExpression);
                }

                return false;
            };
        }

        /// <summary>
        /// The governing method to validate if a given object can be written/persisted into the Datasource.
        /// </summary>
        /// <typeparam name="TEntity">The entity type to check write access for.</typeparam>
        /// <param name="permissionScopes">the permission scopes</param>
        /// <returns>a <see cref="Func{TEntity, TResult}"/> to be used to validate write access.</returns>
        private static Func<TEntity, bool> GetObjectWriteValidationExpression<TEntity>(IEnumerable<Tuple<EntityPermission, string, string, string>> permissionScopes)
            where TEntity : class
        {
            // This variant caches a compiled delegate under the same key as the expression
            // variant; an entry of the other form makes the "as" cast null and the value is
            // rebuilt and overwritten.
            return entityObject =>
            {
                // Create a cacheable key that represents ability to write the entity of a certain type, which is represented by an expression to do so.
                // If a user with multiple identity tasks logs in, then it will use the HashCode of the distinct identity tasks, to reference a different context.
                var key = Tuple.Create(typeof(TEntity), SecurityModelContext.CurrentStore.IdentityTasks.GetHashCode());

                var writeExpression = RepositoryDataServiceCache.WriteExpressions.Get(key) as Func<TEntity, bool>;

                // Double-checked locking is employed here, since constructing the expressions is expensive
                if (writeExpression == null)
                {
                    lock (RepositoryDataServiceCache.WriteExpressions)
                    {
                        writeExpression = RepositoryDataServiceCache.WriteExpressions.Get(key) as Func<TEntity, bool>;

                        if (writeExpression == null)
                        {
                            var validationFunction = permissionScopes.GenerateEntityFilterExpressions<TEntity>(SecurityModelContext.CurrentStore.ContextUserName);
                            writeExpression = validationFunction.Compile();

                            RepositoryDataServiceCache.WriteExpressions.Set(key, writeExpression);
                        }
                    }
                }

                return writeExpression.Invoke(entityObject);
            };
        }

        /// <summary>
        /// Generates an expression to determine if an entity event needs to be raised.
        /// </summary>
        /// <typeparam name="TEntity">The type of the entity</typeparam>
        /// <param name="entityInst">The instance of the entity</param>
        /// <param name="objectSet">The object set.</param>
        /// <returns>An Action that bundles the necessary arguments to allow for the evaluation of the entity event definition</returns>
        [SuppressMessage(
                         "Microsoft.Maintainability",
                         "CA1502:AvoidExcessiveComplexity")]
        [SuppressMessage(
                         "Microsoft.Maintainability",
                         "CA1506:AvoidExcessiveClassCoupling")]
        private static Action<EntityState, object, DbDataRecord> GetEntityEventExpression<TEntity>(TEntity entityInst, IQueryable<TEntity> objectSet)
            where TEntity : class
        {
            return (state, entity, originalValues) =>
            {
                string entityTypeFullName;
                var entityType = typeof(TEntity);

                // Holding variable so only a single write is persisted in event to the database
                var workflowDictionary = new Dictionary<WorkflowInstance, WorkflowDefinition>();

                EntityType entityEntityType = null;

                // EntityObject types use the conceptual model name so the key matches
                // "Namespace.Name" in the events lookup; other types use the CLR full name.
                if (entityInst is EntityObject)
                {
                    entityEntityType = ResolveEntityType(entityType);

                    if (entityEntityType == null)
                    {
                        throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, RuntimeStrings.EntityTypeResolutionFailed, entityType));
                    }

                    entityTypeFullName = entityEntityType.FullName;
                }
                else
                {
                    entityTypeFullName = entityType.FullName;
                }

                // Only definitions whose Create, Update or Delete flag matches the state are
                // considered; a type with no definitions gives an empty group.
                foreach (var eventDefinition in EntityEventsLookup[entityTypeFullName].Where(e => (e.Create && state == EntityState.Added) || (e.Update && state == EntityState.Modified) || (e.Delete && state == EntityState.Deleted)))
                {
                    Expression<Func<TEntity, bool>> filterExpression;

                    Expression<Func<TEntity, bool>> identityExpression;
                    if (eventDefinition.EntityEventFilters.Any())
                    {
                        // For updates, the original values let filters compare old and new state;
                        // they are null for adds and deletes.
                        filterExpression = eventDefinition.EntityEventFilters.GenerateCombinedEntityEventFilterExpression<TEntity>(originalValues);
                    }
                    else
                    {
                        var parameter = Expression.Parameter(typeof(TEntity), "e");
                        filterExpression = Expression.Lambda<Func<TEntity, bool>>(Expression.Constant(true, typeof(bool)), new[] { parameter });
                    }

                    identityExpression = ExpressionHelpers.GenerateEntityIdentityFunc<TEntity>(entity);

                    // If we have a match, record the event
                    if (objectSet.Where(filterExpression).Any(identityExpression))
                    {
                        if (eventDefinition.WorkflowDefinition != null)
                        {
                            var workFlowInstance = new WorkflowInstance()
                            {
                                WorkflowInstanceArguments =
                                {
                                    new WorkflowInstanceArgument
                                    {
                                        Name = entityType.Name, 
                                        Value = SerializeUtils.SerializeEntity(entity)
                                    }
                                },
                                TriggeringUser = SecurityModelContext.CurrentStore.ContextUserName,
                                CreatedDatetime = DateTime.UtcNow,                                      
                                ExecutionState = 0
                            };

                            workflowDictionary.Add(workFlowInstance, eventDefinition.WorkflowDefinition);

                            Logs.WriteDebugFormatted(
                                "WorkflowInstance created based on event definition. Event Id: {0} Workflow Name: {1}",
                                eventDefinition.Id,
                                eventDefinition.WorkflowDefinition.Name);
                        }

                        // The broker send is fire and forget; failures are only logged by the
                        // continuation and never fail the request.
                        if (FeatureSwitchCache.EventBrokerIntegration && !string.IsNullOrWhiteSpace(eventDefinition.EventBrokerTopic))
                        {
                            // The key string is empty JSON for non-EntityObject types since
                            // entityEntityType is then null.
                            var keysAsString = GetEntityKeysAsString(entityEntityType, entity);

                            var eventObject = 
                                CreateEventObject(EventBrokerExtension.BuildEntityOperationLiteralMap(entity, entityTypeFullName, GetEntityOperation(state)),
                                                  string.Format(CultureInfo.InvariantCulture, "{0} {1}", state, entityTypeFullName),
                                                  eventDefinition.EventBrokerTopic, EventType.Any, null,
                                                  entityTypeFullName,
                                                  EvaluatePathExpression<string>(entity, eventDefinition.TenantExpression));

                            var task = SendEBSMessage(eventObject);

                            task.ContinueWith(t =>
                                          {
                                              var errMessage =
                                                  string.Format(CultureInfo.InvariantCulture,
                                                                "[EventBroker] Error occured while trying to send an {0} event on entity {1}({2}) for topic {3}.",
                                                                state, entityTypeFullName, keysAsString, eventDefinition.EventBrokerTopic);

                                              Logs.WriteException(errMessage, t.Exception);

                                          }, TaskContinuationOptions.OnlyOnFaulted);

                            task.ContinueWith(
                                t =>
                                Logs.WriteDebugFormatted(
                                                         "[EventBroker] Sent an {0} event on entity {1}({2}) for topic {3}. Event Id = {4}",
                                                         state, entityTypeFullName, keysAsString, eventDefinition.EventBrokerTopic,
                                                         t.Result), TaskContinuationOptions.OnlyOnRanToCompletion);
                        }

                        if (FeatureSwitchCache.AuditLogIntegration && eventDefinition.Audit)
                        {
                            var keysAsString = GetEntityKeysAsString(entityEntityType, entity);

                            var eventObject =
                                           CreateEventObject(
                                               EventBrokerExtension.BuildEntityOperationLiteralMap(entity, entityTypeFullName, GetEntityOperation(state)),
                                               GetAuditOperationDescription(entityType, state), null,
                                               EventType.Audit, keysAsString, entityType.Name, EvaluatePathExpression<string>(entity, eventDefinition.TenantExpression));

                            // Task.Run unwraps the inner task, so the continuations see the send's
                            // own result or fault.
                            var task = Task.Run<Guid>(() => SendEBSMessage(eventObject));

                            // This continuation runs only when the send faulted.
                            task.ContinueWith(
                                t =>
                                    Logs.WriteException(
                                        string.Format(
                                            CultureInfo.InvariantCulture,
                                            "[EventBroker] Error occured while trying to send an {0} event on entity {1}({2}) for default event log topic.",
                                            state,
                                            entityTypeFullName,
                                            keysAsString),
                                        t.Exception),
                                TaskContinuationOptions.NotOnRanToCompletion | TaskContinuationOptions.NotOnCanceled | TaskContinuationOptions.ExecuteSynchronously);

                            task.ContinueWith(
                                t =>
                                    Logs.WriteDebugFormatted(
                                            "[EventBroker] Sent an {0} event on entity {1}({2}) for default event log topic. Event Id = {3}",
                                            state,
                                            entityTypeFullName,
                                            keysAsString,
                                            t.Result),
                                TaskContinuationOptions.NotOnFaulted | TaskContinuationOptions.NotOnCanceled | TaskContinuationOptions.ExecuteSynchronously);
                        }
                    }
                }

                // Workflow rows are written in their own committed transaction, so they persist
                // even if the request transaction later rolls back.
                if (workflowDictionary.Count > 0)
                {
                    // Save any workflow information to the entity context.  This needs to be executed outside of the current transactionscope since write events can occur within another
                    using (TransactionScope supressScope = new TransactionScope(TransactionScopeOption.Suppress))
                    {
                        // This scope shouldn't tie this WorkflowDefinitionReference to the transaction since the same entities are found in both contexts.
                        using (var innerScope = new TransactionScope(TransactionScopeOption.RequiresNew, new TransactionOptions { IsolationLevel = IsolationLevel.ReadUncommitted }))
                        {
                            using (RepositoryModelEntities context = new RepositoryModelEntities(RepositoryConnectionString))
                            {
                                if (context != null)
                                {
                                    foreach (var workflowPair in workflowDictionary)
                                    {
                                        // Only the key is set, so the definition loaded in another
                                        // context is not attached to this one.
                                        workflowPair.Key.WorkflowDefinitionReference.EntityKey = workflowPair.Value.EntityKey;
                                        context.WorkflowInstances.AddObject(workflowPair.Key);
                                    }

                                    // Ensure this is outside of the current transaction.  It will join the transaction if it exists otherwise.
                                    context.SaveChanges(SaveOptions.AcceptAllChangesAfterSave);
                                }
                            }

                            innerScope.Complete();
                        }
                    }
                }
            };
        }

        /// <summary>
        /// Calculates the write permission scopes of the current identity for the entity.
        /// </summary>
        /// <param name="entityId">The id of the entity.</param>
        /// <returns>
        /// The IEnumerable{Tuple{EntityPermission, string, string, string}}.
        /// </returns>
        private static IEnumerable<Tuple<EntityPermission, string, string, string>> CalculateWritePermissionScopes(int entityId)
        {
            // Permissions are joined to identity tasks by task name and grouped by permission and
            // application; each tuple carries the scopes as "[a][b]" with duplicates removed and
            // non-blank task data as "[x][y]".
            return (from permission in PermissionLookup[entityId]
                    join identityTask in SecurityModelContext.CurrentStore.IdentityTasks on permission.TaskName equals identityTask.TaskDefinitionName
                    select new { permission, identityTask })
                    .Where(a => a.permission.PermissionType == WritePermissionType || a.permission.PermissionType == ReadWritePermissionType)
                    .GroupBy(a => Tuple.Create(a.permission, a.identityTask.ApplicationName), a => a.identityTask)
                    .Select(permissionIndentityTasks =>
                        Tuple.Create(
                                     permissionIndentityTasks.Key.Item1,
                                     permissionIndentityTasks.Key.Item2,
                                     "[" + string.Join("][", permissionIndentityTasks.Select(i => i.ScopeName).Distinct()) + "]",
                                     "[" + string.Join("][", permissionIndentityTasks.Where(i => !string.IsNullOrWhiteSpace(i.TaskData)).Select(i => i.TaskData)) + "]"));
        }

        /// <summary>
        /// Calculates the read permission scopes of the current identity for the entity.
        /// </summary>
        /// <param name="entityId">The id of the entity.</param>
        /// <returns>
        /// The IEnumerable{Tuple{EntityPermission, string, string, string}}.
        /// </returns>
        private static IEnumerable<Tuple<EntityPermission, string, string, string>> CalculateReadPermissionScopes(int entityId)
        {
            // Same shape as the write scopes, but for Read and ReadWrite. Example: scopes A, A, B
            // give "[A][B]"; no task data gives "[]".
            return (from permission in PermissionLookup[entityId]
                    join identityTask in SecurityModelContext.CurrentStore.IdentityTasks on permission.TaskName equals identityTask.TaskDefinitionName
                    select new { permission, identityTask })
                   .Where(a => a.permission.PermissionType == ReadPermissionType || a.permission.PermissionType == ReadWritePermissionType)
                   .GroupBy(a => Tuple.Create(a.permission, a.identityTask.ApplicationName), a => a.identityTask)
                   .Select(permissionIndentityTasks =>
                       Tuple.Create(
                                    permissionIndentityTasks.Key.Item1,
                                    permissionIndentityTasks.Key.Item2,
                                    "[" + string.Join("][", permissionIndentityTasks.Select(i => i.ScopeName).Distinct()) + "]",
                                    "[" + string.Join("][", permissionIndentityTasks.Where(i => !string.IsNullOrWhiteSpace(i.TaskData)).Select(i => i.TaskData)) + "]"));
        }

        /// <summary>
        /// Returns the proper entity operation (strong typed) for a given System.Data.EntityState. 
        /// </summary>
        /// <param name="state">system.data.entitystate</param>
        /// <returns>an EntityOperation enum</returns>
        private static EventBrokerExtension.EntityOperation GetEntityOperation(EntityState state)
        {
            switch (state)
            {
                case EntityState.Added:
                    return EventBrokerExtension.EntityOperation.Create;
                case EntityState.Modified:
                    return EventBrokerExtension.EntityOperation.Update;
                case EntityState.Deleted:
                    return EventBrokerExtension.EntityOperation.Delete;
                default:
                    return EventBrokerExtension.EntityOperation.None;
            }
        }

        /// <summary>
        /// Generate a string which will provide context for an entityEvent being fired.  These messages get persisted in the EventBroker and can be queried by consumers.
        /// </summary>
        /// <param name="entityType">System.Type of the entity the event is associated with.</param>
        /// <param name="state">system.data.entitystate</param>
        /// <returns>a descriptive string that precisely indicates an entity event.</returns>
        [SuppressMessage(
                         "Microsoft.Globalization",
                         "CA1308:NormalizeStringsToUppercase")]
        private static string GetAuditOperationDescription(Type entityType, EntityState state)
        {
            switch (state)
            {
                case EntityState.Added:
                    return string.Format(
                                         CultureInfo.InvariantCulture,
                                         "{0} created",
                                         entityType.Name);
                case EntityState.Modified:
                    return string.Format(
                                         CultureInfo.InvariantCulture,
                                         "{0} updated",
                                         entityType.Name);
                case EntityState.Deleted:
                    return string.Format(
                                         CultureInfo.InvariantCulture,
                                         "{0} deleted",
                                         entityType.Name);
                // Other states give the lowercased state name, such as "Widget unchanged".
                default:
                    return string.Format(
                                         CultureInfo.InvariantCulture,
                                         "{0} {1}",
                                         entityType.Name,
                                         state.ToString().ToLowerInvariant());
            }
        }

        /// <summary>
        /// Generates an event whose topic is the name of the module i.e. module.Repository is the topic for entity events generated by the repository service
        /// </summary>
        /// <param name="data">contextual data for the event.  This is a Key-Value (Key is always a string) representation of the entity (i.e. VirtualMachine class).</param>
        /// <param name="description">a concise description of the raised event.</param>
        /// <param name="eventTopicId">An id that uniquely describes this event.</param>
        /// <param name="eventType">
        /// Type of event.  It is one of Entity or Any It signifies the list of string literals that 
        /// should be used to populate the data of the event
        /// </param>
        /// <param name="targetId">The Entity Id of the entity that the event describes.</param>
        /// <param name="targetType">The name of the entity that the event describes.</param>
        /// <param name="tenantId">the target tenant id.</param>
        /// <returns>an event object that is populated to describe entity event.</returns>
        private static EventObject CreateEventObject(
            LiteralMap data,
            string description,
            string eventTopicId,
            string eventType,
            string targetId,
            string targetType,
            string tenantId)
        {
            var idToken = SecurityModelContext.CurrentStore.GetContextIdentityId();

            return new EventObject
            {
                Data = data,
                Description = description,
                EventTopicId = eventTopicId,
                EventType = eventType,
                EventTypeName = string.Empty,
                SourceIdentity = CafeClientAbstractFactory.Instance.CafeId.ToString(),
                SourceType = "com.evteto.csp.raldavik.blueprint.service",
                TargetId = targetId,
                TargetType = targetType,
                TenantId = 
                    !string.IsNullOrWhiteSpace(idToken.Tenant) ? idToken.Tenant : (tenantId ?? CafeClientAbstractFactory.Instance.Tenant),
                Timestamp = DateTime.UtcNow,
                UserName = SecurityModelContext.CurrentStore.ContextUserName,
            };
        }

        /// <summary>
        /// Sends the EBS message.
        /// </summary>
        /// <param name="message">The message.</param>
        /// <returns>Will return the same exceptions as the underlying call to EventBrokerClient.CreateEvent.</returns>
        private static async Task<Guid> SendEBSMessage(EventObject message)
        {
            using (var eventBrokerClient = new EventBrokerClient(CafeClientAbstractFactory.Instance.ClientFactory))
            {
                // ConfigureAwait(false) avoids resuming on the request context, which may be gone
                // by the time the send completes.
                return await eventBrokerClient.CreateEvent(message).ConfigureAwait(false);
            }
        }

        /// <summary>
        /// Evaluates the property path on the entity instance and retrievs a value on the resulting instance
        /// </summary>
        /// <typeparam name="TReturn">Type to return, should be the entity type in which the value resides (i.e. string for Guid path)</typeparam>
        /// <param name="entity">Instance of entity to start from</param>
        /// <param name="pathExpression">The expression to evaluate</param>
        /// <returns>The evaluated value</returns>
        private static TReturn EvaluatePathExpression<TReturn>(object entity, string pathExpression)
            where TReturn : class
        {
            // A null path yields null; an empty path returns the entity itself cast to TReturn.
            if (pathExpression == null)
            {
                return default(TReturn);
            }

            string[] path = pathExpression.Split(new string[] { "." }, StringSplitOptions.RemoveEmptyEntries);

            object inputEntity = entity;

            for (int pathIndex = 0; pathIndex < path.Length && inputEntity != null; pathIndex++)
            {
                string inputProperty = path[pathIndex];

                Type type = inputEntity.GetType();

                PropertyInfo propertyToLookOn = type.GetProperty(inputProperty, BindingFlags.Instance | BindingFlags.Public);

                if (propertyToLookOn == null)
                {
                    // An unknown segment throws, and because this runs while events are raised, it
                    // fails the processing of that change.
                    throw new PropertyNotFoundException(string.Format(CultureInfo.InvariantCulture, "Could not find property \"{0}\" on object of type {1}", inputProperty, type.FullName));
                }
                else
                {
                    object next = propertyToLookOn.GetValue(inputEntity);

                    if (next != null)
                    {
                        inputEntity = next;
                    }
                    else
                    {
                        // A null navigation property is loaded from the store once before
                        // continuing; if it stays null the loop stops and null is returned.
                        IEntityWithRelationships relationshipEntity = inputEntity as IEntityWithRelationships;
                        if (relationshipEntity != null)
                        {
                            EdmRelationshipNavigationPropertyAttribute navigationPropertyAttribute =
                                propertyToLookOn.GetCustomAttribute<EdmRelationshipNavigationPropertyAttribute>();

                            if (navigationPropertyAttribute != null)
                            {
                                MethodInfo loadMethod = typeof(RelationshipManager).GetMethod("GetRelatedReference").MakeGenericMethod(propertyToLookOn.PropertyType);
                                object reference = loadMethod.Invoke(relationshipEntity.RelationshipManager, new[] { navigationPropertyAttribute.RelationshipNamespaceName + "." + navigationPropertyAttribute.RelationshipName, navigationPropertyAttribute.TargetRoleName });
                                ((dynamic)reference).Load();

                                inputEntity = propertyToLookOn.GetValue(inputEntity);
                            }
                        }
                    }
                }
            }

            return inputEntity as TReturn;
        }

        /// <summary>
        /// Serializes an EntityType to a JSON key-value pair to be used in queries.
        /// In order to support EntityFramework objects (which have 'extra' properties, we first evaluate the object type and filter properties that are in the EntityType.
        /// </summary>
        /// <param name="entityEntityType">The type of the entity.</param>
        /// <param name="entity">The entity to serialize a dictionary from.</param>
        /// <returns>a string representing the serialized EntityType in JSON.</returns>
        [SuppressMessage(
                         "Microsoft.Design",
                         "CA1031:DoNotCatchGeneralExceptionTypes")]
        private static string GetEntityKeysAsString(EntityType entityEntityType, object entity)
        {
            Dictionary<string, object> keysAsDictionary = new Dictionary<string, object>();
            
            if (entityEntityType != null)
            {
                PropertyInfo propInfo;

                foreach (EdmMember memberProp in entityEntityType.KeyMembers)
                {
                    propInfo = entity.GetType().GetProperty(memberProp.Name);

                    try
                    {
                        // A key member with no matching CLR property makes propInfo null; the
                        // exception is logged and that key left out.
                        keysAsDictionary[memberProp.Name] = propInfo.GetValue(entity);
                    }
                    catch (Exception e)
                    {
                        Logs.WriteWarningFormatted(
                            "[EventBroker] Failed to read key property on object of type {0} : {1}",
                            entity.GetType().FullName,
                            e.Message);
                    }
                }
            }

            return SerializeUtils.JsonSerializeEntity(keysAsDictionary);
        }

        /// <summary>
        /// Processes the changes that we have cached, and performs the action specified by the cached expressions.
        /// </summary>
        /// <param name="sender">the sender..</param>
        /// <param name="args">the event arguments.</param>
        private void ProcessedChangeset(object sender, EventArgs args)
        {
            this.ProcessChanges();
            // After processing, the transaction is ended whether or not Complete was reached.
            this.Dispose(false);
        }

        /// <summary>
        /// Logic for how to process queued write actions
        /// </summary>
        private void ProcessChanges()
        {
            if (this.writeEvents != null)
            {
                var entityTypes = new HashSet<Type>();  // Create a collection of entity types to track which configuration dependant entities we have outstanding changes for

                foreach (var events in this.writeEvents)
                {
                    Type entityType = events.Item3;

                    // Added and modified entities get their permission check only now, after the
                    // save, so the filter sees the new values.
                    if (events.Item1 == EntityState.Added || events.Item1 == EntityState.Modified)
                    {
                        if (this.writeSecurityExpressions.ContainsKey(entityType))
                        {
                            if (!this.writeSecurityExpressions[entityType].Invoke(events.Item2))
                            {
                                // Throwing here skips Complete, so the save is rolled back.
                                throw RepositoryExceptions.DataServiceException(HttpStatusCode.Forbidden, RuntimeStrings.AccessDeniedEntity, SecurityModelContext.CurrentStore.ContextUserName, entityType.Name);
                            }
                        }

                        entityTypes.Add(entityType);
                    }

                    if (events.Item1 == EntityState.Deleted)
                    {
                        entityTypes.Add(entityType);
                    }

                    Action<EntityState, object, DbDataRecord> createEventExpression;

                    if (this.writeEventsExpressions.TryGetValue(entityType, out createEventExpression))
                    {
                        createEventExpression.Invoke(events.Item1, events.Item2, events.Item4);
                    }
                }

                // Changes to configuration-dependent types clear the cached permissions and events
                // so the next request reloads them.
                if (entityTypes.Intersect(RepositoryDataServiceCache.ModelConfigurationDependantEntities).Any())
                {
                    RepositoryDataServiceCache.ModelConfiguration.Invalidate();
                }
            }

            // Reached only when every check passed; completion commits the request transaction at
            // Dispose.
            this.transaction.Complete();
        }

        /// <summary>
        /// Entry point to save the current transaction state for potential raising of events and writes during the same transaction we received them on.
        /// </summary>
        /// <param name="sender">the sender.</param>
        /// <param name="args">the event arguments.</param>
        private void OnSavingChangesTrigger(object sender, EventArgs args)
        {
            var objectContext = sender as ObjectContext;

            if (objectContext != null)
            {
                // Relationship entries are skipped so each event refers to a real entity.
                var objectStateEntries = objectContext.ObjectStateManager.GetObjectStateEntries(EntityState.Added
                                                                                                 | EntityState.Deleted
                                                                                                 | EntityState.Modified)
                                                                                                .Where(entry => !entry.IsRelationship);

                var eventsProposed = new List<Tuple<EntityState, object, Type, DbDataRecord>>();

                foreach (var entry in objectStateEntries)
                {
                    var entityInst = entry.Entity;
                    var proposedEvent = Tuple.Create(
                        entry.State,
                        entityInst,
                        entityInst.GetType(),
                        entry.State == EntityState.Modified ? entry.OriginalValues : null);
                    eventsProposed.Add(proposedEvent);
                }

                // Each save replaces the queued events, so only the last SaveChanges of a request
                // is processed.
                this.writeEvents = eventsProposed;
            }
        }

        /// <summary>
        /// Event handler for when the Entity object is materialized and ready to be returned from the query. By overriding this event at the Object context level,
        /// we are guaranteed that an encrypted property is masked by the time it comes back from the database.
        /// </summary>
        /// <param name="sender">The object context raising the event.</param>
        /// <param name="objectMaterializedEventArgs">The arguments sent by the object context</param>
        [SuppressMessage(
                         "Microsoft.Design",
                         "CA1031:DoNotCatchGeneralExceptionTypes",
                         Justification = "Want to catch them all, reducing the risk of regression with previous release")]
        private void ObjCtxOnVirtualMachinePropertyMaterialized(
            object sender,
            ObjectMaterializedEventArgs objectMaterializedEventArgs)
        {
            try
            {
                var encyrpted = objectMaterializedEventArgs.Entity as IEncryptable;

                if (encyrpted != null && encyrpted.IsEncrypted)
                {
                    var currentIdentity = SecurityModelContext.GetContextUserIdentity();
                    var isAdminSystem = SecurityModelContext.VerifyUserSystemAccess(currentIdentity);

                    if (!isAdminSystem)
                    {
                        // Non-admin callers see a fixed mask instead of the stored value.
                        encyrpted.Value = "************";

                        var entity = encyrpted as EntityObject;

                        var objContext = sender as ObjectContext;
                        if (objContext != null && entity.EntityState != EntityState.Unchanged
                            && entity.EntityState != EntityState.Detached)
                        {
                            // Setting the state back to Unchanged keeps the masked value from
                            // being saved over the stored one.
                            objContext.ObjectStateManager.ChangeObjectState(encyrpted, EntityState.Unchanged);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed so materialization continues; the value may
                // then be left unmasked.
                InternalRepoLogging.Instance.WriteException(
                    ex,
                    TraceEventType.Error);
            }
        }
    }
}
