/*
 * Holds storage records and the host-to-storage links as serializable data objects that notify
 * listeners of changes. Each scalar setter stores the value and raises PropertyChanged only when
 * it differs from what is stored. Navigation references such as ManagementEndpoint, Host and
 * Storage are auto-properties that raise nothing. Every child collection is created empty and its
 * setter ignores null, so it can be read and added to without a null check. Reference preservation
 * lets a Storage and its HostToStorage items point at each other and still serialize.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;

namespace WellaNor.ManagementModel
{
		/// <summary>
		/// Keyed by StorageID. StorageUniqueID is a separate string and is not part of the key.
		/// </summary>
		[DataContract(IsReference=true)]
		[global::System.Data.Services.Common.DataServiceKey("StorageID")]
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
		[global::System.Serializable()]
		public class Storage : INotifyPropertyChanged
		{
				private Guid _StorageID;
				private string _StorageUniqueID;
				private string _StorageDevice;
				/// <summary>
				/// Both capacities are nullable longs stored as given, and neither is checked
				/// against the other here.
				/// </summary>
				private Nullable<long> _StorageTotalCapacityGB;
				private Nullable<long> _StorageFreeCapacityGB;
				/// <summary>
				/// Non-nullable byte, so only 0 to 255 can be held, and an unassigned record
				/// carries the type default of 0 rather than null.
				/// </summary>
				private byte _StorageTypeID;
				private string _StorageName;
				private Nullable<long> _Flags;
				private string _Text1;
				private string _Text2;
				private Nullable<bool> _IsFileLevelCloneInstalled;
				private Nullable<decimal> _VolumeSaving;

				[DataMember]
				public Guid StorageID
				{
					get { return _StorageID; }
					set
					{				if (_StorageID != value)
					{
						_StorageID = value;
						this.OnPropertyChanged("StorageID");
					}
					}
				}

				[DataMember]
				public string StorageUniqueID
				{
					get { return _StorageUniqueID; }
					set
					{				if (_StorageUniqueID != value)
					{
						_StorageUniqueID = value;
						this.OnPropertyChanged("StorageUniqueID");
					}
					}
				}

				[DataMember]
				public string StorageDevice
				{
					get { return _StorageDevice; }
					set
					{				if (_StorageDevice != value)
					{
						_StorageDevice = value;
						this.OnPropertyChanged("StorageDevice");
					}
					}
				}

				[DataMember]
				public Nullable<long> StorageTotalCapacityGB
				{
					get { return _StorageTotalCapacityGB; }
					set
					{				if (_StorageTotalCapacityGB != value)
					{
						_StorageTotalCapacityGB = value;
						this.OnPropertyChanged("StorageTotalCapacityGB");
					}
					}
				}

				[DataMember]
				public Nullable<long> StorageFreeCapacityGB
				{
					get { return _StorageFreeCapacityGB; }
					set
					{				if (_StorageFreeCapacityGB != value)
					{
						_StorageFreeCapacityGB = value;
						this.OnPropertyChanged("StorageFreeCapacityGB");
					}
					}
				}

				[DataMember]
				public byte StorageTypeID
				{
					get { return _StorageTypeID; }
					set
					{				if (_StorageTypeID != value)
					{
						_StorageTypeID = value;
						this.OnPropertyChanged("StorageTypeID");
					}
					}
				}

				[DataMember]
				public string StorageName
				{
					get { return _StorageName; }
					set
					{				if (_StorageName != value)
					{
						_StorageName = value;
						this.OnPropertyChanged("StorageName");
					}
					}
				}

				[DataMember]
				public Nullable<long> Flags
				{
					get { return _Flags; }
					set
					{				if (_Flags != value)
					{
						_Flags = value;
						this.OnPropertyChanged("Flags");
					}
					}
				}

				[DataMember]
				public string Text1
				{
					get { return _Text1; }
					set
					{				if (_Text1 != value)
					{
						_Text1 = value;
						this.OnPropertyChanged("Text1");
					}
					}
				}

				[DataMember]
				public string Text2
				{
					get { return _Text2; }
					set
					{				if (_Text2 != value)
					{
						_Text2 = value;
						this.OnPropertyChanged("Text2");
					}
					}
				}

				[DataMember]
				public Nullable<bool> IsFileLevelCloneInstalled
				{
					get { return _IsFileLevelCloneInstalled; }
					set
					{				if (_IsFileLevelCloneInstalled != value)
					{
						_IsFileLevelCloneInstalled = value;
						this.OnPropertyChanged("IsFileLevelCloneInstalled");
					}
					}
				}

				[DataMember]
				public Nullable<decimal> VolumeSaving
				{
					get { return _VolumeSaving; }
					// Decimal equality ignores scale, so changing 1.0 to 1.00 counts as unchanged
					// and raises nothing. Going from null to 0 does raise VolumeSaving.
					set
					{				if (_VolumeSaving != value)
					{
						_VolumeSaving = value;
						this.OnPropertyChanged("VolumeSaving");
					}
					}
				}

				private Collection<HostToStorage> _HostToStorages = new Collection<HostToStorage>();

				[System.Runtime.Serialization.DataMember()]
				public Collection<HostToStorage> HostToStorages
				{
					get { return _HostToStorages; }
					// A null assignment keeps the current collection, and swapping in a new
					// collection raises no PropertyChanged.
					set { if (value != null)
								_HostToStorages = value; }
				}

				[DataMember]
				public ManagementEndpoint ManagementEndpoint { get; set; }

				public event PropertyChangedEventHandler PropertyChanged;
				private void OnPropertyChanged(string propertyName)
				{
						if (this.PropertyChanged != null)
								this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
				}
		}

		/// <summary>
		/// Links one Host to one Storage under its own HostToStorageID key. There are no host or
		/// storage id fields here, so the link is carried only by the Host and Storage object
		/// references.
		/// </summary>
		[DataContract(IsReference=true)]
		[global::System.Data.Services.Common.DataServiceKey("HostToStorageID")]
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
		[global::System.Serializable()]
		public class HostToStorage : INotifyPropertyChanged
		{
				private Guid _HostToStorageID;
				/// <summary>
				/// Stored exactly as given, so paths differing only in case or in a trailing
				/// separator count as changes and notify.
				/// </summary>
				private string _StoragePath;
				private Nullable<long> _Flags;

				[DataMember]
				public Guid HostToStorageID
				{
					get { return _HostToStorageID; }
					set
					{				if (_HostToStorageID != value)
					{
						_HostToStorageID = value;
						this.OnPropertyChanged("HostToStorageID");
					}
					}
				}

				[DataMember]
				public string StoragePath
				{
					get { return _StoragePath; }
					set
					{				if (_StoragePath != value)
					{
						_StoragePath = value;
						this.OnPropertyChanged("StoragePath");
					}
					}
				}

				[DataMember]
				public Nullable<long> Flags
				{
					get { return _Flags; }
					set
					{				if (_Flags != value)
					{
						_Flags = value;
						this.OnPropertyChanged("Flags");
					}
					}
				}

				/// <summary>
				/// Setting Host or Storage does not add this link to Storage.HostToStorages or to
				/// any host collection. Both sides stay in step only if the caller assigns both.
				/// </summary>
				[DataMember]
				public Host Host { get; set; }

				[DataMember]
				public Storage Storage { get; set; }

				/// <summary>
				/// Starts empty, and a null assignment keeps the current collection, so this is
				/// never null.
				/// </summary>
				private Collection<HostReservationToStorage> _HostReservationToStorages = new Collection<HostReservationToStorage>();

				[System.Runtime.Serialization.DataMember()]
				public Collection<HostReservationToStorage> HostReservationToStorages
				{
					get { return _HostReservationToStorages; }
					set { if (value != null)
								_HostReservationToStorages = value; }
				}

				private Collection<VMDiskHardware> _VMDiskHardware = new Collection<VMDiskHardware>();

				[System.Runtime.Serialization.DataMember()]
				public Collection<VMDiskHardware> VMDiskHardware
				{
					get { return _VMDiskHardware; }
					set { if (value != null)
								_VMDiskHardware = value; }
				}

				/// <summary>
				/// Both cost-profile and reservation-policy references may be null, and assigning
				/// either raises no event.
				/// </summary>
				[DataMember]
				public StorageCostProfile StorageCostProfile { get; set; }

				[DataMember]
				public HostStorageReservationPolicy HostStorageReservationPolicy { get; set; }

				public event PropertyChangedEventHandler PropertyChanged;
				/// <summary>
				/// Called only by the scalar setters, after the field is assigned, so listeners
				/// reading the property see the new value.
				/// </summary>
				private void OnPropertyChanged(string propertyName)
				{
						if (this.PropertyChanged != null)
								this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
				}
		}
}
