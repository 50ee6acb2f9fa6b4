namespace EvteTo.RaldaVik.ComponentHelper
{
    using System;

    /// <summary>
    /// Components types
    /// </summary>
    [Flags]
    public enum ComponentTypes
    {
        /// <summary>
        /// Unknown type
        /// </summary>
        Unknown = 0, 

        /// <summary>
        /// DEM worker
        /// </summary>
        DemWorker = 0x01, 

        /// <summary>
        /// DEM orchestrator
        /// </summary>
        DemOrchestrator = 0x02, 

        /// <summary>
        /// A DEM (DemWorker or DemOrchestrator)
        /// </summary>
        Dem = DemWorker | DemOrchestrator, 

        /// <summary>
        /// Any test agent.
        /// </summary>
        TestAgent = 0x04, 

        /// <summary>
        /// XEN Agent
        /// </summary>
        XenAgent = 0x08, 

        /// <summary>
        /// Hyper-V agent
        /// </summary>
        HyperVAgent = 0x10, 

        /// <summary>
        /// VDI PowerShell agent
        /// </summary>
        VdiPowerShellAgent = 0x20, 

        /// <summary>
        /// EPI PowerShell agent
        /// </summary>
        EpiPowerShellAgent = 0x40,

        /// <summary>
        /// WMI Agent
        /// </summary>
        WMIAgent = 0x80,

        /// <summary>
        /// vSphere Agent
        /// </summary>
        vSphereAgent = 0x100,

        /// <summary>
        /// An agent (any of the agent types)
        /// </summary>
        Agent = TestAgent | XenAgent | HyperVAgent | VdiPowerShellAgent | EpiPowerShellAgent | WMIAgent | vSphereAgent | WapAgent | WebAgent, 

        /// <summary>
        /// RaldaVik Database
        /// </summary>
        Database = 0x200,

        /// <summary>
        /// RaldaVik Website
        /// </summary>
        Website = 0x400,

        /// <summary>
        /// RaldaVik Model Manager Data
        /// </summary>
        ModelManagerData = 0x800,

        /// <summary>
        /// RaldaVik Model Manager Web
        /// </summary>
        ModelManagerWeb = 0x1000,

        /// <summary>
        /// RaldaVik Manager Service
        /// </summary>
        ManagerService = 0x2000,

        /// <summary>
        /// RaldaVik Management Agent
        /// </summary>
        ManagementAgent = 0x4000,

        /// <summary>
        /// RaldaVik WAPI
        /// </summary>
        WAPI = 0x8000,

        /// <summary>
        /// LogInsight Agent
        /// </summary>
        [ThirdPartyComponent]
        LogInsight = 0x10000,

        /// <summary>
        /// LogInsight Updater
        /// </summary>
        [ThirdPartyComponent]
        LogInsightUpdater = 0x20000,

        /// <summary>
        /// WAP agent
        /// </summary>
        WapAgent = 0x40000,

        /// <summary>
        /// Web agent
        /// </summary>
        WebAgent = 0x80000,

        /// <summary>
        /// Proxy agent
        /// </summary>
        Proxy = 0x100000,

        /// <summary>
        /// vCloud
        /// </summary>
        VCloud = 0x200000,

        /// <summary>
        /// vCAC server
        /// </summary>
        VCac = 0x400000,

        /// <summary>
        /// Physical machines
        /// </summary>
        Physical = 0x800000,

        /// <summary>
        /// All agents
        /// </summary>
        AllAgents = 0x1000000,

        /// <summary>
        /// SQL Server
        /// </summary>
        SqlServer = 0x2000000,

        /// <summary>
        /// vCenter Server
        /// </summary>
        VCenterServer = 0x4000000,

        /// <summary>
        /// VDI web site
        /// </summary>
        VdiSite = 0x8000000,

        /// <summary>
        /// Embedded database version
        /// </summary>
        EmbeddedDatabaseVersion = 0x10000000,

        /// <summary>
        /// Windows Installer
        /// </summary>
        WindowsInstaller = 0x20000000,

        /// <summary>
        /// The database server
        /// </summary>
        DatabaseServer = 0x40000000
    }
}
