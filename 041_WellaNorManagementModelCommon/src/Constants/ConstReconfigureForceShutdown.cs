namespace WellaNor.ManagementModel.Common.Constants
{
    /// <summary>   Define const values for the common service property ForceShutdown used in the Reconfigure
    ///             VM request data.  
    ///             </summary>
    public class ConstReconfigureForceShutdown
    {
        /// <summary>
        /// Zero, the byte default, leaves the choice to the user; only 1 and 2 force or skip
        /// shutdown.
        /// </summary>
        public const byte UserConfigured = 0;
        public const byte Yes = 1;
        public const byte No = 2;
    }
}
