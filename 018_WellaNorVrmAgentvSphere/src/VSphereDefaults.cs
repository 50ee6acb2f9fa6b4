namespace WellaNor.Vrm.Agent.vSphere
{
	/// <summary>
	/// Default values used in vSphere scripts. 
	/// </summary>
	internal static class VSphereDefaults
	{
		/// <summary>
		/// Default value for resource pool.
		/// </summary>
		public const string ResourcePoolName = "Resources";
	}
}
