using System;
using System.CodeDom.Compiler;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data.Services.Common;
using System.Runtime.Serialization;

namespace WellaNor.ScvmmModel
{	
	[Serializable()]
	[DataServiceKey("Id")]
	[DataContract(IsReference=true)]
	[GeneratedCode("WellaNor.Common.Entities.Client", "5.2.0.0")]
	public class ISO : INotifyPropertyChanged
	{
		#region Private Fields

		private int _Id;
		private string _Name;
		private int _Size;
		private string _Description;
		private Guid _UniqueId;
		
		private Collection<VMTemplate> _VMTemplates = new Collection<VMTemplate>();
		private Collection<HardwareProfile> _HardwareProfiles = new Collection<HardwareProfile>();

		#endregion Private Fields

		#region Public Properties

		[DataMember()]
		public int Id
		{
			get
			{
				return _Id;
			}

			set
			{
				if (_Id != value)
				{
					_Id = value;
					this.OnPropertyChanged("Id");
				}
			}
		}

		[DataMember()]
		public string Name
		{
			get
			{
				return _Name;
			}

			set
			{
				if (_Name != value)
				{
					_Name = value;
					this.OnPropertyChanged("Name");
				}
			}
		}

		[DataMember()]
		public int Size
		{
			get
			{
				return _Size;
			}

			set
			{
				if (_Size != value)
				{
					_Size = value;
					this.OnPropertyChanged("Size");
				}
			}
		}

		[DataMember()]
		public string Description
		{
			get
			{
				return _Description;
			}

			set
			{
				if (_Description != value)
				{
					_Description = value;
					this.OnPropertyChanged("Description");
				}
			}
		}

		[DataMember()]
		public Guid UniqueId
		{
			get
			{
				return _UniqueId;
			}

			set
			{
				if (_UniqueId != value)
				{
					_UniqueId = value;
					this.OnPropertyChanged("UniqueId");
				}
			}
		}
		
		[DataMember()]
		public ScvmmServer ScvmmServer { get; set; }
		
		[DataMember()]
		public Collection<VMTemplate> VMTemplates
		{
			get
			{
				return _VMTemplates;
			}

			set
			{
				if (value != null)
				{
					_VMTemplates = value;
				}
			}
		}
		
		[DataMember()]
		public Collection<HardwareProfile> HardwareProfiles
		{
			get
			{
				return _HardwareProfiles;
			}

			set
			{
				if (value != null)
				{
					_HardwareProfiles = value;
				}
			}
		}
		#endregion Public Properties

		#region INotifyPropertyChanged members

		public event PropertyChangedEventHandler PropertyChanged;

		private void OnPropertyChanged(string propertyName)
		{
			PropertyChangedEventHandler handler = this.PropertyChanged;
			if (handler != null)
				handler(this, new PropertyChangedEventArgs(propertyName));
		}

		#endregion INotifyPropertyChanged members
	}
}
