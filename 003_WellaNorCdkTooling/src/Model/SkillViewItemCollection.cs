/*
 * Observable list of skill view items that can start empty, copy existing view items, or wrap each
 * stored skill in a new SkillViewItem in source order.
 */
namespace WellaNor.Cdk.Tooling.Model
{
	using System.Collections.Generic;
	using System.Collections.ObjectModel;
	using System.Linq;
	using WellaNor.Repository.RepositoryModel;

	public class SkillViewItemCollection : ObservableCollection<SkillViewItem>
	{
		public SkillViewItemCollection()
		{
			
		}

		public SkillViewItemCollection(IEnumerable<SkillViewItem> collection) : base(collection)
		{
			
		}

		public SkillViewItemCollection(IEnumerable<Skill> collection) : base(collection.Select(s => new SkillViewItem(s)))
		{
			
		}
	}
}
