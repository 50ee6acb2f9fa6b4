using System;

namespace WellaNor.Common.Tracking
{
    /// <summary>
    /// Thrown when a log or audit writer is used before it was initialized.
    /// </summary>
    [Serializable]
    public class NotInitializedException : InvalidOperationException
    {
        public NotInitializedException(string message)
            : base(message)
        {
        }

        protected NotInitializedException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context)
            : base(info, context)
        {
        }
    }
}
