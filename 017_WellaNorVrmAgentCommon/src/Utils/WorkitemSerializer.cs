/*
 * Implements IWorkitemCache with an in-memory dictionary keyed by WorkItemID, mirrored into a
 * binary-serialized file whose path arrives as cacheStorage. GetWorkitems replaces memory with the
 * file's contents; AddWorkitem, RemoveWorkitem and DeleteWorkitems change memory and then rewrite
 * the whole file; Count reads memory only. Writes never load the file first, so GetWorkitems must
 * run before any write for earlier file contents to survive. One per-instance lock guards both the
 * dictionary and the file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using WellaNor.Common.WorkItems;
using WellaNor.Repository.Tracking;
using WellaNor.Vrm.Agent.Common.Contracts;

namespace WellaNor.Vrm.Agent.Common.Utils
{
    /// <summary>
    /// Work item serialiser, implements the IWorkitemCache interface
    /// </summary>
    public class WorkitemSerializer : IWorkitemCache
    {
        #region fields, private
        /// <summary>
        /// Per-instance lock; it is reentrant, so CheckFilename can lock again inside a caller's
        /// lock.
        /// </summary>
        private readonly object _lockObject = new object();
        /// <summary>
        /// The live copy of the cache: files are written from it, and a load replaces it outright.
        /// </summary>
        private Dictionary<Guid, WorkItem> _serialisedDictionary = new Dictionary<Guid, WorkItem>();
        private readonly BinaryFormatter _formatter = new BinaryFormatter();
        #endregion

        #region IWorkitemCache implementation
        /// <summary>
        /// Adds a Work item to the cache
        /// </summary>
        /// <param name="workitem">The workitem</param>
        /// <param name="cacheStorage">the file name to store the cache</param>
        public void AddWorkitem(WorkItem workitem, object cacheStorage)
        {
            // Validated before taking the lock; an invalid cacheStorage throws before anything
            // changes.
            var fileName = CheckFilename(cacheStorage);

            lock (_lockObject)
            {
                // The indexer replaces an item that has the same ID instead of throwing.
                _serialisedDictionary[workitem.WorkItemID] = workitem;
                SerializeCache(fileName);
            }
        }

        private string CheckFilename(object cacheStorage)
        {
            // Anything other than a non-empty string, including null or a non-string object, is
            // logged and rejected with ApplicationException.
            var fileName = cacheStorage as string;

            if (String.IsNullOrEmpty(fileName))
            {
                Logs.WriteError(String.Format("{0} : No FileName has been set",this.GetType().Name));
                throw new ApplicationException(String.Format("{0} : No FileName has been set", this.GetType().Name));
            }

            lock (_lockObject)
            {
                var fileInfo = new FileInfo(fileName);
                // Creates the parent directory so that the later OpenOrCreate FileStream can
                // create the file.
                if (Directory.Exists(fileInfo.DirectoryName) == false)
                {
                    Directory.CreateDirectory(fileInfo.DirectoryName);
                }
            }

            return fileName;
        }

        /// <summary>
        /// Removes a workitem from the cache
        /// </summary>
        /// <param name="workitemID"></param>
        /// <param name="cacheStorage">the file name to store the cache</param>
        public WorkItem RemoveWorkitem(Guid workitemID, object cacheStorage)
        {
            var fileName = CheckFilename(cacheStorage);
            lock (_lockObject)
            {
                WorkItem workitem;
                // An unknown ID leaves workitem null, so null is returned; the file is rewritten
                // anyway.
                _serialisedDictionary.TryGetValue(workitemID, out workitem);
                _serialisedDictionary.Remove(workitemID);
                SerializeCache(fileName);

                return workitem;
            }
        }

        /// <summary>
        /// Gets a List of all workitems in the cache
        /// </summary>
        /// <param name="cacheStorage">the file name to store the cache</param>
        /// <returns></returns>
        public List<WorkItem> GetWorkitems(object cacheStorage)
        {
            string fileName;
            lock (_lockObject)
            {
                fileName = CheckFilename(cacheStorage);
                DeserializeCache(fileName);

                // Returns a copy of the values, so callers can change the list without touching
                // the cache.
                return new List<WorkItem>(_serialisedDictionary.Values);
            }
        }

        /// <summary>
        /// Gets the number of items in the cache
        /// </summary>
        /// <returns></returns>
        public long Count()
        {
            long count;
            lock (_lockObject)
            {
                // No file read here: the count covers only what this instance has loaded or
                // changed.
                count = _serialisedDictionary.Count;
            }

            return count;
        }

        /// <summary>
        /// Deletes the cache
        /// </summary>
        /// <param name="cacheStorage">the file name to store the cache</param>
        public void DeleteWorkitems(object cacheStorage)
        {
            string fileName;
            lock (_lockObject)
            {
                fileName = CheckFilename(cacheStorage);
                DeleteAllWorkitems(fileName);
            }
        }

        #endregion

        #region Private

        /// <summary>
        /// Serializes the cache to a file
        /// </summary>
        /// <param name="filename"></param>
        private void SerializeCache(string filename)
        {
            // Writes the whole dictionary from the start of the file, creating the file if it is
            // absent.
            using (FileStream fileStream = new FileStream(filename, FileMode.OpenOrCreate))
            {
                _formatter.Serialize(fileStream, _serialisedDictionary);
            }
        }

        /// <summary>
        /// Removes all workitems from the cache
        /// </summary>
        /// <param name="filename"></param>
        private void DeleteAllWorkitems(string filename)
        {
             // Swaps in a fresh empty dictionary and persists it, so the file records an empty
             // cache.
             _serialisedDictionary = new Dictionary<Guid, WorkItem>(); 
             SerializeCache(filename);
       }

        /// <summary>
        /// Retrieves the cache from a file
        /// </summary>
        /// <param name="filename"></param>
        private void DeserializeCache(string filename)
        {
            using (FileStream fileStream = new FileStream(filename, FileMode.OpenOrCreate))
            {
                // A zero-length file, as freshly created, loads as an empty dictionary instead of
                // failing to deserialize; any other content must deserialize to Dictionary<Guid,
                // WorkItem> or the cast throws.
                _serialisedDictionary = fileStream.Length == 0
                    ? new Dictionary<Guid, WorkItem>()
                    : (Dictionary<Guid,WorkItem>)_formatter.Deserialize(fileStream);
            }
        }

        #endregion
    }
}
