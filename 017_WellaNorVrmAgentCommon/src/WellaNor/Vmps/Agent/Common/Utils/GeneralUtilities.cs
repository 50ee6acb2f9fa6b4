/*
 * Formats a work item failure as code, ERROR, UTC timestamp and message joined by pipes, in the
 * same layout CommonUtilities produces.
 */
using System;
using System.Management;
using WellaNor.Repository;

namespace WellaNor.Vmps.Agent.Common.Utils
{
    public static class GeneralUtilities
    {
        public static string BuildWorkItemFailureResponseMessage(int errorCode, string errorMessage)
        {
            DateTime currDateTime = DateTime.Now;
            string DateTimeStr = currDateTime.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss");
            return String.Format(@"{0}|ERROR|{1}|{2}", errorCode, DateTimeStr, errorMessage);
        }
    }
}
