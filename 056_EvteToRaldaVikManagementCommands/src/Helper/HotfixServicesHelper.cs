/*
 * Finds installed components of one kind and applies a RestartOption to the Windows service behind
 * each component. Each method reads the installed component list, filters it by component type,
 * and derives a service name per component. It then opens a WindowsServiceHelpers instance whose
 * callback appends every message to the caller's StringBuilder. Services are handled one at a time
 * in list order, and a failure on one service ends the loop for the rest.
 */
namespace EvteTo.RaldaVik.Management.Commands.HotfixInstall.Helper
{
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.ServiceProcess;
    using System.Text;
    using EvteTo.RaldaVik.ComponentHelper;
    using EvteTo.RaldaVik.Installation.Common;
    using EvteTo.RaldaVik.Utilities;
    using RestartOption = EvteTo.RaldaVik.Installation.Common.RestartOption;

    public static class HotfixServicesHelper
    {
        public static void DemServicesOperation(RestartOption restartOption, StringBuilder output)
        {
            ICollection<ComponentInfo> components = Utility.GetInstalledComponents();
            // Only worker and orchestrator components pass this filter, so one of the two branches
            // below always sets the name.
            List<ComponentInfo> demComponents = components.Where(c => c.ComponentType == ComponentTypes.DemWorker || c.ComponentType == ComponentTypes.DemOrchestrator).ToList();
            string serviceName = string.Empty;
            foreach (ComponentInfo demComponent in demComponents)
            {
                // Cleared on every pass so that a name from the previous component can never be
                // reused.
                serviceName = string.Empty;

                if (demComponent.ComponentType == ComponentTypes.DemOrchestrator)
                {
                    // The role constant fills the template's first slot and the component name its
                    // second, formatted with the invariant culture.
                    serviceName = string.Format(CultureInfo.InvariantCulture, CommandConstants.DemServiceNameTemplate, CommandConstants.DemRoleOrchestrator, demComponent.Name);
                }
                else if (demComponent.ComponentType == ComponentTypes.DemWorker)
                {
                    serviceName = string.Format(CultureInfo.InvariantCulture, CommandConstants.DemServiceNameTemplate, CommandConstants.DemRoleWorker, demComponent.Name);
                }

                // The helper is disposed after each service, before the next one is opened; its
                // messages go straight into the shared output.
                using (WindowsServiceHelpers helper = new WindowsServiceHelpers(message => { output.AppendLine(message); }, serviceName))
                {
                    helper.Restart(restartOption);
                }
            }
        }

        public static void AgentServicesOperation(RestartOption restartOption, StringBuilder output)
        {
            ICollection<ComponentInfo> components = Utility.GetInstalledComponents();
            // Only the agent component type is selected; an empty result means nothing is
            // restarted and nothing is logged.
            List<ComponentInfo> agentComponents = components.Where(c => c.ComponentType == ComponentTypes.vSphereAgent).ToList();
            string serviceName = string.Empty;
            foreach (ComponentInfo agentComponent in agentComponents)
            {
                // The template receives only the component name, so every agent's service name
                // differs only by that name.
                serviceName = string.Format(CultureInfo.InvariantCulture, CommandConstants.AgentServiceNameTemplate, agentComponent.Name);
                using (WindowsServiceHelpers helper = new WindowsServiceHelpers(message => { output.AppendLine(message); }, serviceName))
                {
                    helper.Restart(restartOption);
                }
            }
        }

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "managerservice")]
        public static void ManagerServiceOperation(RestartOption restartOption, StringBuilder output)
        {
            ICollection<ComponentInfo> components = Utility.GetInstalledComponents();
            List<ComponentInfo> managerComponents = components.Where(c => c.ComponentType == ComponentTypes.ManagerService).ToList();
            foreach (ComponentInfo managerComponent in managerComponents)
            {
                // The name is fixed and formatted without arguments, so each manager component
                // found restarts the same service again.
                string serviceName = string.Format(CultureInfo.InvariantCulture, "EvteTo vCloud Automation Center Service");
                using (WindowsServiceHelpers helper = new WindowsServiceHelpers(message => { output.AppendLine(message); }, serviceName))
                {
                    helper.Restart(restartOption);
                }
            }

        }

    }


}
