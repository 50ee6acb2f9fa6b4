/*
 * Timeout policy with a fixed UTC deadline that ignores the current time; a null deadline, which
 * the parameterless constructor leaves in place, gives no deadline.
 */
using System;

namespace WellaNor.Common.Tasks
{
    [Serializable]
    public class AbsoluteTimeout : TimeoutPolicy
    {
        public AbsoluteTimeout()
        {
        }

        public AbsoluteTimeout(DateTime? dateTimeUtc)
        {
            _dateTimeUtc = dateTimeUtc;
        }

        public DateTime? AbsoluteDateTime
        {
            get { return _dateTimeUtc; }
        }

        
        public override DateTime? GetTimeoutDateTimeUtc(DateTime utcNow)
        {
            return _dateTimeUtc;
        }

        readonly DateTime? _dateTimeUtc;
    }
}
