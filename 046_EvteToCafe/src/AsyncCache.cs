namespace EvteTo.Cafe
{
    using System;
    using System.Diagnostics;
    using System.Diagnostics.CodeAnalysis;
    using System.Threading.Tasks;
    using WellaNor.Common.Tracking;

    /// <summary>
    /// Wrapper that automatically caches results for a delegate function.
    /// </summary>
    /// <typeparam name="T">return type of the wrapped result</typeparam>
    [DebuggerDisplay("State = {GetStateForDebugger}")]
    [DebuggerTypeProxy(typeof(AsyncCache<>.DebugView))]
    public sealed class AsyncCache<T> : IDisposable
    {
        /// <summary>
        /// the synchronization object
        /// </summary>
        private readonly object sync;

        /// <summary>
        /// The load cache function
        /// </summary>
        private readonly Func<Task<T>> loadCacheFn;

        /// <summary>
        /// the task object
        /// </summary>
        private Task<T> instance;

        /// <summary>
        /// time since evaluated
        /// </summary>
        private Stopwatch elapsed;

        /// <summary>
        /// the atomic identifier
        /// </summary>
        private int id;

        /// <summary>
        /// Initializes a new instance of the <see cref="AsyncCache{T}"/> class.
        /// </summary>
        /// <param name="asyncLoadFunction">The asynchronous load function.</param>
        [SuppressMessage("Microsoft.Design", "CA1006:DoNotNestGenericTypesInMemberSignatures", Justification = "Constructor delegate must be defined to load cached typed result")]
        public AsyncCache(Func<Task<T>> asyncLoadFunction)
        {
            // One lock object guards instance, elapsed and id, so every read and every swap of the
            // cached task happens under it.
            this.sync = new object();
            this.loadCacheFn = asyncLoadFunction;
            this.instance = null;
            this.elapsed = new Stopwatch();
            // An id of 0 means no load has ever been started; GetStateForDebugger relies on this
            // to tell NotStarted from Cleared.
            this.id = 0;
        }

        /// <summary>
        /// Gets a value indicating whether this computed value ready instance has completed.
        /// </summary>
        /// <value><c>true</c> if the computation is completed; otherwise, <c>false</c>.</value>
        public bool IsCompleted
        {
            get
            {
                lock (this.sync)
                {
                    // A faulted task does not count as completed here. A canceled task has
                    // IsCompleted true and IsFaulted false, so it does count.
                    return (this.instance != null) && this.instance.IsCompleted && !this.instance.IsFaulted;
                }
            }
        }

        /// <summary>
        /// Gets the lazy evaluation of the cached Async result
        /// </summary>
        /// <value>The cached value set from delegate (possibly null)</value>
        public Task<T> Value
        {
            get
            {
                lock (this.sync)
                {
                    // A faulted task is replaced on the next read, so a failed load is retried
                    // rather than served from the cache. A completed or canceled task is kept
                    // until it is cleared.
                    if (this.instance == null || this.instance.IsFaulted)
                    {
                        if (this.id == 0)
                        {
                            // Random.Next returns 0 to int.MaxValue - 1, so adding 1 gives 1 to
                            // int.MaxValue with no overflow and never 0. Once set, id is never
                            // reset.
                            this.id = new Random().Next() + 1; // Valid Id is >= 1
                        }

                        // The age is counted from the end of this load, not from its start. While
                        // the load runs, the stopwatch reads zero.
                        this.elapsed.Reset();
                        // The delegate is called while the lock is held, so other readers of Value
                        // wait until it has returned its task.
                        this.instance = this.loadCacheFn();
                        // The continuation runs whether the task succeeds, faults or is canceled,
                        // so the age clock starts in every case while this task is still cached.
                        this.instance.ContinueWith(x => { lock (this.sync) { if (this.instance == x) { this.elapsed.Start(); } } });
                    }

                    // Every caller gets the same task instance until the cache is cleared or the
                    // task faults.
                    return this.instance;
                }
            }
        }

        /// <summary>
        /// Gets the state for debugger.
        /// </summary>
        /// <value>
        /// The get state for debugger.
        /// </value>
        [DebuggerNonUserCode]
        internal CacheState GetStateForDebugger
        {
            get
            {
                lock (this.sync)
                {
                    if (this.instance == null)
                    {
                        // Because id is never reset, a null task after a first load means the
                        // cache was cleared.
                        return this.id == 0 ? CacheState.NotStarted : CacheState.Cleared;
                    }

                    if (this.instance.IsFaulted)
                    {
                        return CacheState.Failed;
                    }

                    return this.instance.IsCompleted ? CacheState.Completed : CacheState.Executing;
                }
            }
        }

        /// <summary>
        /// Clears the cache.
        /// </summary>
        public void Clear()
        {
            lock (this.sync)
            {
                if (this.instance != null)
                {
                    try
                    {
                        // Task.Dispose throws InvalidOperationException on a task that has not
                        // finished. That exception is caught and logged so that Clear still drops
                        // the reference.
                        this.instance.Dispose();
                    }
                    catch (InvalidOperationException ex)
                    {
                        Logs.WriteDebugFormatted("[AsyncCache] Exception on Clear: {0}", ex);
                    }

                    this.instance = null;
                }
            }
        }

        /// <summary>
        /// Clears the cache if it has been evaluated for more than the specified time span.
        /// </summary>
        /// <param name="span">The time span.</param>
        /// <returns>true if cache was clear-able or invalidated</returns>
        public bool ClearIfOlderThan(TimeSpan span)
        {
            lock (this.sync)
            {
                // A load still running reads zero elapsed, so it is never dropped here for any
                // non-negative span.
                if (this.instance != null && (this.elapsed.Elapsed > span))
                {
                    this.instance.Dispose();
                    this.instance = null;
                    return true;
                }

                // Returns true when nothing usable is cached: there is no task, the load failed,
                // or it is still running.
                return this.instance == null || this.instance.IsFaulted || !this.instance.IsCompleted;
            }
        }

        /// <summary>
        /// Disposes this instance by clearing the cached result..
        /// </summary>
        public void Dispose()
        {
            // Dispose only clears the cache. A later read of Value starts a new load.
            this.Clear();
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Starts computing the result.
        /// </summary>
        public void Start()
        {
            // Task.Start works only on a task that has not been started. The load delegate must
            // return such a task, or InvalidOperationException is thrown.
            this.Value.Start();
        }

        /// <summary>
        /// Used by debugger to quickly see what the cached item state is.
        /// </summary>
        [DebuggerNonUserCode]
        internal sealed class DebugView
        {
            /// <summary>
            /// The cache
            /// </summary>
            private readonly AsyncCache<T> cache;

            /// <summary>
            /// Initializes a new instance of the <see cref="DebugView"/> class.
            /// </summary>
            /// <param name="cache">The cache.</param>
            public DebugView(AsyncCache<T> cache)
            {
                this.cache = cache;
            }

            /// <summary>
            /// Gets the state.
            /// </summary>
            public CacheState State
            {
                get { return this.cache.GetStateForDebugger; }
            }

            /// <summary>
            /// Gets the task.
            /// </summary>
            public Task<T> Task
            {
                get
                {
                    // The debugger view reads the task without taking the lock, so it can show a
                    // value that is changing at that moment.
                    if (this.cache.instance == null)
                    {
                        throw new InvalidOperationException("Not yet created.");
                    }

                    return this.cache.instance;
                }
            }

            /// <summary>
            /// Gets the value (will throw an exception if not set).
            /// </summary>
            public T Value
            {
                get
                {
                    if ((this.cache.instance == null) || !this.cache.instance.IsCompleted)
                    {
                        throw new InvalidOperationException("Not yet completed.");
                    }

                    // For a faulted task, Result rethrows the failure wrapped in an
                    // AggregateException.
                    return this.cache.instance.Result;
                }
            }
        }

        /// <summary>
        /// Used to track the state of the cache for debugging.
        /// </summary>
        internal enum CacheState
        {
            /// <summary>
            /// Not yet used.
            /// </summary>
            NotStarted,

            /// <summary>
            /// Cache loading.
            /// </summary>
            Executing,

            /// <summary>
            /// Cache loaded.
            /// </summary>
            Completed,

            /// <summary>
            /// Cache is invalid.
            /// </summary>
            Cleared,

            /// <summary>
            /// Cache could not be loaded.
            /// </summary>
            Failed
        }
    }
}
