/*
 * Exposes the security store as a data service context: queries over applications, scopes, role
 * definitions, role assignments, tasks and identities, plus updates through IUpdatable, all handed
 * to one AbstractSecurityProvider chosen from the connection string. Initialize must run first; it
 * builds the static CurrentStore, whose constructor subscribes to the shared task cache's
 * invalidation event and initializes the provider. Each request resolves its caller from the WCF
 * or HTTP context. When identity or claims headers are present, the caller is replaced by the user
 * named in those headers, but only if the caller holds the impersonation task or is a system
 * account. A user's tasks are loaded once per cache key into a static SQL-dependent cache under a
 * per-key lock, and that cache is cleared whenever the dependency table reports it stale or after
 * SaveChanges. authorizationStoreLock keeps saving, cache clearing and provider replacement from
 * running at the same time.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Data.Services;
using System.Data.Services.Common;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Linq.Expressions;
using System.Net;
using System.Runtime.Serialization;
using System.Security.Claims;
using System.Security.Principal;
using System.ServiceModel;
using System.ServiceModel.Web;
using System.Threading;
using System.Web;
using WellaNor.Common.Utils;
using WellaNor.Repository.Runtime.Common;
using EvteTo.Cafe;
using EvteTo.Cafe.Authorization;
using EvteTo.SSOAuthentication;
using System.Diagnostics.CodeAnalysis;
 
namespace WellaNor.Repository.Runtime.SecurityModel
{
   /// <summary>
   /// The task cache and its CacheInvalidated event are static, while the provider and the locks
   /// belong to each instance, so every subscribed instance receives each invalidation callback.
   /// </summary>
   public class SecurityModelContext : IUpdatable, IExpandProvider, IDisposable
   {
      /// <summary>
      ///    name of the meta model which the context is targeted to.
      /// </summary>
      public const string MetaModelName = "MetaModel";

      ////// the following headers are propogated between services as part of the 
      ////// impersonate feature. A service can call another service with a set of impersonation 
      ////// headers set to the context of a service action instead of passing the header 
      ////// from property of the http request. 
      /// <summary>
      ///    the current user name HTTP request header.
      /// </summary>
      private const string IdentityHeaderName = "Identity";

      /// <summary>
      ///    the claims identy header, this holds serialized claim identities from the request.
      /// </summary>
      private const string ClaimsIdentityHeaderName = "ClaimsIdentity";

      /// <summary>
      ///    the impersonation task HTTP request header, this holds a list of tasks for the current user.
      /// </summary>
      private const string TaskHeaderName = "Tasks";

      /// <summary>
      ///    the current tenant HTTP request header.
      /// </summary>
      private const string TenantHeaderName = "Tenant";

      /// <summary>
      ///    the cache name used to setup dependant cache. 
      /// </summary>
      private const string DependantCacheName = "AuthorizationStore";

      /// <summary>
      ///    the context of the current service or store.
      /// </summary>
      public static SecurityModelContext CurrentStore { get; private set; }

      /// <summary>
      ///    the off-line connection string to all security related database.
      /// </summary>
      private static string connectionString;

      /// <summary>
      ///    static list of controlled tasks (tasks that can decrypt entities)
      /// </summary>
      private static readonly string[] IndentityTasksThatCanDecryptEntities = new string[]
                                                                              {
                                                                                 "Full Access To Model",
                                                                                 "Full Access To Models",
                                                                                 "DEM Access To Model",
                                                                                 "DEM Access To Models",
                                                                                 "Manage Enterprise Admins"
                                                                              };

      /// <summary>
      ///    the SQL cache dependency for all tenant information. This cache is only
      ///    used for identity tasks, which includes task and roles.
      /// </summary>
      private static readonly SqlDependantCache identityTasksCache = new SqlDependantCache(DependantCacheName);

      /// <summary>
      ///    this object is used to lock on for sychronize SaveChanges against 
      ///    authorisation store. It prevents Saving from a race condtion from two separate threads. 
      /// </summary>
      private readonly object authorizationStoreLock;

      /// <summary>
      ///    this object is used as a reference holder for each identity lock.  Each
      ///    identity will have a corresponding lock object.  It is a dictionary
      ///    type, and needs additional synchronization for certain boundary conditions.
      /// </summary>
      private readonly Dictionary<string, object> identityLocks = new Dictionary<string, object>();

      /// <summary>
      ///    this object is used as a lock for the identity dictionary.  Read and set operations
      ///    both acquire it, because a read that runs alongside a set on the dictionary is not
      ///    safe.
      /// </summary>
      private readonly object identityDictionaryLock = new object();

      /// <summary>
      ///    the authorization store.
      /// </summary>
      private AbstractSecurityProvider authorizationStore;

      /// <summary>
      ///    store for fast access to applications.
      /// </summary>
      private SecurityModelQuery<Application> applications;

      /// <summary>
      ///    store for fast access to scopes.
      /// </summary>
      private SecurityModelQuery<Scope> scopes;

      /// <summary>
      ///    stoer for fast access to RoleDefinitions
      /// </summary>
      private SecurityModelQuery<RoleDefinition> roleDefinitions;

      /// <summary>
      ///    Initializes a new instance of the <see cref="SecurityModelContext" /> class.
      /// </summary>
      /// <param name="connectionString">the connection string to the security database.</param>
      public SecurityModelContext(string connectionString)
      {
         // Subscribing to the static cache keeps this instance referenced by that cache until
         // Dispose unsubscribes it.
         identityTasksCache.CacheInvalidated += InternalInvalidateCache;

         this.authorizationStore = this.CreateAuthorizationService(connectionString);
         // If Initialize throws, the exception leaves the constructor and no context is created.
         this.authorizationStore.Initialize();

         // Guards the provider for SaveChanges, for cache clearing and for provider replacement in
         // InternalInvalidateCache.
         this.authorizationStoreLock = new object();
      }

      #region "Public Properties"

      /// <summary>
      /// Returns the name of the resolved identity, which may be the impersonated one. If resolving
      /// throws, for example because impersonation is forbidden, it falls back to the Identity
      /// header decoded from Base64.
      /// </summary>
      [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
      public string ContextUserName
      {
         get
         {
            try
            {
               var userIdentity = GetContextIdentityId();
               return userIdentity.Name;
            }
            catch (Exception) // We rethrow below if we do not have a valid identity
            {
               // This fallback reads the request headers and the service security context, so it
               // needs a current WCF web operation.
               var identityHeader = WebOperationContext.Current.IncomingRequest.Headers[IdentityHeaderName];
               identityHeader = Base64Utils.DecodeStringFromBase64(identityHeader);
               if (string.IsNullOrEmpty(identityHeader) && OperationContext.Current.ServiceSecurityContext.WindowsIdentity.User != null)
               {
                  // Used only when the header is empty, so the result may be the caller's SID
                  // string rather than an account name.
                  identityHeader = OperationContext.Current.ServiceSecurityContext.WindowsIdentity.User.Value;
               }

               return identityHeader;
            }
         }
      }

      /// <summary>
      /// Each get creates a fresh query wrapper over the provider's applications.
      /// </summary>
      public SecurityModelQuery<Application> Applications
      {
         get
         {
            this.applications = new SecurityModelQuery<Application>(this);

            // The same staleness check appears in each collection getter, so any query path clears
            // stale task lists before it reads.
            if (!RepositoryRuntime.CacheDependencyTable.IsCacheValid(DependantCacheName))
            {
               InvalidateIdentityCacheWithLock();
            }

            return this.applications;
         }
      }

      public SecurityModelQuery<RoleDefinition> RoleDefinitions
      {
         get
         {
            this.roleDefinitions = new SecurityModelQuery<RoleDefinition>(this);

            if (!RepositoryRuntime.CacheDependencyTable.IsCacheValid(DependantCacheName))
            {
               InvalidateIdentityCacheWithLock();
            }

            return this.roleDefinitions;
         }
      }

      /// <summary>
      /// Returns the provider's query directly, without a SecurityModelQuery wrapper.
      /// </summary>
      public IQueryable<TaskDefinition> TaskDefinitions
      {
         get
         {
            if (!RepositoryRuntime.CacheDependencyTable.IsCacheValid(DependantCacheName))
            {
               InvalidateIdentityCacheWithLock();
            }

            return this.authorizationStore.TaskDefinitions;
         }
      }

      public SecurityModelQuery<Scope> Scopes
      {
         get
         {
            this.scopes = new SecurityModelQuery<Scope>(this);

            if (!RepositoryRuntime.CacheDependencyTable.IsCacheValid(DependantCacheName))
            {
               InvalidateIdentityCacheWithLock();
            }

            return this.scopes;
         }
      }

      /// <summary>
      /// Like TaskDefinitions, this is the provider's own query, returned without wrapping.
      /// </summary>
      public IQueryable<RoleAssignment> RoleAssignments
      {
         get
         {
            if (!RepositoryRuntime.CacheDependencyTable.IsCacheValid(DependantCacheName))
            {
               InvalidateIdentityCacheWithLock();
            }

            return this.authorizationStore.RoleAssignments;
         }
      }

      public IQueryable<Identity> Identities
      {
         get
         {
            if (!RepositoryRuntime.CacheDependencyTable.IsCacheValid(DependantCacheName))
            {
               InvalidateIdentityCacheWithLock();
            }

            return this.authorizationStore.Identities;
         }
      }

      /// <summary>
      /// Returns the tasks of the current user, who may be an impersonated one, narrowed to the
      /// comma-separated names in the Tasks header when that header is sent.
      /// </summary>
      public IQueryable<IdentityTask> IdentityTasks
      {
         get
         {
            if (!RepositoryRuntime.CacheDependencyTable.IsCacheValid(DependantCacheName))
            {
               InvalidateIdentityCacheWithLock();
            }

            var userIdentity = GetContextIdentityId();
             //NOTE: maintaining the behavior of returning unauthorized exception to client if role is empty
             if(string.IsNullOrEmpty(userIdentity.Id))
            {
                throw RepositoryExceptions.DataServiceException(
               HttpStatusCode.Forbidden, RuntimeStrings.AccessDenied, ContextUserName);
            }
            
            var identityTasks = GetIdentityTasksFromCache(userIdentity);
            
            // Null means no usable Tasks header, so all of the user's tasks are returned
            // unfiltered.
            var tasks = GetTaskListFromRequest();

            if (tasks != null)
            {
               // the code below needs to use a function which can be translated into SQL
               // specifically the Select and 'IsInSequcence' methods cannot be translated.
               // this will be resolved in EF 6.0.0
               return identityTasks.Where(i => tasks.Contains(i.TaskDefinitionName, StringComparer.Ordinal));
            }
            else
            {
               return identityTasks;
            }
         }
      }

      #endregion "Public Properties"

      #region "Static Methods"

      /// <summary>
      /// Must run before anything uses CurrentStore. Each call replaces CurrentStore with a new
      /// context and keeps the raw string for later provider rebuilds. An empty string selects the
      /// service URI from CafeClientAbstractFactory instead.
      /// </summary>
      public static void Initialize(string connectionString)
      {
         SecurityModelContext.connectionString = connectionString;
         if (string.IsNullOrEmpty(connectionString))
         {
            CurrentStore = new SecurityModelContext(CafeClientAbstractFactory.Instance.CafeUri.ToString());   
         }
         else
         {
            CurrentStore = new SecurityModelContext(connectionString);   
         }
        
      }

      /// <summary>
      /// Creates the shared dependency table only once; later calls keep the first instance and
      /// ignore their argument. The collection getters call IsCacheValid on this table, so this
      /// must run before them.
      /// </summary>
      public static void InitializeCacheDependency(string repositoryModelConnectionString)
      {
         if (RepositoryRuntime.CacheDependencyTable == null)
         {
            RepositoryRuntime.CacheDependencyTable = new CacheDependencyTable(repositoryModelConnectionString);
         }
      }

      /// <summary>
      ///    parses the values of the HTTP identity and tenant request headers into a UserIdentity.
      /// </summary>
      /// <param name="identityHeader">the HTTP identity request header.</param>
      /// <param name="tenantHeader">the HTTP tenant request header.</param>
      /// <returns>the identity from the headers.</returns>
      public static UserIdentity ParseIdentityHeader(string identityHeader, string tenantHeader)
      {
         var userIdentity = new UserIdentity();

         // Both headers carry Base64-encoded text. Tenant stays unset when its header is empty.
         userIdentity.Name = Base64Utils.DecodeStringFromBase64(identityHeader);
         if (!string.IsNullOrEmpty(tenantHeader))
         {
            userIdentity.Tenant = Base64Utils.DecodeStringFromBase64(tenantHeader);
         }

         return userIdentity;
      }

      /// <summary>
      /// The header is Base64 text of a gzip-compressed DataContract serialization of a
      /// ClaimsIdentity. Once decoded, the identity is mapped like any other IIdentity.
      /// </summary>
      public static UserIdentity ParseClaimsIdentityHeader(string claimsIdentityHeader)
      {
         ClaimsIdentity cid = DecodeClaimsIdentityHeader(claimsIdentityHeader);
         return ParseIdentity(cid);
      }

      /// <summary>
      ///    Builds a user identity from the given windows identity
      /// </summary>
      /// <param name="identity">the identity provided from WCF</param>
      /// <returns>a user identity that represents the given identity.</returns>
      [SuppressMessage("Microsoft.Globalization", "CA1308:NormalizeStringsToUppercase", Justification = "Lowercase is required by the cafe service.")]
      public static UserIdentity ParseIdentity(IIdentity identity) {
         // Id and Name both take the identity's name, so these users are keyed by name rather than
         // by SID.
         var user = new UserIdentity
         {
            Id = identity.Name,
            Name = identity.Name,
            Tenant = identity.Tenant(),
            IsSolutionUser = identity.IsSolutionUser()
         };
         // Group references are reduced to their principal ids in lower case before being stored.
         user.GroupSids = identity.FindGroups().Select(g => PrincipalRef.Parse(g).PrincipalId.ToLowerInvariant()).ToList();
         return user;
      }

      public static ClaimsIdentity DecodeClaimsIdentityHeader(string claimsIdentityHeader)
      {
         // Convert.FromBase64String throws FormatException on malformed input, and nothing in this
         // method catches it.
         var buffer = Convert.FromBase64String(claimsIdentityHeader);
         using (var ms = new MemoryStream(buffer))
         {
            var zipStream = new GZipStream(ms, CompressionMode.Decompress);
            using (var serMs = new MemoryStream())
            {
               zipStream.CopyTo(serMs);
               // Rewinds the stream so the serializer reads from the start. After CopyTo the
               // position is at the end, and ReadObject would find no data.
               serMs.Seek(0, SeekOrigin.Begin);
               var dcs = new DataContractSerializer(typeof (ClaimsIdentity));
               return (ClaimsIdentity) dcs.ReadObject(serMs);
            }
         }
      }

      /// <summary>
      ///    This method gets the  user name and group sids for the caller from the OperationContext.  It is 
      ///    independant of the headers.
      /// </summary>
      /// <returns>the user name of the context user accessing the store.</returns>
      [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
      public static UserIdentity GetContextUserIdentity()
      {
         var userIdentity = new UserIdentity();
         if (OperationContext.Current != null && OperationContext.Current.ServiceSecurityContext != null)
         {
            // Anonymous WCF callers are given the built-in guest SID, so their tasks are looked up
            // under that SID.
            if (OperationContext.Current.ServiceSecurityContext.IsAnonymous)
            {
               userIdentity.Sid = new SecurityIdentifier(WellKnownSidType.AccountGuestSid, null);
               userIdentity.Id = userIdentity.Sid.Value;
            }
            else
            {
               userIdentity.WindowsIdentity = OperationContext.Current.ServiceSecurityContext.WindowsIdentity;
               userIdentity.Name = OperationContext.Current.ServiceSecurityContext.PrimaryIdentity.Name;
               userIdentity.Sid = OperationContext.Current.ServiceSecurityContext.WindowsIdentity.User;
               userIdentity.Id = OperationContext.Current.ServiceSecurityContext.WindowsIdentity.User.Value;
               // Group SIDs are taken from the groupsid claims of the caller's Windows token.
               userIdentity.GroupSids =
                  OperationContext.Current.ServiceSecurityContext.WindowsIdentity.Claims
                                  .Where(c => c.Type == "http://schemas.microsoft.com/ws/2008/06/identity/claims/groupsid")
                                  .Select(c => c.Value)
                                  .ToList();
               // Flags LocalSystem and NetworkService callers. GetContextIdentityId then lets them
               // impersonate without holding the impersonation task.
               userIdentity.IsSystemAccount = userIdentity.Sid.IsWellKnown(WellKnownSidType.LocalSystemSid) ||
                                              userIdentity.Sid.IsWellKnown(WellKnownSidType.NetworkServiceSid);
            }
         }
         else if (HttpContext.Current != null && HttpContext.Current.User != null &&
                  HttpContext.Current.User.Identity.IsAuthenticated)
         {
            if (HttpContext.Current.User.Identity.IsAuthenticated)
            {
               userIdentity = ParseIdentity(HttpContext.Current.User.Identity);
            }
            else
            {
               throw RepositoryExceptions.DataServiceException(
                  HttpStatusCode.Forbidden, RuntimeStrings.AccessDeniedUnknown);
            }
         }
         else
         {
            throw RepositoryExceptions.DataServiceException(
               HttpStatusCode.Forbidden, RuntimeStrings.AccessDeniedUnknown);
         }
         return userIdentity;
      }

      /// <summary>
      /// Checks the raw caller, not any identity named in impersonation headers, and throws 403
      /// with the caller's Id when access is denied.
      /// </summary>
      public static void AuthorizeServiceOperation()
      {
         var userIdentity = GetContextUserIdentity();
         var result = VerifyUserSystemAccess(userIdentity);
         if (!result)
         {
            throw RepositoryExceptions.DataServiceException(
               HttpStatusCode.Forbidden, RuntimeStrings.AccessDenied, userIdentity.Id);
         }
      }

      /// <summary>
      /// A user passes in three cases: a LocalSystem or NetworkService SID, a solution user, or at
      /// least one cached task named in IndentityTasksThatCanDecryptEntities. Example: a user whose
      /// tasks include Full Access To Model passes, and one with none of the five names fails.
      /// </summary>
      public static bool VerifyUserSystemAccess(UserIdentity userIdentity)
      {
         if (userIdentity.Sid != null && //if the user is system
             (userIdentity.Sid.IsWellKnown(WellKnownSidType.LocalSystemSid) || userIdentity.Sid.IsWellKnown(WellKnownSidType.NetworkServiceSid)))
         {
            return true;
         }
         if (userIdentity.IsSolutionUser) // if the user is service credential user
         {
            return true;
         }

         // Goes through the static CurrentStore, so Initialize must have run first.
         var identityTasks = CurrentStore.GetIdentityTasksFromCache(userIdentity).ToList();
         // the client must have any 1 of the tasks to be authorized
         return identityTasks.Any(it => IndentityTasksThatCanDecryptEntities.Contains(it.TaskDefinitionName));
      }

      #endregion

      /// <summary>
      /// Builds a separate provider for the given string and asks it whether the meta model is set
      /// up. This context's own provider is left unchanged.
      /// </summary>
      public bool IsInitialized(string connectionString)
      {
         var store = this.CreateAuthorizationService(connectionString);
         return store.IsInitialized(connectionString, MetaModelName);
      }

       #region IUpdatable implementation

       /// <summary>
       /// Most IUpdatable members below hand their work to the provider. GetValue and SetReference
       /// use reflection here instead, and ResetResource and ResolveResource return the resource
       /// unchanged.
       /// </summary>
       public void AddReferenceToCollection(object targetResource, string propertyName, object resourceToBeAdded)
       {
           this.authorizationStore.AddReferenceToCollection(targetResource, propertyName, resourceToBeAdded);
       }

       public void ClearChanges()
       {
           this.authorizationStore.ClearChanges();
       }

       public object CreateResource(string containerName, string fullTypeName)
       {
           return this.authorizationStore.CreateResource(containerName, fullTypeName);
       }

       public void DeleteResource(object targetResource)
       {
           this.authorizationStore.DeleteResource(targetResource);
       }

       /// <summary>
       /// Handles one Identity lookup shape without querying the store: an outer call with two
       /// arguments, whose first argument is a call whose second argument is a quoted lambda of the
       /// form x =&gt; member == constant. That constant string is treated as a SID, and an
       /// Identity is built from it with a resolved name.
       /// </summary>
       public object GetResource(IQueryable query, string fullTypeName)
       {
           if (query == null)
           {
               throw new ArgumentNullException("query");
           }

           if (query as IQueryable<Identity> != null && query.Expression as MethodCallExpression != null)
           {
               var methodCallExpression = query.Expression as MethodCallExpression;

               if (methodCallExpression != null && methodCallExpression.Arguments.Count == 2)
               {
                   methodCallExpression = methodCallExpression.Arguments[0] as MethodCallExpression;

                   var unaryExpression = methodCallExpression.Arguments[1] as UnaryExpression;

                   if (unaryExpression.NodeType == ExpressionType.Quote &&
                       unaryExpression.Operand is LambdaExpression)
                   {
                       var lambdaExpression = unaryExpression.Operand as LambdaExpression;
                       if (lambdaExpression != null && lambdaExpression.Body.NodeType == ExpressionType.Equal)
                       {
                           var equalExpression = (BinaryExpression)lambdaExpression.Body;
                           var constantExpression = equalExpression.Right as ConstantExpression;
                           var sid = constantExpression.Value as string;

                           if (sid != null)
                           {
                               // Because TryResolveAccountName falls back to the unknown-account
                               // text, an Identity is returned even for a SID the OS cannot map.
                               return new Identity() { Sid = sid, Name = IdentityIdentifierCache.TryResolveAccountName(sid) };
                           }
                       }
                   }
               }
           }

           // Any other query runs and yields its first element, or null when it is empty.
           return query.OfType<object>().FirstOrDefault();
       }

       public object GetValue(object targetResource, string propertyName)
       {
           if (targetResource == null)
           {
               throw new ArgumentNullException("targetResource");
           }

           if (String.IsNullOrEmpty(propertyName))
           {
               throw new ArgumentNullException("propertyName");
           }

           // Reads the public instance property of that name through reflection.
           return targetResource.GetType().GetProperty(propertyName).GetValue(targetResource, null);
       }

       public void RemoveReferenceFromCollection(object targetResource, string propertyName, object resourceToBeRemoved)
       {
           if (targetResource == null)
           {
               throw new ArgumentNullException("targetResource");
           }

           if (String.IsNullOrEmpty(propertyName))
           {
               throw new ArgumentNullException("propertyName");
           }

           if (resourceToBeRemoved == null)
           {
               throw new ArgumentNullException("resourceToBeRemoved");
           }

           this.authorizationStore.RemoveReferenceFromCollection(targetResource, propertyName, resourceToBeRemoved);
       }

       public object ResetResource(object resource)
       {
           return resource;
       }

       public object ResolveResource(object resource)
       {
           return resource;
       }

       /// <summary>
       /// Saving, clearing every cached task list and refreshing the provider cache all happen
       /// under authorizationStoreLock, so InternalInvalidateCache cannot replace the provider
       /// during a save.
       /// </summary>
       public void SaveChanges()
       {
           var lockTaken = false;
           try
           {
              // The ref flag tells the finally block whether the lock was actually taken, so Exit
              // runs only after a successful Enter.
              Monitor.Enter(authorizationStoreLock, ref lockTaken);
               this.authorizationStore.SaveChanges();
              // Takes authorizationStoreLock again, which Monitor allows for the thread that
              // already holds it.
              InvalidateIdentityCacheWithLock();
               // A static call on CafeSecurityProvider, made whichever provider this context
               // holds.
               CafeSecurityProvider.RefreshScopesAndPermissionsCache();
           }
           finally
           {
              if (lockTaken)
                  Monitor.Exit(authorizationStoreLock);                 
           }
          
       }

       public void SetReference(object targetResource, string propertyName, object propertyValue)
       {
           if (targetResource == null)
           {
               throw new ArgumentNullException("targetResource");
           }

           // Unlike SetValue, which goes to the provider, reference assignment is done here by
           // reflection.
           targetResource.GetType().GetProperty(propertyName).SetValue(
               targetResource,
               propertyValue,
               null);
       }

       public void SetValue(object targetResource, string propertyName, object propertyValue)
       {
           this.authorizationStore.SetValue(targetResource, propertyName, propertyValue);
       }

       #endregion

       #region IExpandProvider implementation

       public IEnumerable ApplyExpansions(IQueryable queryable, ICollection<ExpandSegmentCollection> expandPaths)
       {
           return this.authorizationStore.ApplyExpansions(queryable, expandPaths);
       }

       #endregion

       #region IDisposable Implementation

       public void Dispose()
       {
           this.Dispose(true);
           GC.SuppressFinalize(this);
       }

       #endregion

       #region Public helper methods

       [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
       public void AddReferenceToCollection<T>(
           T source, Expression<Func<T, object>> sourceProperty, object target)
       {
           // Turns x => x.Prop into "Prop" and forwards to the string overload.
           var sourcePropertyName = ExpressionToPropertyName<T>(sourceProperty);
           AddReferenceToCollection(source, sourcePropertyName, target);
       }

       /// <summary>
       ///    expands the specified property on the source instance.
       /// </summary>
       /// <typeparam name="T">the type of the source element.</typeparam>
       /// <param name="source">the source instance.</param>
       /// <param name="property">the expression identifying the property.</param>
       /// <returns>the expanded list.</returns>
       [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
       public IEnumerable<T> Expand<T>(IQueryable<T> source, Expression<Func<T, object>> property)
           where T : class
       {
           // Builds a single expand path with one segment. For example, x => x.RoleAssignments
           // gives the path RoleAssignments, and the provider's result is filtered back to T.
           var propertyName = ExpressionToPropertyName<T>(property);

           var enumerations = new List<ExpandSegmentCollection>
                              {
                                 new ExpandSegmentCollection {new ExpandSegment(propertyName, null)}
                              };

           return ApplyExpansions(source, enumerations).OfType<T>();
       }

       /// <summary>
       ///    Returns the specified reference property on the given instance.
       ///    This method mimics the WCF data service syntax.
       /// </summary>
       /// <typeparam name="T">the type of the source element.</typeparam>
       /// <param name="source">the source instance.</param>
       /// <param name="property">the expression identifying the property.</param>
       /// <returns>the loaded property.</returns>
       [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
       [Obsolete("This method does not work, use Expand instead.")]
       public object LoadProperty<T>(T source, Expression<Func<T, object>> property)
           where T : class
       {
           var propertyName = ExpressionToPropertyName<T>(property);
           return GetValue(source, propertyName);
       }

       [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
       public void SetValue<T>(T source, Expression<Func<T, object>> sourceProperty, object target)
       {
           var sourcePropertyName = ExpressionToPropertyName(sourceProperty);
           SetValue(source, sourcePropertyName, target);
       }

       [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures")]
       public void RemoveReferenceFromCollection<T>(
           T source, Expression<Func<T, object>> sourceProperty, object target)
       {
           var sourcePropertyName = ExpressionToPropertyName(sourceProperty);
           RemoveReferenceFromCollection(source, sourcePropertyName, target);
       }

       #endregion

       /// <summary>
       /// The AddTo methods do nothing themselves beyond passing the entity to the provider's
       /// AddResource.
       /// </summary>
       public void AddToApplications(Application application)
       {
           this.authorizationStore.AddResource(application);
       }

       public void AddToIdentities(Identity identity)
       {
           this.authorizationStore.AddResource(identity);
       }

       public void AddToScopes(Scope scope)
       {
           this.authorizationStore.AddResource(scope);
       }

       public void AddToTaskDefinitions(TaskDefinition taskDefinition)
       {
           this.authorizationStore.AddResource(taskDefinition);
       }

       public void AddToRoleAssignments(RoleAssignment roleAssignment)
       {
           this.authorizationStore.AddResource(roleAssignment);
       }

       public void AddToRoleDefinitions(RoleDefinition roleDefinition)
       {
           this.authorizationStore.AddResource(roleDefinition);
       }

       #region internal methods

       /// <summary>
       /// Resolves the identity a request acts as. With no OperationContext it returns an empty
       /// UserIdentity, and with neither a claims nor an identity header it returns the caller.
       /// Otherwise the caller must hold the impersonation task or be a system account, and the
       /// identity from the headers is returned with its Id set.
       /// </summary>
       [SuppressMessage("Microsoft.Design", "CA1024:UsePropertiesWhereAppropriate")]
       public UserIdentity GetContextIdentityId()
       {
          if (OperationContext.Current == null)
          {
             return new UserIdentity();
          }
            
         var userIdentity = GetContextUserIdentity();

         UserIdentity impersonationUserIdentity;

         var claimsIdentity = WebOperationContext.Current.IncomingRequest.Headers[ClaimsIdentityHeaderName];
         var identityHeader = WebOperationContext.Current.IncomingRequest.Headers[IdentityHeaderName];
         var tenantHeader = WebOperationContext.Current.IncomingRequest.Headers[TenantHeaderName];
         // If neither header is present, no impersonation was requested.
         if (string.IsNullOrEmpty(claimsIdentity) && string.IsNullOrEmpty(identityHeader))
         {
            return userIdentity;
         }
        
         // The caller's own tasks decide whether impersonation is allowed.
         var identityTasks = GetIdentityTasksFromCache(userIdentity).ToList();
        
         bool isImpersonationEnabled = identityTasks.Any(i => i.TaskDefinitionName == RuntimeStrings.TaskImpersonateUsers);

         if (!isImpersonationEnabled && !userIdentity.IsSystemAccount)
         {
            // The denial names the user requested in the Identity header, or the caller when a
            // claims header was sent.
            var deniedName = string.IsNullOrEmpty(claimsIdentity)
                                ? ParseIdentityHeader(identityHeader, tenantHeader).Name
                                : userIdentity.Name;
            throw RepositoryExceptions.DataServiceException(
                    HttpStatusCode.Forbidden, RuntimeStrings.InvalidUser, deniedName);
         }

         // When both are present, a claims header takes precedence over the Identity and Tenant
         // headers.
         if (!string.IsNullOrEmpty(claimsIdentity)) // if the header is set, override with the new claims identity
         {    
            impersonationUserIdentity = ParseClaimsIdentityHeader(claimsIdentity);
         }
         else
         {
            impersonationUserIdentity = ParseIdentityHeader(identityHeader, tenantHeader);
         }
       
         if (isImpersonationEnabled|| userIdentity.IsSystemAccount)
         {
            // A name containing @ becomes the Id without an OS lookup. For example, name@domain
            // gets Id name@domain and no Sid.
            if (impersonationUserIdentity.Name.Contains("@"))
            {
                impersonationUserIdentity.Id = impersonationUserIdentity.Name;
                return impersonationUserIdentity;
            }
            try
            {
               // Uses the cached SID lookup. Any failure, including an unmapped name, becomes a
               // 403 that names the requested user.
               impersonationUserIdentity.Sid = IdentityIdentifierCache.LookupSid(impersonationUserIdentity.Name);
               impersonationUserIdentity.Id = impersonationUserIdentity.Sid.Value;
               // An impersonated LocalSystem or NetworkService account is flagged as a system
               // account in its own right.
               impersonationUserIdentity.IsSystemAccount = impersonationUserIdentity.Sid.IsWellKnown(WellKnownSidType.LocalSystemSid) ||
                                                           impersonationUserIdentity.Sid.IsWellKnown(WellKnownSidType.NetworkServiceSid);
               return impersonationUserIdentity;
            }
            catch (Exception)
            {
               throw RepositoryExceptions.DataServiceException(
                   HttpStatusCode.Forbidden, RuntimeStrings.InvalidUser, impersonationUserIdentity.Name);
            }
         }
           throw RepositoryExceptions.DataServiceException(
                   HttpStatusCode.Forbidden, RuntimeStrings.InvalidUser, impersonationUserIdentity.Name);
      }

      /// <summary>
      /// A user's tasks are loaded from the provider at most once while the cache holds them. A
      /// per-key lock object is fetched or created under identityDictionaryLock, and the cache is
      /// read without locking. On a miss, the per-key lock is taken, the cache is read again, and
      /// only then is the provider queried and the result stored. Different users load in parallel,
      /// while concurrent requests for the same user wait for one load.
      /// </summary>
      public IQueryable<IdentityTask> GetIdentityTasksFromCache(UserIdentity userIdentity) 
      {
         object propertyLock;

         // The same key selects both the lock object and the cache entry.
         var cacheKey = userIdentity.FindCacheKey();
            
         // The per-identity lock object is looked up and, if missing, created under
         // identityDictionaryLock, so no thread reads the dictionary while another adds to it.
         {
            var lockTaken = false;
            try
            {
               Monitor.Enter(identityDictionaryLock, ref lockTaken);
                   if (!identityLocks.TryGetValue(cacheKey, out propertyLock))
                   {
                      propertyLock = new object();
                      // Lock objects stay in the dictionary for the life of the context, so later
                      // calls with the same key reuse the same object.
                      identityLocks.Add(cacheKey, propertyLock);
                   }

            }
            finally
            {
                  if (lockTaken)
                     Monitor.Exit(identityDictionaryLock);
               }
         }

         var taskList = identityTasksCache.Get(cacheKey) as IQueryable<IdentityTask>;
            
         if (taskList == null)
         {
            var lockTaken = false;

            try
            {
               Monitor.Enter(propertyLock, ref lockTaken);
                  // Reads again after taking the lock, so a thread that waited finds the list
                  // another thread just stored and skips a second load.
                  taskList = identityTasksCache.Get(cacheKey) as IQueryable<IdentityTask>;
                  if (taskList == null)
                  {
                     // If LoadSecurityInformation throws, nothing is cached and the finally block
                     // still releases the lock.
                     taskList = this.authorizationStore.LoadSecurityInformation(userIdentity);
                     identityTasksCache.Set(cacheKey, taskList);
                  }
                 
               }
            finally
            {
                  if (lockTaken)
                     Monitor.Exit(propertyLock);
               }
         }

         return taskList;
      }

      /// <summary>
      /// Maps the three element types that SecurityModelQuery is built for to the provider's
      /// collections. Any other T throws NotSupportedException, which surfaces from the
      /// SecurityModelQuery constructor.
      /// </summary>
      internal IQueryable<T> GetQuery<T>()
      {
         if (typeof(T) == typeof(Application))
         {
            return this.authorizationStore.Applications as IQueryable<T>;
         }

         if (typeof(T) == typeof(Scope))
         {
            return this.authorizationStore.Scopes as IQueryable<T>;
         }

         if (typeof(T) == typeof(RoleDefinition))
         {
            return this.authorizationStore.RoleDefinitions as IQueryable<T>;
         }

         throw new NotSupportedException("Type not supported.");
      }

      #endregion internal methods

      #region private methods

      /// <summary>
      /// Unsubscribes from the static cache's event so this instance stops receiving invalidations;
      /// nothing else is released.
      /// </summary>
      protected virtual void Dispose(bool disposing)
      {
         if (disposing)
         {
            identityTasksCache.CacheInvalidated -= InternalInvalidateCache;
         }
      }
      

      /// <summary>
      /// Example: a Tasks header of " A , ,B" yields A and B. A missing or blank header yields
      /// null, which IdentityTasks treats as no filter.
      /// </summary>
      private static IEnumerable<string> GetTaskListFromRequest()
      {
         var taskHeader = WebOperationContext.Current.IncomingRequest.Headers[TaskHeaderName] ?? string.Empty;
         taskHeader = taskHeader.Trim();
         if (string.IsNullOrEmpty(taskHeader))
         {
            return null;
         }

         var tasks = taskHeader.Split(new[] {','});
         // The sequence is lazy and is only enumerated when the Contains filter in IdentityTasks
         // runs.
         return tasks.Select(t => t.Trim()).Where(t => !string.IsNullOrEmpty(t));
      }

      private static string ExpressionToPropertyName<T>(
          Expression<Func<T, object>> property)
      {
          // Validate that the expression is an implicit cast of a single property referenced from the Entry
          var lambdaExpression = (LambdaExpression)property;
          if (lambdaExpression == null)
          {
              throw new ArgumentException("RootMustBeLambda");
          }

          var memberExpression = lambdaExpression.Body as MemberExpression;
          if (memberExpression == null)
          {
              throw new ArgumentException("ExpressionMustHaveMembers");
          }

          // A null Expression means a static member, which also passes. By contrast, x => x.A.B is
          // rejected here because its inner expression is a member access rather than the
          // parameter.
          if (memberExpression.Expression != null
              && memberExpression.Expression.NodeType != ExpressionType.Parameter)
          {
              throw new ArgumentException("OneDeepLambdaOnly");
          }

          return memberExpression.Member.Name;
      }

       /// <summary>
       /// A string starting with http, in any case, selects CafeSecurityProvider, which is given
       /// this context. Every other string goes to AzManSecurityProvider as its connection string.
       /// </summary>
       private AbstractSecurityProvider CreateAuthorizationService(string connectionString)
       {
          if (connectionString.StartsWith("http", StringComparison.OrdinalIgnoreCase))
          {
             return new CafeSecurityProvider(this);
          }
          return new AzManSecurityProvider(connectionString);
       }

       /// <summary>
       /// Runs when the shared task cache raises CacheInvalidated, and refreshes the provider's
       /// cache under authorizationStoreLock. In HA mode, a failed refresh replaces the provider
       /// with a new one, built from the static connection string or from the service URI when that
       /// string is empty, and initializes it. Outside HA mode, a failed refresh throws to the code
       /// that raised the event.
       /// </summary>
       [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
       private void InternalInvalidateCache(object sender, EventArgs args)
       {
           var lockTaken = false;
           try
           {
               Monitor.Enter(authorizationStoreLock, ref lockTaken);
               if (this.authorizationStore.RunningInHAMode)
               {
                   try
                   {
                       this.authorizationStore.UpdateCache();
                   }
                   catch (Exception)
                   {
                       this.authorizationStore = CreateAuthorizationService(string.IsNullOrEmpty(connectionString) ? CafeClientAbstractFactory.Instance.CafeUri.ToString() : connectionString);
                       this.authorizationStore.Initialize();
                   }
               }
               else
               {
                   this.authorizationStore.UpdateCache();
               }
           }
           finally
           {
               if (lockTaken)
                   Monitor.Exit(authorizationStoreLock);
           }
       }

       /// <summary>
       /// Clears every cached task list, not just one user's. Holding authorizationStoreLock keeps
       /// it from interleaving with SaveChanges or a provider refresh.
       /// </summary>
       private void InvalidateIdentityCacheWithLock()
       {
          var lockTaken = false;
          try
          {
             Monitor.Enter(authorizationStoreLock, ref lockTaken);
             identityTasksCache.Invalidate();
          }
          finally
          {
             if (lockTaken)
                 Monitor.Exit(authorizationStoreLock);
          }
       }

      #endregion private methods
   }
}
