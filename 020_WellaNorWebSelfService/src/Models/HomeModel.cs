/*
 * Carries the home page's content blocks, dashboard counts and JSON date lists, with derived flags
 * that decide which blocks are shown.
 */
#pragma warning disable 1591

namespace WellaNor.Web.SelfService.Models
{
    using System.Web;

    public class HomeModel
    {
        #region INSTANCE PROPERTIES
        public bool IsUserInAnyGroup { get; set; }

        public string WelcomeContent { get; set; }

        public string NoAccessAvailableContent { get; set; }

        public string SupportInformationContent { get; set; }

        /// <summary>
        /// Text made only of whitespace counts as absent, so a block set to "  " stays hidden.
        /// </summary>
        public bool IsWelcomeContentVisible => !string.IsNullOrWhiteSpace(this.WelcomeContent);

        /// <summary>
        /// Shown only to users in no group. For example, IsUserInAnyGroup false with non-blank
        /// content gives true; group members never see it and see the user logs instead.
        /// </summary>
        public bool IsNoAccessAvailableContentVisible => !this.IsUserInAnyGroup && !string.IsNullOrWhiteSpace(this.NoAccessAvailableContent);

        public bool IsSupportInformationContentVisible => !string.IsNullOrWhiteSpace(this.SupportInformationContent);

        public bool IsUserLogsVisible => this.IsUserInAnyGroup;

        public int TotalMachinesCount { get; set; }

        public int RunningMachinesCount { get; set; }

        public int StoppedMachinesCount { get; set; }

        public int ExpiringMachinesCount { get; set; }

        public int PendingRequestsCount { get; set; }

        public int ReclamationRequestsCount { get; set; }

        public int UserLogsCount { get; set; }

        public int BlueprintsCount { get; set; }

        public string ExpiringMachineDatesJson { get; set; }

        public string DestroyingMachineDatesJson { get; set; }

        public bool IsUserInManageMachineRole { get; set; }

        #endregion INSTANCE PROPERTIES
    }
}
