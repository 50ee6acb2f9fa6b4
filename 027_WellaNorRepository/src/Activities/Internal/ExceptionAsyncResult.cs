/*
 * An IAsyncResult whose completion is signalled by setting the manual-reset event it owns. It can
 * also carry an exception in InstanceTerminatedException.
 */
using System;
using System.Threading;

namespace WellaNor.Repository.Activities.Internal
{
    class ExceptionAsyncResult : System.IAsyncResult, IDisposable
    {
        ManualResetEvent resetEvent;
        
        public ExceptionAsyncResult()
        {
            // The event starts unset, so IsCompleted is false until ResetEvent.Set is called.
            resetEvent = new ManualResetEvent(false);
        }

        public object AsyncState { get; set; }

        public WaitHandle AsyncWaitHandle { get { return resetEvent; } }

        public ManualResetEvent ResetEvent { get { return resetEvent; } }
        
        public Exception InstanceTerminatedException { get; set; }

        /// <summary>
        /// Always false, so callers treat completion as asynchronous.
        /// </summary>
        public bool CompletedSynchronously { get { return false; } }

        /// <summary>
        /// Polls with a zero timeout, so it never blocks.
        /// </summary>
        public bool IsCompleted { get { return AsyncWaitHandle.WaitOne(TimeSpan.Zero); } }
        /// <summary>
        /// Closes the event. AsyncWaitHandle and IsCompleted cannot be used after this.
        /// </summary>
        public void Dispose()
        {
            resetEvent.Dispose();
        }
    }
}
