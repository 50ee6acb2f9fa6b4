namespace WellaNor.ManagementModel.Common.Constants
{
    /// <summary>
    /// Hard-coded strings for the ApprovalList ApprovalType entries that start an approval
    /// for a ReconfigureVM request.
    /// </summary> 
    public static class ConstReconfigureApprovalTypes
    {
        /// <summary>
        /// Values are matched as exact strings, so renaming one here stops that approval type from
        /// starting.
        /// </summary>
        public const string Standard = "ReconfigureVM.Standard";
        public const string Owner    = "ReconfigureVM.Owner";
    }
}
