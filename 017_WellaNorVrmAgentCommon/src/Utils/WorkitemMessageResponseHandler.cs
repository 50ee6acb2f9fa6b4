/*
 * Builds pipe-delimited status strings made of a code, a status word, the UTC time as yyyy-MM-dd
 * HH:mm:ss, and a message.
 */
using System;
using WellaNor.Common.WorkItems;
using WellaNor.Vrm.Agent.Common.Serializers;


namespace WellaNor.Vrm.Agent.Common.Utils
{
    /// <summary>
    /// Workitem Message Response Handler
    /// </summary>
    public static class WorkitemMessageResponseHandler
    {
        public static string BuildWorkItemFailureResponseMessage(int errorCode, string errorMessage)
        {
            string dateTimeNow;
            DateTime timeStampDateTime = DateTime.Now;
            dateTimeNow = timeStampDateTime.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss");
            // Example: errorCode 5 with message disk full gives 5|ERROR|, then the time, then
            // |disk full.
            return String.Format("{0}|{1}|{2}|{3}", errorCode, "ERROR", dateTimeNow, errorMessage);
        }

        public static string BuildWorkItemSuccessResponseMessage()
        {
            string dateTimeNow;
            DateTime timeStampDateTime = DateTime.Now;
            dateTimeNow = timeStampDateTime.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss");
            // Success always uses code 0 and an empty message, so the string ends with a trailing
            // pipe.
            return String.Format("{0}|{1}|{2}|{3}", 0, "SUCCESS", dateTimeNow, "");
        }
    }
}
