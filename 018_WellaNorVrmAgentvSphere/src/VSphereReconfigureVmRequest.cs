/*
 * Reconfigures an existing vSphere VM from clone request data. When the machine asks for cluster
 * storage and has more disks than its template, the change goes through Storage DRS placement;
 * otherwise ReconfigVM_Task is called directly. Either way it waits up to five minutes for the
 * resulting task and returns TemplateMoRef, which ExecuteImpl hands to PostTask.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;
using WellaNor.Repository.Tracking;
using WellaNor.Vrm.Agent.Common.Configuration;
using WellaNor.Vrm.Agent.Common.Model;
using ICSharpCode.SharpZipLib.Tar;
using EvteTo.vSphere;
using Evteto.VSphereInterface;

namespace WellaNor.Vrm.Agent.vSphere
{
    internal class VSphereReconfigureVmRequest : VSphereCloneRequest
    {
        public VSphereReconfigureVmRequest(VSphereCloneRequestData requestData, VSphereHypervisorData hypervisorData, VSphereServer vsphereServer) : base(requestData, hypervisorData, vsphereServer)
        {
        }

        protected override ManagedObjectReference ExecuteTask()
        {
            Initialize();

            var configSpec = CreateVirtualMachineConfigSpec();

            // Number of disks the machine has beyond the template; zero or a negative count sends
            // the request down the direct reconfigure path.
            var diskAddedCount = RequestData.Machine.Disks.Count - RequestData.Template.Disks.Count;
            if (VSphereSdrsHelper.IsClusterStorageRequested(RequestData.Machine) && diskAddedCount > 0)
            {
                var disks = new List<VSphereDisk>();
                for (var i = 0; i < diskAddedCount; i++)
                {
                    // Added disks sit after the template's disks. For example, a template with 2
                    // disks and a machine with 4 gives indices 2 and 3, with disk ids -1 and -2.
                    var diskIdx = RequestData.Template.Disks.Count + i;
                    var disk = RequestData.Machine.Disks[diskIdx];
                    if (disk.SdrsDiskLocator != null)
                        disk.SdrsDiskLocator.diskId = -1 * (i + 1);
                    
                    disks.Add(disk);
                    // Assumes the first diskAddedCount entries of deviceChange are the added
                    // disks, in the same order. The VirtualDisk key is set to the locator's id so
                    // the placement request can pair each disk with its device change.
                    var virtualDisk = configSpec.deviceChange[i].device as VirtualDisk;
                    if (virtualDisk != null && disk.SdrsDiskLocator != null)
                    {
                        virtualDisk.key = disk.SdrsDiskLocator.diskId;
                    }
                }

                var sdrsHelper = new VSphereSdrsHelper(RequestData.Machine, VSphereServer);
                var hasLease = RequestData.Machine.ResourceLeaseDurationSec > 0;
                var podSelectionSpec = sdrsHelper.GetPodSelctionSpec(disks);
                // Clears the VM-level pod, so only the per-disk pod entries drive the placement
                // and decide which pods SetStorageDrsOption configures.
                podSelectionSpec.storagePod = null;

                var podPlacementSpec = new StoragePlacementSpec
                {
                    resourceLeaseDurationSec = RequestData.Machine.ResourceLeaseDurationSec,
                    resourceLeaseDurationSecSpecified = hasLease,
                    configSpec = configSpec,
                    podSelectionSpec = podSelectionSpec,
                    type = "reconfigure",
                    vm = TemplateMoRef
                };

                var recommendedResult = sdrsHelper.MakePlacement(podPlacementSpec);
                // MakePlacement returns a task reference on success and an error string otherwise;
                // the string becomes the message of a StorageDrsException.
                if (recommendedResult.GetType() == typeof(ManagedObjectReference))
                {
                    WaitForTaskToComplete((ManagedObjectReference) recommendedResult, TimeSpan.FromMinutes(5));
                }
                else
                {
                    throw new StorageDrsException(String.Format("Failed to reconfigure VM {0} : {1}",
                                                                RequestData.Machine.Name,
                                                                recommendedResult.ToString()));
                }
            }
            else
            {
                var task = RetryRequestWrapper.Execute(() => VimService.ReconfigVM_Task(TemplateMoRef, configSpec));
                WaitForTaskToComplete(task, TimeSpan.FromMinutes(5));
            }

            return TemplateMoRef;
        }

        protected override void ExecuteImpl()
        {
            PostTask(ExecuteTask());
        }
    }
}
