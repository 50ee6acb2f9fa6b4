namespace WellaNor.Tools.PrereqChecker
{
    /// <summary>
    /// The components the prerequisite checker is asked about (by name, in
    /// PrereqCheckerParameters.Components) and the check groups they fall into. Each group keys
    /// one checklist of PreReqCheckerHelper.BuildChecklist: BaseServices the database server
    /// checks, Default (the web role) the IIS 7 server checks, Infrastructure the model manager
    /// data installation checks, VRMGSoftwareToolKits the model manager data (DEM) checks and
    /// ProxyAgent the DEM agent checks. Every name has its own value, so its text is its name.
    /// </summary>
    public enum ComponentTypes
    {
        NotValid = 0,
        BaseServices,
        VRMGSoftwareToolKits,
        Default,
        ProxyAgent,
        Infrastructure,
        Database,
        WebServer,
        ApplicationServer,
        ConnectionServer,
        vCloudContainer,
        SelfServicePortal,
        VRMGSoftwareToolKit,
        Proxy,
        WebRole,
        ProxyAgentManager,
        ProxyAgentVCenter,
        ProxyAgentXenServer,
        DemoSetup
    }
}
