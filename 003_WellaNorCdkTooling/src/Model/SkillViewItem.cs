namespace WellaNor.Cdk.Tooling.Model
{
	using System;
	using System.Collections.Specialized;
	using WellaNor.Repository.RepositoryModel;

	/// <summary>
	/// Editable view of a skill with its DEMs and workflows; a change to either list marks it
	/// dirty.
	/// </summary>
	public class SkillViewItem : ViewItem
	{
		private DEMViewItemCollection dems = new DEMViewItemCollection();
		/// <summary>
		/// -1 marks an item not built from a stored skill.
		/// </summary>
		private int id = -1;
		private string name;
		private Skill skill;
		private WorkflowViewItemCollection workflows = new WorkflowViewItemCollection();
		/// <summary>
		/// Set while a skill view builds its DEM and workflow views; a skill view built inside
		/// those takes only the skill's own fields, so links back to the skill end there.
		/// </summary>
		[ThreadStatic]
		private static bool buildingLinkedViews;

		public SkillViewItem()
		{
			dems.CollectionChanged += DEMCollectionChanged;
			workflows.CollectionChanged += WorkflowCollectionChanged;
		}

		public SkillViewItem(Skill skill) : this()
		{
			if (skill == null)
			{
				throw new ArgumentNullException("skill");
			}
			this.skill = skill;
			id = skill.Id;
			// Assigned to the field, so loading raises no change notification for the name.
			name = skill.Name;
			if (!buildingLinkedViews)
			{
				buildingLinkedViews = true;
				try
				{
					if (skill.DEMs != null)
					{
						foreach (var dem in skill.DEMs)
						{
							// Each DEM view builds views of its own skills; those leave their DEM
							// and workflow lists empty, so a DEM that links back to this skill
							// ends there.
							dems.Add(new DEMViewItem(dem));
						}
					}
					if (skill.WorkflowDefinitions != null)
					{
						foreach (var workflow in skill.WorkflowDefinitions)
						{
							workflows.Add(new WorkflowViewItem(workflow));
						}
						
					}
				}
				finally
				{
					buildingLinkedViews = false;
				}
			}
			// Filling the lists marked the item dirty; the loaded state counts as clean.
			SetClean();
		}

		public DEMViewItemCollection DEMs
		{
			get { return dems; }
		}

		public int Id
		{
			get { return id; }
		}

		public string Name
		{
			get { return name; }
			set
			{
				if (name != value)
				{
					name = value;
					SetDirty();
					RaisePropertyChanged(() => Name);
				}
			}
		}

		public Skill Skill
		{
			get { return skill; }
		}

		public WorkflowViewItemCollection Workflows
		{
			get { return workflows; }
		}

		private void DEMCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			SetDirty();
		}

		private void WorkflowCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			SetDirty();
		}
	}
}
