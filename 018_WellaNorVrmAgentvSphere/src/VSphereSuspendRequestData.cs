
/*
 * Carries the virtual machine to suspend and adds nothing to its base.
 */
namespace WellaNor.Vrm.Agent.vSphere
{
	class VSphereSuspendRequestData : HypervisorSuspendRequestData<VSphereVirtualMachine>
	{
		public VSphereSuspendRequestData(VSphereVirtualMachine machine)
			: base(machine)
		{ }
	}
}
