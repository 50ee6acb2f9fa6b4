/*
 * Moves a virtual machine into a named folder under its datacenter's VM folder, renames it, or
 * both; each step runs only when its request value is non-empty. When both are set, the move task
 * is waited on for up to 60 minutes before the rename starts, so the two tasks do not overlap. The
 * returned reference is the last task started, or null when neither value is set.
 */
using System;
using EvteTo.vSphere;
using Evteto.VSphereInterface;

namespace WellaNor.Vrm.Agent.vSphere
{
    internal class VSphereRenameRequest : VSphereTaskRequest<VSphereRenameRequestData>
    {
        public VSphereRenameRequest(VSphereRenameRequestData requestData, VSphereHypervisorData hypervisorData, VSphereServer vsphereServer)
            : base(requestData, hypervisorData, vsphereServer)
        { }

        /// <summary>
        /// Resolves the datacenter above the machine and gets or creates the named folder directly
        /// under its vmFolder.
        /// </summary>
        private ManagedObjectReference GetFolderMorForTargetFolder(string folderName)
        {
            var machineMor = FindVirtualMachineMoRefByUuid(RequestData.Machine);
            var parentFolderMor = WalkParentsUntilType(machineMor, "Datacenter", null);
            var folderMor = GetManagedObjectReferenceProperty<ManagedObjectReference>(parentFolderMor,
                "vmFolder");
            return GetOrCreateFolder(folderMor, folderName);
        }

        protected override ManagedObjectReference ExecuteTask()
        {
            var machineMor = FindVirtualMachineMoRefByUuid(RequestData.Machine);
            ManagedObjectReference result = null;

            if(!string.IsNullOrEmpty(RequestData.FolderName))
            {
                var folderMor = GetFolderMorForTargetFolder(RequestData.FolderName);
                result = ExecuteTask(service => service.MoveIntoFolder_Task(folderMor,
                    new[] {machineMor}));
            }

            if(!string.IsNullOrEmpty(RequestData.VmName))
            {
                if(null != result)
                {
                    // Runs only when a move was started, so the rename never overlaps the move.
                    WaitForTaskToComplete(result, TimeSpan.FromMinutes(60));
                }

                result = ExecuteTask(service => service.Rename_Task(machineMor, RequestData.VmName));
                // The local name is updated as soon as the rename task is started, before that
                // task completes.
                RequestData.Machine.Name = RequestData.VmName;
            }

            return result;
        }
    }
}
