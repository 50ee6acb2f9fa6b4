/*
 * Observable list of workflow view items that can start empty, copy existing view items, or wrap
 * each stored workflow definition in a new WorkflowViewItem in source order.
 */
namespace WellaNor.Cdk.Tooling.Model
{
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Linq;
	using WellaNor.Repository.RepositoryModel;

	public class WorkflowViewItemCollection : ObservableCollection<WorkflowViewItem>
	{
		public WorkflowViewItemCollection()
		{
			
		}

		public WorkflowViewItemCollection(IEnumerable<WorkflowViewItem> collection) : base(collection)
		{
			
		}

		public WorkflowViewItemCollection(IEnumerable<WorkflowDefinition> collection) : base(collection.Select(wfd => new WorkflowViewItem(wfd)))
		{
			
		}
	}
}
