namespace WellaNor.ManagementModel.Common.Constants
{
    /// <summary>   Approval Item Status, used for approvalItemState on an ApprovalList. </summary>
    public static class ConstApprovalItemStateValue
    {
        /// <summary>
        /// NotStarted is 0, so a fresh item reads as not started; values run 0 to 3.
        /// </summary>
        public const byte  NotStarted = 0;
        public const byte Pending = 1;
        public const byte Approved = 2;
        public const byte Rejected = 3;
    }
}
