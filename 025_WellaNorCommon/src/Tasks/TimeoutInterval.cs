/*
 * Timeout policy whose deadline is the current UTC time plus a fixed, optional interval. A null
 * interval, which the parameterless constructor leaves in place, means there is no deadline.
 */
using System;

namespace WellaNor.Common.Tasks
{
    [Serializable]
    public class TimeoutInterval : TimeoutPolicy
    {
        #region Private Members

        private readonly TimeSpan? _interval;

        #endregion

        #region Constructors

        public TimeoutInterval()
        {
        }

        public TimeoutInterval(TimeSpan? interval)
        {
            _interval = interval;
        }

        #endregion

        #region Public Properties

        public TimeSpan? Interval
        {
            get { return _interval; }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// With utcNow at 10:00 and an interval of 30 minutes, the result is 10:30. With no
        /// interval, the result is null. A sum past DateTime.MaxValue throws
        /// ArgumentOutOfRangeException.
        /// </summary>
        public override DateTime? GetTimeoutDateTimeUtc(DateTime utcNow)
        {
            DateTime? timeoutDateTimeUtc = null;

            if (_interval != null)
                timeoutDateTimeUtc = utcNow + _interval.Value;

            return timeoutDateTimeUtc;
        }

        #endregion
    }
}
