/*
 * Groups the event type names for virtual machine lifecycle changes (creation, cloning,
 * deployment, guest customization result, power on and off) under one nested class, so callers
 * compare against shared constants.
 */
namespace WellaNor.Vrm.Agent.vSphere
{
	public static class Events
	{
		public static class VirtualMachine
		{
			public const string Created = "VmCreatedEvent";
			public const string Cloned = "VmClonedEvent";
			public const string Deployed = "VmDeployedEvent";
			public const string CustomizationFailed = "CustomizationFailed";
			public const string CustomizationSucceeded = "CustomizationSucceeded";
			public const string PowerOff = "VmPoweredOffEvent";
			public const string PowerOn = "VmPoweredOnEvent";
			public const string DrsPowerOn = "DrsVmPoweredOnEvent";
		}
	}
}
