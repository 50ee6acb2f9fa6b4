using System;
using System.Threading;

namespace WellaNor.Common.Waiters
{
    /// <summary>
    /// Polls a condition on a one-shot timer until it clears, the timeout passes or a check throws,
    /// then reports the outcome through the callbacks.
    /// </summary>
    public class AsynchronousWaiter<T> : IDisposable
    {


        // Configuration

        private bool _ignoreIsWaitConditionExistCallbackExceptions;





        private T _context;

        private IAsynchronousWaiterCallbacks<T> _callbacks;

        private Timer _timer;
        private TimeSpan _interval;
        private DateTime _timeoutTime;

        #region Constructors

        public AsynchronousWaiter(T context, IAsynchronousWaiterCallbacks<T> callbacks)
        {
            Context = context;
            Callbacks = callbacks;
        }



        #endregion

        #region IDisposable Members

        public void Dispose()
        {
            Stop();
        }

        #endregion

        #region Public Properties

        public bool IgnoreIsWaitConditionExistCallbackExceptions
        {
            get
            {
                return _ignoreIsWaitConditionExistCallbackExceptions;
            }

            set
            {
                _ignoreIsWaitConditionExistCallbackExceptions = value;
            }
        }

        #endregion

        #region Private Properties

        private T Context
        {
            get
            {
                return _context;
            }

            set
            {
                _context = value;
            }
        }

        private IAsynchronousWaiterCallbacks<T> Callbacks
        {
            get
            {
                return _callbacks;
            }

            set
            {
                _callbacks = value;
            }
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Exactly one of the three callbacks runs per finished wait; while the condition still
        /// holds, the timer is rearmed and no callback runs.
        /// </summary>
        private void AsynchronousWaiterCallback()
        {
            try
            {
                if (IsWaitConditionExistSafe())
                {
                    if (!IsTimeout())
                    {
                        // Wait condition still exists.
                        // We should wait some more...
                        Restart();
                        return;
                    }
                    else
                    {
                        // Operation is taking too long.
                        // The asynchronous wait has expired...

                        Callbacks.OnWaitTimeout(Context);
                    }
                }
                else
                {
                    // Wait condition no longer exists.
                    // Execute the continuation (END).

                    Stop();
                    // The timer is stopped before the completion callback so it cannot fire again
                    // after completion is reported.
                    Callbacks.OnWaitComplete(Context);
                }
            }
            catch (Exception e)
            {
                Callbacks.OnWaitError(Context, e);
            }

            // Context and callbacks are released once the wait has finished.
            Context = default(T);
            Callbacks = null;
        }

        /// <summary>
        /// A throwing check counts as "condition still exists" when exceptions are ignored, so
        /// polling carries on until the timeout.
        /// </summary>
        private bool IsWaitConditionExistSafe()
        {
            try
            {
                if (!Callbacks.IsWaitConditionExist(Context))
                    return false;
            }
            catch (Exception)
            {
                if (!IgnoreIsWaitConditionExistCallbackExceptions)
                    throw;
            }

            return true;
        }

        #endregion

        /// <param name="interval">Time to insert between end of one check and starting the next</param>
        /// <param name="timeout">Time to permit the wait to last</param>
        public void Start(TimeSpan interval, TimeSpan timeout)
        {
            // NOTE: There is a race condition on defining calculated fields for waiting/timeout loops.
            // This can cause calculated ending dates to be of by a few fractions of a second but is acceptable in most loop driving conditions.
            _interval = interval;
            // Local time is used for the deadline, and IsTimeout compares against it the same way.
            _timeoutTime = DateTime.Now.Add(timeout);
            // Create timer, set it to fire once almost immediately
            // Fires timer, starts at 1 milliseconds, never repeats
            // The timer is armed only once stored, since the first tick rearms it through _timer.
            _timer = new Timer(LocalTimerCallback, null, Timeout.Infinite, Timeout.Infinite);
            _timer.Change(1, Timeout.Infinite);
        }

        private bool IsTimeout()
        {
            // The deadline is exclusive: the wait times out only once the current time is strictly
            // past it.
            return DateTime.Now.CompareTo(_timeoutTime) > 0;
        }

        private void Restart()
        {
            // Restart the timer
            _timer.Change((int)_interval.TotalMilliseconds, Timeout.Infinite);
        }

        private void Stop()
        {
            if (_timer == null)
                return;

            _timer.Dispose();
            _timer = null;
        }

        private void LocalTimerCallback(object state)
        {
            AsynchronousWaiterCallback();
        }
    }
}
