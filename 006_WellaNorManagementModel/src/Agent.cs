/*
 * Holds an agent record and its capability records as serializable data objects that notify
 * listeners of changes. Each scalar setter compares the incoming value with the stored field. Only
 * when they differ does it store the value and raise PropertyChanged with the property's name. The
 * child collections and the AgentCapability.Agent back-reference are plain references that raise
 * nothing. Both classes serialize with reference preservation, so an Agent and the capabilities
 * pointing back to it can round-trip without duplication or endless recursion.
 */
using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;

namespace WellaNor.ManagementModel
{
		/// <summary>
		/// Keyed by AgentID for data-service clients. IsReference=true makes the serializer write
		/// each Agent once and emit references for repeats, which the two-way Agent/AgentCapability
		/// links rely on.
		/// </summary>
		[DataContract(IsReference=true)]
		[global::System.Data.Services.Common.DataServiceKey("AgentID")]
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
		[global::System.Serializable()]
		public class Agent : INotifyPropertyChanged
		{
				private Guid _AgentID;
				private string _AgentHostName;
				private string _AgentDescription;
				private string _AgentVersion;
				private string _AgentName;
				private Nullable<Guid> _AgentGeneratedID;
				private Nullable<bool> _AgentAlive;
				private Nullable<long> _WorkItemsProcessed;
				private Nullable<bool> _ManagesAll;
				private Nullable<DateTime> _LastAccessed;
				private Nullable<long> _Flags;
				private string _Text1;
				private string _Text2;

				[DataMember]
				public Guid AgentID
				{
					get { return _AgentID; }
					set
					{				if (_AgentID != value)
					{
						_AgentID = value;
						this.OnPropertyChanged("AgentID");
					}
					}
				}

				[DataMember]
				public string AgentHostName
				{
					get { return _AgentHostName; }
					// String != compares contents ordinally and case-sensitively. Assigning an
					// equal but separate string raises nothing, while changing only case, e.g.
					// "srv" to "SRV", raises AgentHostName.
					set
					{				if (_AgentHostName != value)
					{
						_AgentHostName = value;
						this.OnPropertyChanged("AgentHostName");
					}
					}
				}

				[DataMember]
				public string AgentDescription
				{
					get { return _AgentDescription; }
					set
					{				if (_AgentDescription != value)
					{
						_AgentDescription = value;
						this.OnPropertyChanged("AgentDescription");
					}
					}
				}

				[DataMember]
				public string AgentVersion
				{
					get { return _AgentVersion; }
					set
					{				if (_AgentVersion != value)
					{
						_AgentVersion = value;
						this.OnPropertyChanged("AgentVersion");
					}
					}
				}

				[DataMember]
				public string AgentName
				{
					get { return _AgentName; }
					set
					{				if (_AgentName != value)
					{
						_AgentName = value;
						this.OnPropertyChanged("AgentName");
					}
					}
				}

				[DataMember]
				public Nullable<Guid> AgentGeneratedID
				{
					get { return _AgentGeneratedID; }
					// The lifted Nullable comparison treats two nulls as equal and null against
					// any value as different, so clearing a set value notifies once.
					set
					{				if (_AgentGeneratedID != value)
					{
						_AgentGeneratedID = value;
						this.OnPropertyChanged("AgentGeneratedID");
					}
					}
				}

				[DataMember]
				public Nullable<bool> AgentAlive
				{
					get { return _AgentAlive; }
					set
					{				if (_AgentAlive != value)
					{
						_AgentAlive = value;
						this.OnPropertyChanged("AgentAlive");
					}
					}
				}

				[DataMember]
				public Nullable<long> WorkItemsProcessed
				{
					get { return _WorkItemsProcessed; }
					set
					{				if (_WorkItemsProcessed != value)
					{
						_WorkItemsProcessed = value;
						this.OnPropertyChanged("WorkItemsProcessed");
					}
					}
				}

				[DataMember]
				public Nullable<bool> ManagesAll
				{
					get { return _ManagesAll; }
					set
					{				if (_ManagesAll != value)
					{
						_ManagesAll = value;
						this.OnPropertyChanged("ManagesAll");
					}
					}
				}

				[DataMember]
				public Nullable<DateTime> LastAccessed
				{
					get { return _LastAccessed; }
					// DateTime equality compares ticks only. A value differing from the stored one
					// only in Kind, with the same ticks, counts as unchanged and raises nothing.
					set
					{				if (_LastAccessed != value)
					{
						_LastAccessed = value;
						this.OnPropertyChanged("LastAccessed");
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

				/// <summary>
				/// Starts as an empty collection and the setter ignores null, so Hosts is never
				/// null and callers can add without checking.
				/// </summary>
				private Collection<Host> _Hosts = new Collection<Host>();

				[System.Runtime.Serialization.DataMember()]
				public Collection<Host> Hosts
				{
					get { return _Hosts; }
					// A null assignment is dropped and the previous collection kept. Replacing the
					// collection, or adding and removing items in it, raises no PropertyChanged.
					set { if (value != null)
								_Hosts = value; }
				}

				private Collection<AgentCapability> _AgentCapabilities = new Collection<AgentCapability>();

				[System.Runtime.Serialization.DataMember()]
				public Collection<AgentCapability> AgentCapabilities
				{
					get { return _AgentCapabilities; }
					set { if (value != null)
								_AgentCapabilities = value; }
				}

				private Collection<DataCollectionStatus> _DataCollectionStatuses = new Collection<DataCollectionStatus>();

				[System.Runtime.Serialization.DataMember()]
				public Collection<DataCollectionStatus> DataCollectionStatuses
				{
					get { return _DataCollectionStatuses; }
					set { if (value != null)
								_DataCollectionStatuses = value; }
				}

				public event PropertyChangedEventHandler PropertyChanged;
				/// <summary>
				/// Shared by every scalar setter and called after the field is assigned, so a
				/// handler that reads the property sees the new value.
				/// </summary>
				private void OnPropertyChanged(string propertyName)
				{
						if (this.PropertyChanged != null)
								this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
				}
		}

		/// <summary>
		/// Composite key of AgentID plus AgentCapabilityName, so one agent can hold several
		/// capabilities with different names.
		/// </summary>
		[DataContract(IsReference=true)]
		[global::System.Data.Services.Common.DataServiceKey("AgentID", "AgentCapabilityName")]
		[global::System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
		[global::System.Serializable()]
		public class AgentCapability : INotifyPropertyChanged
		{
				/// <summary>
				/// Nothing here keeps AgentID equal to Agent.AgentID. Assigning the Agent reference
				/// leaves this field untouched, and the reverse holds too.
				/// </summary>
				private Guid _AgentID;
				private string _AgentCapabilityName;
				private string _AgentCapDesc;

				[DataMember]
				public Guid AgentID
				{
					get { return _AgentID; }
					set
					{				if (_AgentID != value)
					{
						_AgentID = value;
						this.OnPropertyChanged("AgentID");
					}
					}
				}

				[DataMember]
				public string AgentCapabilityName
				{
					get { return _AgentCapabilityName; }
					set
					{				if (_AgentCapabilityName != value)
					{
						_AgentCapabilityName = value;
						this.OnPropertyChanged("AgentCapabilityName");
					}
					}
				}

				[DataMember]
				public string AgentCapDesc
				{
					get { return _AgentCapDesc; }
					set
					{				if (_AgentCapDesc != value)
					{
						_AgentCapDesc = value;
						this.OnPropertyChanged("AgentCapDesc");
					}
					}
				}

				/// <summary>
				/// Auto-property, so assigning it raises no PropertyChanged, unlike the scalar
				/// members.
				/// </summary>
				[DataMember]
				public Agent Agent { get; set; }

				public event PropertyChangedEventHandler PropertyChanged;
				private void OnPropertyChanged(string propertyName)
				{
						if (this.PropertyChanged != null)
								this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
				}
		}
}
