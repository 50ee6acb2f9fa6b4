using System;
using System.Collections.Generic;
using WellaNor.Common.WorkItems;

namespace WellaNor.Vrm.Agent.Common.Contracts {
	/// <summary>
	/// This interface defines methods that allow the retrieval and peristance of Workitems
	/// </summary>
	public interface IWorkitemCache
	{
		/// <summary>
		/// Add a workitem to the WorkitemCache
		/// </summary>
		/// <param name="workitem"></param>
		/// <param name="CacheStorage">Optional property that can be passed in, but is up to the WorkitemCache implementation whether it uses it or not</param>
		void AddWorkitem(WorkItem workitem, object CacheStorage);
		/// <summary>
		/// Remove a Workitem from the WorkitemCache
		/// </summary>
		/// <param name="WorkitemID">the id of the workem to be returned</param>
		/// <param name="CacheStorage">Optional property that can be passed in, but is up to the WorkitemCache implementation whether it uses it or not</param>
		/// <returns>The workitem that was removed</returns>
		WorkItem RemoveWorkitem(Guid WorkitemID, object CacheStorage);
		/// <summary>
		/// Returns all the Workitems in the WorkitemCache
		/// </summary>
		/// <param name="CacheStorage">Optional property that can be passed in, but is up to the WorkitemCache implementation whether it uses it or not</param>
		/// <returns>A list of Workitems</returns>
		List<WorkItem> GetWorkitems(object CacheStorage);
        /// <summary>
        /// Deletes all the Workitems in the WorkitemCache
        /// </summary>
        /// <param name="cacheStorage">Optional property that allows the client to optionally provide storage details for the cache used during deletion. This is dependant on the specific cache implementation. E.G. if Sqllite is used, then this parameter could be used to pass in the filepath to the Sqllite database</param>
	    void DeleteWorkitems(object cacheStorage);
        /// <summary>
        /// Returns the number of Workitems in the WorkitemCache
        /// </summary>
        /// <returns>The number of Workitems in the cache</returns>
		long Count();
	}
}
