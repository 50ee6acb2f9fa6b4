namespace WellaNor.ScvmmModel
{
	/// <summary>
	/// An optional class that defines some common constant strings used for security role names 
	/// in implementations of ScvmmModel.
	/// </summary>
	public static class ScvmmModelSecurity
	{
		/// <summary>
		/// The Blueprint management role name. Clients and providers should agree that this name represents the role
		/// for blueprint management. 
		/// </summary>
		public const string ManageBlueprintRoleName = "Manage Blueprint";
	}
}
