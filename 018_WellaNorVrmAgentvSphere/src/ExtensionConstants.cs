/*
 * Holds one shared extension key prefix for matching extension identifiers.
 */
namespace WellaNor.Vrm.Agent.vSphere
{
	public static class ExtensionConstants
	{
		public const string SiteRecoveryManagerPrefix = "com.evteto.vcDr";
	}
}
