using System;
using System.Threading;

namespace WellaNor.Common.Utils
{
    /// <summary>
    /// Implements a callback based timer and
    /// sets the timer as non-recurring, so that the timer is never reset
    /// while a callback is performing.
    /// </summary>
    public class SafeStopTimer
    {

        private int interval;
        private Timer timer;
        private Action<object> action;
        // Use volatile to avoid hardware optimizations that result in race conditions
        private volatile bool timerStopped;

        /// <summary>
        /// Initializes a new instance of the <see cref="SafeStopTimer"/> class.
        /// </summary>
        /// <param name="action">The action.</param>
        /// <param name="interval">The interval.</param>
        public SafeStopTimer(Action<object> action, int interval)
        {
            this.interval = interval;
            this.action = action;
            Initialize();
        }

        /// <summary>
        /// Starts this instance.
        /// </summary>
        public void Start()
        {
            if ((null == timer) || timerStopped)
            {
                Initialize();
                timerStopped = false;
            }
            // Arms a single shot in milliseconds with period Infinite. Only the callback re-arms
            // it, so runs of the action never overlap.
            timer.Change(interval, Timeout.Infinite);
        }

        /// <summary>
        /// Stops this instance.
        /// </summary>
        public void Stop()
        {
            if ((null != timer) && (!timerStopped))
            {
                // Cancels any pending shot before taking the lock, so no new callback gets queued
                // while Stop waits.
                timer.Change(Timeout.Infinite, Timeout.Infinite);
                //force a lock so that we cannot stop this timer while the callback is executing
                lock (timer)
                {
                    //set after the change in case the last thing in callback is an enqueue item
                    timerStopped = true;
                    timer.Dispose();
                }
            }

        }

        private void Initialize()
        {
            timer = new Timer(new TimerCallback(Callback), null, Timeout.Infinite, Timeout.Infinite);
        }

        private void Callback(object state)
        {
            // A callback may already be queued when Stop runs, so the flag is checked before the
            // action.
            if (!timerStopped)
            {
                try
                {
                    // The action runs without the lock. The finally re-arms the timer even if the
                    // action throws.
                    action(state);
                }
                finally
                {
                    if (!timerStopped)
                    {
                        //force a lock so that we cannot kickoff a timer while another timer is executing
                        lock (timer)
                        {
                            // Checked again under the lock because Stop may have set the flag
                            // meanwhile. Changing a disposed timer throws ObjectDisposedException.
                            if (!timerStopped)
                            {
                                timer.Change(interval, Timeout.Infinite);
                            }
                        }
                    }
                }
            }
        }
    }
}
