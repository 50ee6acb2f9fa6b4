/*
 * Defines Int16 codes for the component a tracking entry comes from, numbered 1 through 10, with a
 * separate code for test applications.
 */
using System;

namespace WellaNor.Common.Constants.Tracking
{
    public static class ConstTrackingSource
    {

        /// <summary>
        /// Unknown takes 1, so no code here is 0.
        /// </summary>
        public const Int16 Unknown = 1;

        public const Int16 DEMWorker = 2;

        public const Int16 DEMOrchestrator = 3;

        public const Int16 Repository = 4;

        public const Int16 ManagerService = 5;

        public const Int16 GUIAdministration = 6;

        public const Int16 GUISelfService = 7;

        public const Int16 Agent = 8;

        public const Int16 Cdk = 9;

        public const Int16 WebApi = 10;

        public const Int16 TestApplication = 99;

    }

}
