/*
 * Observable list of DEM view items that can start empty, copy existing view items, or wrap each
 * stored DEM in a new DEMViewItem in source order.
 */
namespace WellaNor.Cdk.Tooling.Model
{
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Linq;
	using WellaNor.Repository.RepositoryModel;

	public class DEMViewItemCollection : ObservableCollection<DEMViewItem>
	{
		public DEMViewItemCollection()
		{
			
		}

		public DEMViewItemCollection(IEnumerable<DEMViewItem> collection)  : base(collection)
		{
			
		}

		public DEMViewItemCollection(IEnumerable<DEM> collection) : base(collection.Select(dem => new DEMViewItem(dem)))
		{
			
		}
	}
}
