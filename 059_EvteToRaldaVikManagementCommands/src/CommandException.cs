using System;
using System.Globalization;
using EvteTo.RaldaVik.Management.Commands.AddInViews;

namespace EvteTo.RaldaVik.Management.Commands.ShutdownComputer
{
    /// <summary>
    /// A failure of the command, reported as a command error with its code.
    /// </summary>
    [Serializable]
    public class CommandException : Exception
    {
        public CommandException(string message)
            : this(((int)CommandErrorCode.CommanCompletedWithErrorsErrorCode).ToString(CultureInfo.InvariantCulture), message)
        {
        }

        public CommandException(string errorCode, string message)
            : this(errorCode, message, null)
        {
        }

        public CommandException(string errorCode, string message, Exception innerException)
            : base(message, innerException)
        {
            this.ErrorCode = errorCode;
        }

        /// <summary>
        /// Gets the code the command error is reported with.
        /// </summary>
        public string ErrorCode { get; private set; }
    }
}
