/*
 * Static entry point for application logging and per-user logging. Initialize or the setters
 * install an ILogger and an IUserLogger. The Logger and UserLogger getters return the installed
 * logger, or a do-nothing logger when none is set or the matching Disable flag is on, so callers
 * never need a null check. InfoLogs formats one message and sends it to both loggers.
 */
using System;
using WellaNor.Common.BaseModel;

namespace WellaNor.Common.Logging
{
    public static class Log
    {
        public static void Initialize(ILogger logger, IUserLogger userLogger)
        {
            _logger = logger;
            _userLogger = userLogger;
        }

        public static ILogger Logger
        {
            // Returns the no-op logger while DisableLog is true, even when a logger is installed;
            // clearing the flag brings the installed logger back without calling Initialize again.
            get { return (!DisableLog && _logger != null) ? _logger : _nopLogger; }

            set { _logger = value; }
        }

        public static IUserLogger UserLogger
        {
            get { return (!DisableUserLog && _userLogger != null) ? _userLogger : _nopUserLogger; }

            set { _userLogger = value; }
        }

        public static bool DisableLog
        {
            get { return _disableLog; }

            set { _disableLog = value; }
        }

        public static bool DisableUserLog
        {
            get { return _disableUserLog; }

            set { _disableUserLog = value; }
        }

        public static void InfoLogs(string shortMessage, VirtualMachineBase virtualMachine)
        {
            // Needs a non-null virtualMachine with a non-null Group, whose GroupID is passed on to
            // the user logger.
            InfoLogs(shortMessage, virtualMachine.Name, virtualMachine.Owner, virtualMachine.Group.GroupID);
        }

        public static void InfoLogs(string shortMessage, string machineName, string user, Guid groupID)
        {
            // For a machine named web01 and the message Started, the text is the VirtualMachine
            // resource string followed by web01: Started.
            var message = string.Format("{0} {1}: {2}", Resources.VirtualMachine, machineName, shortMessage);
            Logger.LogInfo(message);
            UserLogger.UserLog(user, message, groupID, UserLogType.Info);
        }

        private class NopLogger : ILogger
        {
            public void LogInfo(params object[] objects)
            {
            }

            public void LogError(params object[] objects)
            {
            }

            public void LogTrace(params object[] objects)
            {
            }

            public void LogDebug(params object[] objects)
            {
            }
        }

        private class NopUserLogger : IUserLogger
        {
            public void UserLog(string user, string message, Guid groupID, UserLogType type)
            {
            }
        }

        private static ILogger _nopLogger = new NopLogger();
        private static IUserLogger _nopUserLogger = new NopUserLogger();
        private static bool _disableLog = false;
        private static bool _disableUserLog = false;

        #region Fields

        private static ILogger _logger;
        private static IUserLogger _userLogger;

        #endregion
    }
}
