/*
 * Turns the components that ComponentHelper.Utility.GetInstalledComponents reports as installed
 * into installer settings objects. InstalledComponentList walks that collection and passes each
 * entry to InitializeInstalledComponent, which picks a settings class from the component's
 * ComponentType and builds it from the ComponentInfo. Types with no case in the switch yield null
 * and are dropped. The returned list can therefore be shorter than the installed collection, and
 * it is empty when nothing is installed.
 */
namespace EvteTo.RaldaVik.Installation.Common
{
    using System.Collections.Generic;
    using System.Diagnostics.CodeAnalysis;
    using EvteTo.RaldaVik.ComponentHelper;

    public static class InstalledComponentsHelper
    {
        #region Public methods

        /// <summary>
        /// Builds a new List on each call, in the enumeration order of the installed component
        /// collection.
        /// </summary>
        public static ICollection<InstallBasicServerSettings> InstalledComponentList()
        {
            ICollection<ComponentInfo> installedComponents = ComponentHelper.Utility.GetInstalledComponents();
            List<InstallBasicServerSettings> installedComponentsList = new List<InstallBasicServerSettings>();
            foreach (ComponentInfo componentInfo in installedComponents)
            {
                InstallBasicServerSettings componentInstallSettings = InitializeInstalledComponent(componentInfo);

                // A null result means the component's type has no settings class in the switch, so
                // that component is left out of the list.
                if (componentInstallSettings != null)
                {
                    installedComponentsList.Add(componentInstallSettings);
                }
            }

            return installedComponentsList;
        }

        [SuppressMessage(
            "Microsoft.Maintainability",
            "CA1502:AvoidExcessiveComplexity")]
        private static InstallBasicServerSettings InitializeInstalledComponent(ComponentInfo componentInfo)
        {
            InstallBasicServerSettings componentInstallSettings = null;

            // Several types share one settings class. vSphereAgent, XenAgent, WMIAgent and the
            // other agent types all become AgentInstallSettings, and DemWorker, DemOrchestrator
            // and Dem become DemInstallSettings. There is no default case, so an unlisted type
            // keeps the null set above.
            switch (componentInfo.ComponentType)
            {
                case ComponentTypes.Database:
                    // While the MSSQL Server setting is not directly needed by the Installer
                    // UI, the presence of this compontent affects whether or not the MSSQL
                    // Server UI is presented.
                    componentInstallSettings = new MssqlServerInstallSettings(componentInfo);
                    break;
                case ComponentTypes.vSphereAgent:
                case ComponentTypes.XenAgent:
                case ComponentTypes.HyperVAgent:
                case ComponentTypes.VdiPowerShellAgent:
                case ComponentTypes.EpiPowerShellAgent:
                case ComponentTypes.WMIAgent:
                case ComponentTypes.TestAgent:
                case ComponentTypes.Agent:
                    componentInstallSettings = new AgentInstallSettings(componentInfo);
                    break;
                case ComponentTypes.DemWorker:
                case ComponentTypes.DemOrchestrator:
                case ComponentTypes.Dem:
                    componentInstallSettings = new DemInstallSettings(componentInfo);
                    break;
                case ComponentTypes.Website:
                    componentInstallSettings = new AdminWebAppInstallSettings(componentInfo);
                    break;
                case ComponentTypes.ModelManagerWeb:
                    componentInstallSettings = new ManagementModelWebServiceInstallSettings(componentInfo);
                    break;
                case ComponentTypes.ModelManagerData:
                    componentInstallSettings = new ManagementModelDataInstallSettings(componentInfo);
                    break;
                case ComponentTypes.ManagerService:
                    componentInstallSettings = new ManagerServiceInstallSettings(componentInfo);
                    break;
                case ComponentTypes.ManagementAgent:
                    componentInstallSettings = new ManagementAgentInstallSettings(componentInfo);
                    break;
                case ComponentTypes.WAPI:
                    componentInstallSettings = new WapiInstallSettings(componentInfo);
                    break;
            }

            return componentInstallSettings;
        }

        #endregion
    }
}
