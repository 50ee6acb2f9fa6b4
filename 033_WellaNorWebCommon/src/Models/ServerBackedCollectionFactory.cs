namespace WellaNor.Web.Common.Models
{
	using System.Linq;

	/// <summary>
	/// Utility class to build IServerBackedCollection{TNew} instance that leaves the 
	/// instance type
	/// </summary>
	public static class ServerBackedCollectionFactory
	{
		/// <summary>
		/// Create a ServerBackedCollection{T} that uses T's as the instance type, 
		/// so that client callers do not need to know the concrete class. 
		/// </summary>
		/// <typeparam name="TNew">Kind of query collection that will be build.</typeparam>
		/// <param name="query">Server endoint query that is originating the objects.</param>
		/// <returns>ServerBackedCollection{TNew} instance.</returns>
		public static IServerBackedCollection<TNew> Create<TNew>(IQueryable<TNew> query)
		{
			// The identity projection keeps the element type as the instance type, so each item is
			// passed through as it is.
			return new ServerBackedCollection<TNew, TNew>(query, t => t);
		}
	}
}
