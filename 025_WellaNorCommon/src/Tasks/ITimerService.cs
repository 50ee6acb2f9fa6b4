using System;
using System.Threading;

namespace WellaNor.Common.Tasks
{
    /// <summary>
    /// Extends IThreadPool so callers can schedule work and wait on time through one service, which
    /// lets tests substitute a controlled clock.
    /// </summary>
    public interface ITimerService: IThreadPool
    {
        /// <summary>
        /// Returns current time in UTC
        /// </summary>
        DateTime UtcNow { get; }

        /// <summary>
        /// Starts a one-shot timer that invokes the callback at the given UTC time; the returned
        /// result identifies it for EndTimer and Cancel.
        /// </summary>
        IAsyncResult BeginTimer(DateTime callbackDateTimeUtc, AsyncCallback asyncCallback, object asyncState);

        bool EndTimer(IAsyncResult asyncResult);

        /// <summary>
        /// Returns whether the pending timer was cancelled before it fired.
        /// </summary>
        bool Cancel(IAsyncResult asyncResult);

        /// <summary>
        /// Sleep until the specified UTC date and time
        /// </summary>
        void Sleep(DateTime endDateTimeUtc);

        /// <summary>
        /// Sleep for the specified length of time
        /// </summary>
        void Sleep(TimeSpan interval);

        /// <summary>
        /// Compares two UTC date times assuming 2 milliseconds accuracy
        /// </summary>
        /// <param name="utc1">The first UTC date time</param>
        /// <param name="utc2">The second UTC date time</param>
        /// <returns>
        ///     True if the difference between hte two date time is less than or equals to 2 milliseconds otherwise False</returns>
        bool AreUtcDateTimesEqual(DateTime utc1, DateTime utc2);

        /// <summary>
        /// Waits on the handles for at most the real timeout and returns the index of the signalled
        /// handle, as WaitAny does.
        /// </summary>
        int SleepWithWaitAny(TimeSpan realTimeout, params WaitHandle[] waitHandles);

        // Performs similar logic to SleepWithWaitAny, using WaitOne instead of WaitAny. This is necessary inside a CLR
        // host where WaitAny is not allowed to be called on new threads.
        bool SleepWithWaitOne(TimeSpan realTimeout, WaitHandle waitHandle);
    }
}
