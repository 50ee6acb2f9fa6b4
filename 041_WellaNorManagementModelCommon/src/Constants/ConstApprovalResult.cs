namespace WellaNor.ManagementModel.Common.Constants
{
    /// <summary>   Encode Approval Results, used for request states of ApprovalResponseType. </summary>
    public class ConstApprovalResult
    {
        /// <summary>
        /// Zero is the default byte value, so an unset result reads as Incomplete rather than Yes
        /// or No.
        /// </summary>
        public const byte Incomplete = 0;
        public const byte Yes = 1;
        public const byte No = 2;
    }
}
