using System;

namespace WellaNor.Common.Constants.Tracking
{
    /// <summary>
    /// Values are Int16 and must fit in 16 bits. TestApplication sits at 99, apart from the run
    /// from 1 to 10.
    /// </summary>
    public static class ConstTrackingSource
    {

        public const Int16 Unknown = (Int16)1;

        public const Int16 DEMWorker = (Int16)2;

        public const Int16 DEMOrchestrator = (Int16)3;

        public const Int16 Repository = (Int16)4;

        public const Int16 ManagerService = (Int16)5;

        public const Int16 GUIAdministration = (Int16)6;

        public const Int16 GUISelfService = (Int16)7;

        public const Int16 Agent = (Int16)8;

        public const Int16 Cdk = (Int16)9;

        public const Int16 WebApi = (Int16)10;

        public const Int16 TestApplication = (Int16)99;

    }

}
