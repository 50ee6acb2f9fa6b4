
/*
 * Carries the virtual machine whose Description becomes the new annotation.
 */
namespace WellaNor.Vrm.Agent.vSphere
{
	internal class VSphereUpdateDescriptionRequestData : HypervisorCreateRequestData<VSphereVirtualMachine>
	{
		public VSphereUpdateDescriptionRequestData(VSphereVirtualMachine machine)
			: base(machine)
		{ }
	}
}
