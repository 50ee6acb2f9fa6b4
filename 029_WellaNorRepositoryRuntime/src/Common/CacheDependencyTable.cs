using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.ServiceModel.Web;
using System.Transactions;
using WellaNor.Repository.Runtime.RepositoryModel;
using RepositoryModelEntities = WellaNor.Repository.Runtime.RepositoryModel.RepositoryModelEntities;

namespace WellaNor.Repository.Runtime.Common
{
    /// <summary>
    /// This class is responsible for dealing with the database to determine
    /// whether the cache is valid or has been invalidated by another machine. 
    /// </summary>
    internal class CacheDependencyTable
    {
        /// <summary>
        /// The maximum interval before polling the database
        /// </summary>
        private const int PollingInterval = 60000;

        // The header name for the cache validation header
        private const string RepositoryCacheHeaderName = "Repository-Cache";

        /// <summary>
        /// This table contains the actual copies of the database rows for our cached objects
        /// </summary>
        private Hashtable dependencyObjects;

        /// <summary>
        /// This table contains the next time we are going to poll the database to sync back
        /// the data. The format is key->DateTime where the key is the name of the resource
        /// we applied the cache dependency on. For example
        /// APP_DEP_CACHE_DEVICEMODEL
        /// </summary>
        private Hashtable dependencyPollingTimes;

        /// <summary>
        /// Lock on the two tables above
        /// </summary>
        private object dependencyObjectsLock;

        /// <summary>
        /// Where to find the Repository to connect to
        /// </summary>
        private string repositoryConnectionString;

        /// <summary>
        ///  Create a new CacheDependencyTable for a given mid tier.
        /// </summary>
        /// <param name="connectionString">The connection string of the Repository database.</param>
        public CacheDependencyTable(string connectionString)
        {
            // Both tables are keyed by dependency name and guarded by dependencyObjectsLock; every
            // public method takes the lock before touching them.
            this.repositoryConnectionString = connectionString;
            this.dependencyObjects = new Hashtable();
            this.dependencyPollingTimes = new Hashtable();
            this.dependencyObjectsLock = new object();
        }

        /// <summary>
        /// Checks if a given cache entry (represented by its dependency string), is still valid.
        /// This function implements the logic that polls the database to see if a dependency object
        /// has actually be changed on the database back end.
        /// </summary>
        /// <returns>True if cache is valid</returns>
        public bool IsCacheValid(string dependencyName)
        {
            // One lock covers all dependencies, so database polls for different names are
            // serialized across requests.
            lock (this.dependencyObjectsLock)
            {
                // Suppress detaches from any ambient transaction of the caller, and RequiresNew
                // then opens an independent one, so this read never joins or waits on the caller's
                // work.
                using (TransactionScope noTransactionScope = new TransactionScope(TransactionScopeOption.Suppress))
                {
                    using (TransactionScope transactionScope = new TransactionScope(
                        TransactionScopeOption.RequiresNew,
                        new TransactionOptions { IsolationLevel = System.Transactions.IsolationLevel.ReadUncommitted }))
                    {
                        bool isCacheValid = false;

                        using (RepositoryModelEntities repositoryModelContext = new RepositoryModelEntities(this.repositoryConnectionString))
                        {
                            CacheDependencyObject dependencyObject =
                                    this.dependencyObjects[dependencyName] as CacheDependencyObject;

                            // Check if the entry is not in our hashtable of previously processed objects
                            // or if the database entry is newer than our local timestamp, or if the
                            // last time we polled is older than the predefined polling interval
                            if (dependencyObject == null)
                            {
                                // We haven't had a request so far, let's see if the object
                                // is in the database
                                dependencyObject = repositoryModelContext.CacheDependencyObjects.FirstOrDefault(d => d.DependencyName == dependencyName);

                                // If not, let's add it
                                if (dependencyObject == null)
                                {
                                    // First use of a name inserts its row stamped now. From then
                                    // on, any later LastUpdateDate on the row means some server
                                    // has invalidated it.
                                    dependencyObject = new CacheDependencyObject
                                    {
                                        DependencyName = dependencyName,
                                        LastUpdateDate = DateTime.UtcNow
                                    };
                                    repositoryModelContext.AddToCacheDependencyObjects(dependencyObject);

                                    repositoryModelContext.SaveChanges(System.Data.Objects.SaveOptions.AcceptAllChangesAfterSave);
                                }

                                // Decouples our cached copy from the context above so that we don't end up globbing up memory
                                // over lifetime of this service. 
                                repositoryModelContext.Detach(dependencyObject);

                                // A first sighting returns false even when the row already
                                // existed, so a cache is reloaded once after each process start.
                                this.dependencyObjects[dependencyName] = dependencyObject;
                                // Next poll is due 60000 ms, which is one minute, from now.
                                this.dependencyPollingTimes[dependencyName] = DateTime.UtcNow.AddMilliseconds(PollingInterval);
                            }
                            else if ((dependencyObject.LastUpdateDate < GetLastKnownClientDate(dependencyName)) ||
                                    (GetNextPollingTime(dependencyName) < DateTime.UtcNow))
                            {
                                // The detached copy is reattached only for the refresh, and
                                // StoreWins overwrites it with the row's current values. The
                                // method still returns false, so the caller clears its entries.
                                repositoryModelContext.CacheDependencyObjects.Attach(dependencyObject);
                                repositoryModelContext.Refresh(
                                    System.Data.Objects.RefreshMode.StoreWins,
                                    dependencyObject);

                                // Poll again in PollingInterval
                                this.dependencyPollingTimes[dependencyName] = DateTime.UtcNow.AddMilliseconds(PollingInterval);
                            }
                            else
                            {
                                isCacheValid = true;
                            }
                        }

                        // Complete is reached only if no exception escapes; a database failure
                        // propagates to the caller rather than being read as valid or invalid.
                        transactionScope.Complete();

                        return isCacheValid;
                    }
                }
            }
        }

        /// <summary>
        /// Invalidate a dependency object with a given name
        /// </summary>
        /// <param name="dependencyName">The name of the dependency we want to invalidate</param>
        public void InvalidateDependencyObject(string dependencyName)
        {
            lock (this.dependencyObjectsLock)
            {
                using (TransactionScope noTransactionScope = new TransactionScope(TransactionScopeOption.Suppress))
                {
                    using (
                        TransactionScope transactionScope =
                            new TransactionScope(
                                TransactionScopeOption.RequiresNew,
                                new TransactionOptions { IsolationLevel = System.Transactions.IsolationLevel.ReadUncommitted }))
                    {
                        using (RepositoryModelEntities repositoryModelContext = new RepositoryModelEntities(this.repositoryConnectionString))
                        {
                            // A fresh query replaces the cached copy, so the saved row is
                            // tracked by this context and not the detached one.
                            CacheDependencyObject dependencyObject = repositoryModelContext.CacheDependencyObjects.FirstOrDefault(c => c.DependencyName == dependencyName);

                            if (dependencyObject == null)
                            {
                                dependencyObject = new CacheDependencyObject
                                {
                                    DependencyName = dependencyName,
                                    LastUpdateDate = DateTime.UtcNow
                                };
                                
                                repositoryModelContext.AddToCacheDependencyObjects(dependencyObject);
                            }
                            else
                            {
                                repositoryModelContext.CacheDependencyObjects.Attach(dependencyObject);
                                dependencyObject.LastUpdateDate = DateTime.UtcNow;
                            }
                            
                            repositoryModelContext.SaveChanges(System.Data.Objects.SaveOptions.AcceptAllChangesAfterSave);
                            // The stored object is detached from the context that is
                            // disposed at the end of the block.
                            repositoryModelContext.Detach(dependencyObject);
                            this.dependencyObjects[dependencyName] = dependencyObject;
                        }

                        transactionScope.Complete();
                    }
                }
            }
        }

        /// <summary>
        /// Writes every row of the dependency table, not only those this server has cached. Clients
        /// echo this header back, and GetLastKnownClientDate reads it.
        /// </summary>
        public void SetResponseHeader()
        {
            lock (this.dependencyObjectsLock)
            {
                // Since we're retrieving the last date we updated each dependency cache object, we need to use our
                // own, suppressed, transaction options to retrieve the newest values.
                using (TransactionScope noTransactionScope = new TransactionScope(TransactionScopeOption.Suppress))
                {
                    // We also don't want to cause any issues by engaging a nested transaction here, so go with ReadUncommitted
                    using (TransactionScope transactionScope = new TransactionScope(
                        TransactionScopeOption.RequiresNew,
                        new TransactionOptions { IsolationLevel = System.Transactions.IsolationLevel.ReadUncommitted }))
                    {
                        using (RepositoryModelEntities repositoryModelContext = new RepositoryModelEntities(this.repositoryConnectionString))
                        {
                            // Each client is inheriently against some number of caching dependencies, these dependencies are checked against the
                            // cache dependency table.  Rather than pre-emptively fail the connection if a single dependency is out of date, we will
                            // put a header on the outgoing response so the client can decide which dependencies need to be invalidated.
                            IEnumerable<string> cacheValues = repositoryModelContext.CacheDependencyObjects.ToList().Select(
                                cacheObject => string.Format(
                                    CultureInfo.InvariantCulture, 
                                    "{0}={1}", 
                                    cacheObject.DependencyName, 
                                    cacheObject.LastUpdateDate.ToString("r", CultureInfo.InvariantCulture)));

                            // Throws if called outside a WCF web operation, because
                            // WebOperationContext.Current is then null.
                            WebOperationContext.Current.OutgoingResponse.Headers[RepositoryCacheHeaderName] = string.Join(";", cacheValues);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Get the last update date the client reported for a cache dependency object
        /// in the request's cache header
        /// </summary>
        /// <param name="dependencyName">The name of the dependency object</param>
        /// <returns>The date known by the client, or DateTime.MinValue if none</returns>
        private static DateTime GetLastKnownClientDate(string dependencyName)
        {
            // Outside a WCF web request there is no header, and DateTime.MinValue never triggers a
            // refresh on its own.
            if (WebOperationContext.Current == null)
            {
                return DateTime.MinValue;
            }

            string cacheHeaderValue = WebOperationContext.Current.IncomingRequest.Headers[RepositoryCacheHeaderName];

            if (string.IsNullOrEmpty(cacheHeaderValue))
            {
                return DateTime.MinValue;
            }

            // The match is by prefix, so a name that is a prefix of another, such as "A" against
            // "AB=...", can pick the longer entry if it appears first.
            string cacheHeaderTargetDependency = cacheHeaderValue.Split(';').FirstOrDefault(
                h => h.Trim().StartsWith(dependencyName, StringComparison.OrdinalIgnoreCase));
            
            if (string.IsNullOrEmpty(cacheHeaderTargetDependency))
            {
                return DateTime.MinValue;
            }

            // Takes everything after the first '='. With no '=', IndexOf returns -1 and the whole
            // entry is parsed as a date.
            string dependencyDate = cacheHeaderTargetDependency.Substring(cacheHeaderTargetDependency.IndexOf('=') + 1).Trim();

            DateTime previousWriteTime;
            
            // A GMT-suffixed RFC 1123 string parses as local time, and ToUniversalTime converts it
            // back to UTC. An unparseable value counts as no date.
            if (DateTime.TryParse(dependencyDate, out previousWriteTime))
            {
                return previousWriteTime.ToUniversalTime();
            }
            else
            {
                return DateTime.MinValue;
            }
        }

        /// <summary>
        /// Get the next date for which we should consider polling
        /// the database to see if a cache dependency object is valid
        /// </summary>
        /// <param name="dependencyName">The name of the dependency object</param>
        /// <returns>The next time we poll the database</returns>
        private DateTime GetNextPollingTime(string dependencyName)
        {
            DateTime? dependencyNextPollingTime =
                this.dependencyPollingTimes[dependencyName] as DateTime?;

            if (!dependencyNextPollingTime.HasValue)
            {
                // No one has polled this dependency
                dependencyNextPollingTime = DateTime.UtcNow;
                this.dependencyPollingTimes[dependencyName] = dependencyNextPollingTime;
            }


            return dependencyNextPollingTime.Value;
        }
    }
}
