/*
 * Lets concurrent callers on the same key share one piece of work. The first caller for a key gets
 * no event and is expected to do the work, while later callers get a shared event and deadline to
 * wait on. SetCompletionEvent ends the key and wakes them. All dictionary access happens under one
 * lock, and a key must be registered through GetCompletionEvent before SetCompletionEvent is
 * called for it.
 */
using System;
using System.Collections.Generic;
using System.Threading;

namespace WellaNor.Common.Synchronization
{
    public class DuplicateKeyManager<TKey> : IDuplicateKeyManager<TKey>
    {
        private object _lock = new object();
        private readonly Dictionary<TKey, ManagerEntry> _manager = new Dictionary<TKey, ManagerEntry>();

        #region Constructors
        public DuplicateKeyManager(TimeSpan waitTimeout)
        {
            this.WaitTimeout = waitTimeout;
        }
        #endregion

        #region Public Properties
        public TimeSpan WaitTimeout
        {
            get;
            set;
        }
        #endregion

        #region IDuplicateKeyManager Members

        public ManualResetEvent GetCompletionEvent(TKey key, out DateTime deadline)
        {
            ManagerEntry entry;
            ManualResetEvent waitEvent;

            lock (_lock) {
                // A null event tells the caller it is first, and the deadline is fixed here and
                // not pushed back by later callers.
                if (!Manager.ContainsKey(key)) {
                    entry = new ManagerEntry(DateTime.Now.Add(this.WaitTimeout));
                    Manager[key] = entry;
                }
                else {
                    entry = Manager[key];
                    // The event is made only when a second caller arrives, so a key nobody waits
                    // on never allocates one.
                    if (entry.Event == null)
                        entry.Event = new ManualResetEvent(false);
                }

                deadline = entry.Deadline;
                waitEvent = entry.Event;
            }

            return waitEvent;
        }

        public void SetCompletionEvent(TKey key)
        {
            ManagerEntry entry;

            lock (_lock) {
                // An unregistered key throws KeyNotFoundException. Removing before signalling
                // makes a caller who arrives afterwards start a fresh entry rather than receive an
                // event that is already set.
                entry = Manager[key];
                Manager.Remove(key);
                if (entry.Event != null)
                    entry.Event.Set();
            }
        }

        #endregion

        #region Private Properties
        private Dictionary<TKey, ManagerEntry> Manager
        {
            get { return _manager; }
        }
        #endregion

        #region Private Classes
        private class ManagerEntry
        {
            public ManagerEntry(DateTime deadline)
            {
                this.Deadline = deadline;
                this.Event = null;
            }

            public DateTime Deadline
            {
                get;
                set;
            }

            public ManualResetEvent Event
            {
                get;
                set;
            }
        }
        #endregion
    }
}
