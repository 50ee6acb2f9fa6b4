/*
 * Reconfigures a virtual machine found by UUID so its CD-ROM devices match the request's machine
 * description. MountCD reads the current config.hardware, and VirtualDeviceEditorCdrom turns it
 * into device change specs. The specs are sent in one ReconfigVM_Task call, which is waited on for
 * up to 15 minutes.
 */
using System;
using EvteTo.vSphere;
using Evteto.VSphereInterface;

namespace WellaNor.Vrm.Agent.vSphere
{
    internal class VSphereMountCDRequest : VSphereCreateRequest<VSphereCreateRequestData>, IDataStoreFileExists
    {
        public VSphereMountCDRequest(VSphereCreateRequestData requestData, VSphereHypervisorData hypervisorData, VSphereServer vsphereServer)
            : base(requestData, hypervisorData, vsphereServer)
        { }

        private VirtualMachineConfigSpec GetVirtualMachineConfigSpec(VirtualHardware hardware)
        {
            // The request passes itself to the editor as its IDataStoreFileExists implementation.
            var editor = new VirtualDeviceEditorCdrom(RequestData.Machine, this);
            var deviceChangeSpecs = editor.GetDeviceConfigSpecs(hardware);
            return new VirtualMachineConfigSpec { deviceChange = deviceChangeSpecs.ToArray() };
        }

        private void MountCD(ManagedObjectReference virtualMachineMoRef)
        {
            var hardware = GetManagedObjectReferenceProperty<VirtualHardware>(virtualMachineMoRef,
                "config.hardware");
            // The spec is built inside the lambda, so every retry rebuilds it from the same
            // hardware snapshot read above.
            var responseTaskMoRef = RetryRequestWrapper.Execute(() => VimService.ReconfigVM_Task(virtualMachineMoRef, GetVirtualMachineConfigSpec(hardware)));
            WaitForTaskToComplete(responseTaskMoRef, TimeSpan.FromMinutes(15));
        }

        protected override void ExecuteImpl()
        {
            var virtualMachineMoRef = FindVirtualMachineMoRefByUuid(RequestData.Machine);
            MountCD(virtualMachineMoRef);
        }
    }
}
