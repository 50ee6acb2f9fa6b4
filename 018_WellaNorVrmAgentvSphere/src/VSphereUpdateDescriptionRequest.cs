/*
 * Replaces a virtual machine's annotation with the request machine's Description. It issues a
 * reconfigure task whose spec sets only the annotation, then returns that task's reference.
 */
using EvteTo.vSphere;
using Evteto.VSphereInterface;

namespace WellaNor.Vrm.Agent.vSphere
{
	internal class VSphereUpdateDescriptionRequest : VSphereTaskRequest<VSphereUpdateDescriptionRequestData>
	{
		public VSphereUpdateDescriptionRequest(VSphereUpdateDescriptionRequestData requestData, VSphereHypervisorData hypervisorData, VSphereServer vsphereServer)
			: base(requestData, hypervisorData, vsphereServer)
		{ }

		protected override ManagedObjectReference ExecuteTask()
		{
			var machineMor = FindVirtualMachineMoRefByUuid(RequestData.Machine);

			// Get current config
			var vmProperties = GetManagedObjectReferenceProperty<VirtualMachineConfigInfo>(machineMor, ObjectPropertyName.VirtualMachine.ConfigInfo);

			#region Build config spec
			// Only annotation is set, so the reconfigure leaves every other machine setting as it
			// is.
			var vmConfigSpec = new VirtualMachineConfigSpec
			{
				annotation = RequestData.Machine.Description
			};
			#endregion

			return ExecuteTask(service => service.ReconfigVM_Task(machineMor, vmConfigSpec));
		}
	}
}
