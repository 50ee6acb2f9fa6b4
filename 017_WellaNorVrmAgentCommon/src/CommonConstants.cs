namespace WellaNor.Vrm.Agent.Common
{
    /// <summary>
    /// Fixed names shared by the agent. The app setting key is read by
    /// CommonSettings.EnableSSOAuthentication, which treats an absent value as false.
    /// </summary>
    public class CommonConstants
    {
        public const string ApplicationName = "vRA";
        public const string ApplicationFullName = "vRealize Automation";
        public const string CompanyName = "EvteTo";
        /// <summary>
        /// False by default, don't change this value in the event of an upgrade or repair.
        /// </summary>
        public const string EnableSSOAuthenticationAppSetting = "EnableSSOAuthentication";
    }
}
