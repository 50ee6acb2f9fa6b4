using System;
using WellaNor.Repository.Tracking;
using WellaNor.EvteToModel.Common;
using WellaNor.Vrm.Agent.Common.Model;
using EvteTo.vSphere;
using Evteto.VSphereInterface;
using System.Web.Services.Protocols;

namespace WellaNor.Vrm.Agent.vSphere
{
    class VSphereDeleteRequest : VSphereTaskRequest<VSphereDeleteRequestData>
    {
        public VSphereDeleteRequest(VSphereDeleteRequestData requestData, VSphereHypervisorData hypervisorData, VSphereServer vsphereServer)
            : base(requestData, hypervisorData, vsphereServer)
        {
        }

        /// <summary>
        /// Reconfigure-request cleanup runs first and its failure is only logged, so the destroy is
        /// still attempted.
        /// </summary>
        protected override ManagedObjectReference ExecuteTask()
        {
            return ExecuteTask(service =>
                {
                    // clean up vDC related EvteTo-model objects if any
                    try
                    {
                        EvteToModel.ReconfigureVMRequestHelper.DeleteRequestsForVirtualMachine(RequestData.Machine.InternalId);
                    }
                    catch (Exception ex)
                    {
                        Logs.WriteException(WellaNor.Vrm.Agent.vSphere.Messages.ExceptionMessageDeletingVMReconfigureRequests, ex);
                    }

                    // Only a machine found by its UUID is destroyed directly; otherwise the
                    // fallback below decides whether to throw or return null with no task.
                    var vmMoRef = FindVirtualMachineMoRefByUuid(RequestData.Machine);
                    if (vmMoRef != null)
                    {
                        return service.Destroy_Task(vmMoRef);
                    }
                    else
                    {
                        return detectVMInvalidStateAndFail();
                    }
                }
            );
        }

        // try to detect root cause and fail with proper exception
        private ManagedObjectReference detectVMInvalidStateAndFail()
        {

            VirtualMachineConfigInfo vmInfo = null;
            try
            {
                // not found by UUID, try get it by moref in case it has mismatched UUID or was 
                // restored via "Reset Volume to Last Known Good Snapshot" operation ( VRM-2115 )
                vmInfo = TryGetVirtualMachineConfigByVmMoref(RequestData.Machine.ExternalReferenceId);
            }
            catch (Exception ex)
            {
                Logs.WriteInfoFormatted("VSphereDeleteRequest: exception while locating VM [{0}] by moref [{1}]. VM destroy task becomes a no-op. Exception: [{2}] ",
                RequestData.Machine.Name, RequestData.Machine.ExternalReferenceId, ex.ToString());
                // preferring to be cautious to not fail, work as usual, treat as VM is not found
            }

            if (vmInfo != null)
            {
                // A missing instance UUID, or one that matches the record case-insensitively,
                // counts as the same machine. Any other UUID means the moref now points at a
                // different machine, so nothing is destroyed.
                if (vmInfo.instanceUuid == null || string.Compare(vmInfo.instanceUuid, RequestData.Machine.Identity, StringComparison.InvariantCultureIgnoreCase) == 0)
                {
                    // VM actually not found issue. throw InvalidVmDisposeException , so continue to delete VM within VMan, in ManagementAgentCommands.DeleteMachine method
                    // Since: Server actually found the VM, but client can't.
                    throw new InvalidVmDisposeException(String.Format(Resource.FailedToDestroyVMInvalidState, RequestData.Machine.Name, RequestData.Machine.ExternalReferenceId, RequestData.Machine.ExternalReferenceId));
                }
                else
                {
                    // We could not find VM which created by VMAN. stop destroying existed VM which had been created by sombody else,
                    // may cause serious issue mentioned here: VRM-2115
                    Logs.WriteInfoFormatted("VSphereDeleteRequest: Could not find VM [{0}] by InstanceUUID [{1}] but found it by moref [{2}]. We are not sure who created it, hence VM destroy task becomes a no-op.",
                    RequestData.Machine.Name, RequestData.Machine.Identity, RequestData.Machine.ExternalReferenceId);
                }
            }
            else
            {
                Logs.WriteInfoFormatted("VSphereDeleteRequest: Could not find VM [{0}] by InstanceUUID [{1}] nor by moref [{2}], hence VM destroy task becomes a no-op.",
                RequestData.Machine.Name, RequestData.Machine.Identity, RequestData.Machine.ExternalReferenceId);
            }

            // "illegal assumption: total destruction of vm might survived if the VM is not found" per VRM-2115
            // anyway - seems that we're not able to detect the reason , continue as was in the past up to VRM-2115 
            return null;
        }

        /// <summary>
        /// This is a "lean" version of GetVirtualMachineConfigInfoByVmMO in VSphereGetRequestBase. this version returns null
        /// if the VM doesn't exist (while GetVirtualMachineConfigInfoByVmMO throws an exception)
        /// </summary>
        /// <param name="moRefValue">reference id for VM</param>
        /// <returns>config dynamic property out of the config specification</returns>
        private VirtualMachineConfigInfo TryGetVirtualMachineConfigByVmMoref(string moRefValue)
        {
            // The stored external reference id is used as the moref value of a VirtualMachine
            // reference.
            ManagedObjectReference vmMORef = new ManagedObjectReference() { type = ManagedObjectType.VirtualMachine.ToTypeString(), Value = moRefValue};

            // failure mode : this will throw an exception if the moref does not existS

            VirtualMachineConfigInfo vmConfig = null;
            try
            {
                vmConfig = GetManagedObjectReferencePropertyOrDefault<EvteTo.vSphere.VirtualMachineConfigInfo>(vmMORef, "config");

            }
            catch (System.Exception ex)
            {
                // Only a SOAP fault whose first detail node is ManagedObjectNotFoundFault returns
                // null. Any other inner SOAP fault is swallowed and the method falls through to
                // return null as well. Exceptions with no SOAP inner exception are rethrown.
                if (ex.InnerException is SoapException)
                {
                    SoapException ex1 = (SoapException)ex.InnerException;
                    if (ex1.Detail != null && ex1.Detail.HasChildNodes && (ex1.Detail.FirstChild.Name == "ManagedObjectNotFoundFault"))
                    {
                        // looks like the VM doesn't exist - return null 
                        return null;
                    }
                    
                }
                else
                {
                    throw;
                }
            }

            return vmConfig;
        }

    }
}
