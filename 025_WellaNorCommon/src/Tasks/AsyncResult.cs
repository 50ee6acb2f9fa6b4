/*
 * Implements IAsyncResult state for Begin/End operations. A subclass or the static helper marks
 * the operation complete once, which records how it completed, signals any wait handle and then
 * runs the caller's callback either inline or through an IThreadPool. The wait handle is created
 * only on demand. A subclass can store a failure in Exception, so
 * WaitForResultAndCheckForException blocks until completion and rethrows it with its original
 * stack trace kept.
 */
using System;
using System.Reflection;
using System.Threading;

namespace WellaNor.Common.Tasks
{
    /// <summary>
    /// A generic base class which is used to implement the asynchronous programming model.
    /// </summary>
    public class AsyncResult : IAsyncResult
    {
        /// <summary>
        /// Reflection handle on Exception's private remote stack trace text, used by
        /// RethrowException so that a rethrow keeps the original trace.
        /// </summary>
        private static readonly FieldInfo _remoteStackTraceStringField =
            typeof (Exception).GetField("_remoteStackTraceString", BindingFlags.Instance | BindingFlags.NonPublic);

        private readonly AsyncCallback _asyncCallback;
        private readonly object _asyncState;
        private ManualResetEvent _asyncWaitHandle;
        private bool _completedSynchronously;

        // 0 == not completed, 1 == completed
        private int _isCompleted;

        protected AsyncResult(AsyncCallback asyncCallback, object asyncState)
        {
            _asyncCallback = asyncCallback;
            _asyncState = asyncState;
        }

        #region IAsyncResult Members

        public object AsyncState
        {
            get { return _asyncState; }
        }

        public WaitHandle AsyncWaitHandle
        {
            get
            {
                if (_asyncWaitHandle == null)
                {
                    // CompareExchange stores a handle only if none is stored yet, so racing
                    // readers all return the same event.
                    Interlocked.CompareExchange(ref _asyncWaitHandle, new ManualResetEvent(false), null);
                }
                // Covers a completion that happened before the handle existed, when MarkComplete
                // had nothing to signal.
                if (IsCompleted)
                {
                    _asyncWaitHandle.Set();
                }

                return _asyncWaitHandle;
            }
        }

        public bool CompletedSynchronously
        {
            get { return _completedSynchronously; }
        }

        public bool IsCompleted
        {
            get { return (_isCompleted != 0); }
        }

        #endregion

        /// <summary>
        /// Returns an already finished result; the callback, if given, runs before this method
        /// returns.
        /// </summary>
        public static IAsyncResult CompleteSynchronously(AsyncCallback asyncCallback, object asyncState)
        {
            var result = new AsyncResult(asyncCallback, asyncState);
            result.CompleteSynchronously();
            return result;
        }

        protected virtual void CompleteSynchronously()
        {
            if (MarkComplete(true))
            {
                InvokeCallbackOnCurrentThread();
            }
        }

        protected virtual void CompleteAsynchronously(IThreadPool threadPool)
        {
            if (MarkComplete(false))
            {
                InvokeCallbackOnThreadPool(threadPool);
            }
        }

        protected virtual void CompleteAsynchronouslyOnCurrentThread()
        {
            if (MarkComplete(false))
            {
                InvokeCallbackOnCurrentThread();
            }
        }

        private bool MarkComplete(bool completedSynchronously)
        {
            // Only the first caller swaps 0 to 1 and gets true; a second completion call sees 1,
            // returns false, and the callback never runs twice.
            bool result = (0 == Interlocked.Exchange(ref _isCompleted, 1));
            if (result)
            {
                _completedSynchronously = completedSynchronously;

                // if the AsyncWaitHandle has already been created, signal it.
                if (_asyncWaitHandle != null)
                {
                    _asyncWaitHandle.Set();
                }
            }

            return result;
        }

        protected virtual void InvokeCallbackOnCurrentThread()
        {
            if (_asyncCallback != null)
            {
                _asyncCallback(this);
            }
        }

        protected virtual void InvokeCallbackOnThreadPool(IThreadPool threadPool)
        {
            if (_asyncCallback != null)
            {
                // The callback runs on whichever thread the pool uses for the work item, not on
                // the completing thread.
                threadPool.QueueUserWorkItem(state => InvokeCallbackOnCurrentThread());
            }
        }

        protected Exception Exception
        {
            get { return _exception; }
            set { _exception = value; }
        }
        private Exception _exception;

        private void CheckForException()
        {
            var exception = _exception;
            if (exception == null)
            {
                return;
            }

            RethrowException(exception);
        }

        public static void RethrowException(Exception exception)
        {
            // Stores the current trace in the private field so the throw below adds to it rather
            // than replacing it.
            _remoteStackTraceStringField.SetValue(exception, exception.StackTrace + Environment.NewLine);

            throw exception;
        }

        protected void WaitForResultAndCheckForException()
        {
            // Skips creating a wait handle when the operation has already finished.
            if (IsCompleted == false)
            {
                AsyncWaitHandle.WaitOne();
            }

            CheckForException();
        }

        public override string ToString()
        {
            return GetType() + " " + GetHashCode();
        }
    }
}
