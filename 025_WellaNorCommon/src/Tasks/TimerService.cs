/*
 * Provides one-shot timers in a Begin/End pattern, plus a thread-pool wrapper and sleep helpers.
 * BeginTimer builds a TimerAsyncResult whose System.Threading.Timer fires once at the requested
 * UTC time, and records it in _activeTimers under _lock. Both the timer callback and Cancel try to
 * remove that entry, and only the caller that removes it completes the result, so each result is
 * completed once. EndTimer waits for completion and reports whether the timer elapsed or was
 * cancelled. Exceptions from callbacks and queued work are logged and swallowed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using WellaNor.Common.Tracking;

namespace WellaNor.Common.Tasks
{
    public class TimerService : ITimerService, IThreadPool
    {
        #region Inner-classes

        /// <summary>
        /// Couples one pending timer with its async result and a flag recording whether it was
        /// cancelled.
        /// </summary>
        private class TimerAsyncResult : AsyncResult
        {
            #region Private Members

            private Timer _timer;
            private readonly DateTime _endDateTimeUtc;

            #endregion

            #region Public Members

            public bool Cancelled;

            #endregion

            #region Constructors

            public TimerAsyncResult(
                DateTime utcNow, 
                DateTime endDateTimeUtc, 
                TimerCallback timerCallback, 
                AsyncCallback asyncCallback,
                Object asyncState) : base(asyncCallback, asyncState)
            {
                // A deadline already in the past gives a zero delay, so the timer fires at once. A
                // deadline 5 seconds ahead gives 5000 ms.
                TimeSpan duration = endDateTimeUtc - utcNow;

                if (duration < TimeSpan.Zero)
                    duration = TimeSpan.Zero;

                _endDateTimeUtc = endDateTimeUtc;
                // The result object passes itself as the timer state, so the callback receives it
                // directly.
                _timer = new Timer(timerCallback, this, (Int32)duration.TotalMilliseconds, Timeout.Infinite);
            }

            #endregion

            #region Public Methods

            /// <summary>
            /// Safe to call more than once: after the first call the timer is null and later calls
            /// do nothing.
            /// </summary>
            public void StopTimer()
            {
                if (_timer != null)
                {
                    _timer.Dispose();
                    _timer = null;
                }
            }

            /// <summary>
            /// These public redeclarations let the enclosing TimerService call the base result's
            /// wait and completion methods.
            /// </summary>
            public new void WaitForResultAndCheckForException()
            {
                base.WaitForResultAndCheckForException();
            }

            public new void CompleteAsynchronouslyOnCurrentThread()
            {
                base.CompleteAsynchronouslyOnCurrentThread();
            }

            public new void CompleteAsynchronously(IThreadPool threadPool)
            {
                base.CompleteAsynchronously(threadPool);
            }

            #endregion
        }

        #endregion

        #region Public Members

        /// <summary>
        /// Shared process-wide instance.
        /// </summary>
        public static readonly ITimerService Default = new TimerService();

        #endregion

        #region Private Members

        private readonly object _lock = new object();
        /// <summary>
        /// Timers that have neither fired nor been cancelled. Whoever removes an entry from this
        /// list is the one who completes it.
        /// </summary>
        private readonly List<TimerAsyncResult> _activeTimers = new List<TimerAsyncResult>();

        #endregion

        #region Constructors

        public TimerService()
        {
        }

        #endregion

        #region ITimerService Members

        public DateTime UtcNow
        {
            get { return DateTime.UtcNow; }
        }

        public IAsyncResult BeginTimer(DateTime callbackDateTimeUtc, AsyncCallback asyncCallback, Object asyncState)
        {
            // Holding _lock while creating and adding the timer makes a timer that fires
            // immediately wait in TimerCallback until its entry is in the list.
            lock (_lock)
            {
                TimerAsyncResult timerAsyncResult = 
                    new TimerAsyncResult(UtcNow, callbackDateTimeUtc, TimerCallbackHandleExceptions, asyncCallback, asyncState);

                _activeTimers.Add(timerAsyncResult);

                return timerAsyncResult;
            }
        }

        /// <summary>
        /// Throws InvalidCastException for a result not made by BeginTimer. It waits through the
        /// base WaitForResultAndCheckForException, then returns true when the timer elapsed and
        /// false when it was cancelled.
        /// </summary>
        public bool EndTimer(IAsyncResult asyncResult)
        {
            TimerAsyncResult timerAsyncResult = (TimerAsyncResult)asyncResult;
            timerAsyncResult.WaitForResultAndCheckForException();

            return !timerAsyncResult.Cancelled;
        }

        /// <summary>
        /// If the timer has already fired, removal fails and the result's Cancelled value, false,
        /// is returned. Cancelling the same timer twice returns true both times. On success, the
        /// timer is stopped and the result is completed with this service passed as the thread
        /// pool.
        /// </summary>
        public bool Cancel(IAsyncResult asyncResult)
        {
            lock (_lock)
            {
                TimerAsyncResult timerAsyncResult = (TimerAsyncResult)asyncResult;

                // Not found?
                if (!_activeTimers.Remove(timerAsyncResult))
                    return timerAsyncResult.Cancelled;

                // We removed it!
                timerAsyncResult.Cancelled = true;

                // Stop the timer.
                timerAsyncResult.StopTimer();

                // Complete it asynchronously.
                timerAsyncResult.CompleteAsynchronously(this);

                return true;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Everything is caught because an exception escaping a timer callback on a thread-pool
        /// thread would terminate the process. A failure while logging is also swallowed.
        /// </summary>
        private void TimerCallbackHandleExceptions(object state)
        {
            try
            {
                TimerCallback(state);
            }
            catch (Exception exception)
            {
                try
                {
                    Logs.WriteException(
                        String.Format("Tasks TimerService.TimerCallback: Ignoring exception: "),
                        exception);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Completion happens only if this call removed the entry. If Cancel removed it first, the
        /// callback only disposes the timer.
        /// </summary>
        private void TimerCallback(Object state)
        {
            bool removed;
            TimerAsyncResult timerAsyncResult = (TimerAsyncResult)state;

            lock (_lock)
            {
                removed = _activeTimers.Remove(timerAsyncResult);
                timerAsyncResult.StopTimer();
            }

            if (removed)
                timerAsyncResult.CompleteAsynchronouslyOnCurrentThread();
        }

        #endregion

        #region IThreadPool Members

        /// <summary>
        /// Each work item is wrapped the same way: its exceptions are logged and dropped instead of
        /// escaping onto the pool thread.
        /// </summary>
        public void QueueUserWorkItem(WaitCallback callback)
        {
            ThreadPool.QueueUserWorkItem(delegate(object state)
                                             {
                                                 try
                                                 {
                                                     callback(state);
                                                 }
                                                 catch (Exception exception)
                                                 {
                                                     try
                                                     {
                                                         Logs.WriteException(
                                                             String.Format(
                                                                 "Tasks TimerService.QueueUserWorkItem: Ignoring exception: "),
                                                             exception);
                                                     }
                                                     catch
                                                     {
                                                     }
                                                 }
                                             });
        }

        #endregion

        #region inline Public Methods

        public void Sleep(DateTime targetDateTimeUtc)
        {
            TimeSpan interval = targetDateTimeUtc - UtcNow;
            Sleep(interval);
        }

        public void Sleep(TimeSpan interval)
        {
            // A zero or negative interval, such as a target time already passed, returns at once.
            if (interval <= TimeSpan.Zero)
                return;

            Thread.Sleep(interval);
        }

        public bool AreUtcDateTimesEqual(DateTime utc1, DateTime utc2)
        {
            TimeSpan tolerance = TimeSpan.FromMilliseconds(1000);

            // Both bounds are exclusive. 12:00:00.000 and 12:00:00.999 compare equal, while
            // 12:00:00.000 and 12:00:01.000 do not.
            return utc1 - tolerance < utc2 && utc1 + tolerance > utc2;
        }

        public int SleepWithWaitAny(TimeSpan realTimeout, params WaitHandle[] waitHandles)
        {
            // Returns the index of the first signalled handle, or WaitHandle.WaitTimeout if none
            // is signalled before realTimeout.
            return WaitHandle.WaitAny(waitHandles, realTimeout, false);
        }

        public bool SleepWithWaitOne(TimeSpan realTimeout, WaitHandle waitHandle)
        {
            // Returns true if the handle is signalled before realTimeout, otherwise false.
            return waitHandle.WaitOne(realTimeout, false);
        }

        #endregion
    }
}
