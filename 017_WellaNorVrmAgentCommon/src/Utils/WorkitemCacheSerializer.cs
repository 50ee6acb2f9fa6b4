/*
 * Keeps a queue of work items in one file as a binary-serialized Hashtable keyed by WorkItemID.
 * Every public operation loads the whole table from disk, changes it and rewrites the file, so the
 * file is the only lasting state and serialisedWorkItemHash is just the last loaded copy. All file
 * access locks on the class's Type object, which serialises these operations across every instance
 * in the process.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Runtime.Serialization;
using WellaNor.Common.WorkItems;
using WellaNor.Repository.Tracking;

namespace WellaNor.Vrm.Agent.Common.Utils
{
    public class WorkitemCacheSerializer
    {
        BinaryFormatter workItemSerializer = null;
        /// <summary>
        /// Reassigned by every read and write; it holds only the most recently opened stream.
        /// </summary>
        FileStream fileStream = null;
        object lockObject;
        Hashtable serialisedWorkItemHash = null;
        string file = null;

        public string FileName
        {
            get { return file; }
            set { file = value; }
        }
        /// <summary>
        /// Reads the whole file on every access, so the count includes what other instances have
        /// written.
        /// </summary>
        public int ItemCount
        {
            get
            {
                serialisedWorkItemHash = Deserialise();
                return serialisedWorkItemHash.Count;
            }
        }

        /// <summary>
        /// contructor of Work item serializer class
        /// </summary>
        /// <param name="fileName"></param>
        public WorkitemCacheSerializer(string fileName)
        {
            this.workItemSerializer = new BinaryFormatter();
            this.file = fileName;
            this.lockObject = new object();
            lock (this.lockObject)
            {
                // Only makes sure the target directory exists; the file itself is created on the
                // first read or write.
                if (File.Exists(this.file) == false)
                {
                    FileInfo fileInfo = new FileInfo(this.file);
                    if (Directory.Exists(fileInfo.DirectoryName) == false)
                    {
                        Directory.CreateDirectory(fileInfo.DirectoryName);
                    }
                }
            }
        }

        /// <summary>
        /// Adds a Work item to the cache.
        /// </summary>
        /// <param name="workItem"></param>
        public void AddWorkItemToQueue(WorkItem workItem)
        {
            // Monitor locks are reentrant, so the nested locks in Deserialise and Serialize on the
            // same Type object do not block.
            lock (this.GetType())
            {
                serialisedWorkItemHash = Deserialise();
                // Hashtable.Add throws ArgumentException for an ID already queued, and the file is
                // then left unchanged.
                serialisedWorkItemHash.Add(workItem.WorkItemID, workItem);
                Serialize(serialisedWorkItemHash);
            }
        }


        /// <summary>
        /// Reads a WorkItem Response from the Cache
        /// </summary>
        /// <returns>WorkItem Response from the Cache</returns>
        public WorkItem ReadFirstWorkItemFromQueue(bool DeleteFromCache)
        {
            WorkItem workItem = null;
            Guid workItemID = Guid.Empty;
            lock (this.GetType())
            {
                serialisedWorkItemHash = Deserialise();
                if (serialisedWorkItemHash.Count > 0)
                {
                    // Walks the whole table and keeps the last entry yielded; Hashtable
                    // enumeration order is unspecified and does not follow insertion, so the
                    // returned item is not tied to when it was added.
                    foreach (DictionaryEntry pair in serialisedWorkItemHash)
                    {
                        workItem = (WorkItem)pair.Value;
                        workItemID = (Guid)pair.Key;

                    }
                    if (DeleteFromCache)
                    {
                        serialisedWorkItemHash.Remove(workItemID);

                    }

                }

                // An empty table returns null; the file is rewritten either way.
                Serialize(serialisedWorkItemHash);
            }
            return workItem;
        }

        /// <summary>
        /// Deserializes workitem Hashtable.
        /// </summary>
        /// <returns>Hastable containing workitem serialized objects.</returns>
        private Hashtable Deserialise()
        {
            lock (this.GetType())
            {
                try
                {
                    // OpenOrCreate makes an empty file when none exists; deserializing an empty or
                    // unreadable stream raises SerializationException, which yields a fresh empty
                    // table.
                    this.fileStream = new FileStream(this.file, FileMode.OpenOrCreate);
                    this.serialisedWorkItemHash = (Hashtable)workItemSerializer.Deserialize(this.fileStream);
                }
                catch (UnauthorizedAccessException ex)
                {
                    // Access errors are printed to the console and rethrown to the caller.
                    Console.WriteLine(ex.Message);
                    throw;
                }
                catch (SerializationException)
                {
                    serialisedWorkItemHash = new Hashtable();
                }
                this.fileStream.Close();
            }
            return this.serialisedWorkItemHash;
        }

        /// <summary>
        /// Serializes the workitem Hashtable.
        /// </summary>
        /// <param name="hash">Hashtable that contains serializable workitem</param>
        private void Serialize(Hashtable hash)
        {
            lock (this.GetType())
            {
                // FileMode.Create truncates, so the file holds exactly the new table; it writes
                // the serialisedWorkItemHash field, which every caller has just passed in as hash.
                this.fileStream = new FileStream(this.file, FileMode.Create);
                this.workItemSerializer.Serialize(this.fileStream, serialisedWorkItemHash);
                this.fileStream.Close();
            }
        }

        /// <summary>
        /// Removes workitem from the work item queue when it is succesfully retrieved by Vrm Task service.
        /// </summary>
        /// <param name="workItemID">workitem ID</param>
        public void RemoveWorkItemfromQueue(Guid workItemID)
        {
            lock (this.GetType())
            {
                serialisedWorkItemHash = Deserialise();
                // Removing an absent ID changes nothing, but the file is still rewritten.
                serialisedWorkItemHash.Remove(workItemID);
                Serialize(serialisedWorkItemHash);
            }
        }
    }
}
