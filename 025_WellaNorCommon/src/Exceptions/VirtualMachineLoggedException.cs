using System;
using WellaNor.Common.BaseModel;
using WellaNor.Common.Logging;
using WellaNor.Common.Tracking;

namespace WellaNor.Common.Exceptions
{
    /// <summary>
    /// This class is an ApplicationException that biulds and formats a log message.
    /// </summary>
    public class VirtualMachineLoggedException<T> : LoggedExceptionBase where T : IExceptionLogTitle, new()
    {
        /// <summary>
        /// The log message base.
        /// </summary>
        private static string _logMessageBase;
        
        /// <summary>
        /// Static initializer. Set up the Title of the exception using the IExceptionLogTitle.
        /// </summary>
        static VirtualMachineLoggedException()
        {
            // Runs once for each closed generic type T. The resource strings are read under the
            // culture in effect at that moment and are then cached for every later exception of
            // that type.
            var logMessageFailedFor = Resources.LogMessageFailedFor;
            var virtualMachine = Resources.VirtualMachine;
            // The new() constraint lets the log title be read from a throwaway T instance.
            var titleInstance = new T();

            // The base ends with a space so that the machine name can be appended directly, for
            // example "<title> Failed for Virtual Machine vm01".
            _logMessageBase = String.Format("{0} {1} {2} ", titleInstance.LogTitle,logMessageFailedFor, virtualMachine);
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VirtualMachineLoggedException&lt;T&gt;"/> class.
        /// </summary>
        /// <param name="shortMessage">The short log message.</param>
        /// <param name="virtualMachine">The virtual machine to log the message for.</param>
        public VirtualMachineLoggedException(string shortMessage, VirtualMachineBase virtualMachine)
            : this(null, null, shortMessage, virtualMachine.Name, virtualMachine.Owner, virtualMachine.Group.GroupID)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VirtualMachineLoggedException&lt;T&gt;"/> class.
        /// </summary>
        /// <param name="exceptionMessage">A full length message for the filter log.</param>
        /// <param name="shortMessage">A short log message to be displayed in the user log.</param>
        /// <param name="virtualMachine">The virtual machine to log the message for.</param>
        public VirtualMachineLoggedException(string exceptionMessage, string shortMessage, VirtualMachineBase virtualMachine)
            : this(exceptionMessage, null, shortMessage, virtualMachine.Name, virtualMachine.Owner, virtualMachine.Group.GroupID)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VirtualMachineLoggedException&lt;T&gt;"/> class.
        /// </summary>
        /// <param name="innerException">The inner exception.</param>
        /// <param name="shortMessage">The short log message.</param>
        /// <param name="virtualMachine">The virtual machine to log the message for.</param>
        public VirtualMachineLoggedException(Exception innerException, string shortMessage, VirtualMachineBase virtualMachine)
            : this(null, innerException, shortMessage, virtualMachine.Name, virtualMachine.Owner, virtualMachine.Group.GroupID)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VirtualMachineLoggedException&lt;T&gt;"/> class.
        /// </summary>
        /// <param name="exceptionMessage">A full length message for the filter log.</param>
        /// <param name="innerException">The inner exception.</param>
        /// <param name="shortMessage">A short log message to be displayed in the user log.</param>
        /// <param name="virtualMachine">The virtual machine to log the message for.</param>
        public VirtualMachineLoggedException(string exceptionMessage, Exception innerException, string shortMessage, VirtualMachineBase virtualMachine)
            : this(exceptionMessage, innerException, shortMessage, virtualMachine.Name, virtualMachine.Owner, virtualMachine.Group.GroupID)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="VirtualMachineLoggedException&lt;T&gt;"/> class.
        /// </summary>
        /// <param name="exceptionMessage">The exception message.</param>
        /// <param name="innerException">The inner exception.</param>
        /// <param name="shortMessage">The short message.</param>
        /// <param name="machineName">Name of the machine.</param>
        /// <param name="user">The user.</param>
        /// <param name="groupID">The group ID</param>
        public VirtualMachineLoggedException(string exceptionMessage, Exception innerException, string shortMessage, string machineName, string user, Guid groupID)
            : base(ConstructMessage(ref exceptionMessage, ref shortMessage, machineName), innerException)
        {
            // When there is no inner exception only the message is written; otherwise the inner
            // exception's details are logged as well.
            if (innerException == null)
            {
                Logs.WriteError(exceptionMessage);
            }
            else
            {
                Logs.WriteException(exceptionMessage, innerException);
            }

            // The user log always receives the prefixed short message, even when shortMessage was
            // null, because ConstructMessage has replaced it by then.
            Log.UserLogger.UserLog(user, shortMessage, groupID, UserLogType.Error);
        }

        /// <summary>
        /// Formats the log messages given.
        /// </summary>
        /// <param name="exceptionMessage">The exception message.</param>
        /// <param name="shortMessage">The short message.</param>
        /// <param name="machineName">Name of the machine.</param>
        /// <returns>The expected string for the exception message given.</returns>
        /// <remarks>
        /// Any null <paramref name="exceptionMessage"/> is set to <paramref name="shortMessage"/> value.
        /// As well as the <paramref name="shortMessage"/> is set to what is expected with the machine name
        /// and operation name added.
        /// </remarks>
        private static string ConstructMessage(
            ref string exceptionMessage, ref string shortMessage, string machineName)
        {
            // A local copy is built here so that the shared static prefix is never changed.
            string logMessageBase = _logMessageBase;
            logMessageBase += machineName;
            // With a null short message the text ends at the machine name; otherwise ": " and the
            // short message follow it.
            if (shortMessage != null)
            {
                logMessageBase +=  ": " + shortMessage;
            }
            shortMessage = logMessageBase;
            // When no full message is given, the exception message and the system log reuse the
            // same prefixed text that goes to the user log.
            if (exceptionMessage == null)
            {
                exceptionMessage = logMessageBase;
            }
            return exceptionMessage;
        }
    }
}
