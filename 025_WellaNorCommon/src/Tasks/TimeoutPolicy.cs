/*
 * Base for deadline rules: GetTimeoutDateTimeUtc turns the current UTC time into a deadline. Never
 * returns null, and Interval and Absolute are factories.
 */
using System;

namespace WellaNor.Common.Tasks
{
    [Serializable]
    public abstract class TimeoutPolicy 
    {
        public static readonly TimeoutPolicy Never = new AbsoluteTimeout();

        public abstract DateTime? GetTimeoutDateTimeUtc(DateTime utcNow);

        public static TimeoutInterval Interval(TimeSpan? interval)
        {
            return new TimeoutInterval(interval);
        }

        public static AbsoluteTimeout Absolute(DateTime? dateTimeUtc)
        {
            return new AbsoluteTimeout(dateTimeUtc);
        }
    }
}
