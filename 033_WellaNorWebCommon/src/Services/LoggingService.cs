/*
 * Static facade that forwards exceptions and debug, info, warning and error messages to the
 * tracking library's Logs.
 */
using System;
using WellaNor.Repository.Tracking;

namespace WellaNor.Web.Common.Services
{
    public static class LoggingService
    {
        /// <summary>
        /// Sets the tracking source id on both Logs and RepoAuditing, then switches Logs to also
        /// write entries to the repository.
        /// </summary>
        public static void Initialize(Int16 trackingSourceId)
        {
            Logs.Initialize(trackingSourceId);
            RepoAuditing.Initialize(trackingSourceId);
            Logs.SetWriteToRepository(true);
        }


        public static void LogException(Exception ex)
        {
            Logs.WriteException(ex);
        }

        public static void LogException(string message, Exception ex)
        {
            Logs.WriteException(message, ex);
        }


        #region LogDebug
        public static void LogDebug(string message, params object[] args)
        {
            Logs.WriteDebugFormatted(message, args);
        }
        #endregion

        #region LogInfo
        /// <summary>
        /// The args are handed to Logs as format arguments for the message, as in the caller's
        /// LogInfo("User {0} not found", userName).
        /// </summary>
        public static void LogInfo(string message, params object[] args)
        {
            Logs.WriteInfoFormatted(message, args);
        }
        #endregion

        #region LogWarn
        public static void LogWarn(string message, params object[] args)
        {
            Logs.WriteWarningFormatted(message, args);
        }
        #endregion

        #region LogError
        public static void LogError(string message, params object[] args)
        {
            Logs.WriteErrorFormatted(message, args);
        }
        #endregion

    }
}
