/*
 * Thread-safe, lazily filled cache of objects by key, with a fixed size bound and first-in
 * first-out eviction. A lookup first reads the Hashtable without locking. On a miss it checks
 * again under the lock before invoking the supplied callback, so concurrent callers for one key
 * normally run it only once.
 */
namespace WellaNor.Repository.Runtime.Common
{
    using System;
    using System.Collections;
    using System.Collections.Generic;

    class ObjectCache<T> where T : class
    {
        private const int MaxNumberOfObjectsInCache = 1024;
        private Hashtable objectTable;
        private List<object> objectCacheIndex;
        private object cacheLock;

        public ObjectCache()
        {
            objectTable = new Hashtable();
            cacheLock = new object();
            objectCacheIndex = new List<object>();
        }

        public void Invalidate<TKey>(TKey key)
        {
            lock (cacheLock)
            {
                objectTable.Remove(key);
                objectCacheIndex.Remove(key);
            }
        }

        public void Clear()
        {
            lock (cacheLock)
            {
                objectTable.Clear();
                objectCacheIndex.Clear();
            }
        }

        public T FindByKey<TKey>(TKey key, Func<T> missingValueCallback)
        {
            object value = objectTable[key];
            if (value != null)
            {
                return (T) value;
            }

            lock (cacheLock)
            {
                value = objectTable[key];
                if (value != null)
                {
                    return (T)value;
                }

                // The oldest key is evicted before inserting. Because the check is Count > 1024,
                // the cache settles at 1025 entries.
                if (objectCacheIndex.Count > MaxNumberOfObjectsInCache)
                {
                    objectTable.Remove(objectCacheIndex[0]);
                    objectCacheIndex.RemoveAt(0);
                }

                // A null result is stored but read as a miss, so the callback runs again on the
                // next lookup.
                value = missingValueCallback.Invoke();
                objectTable[key] = value;
                objectCacheIndex.Add(key);
                return (T) value;
            }
        }
    }
}
