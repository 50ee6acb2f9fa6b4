/*
 * Installs or upgrades guest tools on a virtual machine according to the tools status vSphere
 * reports for it. The machine is found by UUID and its guest.toolsStatus property is read. Then
 * the code mounts the tools installer, starts an upgrade task, or writes an informational log
 * line. The mount and upgrade calls go through RetryRequestWrapper.
 */
using WellaNor.Repository.Tracking;
using EvteTo.vSphere;
using Evteto.VSphereInterface;

namespace WellaNor.Vrm.Agent.vSphere
{
    internal class VSphereIntallToolsRequest : VSphereActionRequest<VSphereInstallToolsRequestData>
    {
        public VSphereIntallToolsRequest(VSphereInstallToolsRequestData requestData, VSphereHypervisorData hypervisorData, VSphereServer vsphereServer)
            : base(requestData, hypervisorData, vsphereServer)
        { }

        protected override void ExecuteImpl()
        {
            var virtualMachineMoRef = FindVirtualMachineMoRefByUuid(RequestData.Machine);
            var toolsStatus = GetManagedObjectReferenceProperty<VirtualMachineToolsStatus>(virtualMachineMoRef,
                "guest.toolsStatus");

            // A status with no case here leaves the machine untouched and logs nothing.
            switch (toolsStatus)
            {
                case VirtualMachineToolsStatus.toolsNotInstalled:
                    RetryRequestWrapper.Execute(() => VimService.MountToolsInstaller(virtualMachineMoRef));
                    break;
                case VirtualMachineToolsStatus.toolsOld:
                    // An empty string is passed as the installer options, so the upgrade runs with
                    // default settings.
                    RetryRequestWrapper.Execute(() => VimService.UpgradeTools_Task(virtualMachineMoRef, string.Empty));
                    break;
                case VirtualMachineToolsStatus.toolsOk:
                    var logMessageToolsAreUpToDate = string.Format(Resource.ToolAreUpToDateTemplate,
                            RequestData.Machine.Name);
                    Logs.WriteInfo(logMessageToolsAreUpToDate);
                    break;
                // When the tools are not running, the code only logs and attempts no install or
                // upgrade.
                case VirtualMachineToolsStatus.toolsNotRunning:
                    var logMessageNotRunning = string.Format(Resource.ToolsAreNotRunningTemplate, RequestData.Machine.Name);
                    Logs.WriteInfo(logMessageNotRunning);
                    break;
            }
        }
    }
}
