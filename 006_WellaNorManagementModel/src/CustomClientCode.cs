using System;
using System.Data.Services.Common;

namespace WellaNor.ManagementModel
{
	[System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
	[System.Runtime.Serialization.DataContractAttribute(IsReference = true)]
	[System.Serializable()]
	[DataServiceKey("VirtualMachineID")]
	public class VirtualMachineExt : System.ComponentModel.INotifyPropertyChanged
	{
		private System.Guid _VirtualMachineID;
		private string _MachineName;
		private string _Status;
		private System.Nullable<System.DateTime> _DestructionDate;
		private string _OwnerExistsString;
		private string _IsMissingString;
		private System.Nullable<int> _VMCPUs;
		private System.Nullable<float> _VMTotalMemoryGB;
		private System.Nullable<long> _VMTotalStorageGB;
		private string _MachineType;
		private string _BlueprintName;
		private string _UserName;
		private string _HostName;
		private string _GroupName;
		private string _ReservationName;
		private string _EndpointName;
		private string _EndpointInterfaceType;
		private string _CostProfileName;
		private string _StoragePathsSummary;
		private string _InterfaceDisplayName;

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;



		[System.Runtime.Serialization.DataMemberAttribute()]
		public System.Guid VirtualMachineID
		{
			get
			{
				return this._VirtualMachineID;
			}
			set
			{
				if ((this._VirtualMachineID != value))
				{
					this._VirtualMachineID = value;
					this.OnPropertyChanged("VirtualMachineID");
				}
			}
		}

		[System.Runtime.Serialization.DataMemberAttribute()]
		public string MachineName
		{
			get
			{
				return this._MachineName;
			}
			set
			{
				if ((this._MachineName != value))
				{
					this._MachineName = value;
					this.OnPropertyChanged("MachineName");
				}
			}
		}

		[System.Runtime.Serialization.DataMemberAttribute()]
		public string Status
		{
			get
			{
				return this._Status;
			}
			set
			{
				if ((this._Status != value))
				{
					this._Status = value;
					this.OnPropertyChanged("Status");
				}
			}
		}

		[System.Runtime.Serialization.DataMemberAttribute()]
		public System.Nullable<System.DateTime> DestructionDate
		{
			get
			{
				return this._DestructionDate;
			}
			set
			{
				if ((this._DestructionDate != value))
				{
					this._DestructionDate = value;
					this.OnPropertyChanged("DestructionDate");
				}
			}
		}

		[System.Runtime.Serialization.DataMemberAttribute()]
		public string OwnerExistsString
		{
			get
			{
				return this._OwnerExistsString;
			}
			set
			{
				if ((this._OwnerExistsString != value))
				{
					this._OwnerExistsString = value;
					this.OnPropertyChanged("OwnerExistsString");
				}
			}
		}

		[System.Runtime.Serialization.DataMemberAttribute()]
		public string IsMissingString
		{
			get
			{
				return this._IsMissingString;
			}
			set
			{
				if ((this._IsMissingString != value))
				{
					this._IsMissingString = value;
					this.OnPropertyChanged("IsMissingString");
				}
			}
		}

		[System.Runtime.Serialization.DataMemberAttribute()]
		public Nullable<int> VMCPUs
		{
			get
			{
				return this._VMCPUs;
			}
			set
			{
				if ((this._VMCPUs != value))
				{
					this._VMCPUs = value;
					this.OnPropertyChanged("VMCPUs");
				}
			}
		}

		[System.Runtime.Serialization.DataMemberAttribute()]
		public Nullable<float> VMTotalMemoryGB
		{
			get
			{
				return this._VMTotalMemoryGB;
			}
			set
			{
				if ((this._VMTotalMemoryGB != value))
				{
					this._VMTotalMemoryGB = value;
					this.OnPropertyChanged("VMTotalMemoryGB");
				}
			}
		}

		[System.Runtime.Serialization.DataMemberAttribute()]
		public Nullable<long> VMTotalStorageGB
		{
			get
			{
				return this._VMTotalStorageGB;
			}
			set
			{
				if ((this._VMTotalStorageGB != value))
				{
					this._VMTotalStorageGB = value;
					this.OnPropertyChanged("VMTotalStorageGB");
				}
			}
		}

		[System.Runtime.Serialization.DataMemberAttribute()]
		public string MachineType
		{
			get
			{
				return this._MachineType;
			}
			set
			{
				if ((this._MachineType != value))
				{
					this._MachineType = value;
					this.OnPropertyChanged("MachineType");
				}
			}
		}

		[System.Runtime.Serialization.DataMemberAttribute()]
		public string BlueprintName
		{
			get
			{
				return this._BlueprintName;
			}
			set
			{
				if ((this._BlueprintName != value))
				{
					this._BlueprintName = value;
					this.OnPropertyChanged("BlueprintName");
				}
			}
		}

		[System.Runtime.Serialization.DataMemberAttribute()]
		public string UserName
		{
			get
			{
				return this._UserName;
			}
			set
			{
				if ((this._UserName != value))
				{
					this._UserName = value;
					this.OnPropertyChanged("UserName");
				}
			}
		}

		[System.Runtime.Serialization.DataMemberAttribute()]
		public string HostName
		{
			get
			{
				return this._HostName;
			}
			set
			{
				if ((this._HostName != value))
				{
					this._HostName = value;
					this.OnPropertyChanged("HostName");
				}
			}
		}

		[System.Runtime.Serialization.DataMemberAttribute()]
		public string GroupName
		{
			get
			{
				return this._GroupName;
			}
			set
			{
				if ((this._GroupName != value))
				{
					this._GroupName = value;
					this.OnPropertyChanged("GroupName");
				}
			}
		}

		[System.Runtime.Serialization.DataMemberAttribute()]
		public string ReservationName
		{
			get
			{
				return this._ReservationName;
			}
			set
			{
				if ((this._ReservationName != value))
				{
					this._ReservationName = value;
					this.OnPropertyChanged("ReservationName");
				}
			}
		}

		[System.Runtime.Serialization.DataMemberAttribute()]
		public string EndpointName
		{
			get
			{
				return this._EndpointName;
			}
			set
			{
				if ((this._EndpointName != value))
				{
					this._EndpointName = value;
					this.OnPropertyChanged("EndpointName");
				}
			}
		}

		[System.Runtime.Serialization.DataMemberAttribute()]
		public string EndpointInterfaceType
		{
			get
			{
				return this._EndpointInterfaceType;
			}
			set
			{
				if ((this._EndpointInterfaceType != value))
				{
					this._EndpointInterfaceType = value;
					this.OnPropertyChanged("EndpointInterfaceType");
				}
			}
		}

		[System.Runtime.Serialization.DataMemberAttribute()]
		public string CostProfileName
		{
			get
			{
				return this._CostProfileName;
			}
			set
			{
				if ((this._CostProfileName != value))
				{
					this._CostProfileName = value;
					this.OnPropertyChanged("CostProfileName");
				}
			}
		}

		[System.Runtime.Serialization.DataMemberAttribute()]
		public string StoragePathsSummary
		{
			get
			{
				return this._StoragePathsSummary;
			}
			set
			{
				if ((this._StoragePathsSummary != value))
				{
					this._StoragePathsSummary = value;
					this.OnPropertyChanged("StoragePathsSummary");
				}
			}
		}

		[System.Runtime.Serialization.DataMemberAttribute()]
		public string InterfaceDisplayName
		{
			get
			{
				return this._InterfaceDisplayName;
			}
			set
			{
				if ((this._InterfaceDisplayName != value))
				{
					this._InterfaceDisplayName = value;
					this.OnPropertyChanged("InterfaceDisplayName");
				}
			}
		}

		[System.Runtime.Serialization.DataMemberAttribute()]
		public VirtualMachine VirtualMachine { get; set; }

		private void OnPropertyChanged(string propertyName)
		{
			var handler = PropertyChanged;
			if (handler != null)
				handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
		}
	}

	[System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
	[System.Runtime.Serialization.DataContractAttribute(IsReference = true)]
	[System.Serializable()]
	[DataServiceKey("Id")]
	public class MachineUsageHistory : System.ComponentModel.INotifyPropertyChanged
	{

		private System.Guid _Id;

		private System.DateTime _DateTaken;

		private byte _MachineType;

		private int _TotalMachineCount;

		private byte _BlueprintType;

		private System.DateTime _DayTaken;

		private System.Guid _BatchId;

		private System.Collections.ObjectModel.Collection<MachineStateHistory> _MachineStateHistories = new  System.Collections.ObjectModel.Collection<MachineStateHistory>();

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;



		[System.Runtime.Serialization.DataMemberAttribute()]
		public System.Guid Id
		{
			get
			{
				return this._Id;
			}
			set
			{
				if ((this._Id != value))
				{
					this._Id = value;
					this.OnPropertyChanged("Id");
				}
			}
		}

		[System.Runtime.Serialization.DataMemberAttribute()]
		public System.DateTime DateTaken
		{
			get
			{
				return this._DateTaken;
			}
			set
			{
				if ((this._DateTaken != value))
				{
					this._DateTaken = value;
					this.OnPropertyChanged("DateTaken");
				}
			}
		}

		[System.Runtime.Serialization.DataMemberAttribute()]
		public byte MachineType
		{
			get
			{
				return this._MachineType;
			}
			set
			{
				if ((this._MachineType != value))
				{
					this._MachineType = value;
					this.OnPropertyChanged("MachineType");
				}
			}
		}

		[System.Runtime.Serialization.DataMemberAttribute()]
		public int TotalMachineCount
		{
			get
			{
				return this._TotalMachineCount;
			}
			set
			{
				if ((this._TotalMachineCount != value))
				{
					this._TotalMachineCount = value;
					this.OnPropertyChanged("TotalMachineCount");
				}
			}
		}

		[System.Runtime.Serialization.DataMemberAttribute()]
		public byte BlueprintType
		{
			get
			{
				return this._BlueprintType;
			}
			set
			{
				if ((this._BlueprintType != value))
				{
					this._BlueprintType = value;
					this.OnPropertyChanged("BlueprintType");
				}
			}
		}

		[System.Runtime.Serialization.DataMemberAttribute()]
		public System.DateTime DayTaken
		{
			get
			{
				return this._DayTaken;
			}
			set
			{
				if ((this._DayTaken != value))
				{
					this._DayTaken = value;
					this.OnPropertyChanged("DayTaken");
				}
			}
		}

		[System.Runtime.Serialization.DataMemberAttribute()]
		public System.Guid BatchId
		{
			get
			{
				return this._BatchId;
			}
			set
			{
				if ((this._BatchId != value))
				{
					this._BatchId = value;
					this.OnPropertyChanged("BatchId");
				}
			}
		}

		[System.Runtime.Serialization.DataMemberAttribute()]
		public System.Collections.ObjectModel.Collection<MachineStateHistory> MachineStateHistories
		{
			get
			{
				return this._MachineStateHistories;
			}
			set
			{
				if ((value != null))
				{
					this._MachineStateHistories = value;
				}
			}
		}

		private void OnPropertyChanged(string propertyName)
		{
			System.ComponentModel.PropertyChangedEventHandler handler = this.PropertyChanged;
			if ((handler != null))
			{
				handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
			}
		}
	}

	[System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
	[System.Runtime.Serialization.DataContractAttribute(IsReference = true)]
	[System.Serializable()]
	[DataServiceKey("Id")]
	public class MachineStateHistory : System.ComponentModel.INotifyPropertyChanged
	{

		private System.Guid _Id;

		private string _MachineState;

		private int _MachineCount;

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;



		[System.Runtime.Serialization.DataMemberAttribute()]
		public System.Guid Id
		{
			get
			{
				return this._Id;
			}
			set
			{
				if ((this._Id != value))
				{
					this._Id = value;
					this.OnPropertyChanged("Id");
				}
			}
		}

		[System.Runtime.Serialization.DataMemberAttribute()]
		public string MachineState
		{
			get
			{
				return this._MachineState;
			}
			set
			{
				if ((this._MachineState != value))
				{
					this._MachineState = value;
					this.OnPropertyChanged("MachineState");
				}
			}
		}

		[System.Runtime.Serialization.DataMemberAttribute()]
		public int MachineCount
		{
			get
			{
				return this._MachineCount;
			}
			set
			{
				if ((this._MachineCount != value))
				{
					this._MachineCount = value;
					this.OnPropertyChanged("MachineCount");
				}
			}
		}
		
		[System.Runtime.Serialization.DataMemberAttribute()]
		public MachineUsageHistory MachineUsageHistory { get; set; }

		private void OnPropertyChanged(string propertyName)
		{
			System.ComponentModel.PropertyChangedEventHandler handler = this.PropertyChanged;
			if ((handler != null))
			{
				handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
			}
		}
	}

	[System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
	[System.Runtime.Serialization.DataContractAttribute(IsReference = true)]
	[System.Serializable()]
	[DataServiceKey("MachineType", "MachineState", "BlueprintType")]
	public class MachineUsageByState : System.ComponentModel.INotifyPropertyChanged
	{

		private int _MachineCount;

		private string _MachineState;

		private byte _MachineType;

		private byte _BlueprintType;

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;



		[System.Runtime.Serialization.DataMemberAttribute()]
		public int MachineCount
		{
			get
			{
				return this._MachineCount;
			}
			set
			{
				if ((this._MachineCount != value))
				{
					this._MachineCount = value;
					this.OnPropertyChanged("MachineCount");
				}
			}
		}

		[System.Runtime.Serialization.DataMemberAttribute()]
		public string MachineState
		{
			get
			{
				return this._MachineState;
			}
			set
			{
				if ((this._MachineState != value))
				{
					this._MachineState = value;
					this.OnPropertyChanged("MachineState");
				}
			}
		}

		[System.Runtime.Serialization.DataMemberAttribute()]
		public byte MachineType
		{
			get
			{
				return this._MachineType;
			}
			set
			{
				if ((this._MachineType != value))
				{
					this._MachineType = value;
					this.OnPropertyChanged("MachineType");
				}
			}
		}

		[System.Runtime.Serialization.DataMemberAttribute()]
		public byte BlueprintType
		{
			get
			{
				return this._BlueprintType;
			}
			set
			{
				if ((this._BlueprintType != value))
				{
					this._BlueprintType = value;
					this.OnPropertyChanged("BlueprintType");
				}
			}
		}

		private void OnPropertyChanged(string propertyName)
		{
			System.ComponentModel.PropertyChangedEventHandler handler = this.PropertyChanged;
			if ((handler != null))
			{
				handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
			}
		}
	}

	[System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
	[System.Runtime.Serialization.DataContractAttribute(IsReference = true)]
	[System.Serializable()]
	[DataServiceKey("HostID")]
	public class HostDiscovery : System.ComponentModel.INotifyPropertyChanged
	{

		private System.Guid _HostID;

		private int _EGs;

		private int _Reservations;

		private int _Machines;

		private int _Unmanaged;

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;



		[System.Runtime.Serialization.DataMemberAttribute()]
		public System.Guid HostID
		{
			get
			{
				return this._HostID;
			}
			set
			{
				if ((this._HostID != value))
				{
					this._HostID = value;
					this.OnPropertyChanged("HostID");
				}
			}
		}

		[System.Runtime.Serialization.DataMemberAttribute()]
		public int EGs
		{
			get
			{
				return this._EGs;
			}
			set
			{
				if ((this._EGs != value))
				{
					this._EGs = value;
					this.OnPropertyChanged("EGs");
				}
			}
		}

		[System.Runtime.Serialization.DataMemberAttribute()]
		public int Reservations
		{
			get
			{
				return this._Reservations;
			}
			set
			{
				if ((this._Reservations != value))
				{
					this._Reservations = value;
					this.OnPropertyChanged("Reservations");
				}
			}
		}

		[System.Runtime.Serialization.DataMemberAttribute()]
		public int Machines
		{
			get
			{
				return this._Machines;
			}
			set
			{
				if ((this._Machines != value))
				{
					this._Machines = value;
					this.OnPropertyChanged("Machines");
				}
			}
		}

		[System.Runtime.Serialization.DataMemberAttribute()]
		public int Unmanaged
		{
			get
			{
				return this._Unmanaged;
			}
			set
			{
				if ((this._Unmanaged != value))
				{
					this._Unmanaged = value;
					this.OnPropertyChanged("Unmanaged");
				}
			}
		}

		private void OnPropertyChanged(string propertyName)
		{
			System.ComponentModel.PropertyChangedEventHandler handler = this.PropertyChanged;
			if ((handler != null))
			{
				handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
			}
		}
	}

	[System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
	[System.Runtime.Serialization.DataContractAttribute(IsReference = true)]
	[System.Serializable()]
	[DataServiceKey("HostReservationID")]
	public class HostReservationStats : System.ComponentModel.INotifyPropertyChanged
	{

		private System.Guid _HostReservationID;

		private int _MachinesTotal;

		private int _MachinesAllocated;

		private long _MemoryAllocated;

		private long _StorageAllocated;

		private decimal _StorageUsed;

		private decimal _StorageSaved;

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;



		[System.Runtime.Serialization.DataMemberAttribute()]
		public System.Guid HostReservationID
		{
			get
			{
				return this._HostReservationID;
			}
			set
			{
				if ((this._HostReservationID != value))
				{
					this._HostReservationID = value;
					this.OnPropertyChanged("HostReservationID");
				}
			}
		}

		[System.Runtime.Serialization.DataMemberAttribute()]
		public int MachinesTotal
		{
			get
			{
				return this._MachinesTotal;
			}
			set
			{
				if ((this._MachinesTotal != value))
				{
					this._MachinesTotal = value;
					this.OnPropertyChanged("MachinesTotal");
				}
			}
		}

		[System.Runtime.Serialization.DataMemberAttribute()]
		public int MachinesAllocated
		{
			get
			{
				return this._MachinesAllocated;
			}
			set
			{
				if ((this._MachinesAllocated != value))
				{
					this._MachinesAllocated = value;
					this.OnPropertyChanged("MachinesAllocated");
				}
			}
		}

		[System.Runtime.Serialization.DataMemberAttribute()]
		public long MemoryAllocated
		{
			get
			{
				return this._MemoryAllocated;
			}
			set
			{
				if ((this._MemoryAllocated != value))
				{
					this._MemoryAllocated = value;
					this.OnPropertyChanged("MemoryAllocated");
				}
			}
		}

		[System.Runtime.Serialization.DataMemberAttribute()]
		public long StorageAllocated
		{
			get
			{
				return this._StorageAllocated;
			}
			set
			{
				if ((this._StorageAllocated != value))
				{
					this._StorageAllocated = value;
					this.OnPropertyChanged("StorageAllocated");
				}
			}
		}

		[System.Runtime.Serialization.DataMemberAttribute()]
		public decimal StorageUsed
		{
			get
			{
				return this._StorageUsed;
			}
			set
			{
				if ((this._StorageUsed != value))
				{
					this._StorageUsed = value;
					this.OnPropertyChanged("StorageUsed");
				}
			}
		}

		[System.Runtime.Serialization.DataMemberAttribute()]
		public decimal StorageSaved
		{
			get
			{
				return this._StorageSaved;
			}
			set
			{
				if ((this._StorageSaved != value))
				{
					this._StorageSaved = value;
					this.OnPropertyChanged("StorageSaved");
				}
			}
		}

		private void OnPropertyChanged(string propertyName)
		{
			System.ComponentModel.PropertyChangedEventHandler handler = this.PropertyChanged;
			if ((handler != null))
			{
				handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
			}
		}
	}

	[System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
	[System.Runtime.Serialization.DataContractAttribute(IsReference = true)]
	[System.Serializable()]
	[DataServiceKey("HostReservationToStorageID")]
	public class HostReservationToStorageStats : System.ComponentModel.INotifyPropertyChanged
	{

		private System.Guid _HostReservationToStorageID;

		private int _MachinesTotal;

		private long _StorageAllocated;

		private System.Nullable<System.Guid> _HostToStorageID;

		private System.Guid _HostReservationID;

		public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;



		[System.Runtime.Serialization.DataMemberAttribute()]
		public System.Guid HostReservationToStorageID
		{
			get
			{
				return this._HostReservationToStorageID;
			}
			set
			{
				if ((this._HostReservationToStorageID != value))
				{
					this._HostReservationToStorageID = value;
					this.OnPropertyChanged("HostReservationToStorageID");
				}
			}
		}

		[System.Runtime.Serialization.DataMemberAttribute()]
		public int MachinesTotal
		{
			get
			{
				return this._MachinesTotal;
			}
			set
			{
				if ((this._MachinesTotal != value))
				{
					this._MachinesTotal = value;
					this.OnPropertyChanged("MachinesTotal");
				}
			}
		}

		[System.Runtime.Serialization.DataMemberAttribute()]
		public long StorageAllocated
		{
			get
			{
				return this._StorageAllocated;
			}
			set
			{
				if ((this._StorageAllocated != value))
				{
					this._StorageAllocated = value;
					this.OnPropertyChanged("StorageAllocated");
				}
			}
		}

		[System.Runtime.Serialization.DataMemberAttribute()]
		public System.Nullable<System.Guid> HostToStorageID
		{
			get
			{
				return this._HostToStorageID;
			}
			set
			{
				if ((this._HostToStorageID != value))
				{
					this._HostToStorageID = value;
					this.OnPropertyChanged("HostToStorageID");
				}
			}
		}

		[System.Runtime.Serialization.DataMemberAttribute()]
		public System.Guid HostReservationID
		{
			get
			{
				return this._HostReservationID;
			}
			set
			{
				if ((this._HostReservationID != value))
				{
					this._HostReservationID = value;
					this.OnPropertyChanged("HostReservationID");
				}
			}
		}

		private void OnPropertyChanged(string propertyName)
		{
			System.ComponentModel.PropertyChangedEventHandler handler = this.PropertyChanged;
			if ((handler != null))
			{
				handler(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
			}
		}
	}
	
}
