using System;
using System.Collections;
using System.Collections.Generic;
using WellaNor.Repository.Runtime.Common;

namespace WellaNor.Repository.Runtime
{
    /// <summary>
    /// This cache is queried via calls to Get() which only return the cached entry while the
    /// corresponding cache dependency object in the database has not been changed. Calls to
    /// Invalidate() clear the cache and mark the dependency object in the database as changed,
    /// so that other machines reload their cached entries as well.
    /// </summary>
    internal class SqlDependantCache
    {
        /// <summary>
        /// Event that fires when the cache entry is invalidated
        /// </summary>
        public event EventHandler CacheInvalidated;

        /// <summary>
        /// The size of our cache
        /// </summary>
        private const int MaxNumberOfObjectsInCache = 1024;

        /// <summary>
        /// The name of the database object the cache is supposed to be dependent on
        /// </summary>
        private string dependencyName;

        /// <summary>
        /// The lock to serialize our cache access functions
        /// </summary>
        private object cacheLock;

        /// <summary>
        /// The table of objects in our cache
        /// </summary>
        private Hashtable objectTable;

        /// <summary>
        /// This index keeps track of in which order were objects added in the cache
        /// so we can delete old entries when the cache gets full.
        /// </summary>
        private List<object> objectCacheIndex;

        /// <summary>
        /// Constructs an instance of the SqlDependantCache to be used to cache
        /// objects obtained from the database backend.
        /// </summary>
        /// <param name="dependencyName">The name of the database object.</param>
        public SqlDependantCache(string dependencyName)
        {
            this.dependencyName = dependencyName;
            this.cacheLock = new object();
            this.objectTable = new Hashtable();
            this.objectCacheIndex = new List<object>();
        }

        /// <summary>
        /// Invalidates all cached records. Will force data to be reloaded when queried.
        /// </summary>
        public void Invalidate()
        {
            // The clear happens before the database update, so entries set by another thread
            // between the two are dropped again on the next check.
            lock (this.cacheLock)
            {
                // Clear the cache
                this.Clear();

                // Get the CacheDependencyTable and mark the database object as newer than cache instance that's stored
                RepositoryRuntime.CacheDependencyTable.InvalidateDependencyObject(this.dependencyName);

                // Fire cache invalidated event
                if (this.CacheInvalidated != null)
                {
                    // Handlers run while cacheLock is held, so a handler that calls back into this
                    // cache from another thread would deadlock.
                    this.CacheInvalidated(this, EventArgs.Empty);
                }
            }
        }

        /// <summary>
        /// Check if the cache entry for a given object is still valid
        /// </summary>
        public void ValidateCache()
        {
            lock (this.cacheLock)
            {
                // This check hits the database at most once per polling interval, except on the
                // first call or when a client header shows a newer date.
                if (!RepositoryRuntime.CacheDependencyTable.IsCacheValid(this.dependencyName))
                {
                    this.Clear();
                    if (this.CacheInvalidated != null)
                    {
                        this.CacheInvalidated(this, EventArgs.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Gets the cached entry for a key if the cache is still valid.
        /// </summary>
        /// <param name="key">The key of the entry.</param>
        /// <returns>The cached entry; null if the cache is not valid or the entry is not cached.</returns>
        /// <remarks>
        /// To determine whether the record was changed, the cache polls the database to overcome 
        /// a limitation of SQL Server where notifications do not function across ASP.NET application
        /// restarts (i.e. if an AppPool was recycled).
        /// </remarks>
        public object Get<TKey>(TKey key) where TKey : IComparable
        {
            // Return null if the cache is not valid
            if (RepositoryRuntime.CacheDependencyTable.IsCacheValid(this.dependencyName))
            {
                // A valid result does not clear stale entries; only ValidateCache or Invalidate
                // empties the table.
                return this.objectTable[key];
            }

            // Forces cache to reload
            return null;
        }

        /// <summary>
        /// Inserts a new entry into the cache.
        /// </summary>
        /// <param name="key">The key of the entry.</param>
        /// <param name="entry">The object to insert into the cache.</param> 
        public void Set<TKey>(TKey key, object entry) where TKey : IComparable
        {
            lock (this.cacheLock)
            {
                // If cache is full, remove the oldest entry
                if (this.objectCacheIndex.Count > MaxNumberOfObjectsInCache)
                {
                    this.objectTable.Remove(this.objectCacheIndex[0]);
                    this.objectCacheIndex.RemoveAt(0);
                }

                // Insert our object into the cache
                this.objectTable[key] = entry;

                // Insert our key into the tail of the cache index
                this.objectCacheIndex.Add(key);
            }
        }

        /// <summary>
        /// Clears the contents from the cache.
        /// </summary>
        private void Clear()
        {
            // The lock is re-entrant, so calls from Invalidate and ValidateCache, which already
            // hold it, do not block.
            lock (this.cacheLock)
            {
                objectTable.Clear();
                objectCacheIndex.Clear();
            }
        }
    }
}
