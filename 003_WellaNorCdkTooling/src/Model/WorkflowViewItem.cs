/*
 * Wraps a stored workflow definition as an editable view that tracks its own changes for binding.
 * The constructor copies each field through its setter and wraps every linked skill in a
 * SkillViewItem. It then calls SetClean, because each setter call and each added skill marks the
 * item dirty. After loading, a setter given a different value sets the dirty flag and raises a
 * change notification. Any change to the skill list also marks the item dirty.
 */
namespace WellaNor.Cdk.Tooling.Model
{
	using System;
	using System.Collections.Specialized;
	using WellaNor.Repository.RepositoryModel;

	public class WorkflowViewItem : ViewItem
	{
		private DateTime createdDateTime;
		private string description;
		/// <summary>
		/// Stays -1 unless the item is built from a stored definition, since Id has no setter.
		/// </summary>
		private int id = -1;
		private bool isProtected;
		private string name;
		private int revision;
		private SkillViewItemCollection skills = new SkillViewItemCollection();
		private WorkflowDefinition workflow;
		private string xamlDefinition;

		public WorkflowViewItem()
		{
			// This handler is subscribed before the loading constructor adds skills, so those
			// additions also set the dirty flag until SetClean clears it.
			skills.CollectionChanged += SkillsCollectionChanged;
		}

		public WorkflowViewItem(WorkflowDefinition workflow) : this()
		{
			if (workflow == null)
			{
				throw new ArgumentNullException("workflow");
			}
			this.workflow = workflow;
			CreatedDateTime = workflow.CreatedDatetime;
			Description = workflow.Description;
			id = workflow.Id;
			IsProtected = workflow.IsProtected;
			Name = workflow.Name;
			Revision = workflow.Revision;
			XamlDefinition = workflow.XamlDefinition;
			if (workflow.Skills != null)
			{
				foreach (var skill in workflow.Skills)
				{
					// Each skill view builds views of its DEMs and workflows in turn, unless it is
					// itself built inside a skill view's lists, so a loop in the stored links ends
					// there.
					skills.Add(new SkillViewItem(skill));
				}
			}
			SetClean();
		}

		#region Public Properties

		public DateTime CreatedDateTime
		{
			get { return createdDateTime; }
			set
			{
				// DateTime equality compares only ticks, so a value that differs only in its kind
				// counts as unchanged and leaves the item clean.
				if (createdDateTime != value)
				{
					createdDateTime = value;
					SetDirty();
					RaisePropertyChanged(() => CreatedDateTime);
				}
			}
		}

		public string Description
		{
			get { return description; }
			set
			{
				if (description != value)
				{
					description = value;
					// Like the other setters this one calls SetDirty, so a description
					// change alone marks the item dirty.
					SetDirty();
					RaisePropertyChanged(() => Description);
				}
			}
		}

		public int Id
		{
			get { return id; }
		}

		public bool IsProtected
		{
			get { return isProtected; }
			set
			{
				if (isProtected != value)
				{
					isProtected = value;
					SetDirty();
					RaisePropertyChanged(() => IsProtected);
				}
			}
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

		public int Revision
		{
			get { return revision; }
			set
			{
				if (revision != value)
				{
					revision = value;
					SetDirty();
					RaisePropertyChanged(() => Revision);
				}
			}
		}

		public SkillViewItemCollection Skills
		{
			get { return skills; }
		}

		public WorkflowDefinition Workflow
		{
			get { return workflow; }
		}

		public string XamlDefinition
		{
			get { return xamlDefinition; }
			set
			{
				if (xamlDefinition != value)
				{
					xamlDefinition = value;
					SetDirty();
					RaisePropertyChanged(() => XamlDefinition);
				}
			}
		}

		#endregion

		private void SkillsCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			SetDirty();
		}
	}
}
