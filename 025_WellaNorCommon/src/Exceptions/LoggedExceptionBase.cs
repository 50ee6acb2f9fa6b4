using System;
using WellaNor.Common.Tracking;

namespace WellaNor.Common.Exceptions
{
    /// <summary>
    /// This class is an ApplicationException that biulds and formats a log message.
    /// </summary>
    public class LoggedExceptionBase : ApplicationException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="T:System.ApplicationException"/> class with a specified error message and a reference to the inner exception that is the cause of this exception.
        /// </summary>
        /// <param name="exceptionMessage">The error message that explains the reason for the exception.</param><param name="innerException">The exception that is the cause of the current exception. If the <paramref name="innerException"/> parameter is not a null reference, the current exception is raised in a catch block that handles the inner exception.</param>
        public LoggedExceptionBase(string exceptionMessage, Exception innerException)
            : base(exceptionMessage, innerException)
        {

        }
    }
}
