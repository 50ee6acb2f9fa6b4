/*
 * Holds a host-name prefix record, with a machine counter and a number width, plus the
 * provisioning groups linked to it, as a serializable data object. Scalar setters store the value
 * and raise PropertyChanged only when it differs. The collection is never null and changes to it
 * raise nothing.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;

namespace WellaNor.ManagementModel
{
		[DataContract(IsReference=true)]
		[global::System.Data.Services.Common.DataServiceKey("HostnamePrefixID")]
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
		[global::System.Serializable()]
		public class HostNamePrefix : INotifyPropertyChanged
		{
				private Guid _HostnamePrefixID;
				private string _MachinePrefix;
				/// <summary>
				/// Plain int with no range check. Zero or negative values are stored as given, and
				/// nothing in this class increments the counter.
				/// </summary>
				private int _NextMachineNo;
				private int _MachineNumberLength;

				[DataMember]
				public Guid HostnamePrefixID
				{
					get { return _HostnamePrefixID; }
					set
					{				if (_HostnamePrefixID != value)
					{
						_HostnamePrefixID = value;
						this.OnPropertyChanged("HostnamePrefixID");
					}
					}
				}

				[DataMember]
				public string MachinePrefix
				{
					get { return _MachinePrefix; }
					set
					{				if (_MachinePrefix != value)
					{
						_MachinePrefix = value;
						this.OnPropertyChanged("MachinePrefix");
					}
					}
				}

				[DataMember]
				public int NextMachineNo
				{
					get { return _NextMachineNo; }
					// Assigning 5 and then 5 again raises nothing. Going from 5 to 6 raises
					// NextMachineNo once.
					set
					{				if (_NextMachineNo != value)
					{
						_NextMachineNo = value;
						this.OnPropertyChanged("NextMachineNo");
					}
					}
				}

				[DataMember]
				public int MachineNumberLength
				{
					get { return _MachineNumberLength; }
					set
					{				if (_MachineNumberLength != value)
					{
						_MachineNumberLength = value;
						this.OnPropertyChanged("MachineNumberLength");
					}
					}
				}

				private Collection<ProvisioningGroup> _ProvisioningGroups = new Collection<ProvisioningGroup>();

				[System.Runtime.Serialization.DataMember()]
				public Collection<ProvisioningGroup> ProvisioningGroups
				{
					get { return _ProvisioningGroups; }
					// A null assignment is ignored, so the collection starts empty and stays
					// non-null.
					set { if (value != null)
								_ProvisioningGroups = value; }
				}

				public event PropertyChangedEventHandler PropertyChanged;
				private void OnPropertyChanged(string propertyName)
				{
						if (this.PropertyChanged != null)
								this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
				}
		}
}
