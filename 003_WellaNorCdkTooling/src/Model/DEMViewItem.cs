/*
 * Wraps a stored DEM record as an editable view that tracks its own changes for binding. The
 * constructor copies the record's fields, mostly through the property setters, each of which marks
 * the item dirty. It wraps every linked skill in a SkillViewItem and then calls SetClean, so a
 * freshly loaded item starts unmodified. After that, a setter given a different value, or any
 * change to the skill list, sets the dirty flag and raises notifications.
 */
namespace WellaNor.Cdk.Tooling.Model
{
	using System;
	using System.Collections.Specialized;
	using WellaNor.Repository.RepositoryModel;

	public class DEMViewItem : ViewItem
	{
		private String description;
		private String friendlyName;
		private String hostName;
		/// <summary>
		/// Stays -1 for an item made with the parameterless constructor; only the DEM constructor
		/// assigns a stored id, and Id has no setter.
		/// </summary>
		private int id = -1;
		private String instanceName;
		private bool isOnline;
		private bool isOverseer;
		private SkillViewItemCollection skills = new SkillViewItemCollection();
		private DEM dem;
		public DEMViewItem()
		{
			// Subscribing before the DEM constructor fills the list means the skills it adds also
			// mark the item dirty, until SetClean resets the flag.
			skills.CollectionChanged += SkillsChanged;	
		}

		public DEMViewItem(DEM dem) : this()
		{
			if (dem == null)
			{
				throw new ArgumentNullException("dem");
			}
			this.dem = dem;
			Description = dem.Description;
			FriendlyName = dem.FriendlyName;
			HostName = dem.HostName;
			id = dem.Id;
			InstanceName = dem.InstanceName;
			IsOnline = dem.IsOnline;
			isOverseer = dem.IsOrchestrator;
			if (dem.Skills != null)
			{
				foreach (var skill in dem.Skills)
				{
					skills.Add(new SkillViewItem(skill));
				}
			}
			SetClean();

		}

		#region Public Properties
		public DEM DEM
		{
			get { return dem; }
		}

		public String Description
		{
			get { return description; }
			set
			{
				if (description != value)
				{
					description = value;
					SetDirty();
					RaisePropertyChanged(() => Description);
				}
			}
		}

		public String FriendlyName
		{
			get { return friendlyName; }
			set
			{
				if (friendlyName != value)
				{
					friendlyName = value;
					SetDirty();
					RaisePropertyChanged(() => FriendlyName);
				}
			}
		}

		public String HostName
		{
            get { return hostName; }
			set
			{
				if (hostName != value)
				{
					hostName = value;
					SetDirty();
					RaisePropertyChanged(() => HostName);
				}
			}
		}

		public int Id
		{
			get { return id; }
		}

		public String InstanceName
		{
			get { return instanceName; }
			set
			{
				if (instanceName != value)
				{
					instanceName = value;
					SetDirty();
					RaisePropertyChanged(() => InstanceName);
				}	
			}
		}

		public bool IsOnline
		{
			get { return isOnline; }
			set
			{
				if (isOnline != value)
				{
					isOnline = value;
					SetDirty();
					RaisePropertyChanged(() => IsOnline);
				}
			}
		}

		public bool IsOverseer
		{
			get { return isOverseer; }
			set
			{
				if (isOverseer != value)
				{
					isOverseer = value;
					SetDirty();
					RaisePropertyChanged(() => IsOverseer);
				}
			}
		}

		public SkillViewItemCollection Skills
		{
			get { return skills; }
		}
		#endregion

		private void SkillsChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			SetDirty();
		}
	}
}
