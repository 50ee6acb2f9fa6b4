/*
 * Declares two enums: COMPONENT, whose eleven members run from 0 (Website) to 10 (FeaturePack),
 * and PrereqErrorCode, where 0 means success and every other code is 15000 or above.
 */
namespace WellaNor.Tools.PrereqChecker
{
    /// <summary>
    /// Members have no explicit values, so reordering them changes the number each one converts to.
    /// </summary>
    public enum COMPONENT
    {
        Website,
        ModelManagerWebServices,
        ManagerService,
        Database,
        DemInstall,
        vCACWorkflows,
        ProxyAgent,
        CommonComponentsCatalog,
        WindowsUpdates,
        SelfServiceInstall,
        FeaturePack
    }

    /// <summary>
    /// Only Success and Unknown have explicit values, and each later member counts up by one from
    /// 15000. So DemAgentStatusCheckFailed is 15001, and NetAppDefaultTlsVersionNotEnabled, the
    /// 48th member after Unknown, is 15048.
    /// </summary>
    public enum PrereqErrorCode
    {
        // It worked!
        Success = 0,
        // Something bad happened!
        Unknown = 15000,
        /// <summary>
        /// Inserting or reordering a member here shifts the code of every member after it, so
        /// adding new members at the end keeps existing codes stable.
        /// </summary>
        DemAgentStatusCheckFailed,
        FeaturePackCheckFailed,
        FipsCheckFailed,
        AnonymousAuthenticationStatusCheckFailed,
        IisServerCheckFailed,
        WebDavCheckFailed,
        KernelModelCheckFailed,
        ExtendedProtectionCheckFailed,
        LogOnAsBatchJobCheckFailed,
        LogOnAsServiceCheckFailed,
        LoopbackCheckFailed,
        MemoryCheckFailed,
        MsdtcCheckFailed,
        PowerShellCheckFailed,
        ProcessorCheckFailed,
        SecondaryLogOnServiceCheckFailed,
        WindowsAuthenticationStatusCheckFailed,
        NegotiateProviderCheckFailed,
        SiteSettingsOverrideModeCheckFailed,
        NtlmProviderCheckFailed,
        JavaCheckFailed,
        UserProfileCheckFailed,
        PowerCliCheckFailed,
        FirewallCheckFailed,
        CdkWorkflowsCheckFailed,
        WindowsAuthenticationModuleCheckFailed,
        DefaultDocumentCheckFailed,
        AspNetCheckFailed,
        AspNet45CheckFailed,
        IsapiExtensionsCheckFailed,
        IsapiFilterCheckFailed,
        StaticContentCheckFailed,
        HttpRedirectCheckFailed,
        ConfigurationApiCheckFailed,
        NetEnvironmentCheckFailed,
        ProcessModelCheckFailed,
        WcfActivationCheckFailed,
        HttpActivationCheckFailed,
        NonHttpActivationCheckFailed,
        DemAgentInstallerNotPresent,
        AspNetImpersonationCheckFailed,
        RebootIsPendingCheckFailed,
        IisSessionStateNotConfigured,
        IisResetCheckFailed,
        Tls12NotEnabled,
        NetAppStrongCryptoNotEnabled,
        PowerShellScriptExecutionNotEnabled,
        NetAppDefaultTlsVersionNotEnabled
    }
}
