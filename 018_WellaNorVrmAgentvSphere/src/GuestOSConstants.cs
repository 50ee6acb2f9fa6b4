namespace WellaNor.Vrm.Agent.vSphere
{
	public static class GuestOSConstants
	{
		/// <summary>
		/// Value that stands in for a guest OS identifier when it could not be determined.
		/// </summary>
		public const string VirtualMachineGuestOsIdentifierError = "Error";
		/// <summary>
		/// Property name reported by an invalid property fault for the guest identifier
		/// </summary>
		public const string VsphereFaultInvalidProperty = "configSpec.guestId";
	}
}
