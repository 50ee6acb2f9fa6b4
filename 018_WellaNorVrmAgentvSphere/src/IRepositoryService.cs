using WellaNor.Common;
using WellaNor.ManagementModel;

namespace WellaNor.Vrm.Agent.vSphere
{
	/// <summary>
	/// Looks up management endpoints by their system object name.
	/// </summary>
	public interface IRepositoryService
	{
		/// <summary>
		/// Fetches the management endpoint object of the correct kind
		/// </summary>
		/// <param name="name">System object name</param>
		/// <returns>ManagementEndpoint object</returns>
		WellaNor.ManagementModel.ManagementEndpoint GetManagementEndpoint(string name);
	}
}
