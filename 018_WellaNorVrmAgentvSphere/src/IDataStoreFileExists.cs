namespace WellaNor.Vrm.Agent.vSphere
{
	/// <summary>
	/// IDataStoreFileExists
	/// </summary>
	public interface IDataStoreFileExists
	{
		/// <summary>
		/// FileExists
		/// </summary>
		bool FileExists(string dataStoreName, string fileName);
	}
}
