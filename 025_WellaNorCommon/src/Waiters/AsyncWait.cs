/*
 * Provides a polling wait in a Begin/End pattern. BeginWait creates a worker that starts an
 * AsynchronousWaiter. The waiter calls the caller's continue callback about 1 ms after start and
 * then after each interval, until the callback returns false, the timeout passes or a check
 * throws. Each outcome stores any exception on the worker and calls Complete, which marks the
 * worker done, signals its wait handle and invokes the completion callback. EndWait then either
 * throws the stored exception or returns.
 */
using System;
using System.Threading;

namespace WellaNor.Common.Waiters
{
    public class AsyncWait<T> : IAsyncWait<T>
    {
        #region Private Members

        /// <summary>
        /// Serves both as the callback target of the waiter and as the IAsyncResult handed back to
        /// the caller.
        /// </summary>
        private class AsyncWaitWorker<TState> : IDisposable, IAsyncResult<TState>, IAsynchronousWaiterCallbacks<TState>
        {
            #region Private Members

            private readonly TState _state;
            private bool _isCompleted;
            private ManualResetEvent _waitHandle;

            #endregion

            #region Constructors

            public AsyncWaitWorker(
                TimeSpan interval,
                TimeSpan timeout,
                AsyncWaitContinueCallback<TState> waitContinueCallback,
                AsyncCallback<TState> waitCompletionCallback,
                TState state)
            {
                _isCompleted = false;
                _waitHandle = null;

                _state = state;
                Exception = null;
                WaitContinueCallback = waitContinueCallback;
                WaitCompletionCallback = waitCompletionCallback;
                Waiter = new AsynchronousWaiter<TState>(state, this);

                // The waiter starts inside the constructor, so the first check and even the
                // completion callback can run on a timer thread before BeginWait has returned the
                // result.
                Waiter.Start(interval, timeout);
            }

            #endregion

            #region IDisposable Members

            public void Dispose()
            {
                // Stops the waiter's timer. The waiter is cleared after that, so this should be
                // called only once.
                Waiter.Dispose();
                Waiter = null;
            }

            #endregion

            #region Private Properties

            private Exception Exception { get; set; }

            private AsyncWaitContinueCallback<TState> WaitContinueCallback { get; set; }
            private AsyncCallback<TState> WaitCompletionCallback { get; set; }
            private AsynchronousWaiter<TState> Waiter { get; set; }

            #endregion

            #region IWaiterCallbacks<IAsyncResult> Members

            /// <summary>
            /// A true return means keep waiting, and false completes the wait. If this throws, the
            /// waiter reports it through OnWaitError, because its ignore flag is off by default.
            /// </summary>
            public bool IsWaitConditionExist(TState state)
            {
                return WaitContinueCallback(state);
            }

            public void OnWaitComplete(TState state)
            {
                try
                {
                    Complete();
                }
                catch (Exception e)
                {
                    // An exception from Complete, which comes from the completion callback, is
                    // stored so that EndWait throws it.
                    Exception = e;
                }
            }

            public void OnWaitTimeout(TState state)
            {
                try
                {
                    // The TimeoutException is stored before Complete, so a completion callback
                    // that calls EndWait already sees it.
                    Exception = new TimeoutException();

                    Complete();
                }
                catch (Exception e)
                {
                    Exception = e;
                }
            }

            public void OnWaitError(TState state, Exception innerException)
            {
                try
                {
                    // The error is stored before Complete for the same reason as a timeout.
                    Exception = innerException;

                    Complete();
                }
                catch (Exception e)
                {
                    Exception = e;
                }
            }

            #endregion

            #region IAsyncResult Members

            public object AsyncState
            {
                get 
                {
                    return AsyncStateT;
                }
            }

            public TState AsyncStateT
            {
                get { return _state; }
            }

            public bool CompletedSynchronously
            {
                // Always false, because completion always comes from the waiter's timer callbacks.
                get { return false; }
            }

            public bool IsCompleted
            {
                get
                {
                    return _isCompleted;
                }
            }

            public WaitHandle AsyncWaitHandle
            {
                get
                {
                    // The handle is created lazily. CompareExchange keeps only the first of
                    // several racing handles, and the ones that lose are discarded.
                    if (_waitHandle == null)
                    {
                        // Create a new wait handle.
                        Interlocked.CompareExchange(ref _waitHandle, new ManualResetEvent(_isCompleted), null);

                        // If the operation had already completed, signal the wait handle.
                        if (_isCompleted)
                            _waitHandle.Set();
                    }

                    return _waitHandle;
                }
            }

            /// <summary>
            /// The flag is set before the handle is signalled, so woken waiters see IsCompleted as
            /// true. The callback runs last and receives this worker, so it can call EndWait.
            /// </summary>
            private void Complete()
            {
                // Mark as complete.
                _isCompleted = true;

                // Signal the wait handle if its been created.
                if (_waitHandle != null) _waitHandle.Set();

                // Did the caller specify a wait completion callback?
                if (WaitCompletionCallback != null)

                    // Call the completion callback.
                    WaitCompletionCallback(this);
            }

            #endregion

            #region Public Methods

            /// <summary>
            /// The stored exception is thrown as it is, so its stack trace restarts here.
            /// </summary>
            public void EndWait()
            {
                if (!IsCompleted)
                    throw new InvalidOperationException("Asynchronous wait operation has not completed yet.");
                else if (Exception != null)
                    throw Exception;
            }

            #endregion
        }

        #endregion

        #region IAsyncWait<T> Members

        /// <summary>
        /// interval is the delay between checks after the first one. timeout is measured from this
        /// call using local DateTime.Now, and it is tested only when a check says the condition
        /// still exists.
        /// </summary>
        public IAsyncResult<T> BeginWait(
            TimeSpan interval, 
            TimeSpan timeout, 
            AsyncWaitContinueCallback<T> waitContinueCallback, 
            AsyncCallback<T> waitCompletionCallback,
            T state)
        {
            // Create a new worker that will perform the asynchronous wait.
            return new AsyncWaitWorker<T>(interval, timeout, waitContinueCallback, waitCompletionCallback, state);
        }

        public void EndWait(IAsyncResult<T> asyncResult)
        {
            // Unwrap and validate the asynchronous result object.
            AsyncWaitWorker<T> asyncWaitWorker = asyncResult as AsyncWaitWorker<T>;

            // Results from another source, or from a BeginWait of a different type argument, are
            // rejected with ArgumentException.
            if (asyncWaitWorker == null)
                throw new ArgumentException("Parameter was not returned by matching call to BeginWait.", "asyncResult");

            // All of the heavy lifting is pushed to the worker, which we are now holding.
            asyncWaitWorker.EndWait();
        }

        #endregion
    }
}
