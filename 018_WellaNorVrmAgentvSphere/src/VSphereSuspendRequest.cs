/*
 * Suspends a virtual machine through a vSphere task and returns that task's reference. When the
 * machine is not powered on, it returns null and starts no task.
 */
using WellaNor.Common;
using Evteto.VSphereInterface;
using EvteTo.vSphere;

namespace WellaNor.Vrm.Agent.vSphere
{
	class VSphereSuspendRequest : VSpherePowerTaskRequest<VSphereSuspendRequestData>
	{
		public VSphereSuspendRequest(VSphereSuspendRequestData requestData, VSphereHypervisorData hypervisorData, VSphereServer vsphereServer)
			: base(requestData, hypervisorData, vsphereServer)
		{ }

		protected override ManagedObjectReference ExecuteTask()
		{
			if (!IsPoweredOn())
			{
				return null;
			}
			return ExecuteTask(service => service.SuspendVM_Task(VirtualMachineMoRef));
		}
	}
}
