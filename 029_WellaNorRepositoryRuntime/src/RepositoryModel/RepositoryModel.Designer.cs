using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Data.EntityClient;
using System.Data.Objects;
using System.Data.Objects.DataClasses;
using System.Runtime.Serialization;
using System.ServiceModel;
using System.Xml.Serialization;
namespace WellaNor.Repository.Runtime.RepositoryModel
{
	/// <summary>
	/// No Metadata Documentation available.
	/// </summary>
	[GeneratedCodeAttribute("WellaNor.Repository", "0.0.0.0"),
	 EdmEntityTypeAttribute(NamespaceName="WellaNor.Repository.RepositoryModel", Name="WorkflowHistoryResult")]
	[Serializable(), DataContractAttribute(IsReference=true, Namespace="http://schemas.datacontract.org/2004/07/WellaNor.Repository.RepositoryModel")]
	public partial class WorkflowHistoryResult : EntityObject
	{
		/// <summary>
		/// Create a new WorkflowHistoryResult object.
		/// </summary>
		/// <param name="id">Initial value of the Id property.</param>
		public static WorkflowHistoryResult CreateWorkflowHistoryResult(global::System.Int32 id)
		{
			WorkflowHistoryResult workflowHistoryResult = new WorkflowHistoryResult();
			workflowHistoryResult.Id = id;
			return workflowHistoryResult;
		}
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
		[DataMemberAttribute()]
		public global::System.Int32 Id
		{
			get
			{
				return _Id;
			}
			set
			{
				if (_Id != value)
				{
					OnIdChanging(value);
					ReportPropertyChanging("Id");
					_Id = StructuralObject.SetValidValue(value);
					ReportPropertyChanged("Id");
					OnIdChanged();
				}
			}
		}
		private global::System.Int32 _Id;
		partial void OnIdChanging(global::System.Int32 value);
		partial void OnIdChanged();
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[DataMemberAttribute()]
		public Nullable<global::System.Int32> DEMId
		{
			get
			{
				return _DEMId;
			}
			set
			{
				OnDEMIdChanging(value);
				ReportPropertyChanging("DEMId");
				_DEMId = StructuralObject.SetValidValue(value);
				ReportPropertyChanged("DEMId");
				OnDEMIdChanged();
			}
		}
		private Nullable<global::System.Int32> _DEMId;
		partial void OnDEMIdChanging(Nullable<global::System.Int32> value);
		partial void OnDEMIdChanged();

		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[DataMemberAttribute()]
		public global::System.String DEMName
		{
			get
			{
				return _DEMName;
			}
			set
			{
				OnDEMNameChanging(value);
				ReportPropertyChanging("DEMName");
				_DEMName = StructuralObject.SetValidValue(value, true);
				ReportPropertyChanged("DEMName");
				OnDEMNameChanged();
			}
		}
		private global::System.String _DEMName;
		partial void OnDEMNameChanging(global::System.String value);
		partial void OnDEMNameChanged();

		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[DataMemberAttribute()]
		public Nullable<global::System.DateTime> ClaimedDatetime
		{
			get
			{
				return _ClaimedDatetime;
			}
			set
			{
				OnClaimedDatetimeChanging(value);
				ReportPropertyChanging("ClaimedDatetime");
				_ClaimedDatetime = StructuralObject.SetValidValue(value);
				ReportPropertyChanged("ClaimedDatetime");
				OnClaimedDatetimeChanged();
			}
		}
		private Nullable<global::System.DateTime> _ClaimedDatetime;
		partial void OnClaimedDatetimeChanging(Nullable<global::System.DateTime> value);
		partial void OnClaimedDatetimeChanged();

		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[DataMemberAttribute()]
		public Nullable<global::System.DateTime> CompletedDatetime
		{
			get
			{
				return _CompletedDatetime;
			}
			set
			{
				OnCompletedDatetimeChanging(value);
				ReportPropertyChanging("CompletedDatetime");
				_CompletedDatetime = StructuralObject.SetValidValue(value);
				ReportPropertyChanged("CompletedDatetime");
				OnCompletedDatetimeChanged();
			}
		}
		private Nullable<global::System.DateTime> _CompletedDatetime;
		partial void OnCompletedDatetimeChanging(Nullable<global::System.DateTime> value);
		partial void OnCompletedDatetimeChanged();

		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[DataMemberAttribute()]
		public Nullable<global::System.Int16> ResultCode
		{
			get
			{
				return _ResultCode;
			}
			set
			{
				OnResultCodeChanging(value);
				ReportPropertyChanging("ResultCode");
				_ResultCode = StructuralObject.SetValidValue(value);
				ReportPropertyChanged("ResultCode");
				OnResultCodeChanged();
			}
		}
		private Nullable<global::System.Int16> _ResultCode;
		partial void OnResultCodeChanging(Nullable<global::System.Int16> value);
		partial void OnResultCodeChanged();

		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[DataMemberAttribute()]
		public global::System.String ResultText
		{
			get
			{
				return _ResultText;
			}
			set
			{
				OnResultTextChanging(value);
				ReportPropertyChanging("ResultText");
				_ResultText = StructuralObject.SetValidValue(value, true);
				ReportPropertyChanged("ResultText");
				OnResultTextChanged();
			}
		}
		private global::System.String _ResultText;
		partial void OnResultTextChanging(global::System.String value);
		partial void OnResultTextChanged();

		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[DataMemberAttribute()]
		public Nullable<global::System.Int32> TrackingLogItemId
		{
			get
			{
				return _TrackingLogItemId;
			}
			set
			{
				OnTrackingLogItemIdChanging(value);
				ReportPropertyChanging("TrackingLogItemId");
				_TrackingLogItemId = StructuralObject.SetValidValue(value);
				ReportPropertyChanged("TrackingLogItemId");
				OnTrackingLogItemIdChanged();
			}
		}
		private Nullable<global::System.Int32> _TrackingLogItemId;
		partial void OnTrackingLogItemIdChanging(Nullable<global::System.Int32> value);
		partial void OnTrackingLogItemIdChanged();

		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[EdmRelationshipNavigationPropertyAttribute("WellaNor.Repository.RepositoryModel", "FK_WorkflowInstances_WorkflowHistoryResults_WorkflowHistoryResultId", "WorkflowInstance")]
		[XmlIgnoreAttribute()]
		[SoapIgnoreAttribute()]
		[DataMemberAttribute()]
		public EntityCollection<global::WellaNor.Repository.Runtime.RepositoryModel.WorkflowInstance> WorkflowInstances
		{
			get
			{
				return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<global::WellaNor.Repository.Runtime.RepositoryModel.WorkflowInstance>("WellaNor.Repository.RepositoryModel.FK_WorkflowInstances_WorkflowHistoryResults_WorkflowHistoryResultId", "WorkflowInstance");
			}
			set
			{
				if ((value != null))
				{
					((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<global::WellaNor.Repository.Runtime.RepositoryModel.WorkflowInstance>("WellaNor.Repository.RepositoryModel.FK_WorkflowInstances_WorkflowHistoryResults_WorkflowHistoryResultId", "WorkflowInstance", value);
				}
			}
		}
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[EdmRelationshipNavigationPropertyAttribute("WellaNor.Repository.RepositoryModel", "FK_WorkflowHistoryResults_WorkflowHistoryInstances_WorkflowHistoryInstanceId", "WorkflowHistoryInstance")]
		[XmlIgnoreAttribute()]
		[SoapIgnoreAttribute()]
		[DataMemberAttribute()]
		public global::WellaNor.Repository.Runtime.RepositoryModel.WorkflowHistoryInstance WorkflowHistoryInstance
		{
			get
			{
				return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<global::WellaNor.Repository.Runtime.RepositoryModel.WorkflowHistoryInstance>("WellaNor.Repository.RepositoryModel.FK_WorkflowHistoryResults_WorkflowHistoryInstances_WorkflowHistoryInstanceId", "WorkflowHistoryInstance").Value;
			}
			set
			{
				((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<global::WellaNor.Repository.Runtime.RepositoryModel.WorkflowHistoryInstance>("WellaNor.Repository.RepositoryModel.FK_WorkflowHistoryResults_WorkflowHistoryInstances_WorkflowHistoryInstanceId", "WorkflowHistoryInstance").Value = value;
			}
		}
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[BrowsableAttribute(false)]
		[DataMemberAttribute()]
		public EntityReference<global::WellaNor.Repository.Runtime.RepositoryModel.WorkflowHistoryInstance> WorkflowHistoryInstanceReference
		{
			get
			{
				return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<global::WellaNor.Repository.Runtime.RepositoryModel.WorkflowHistoryInstance>("WellaNor.Repository.RepositoryModel.FK_WorkflowHistoryResults_WorkflowHistoryInstances_WorkflowHistoryInstanceId", "WorkflowHistoryInstance");
			}
			set
			{
				if ((value != null))
				{
					((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<global::WellaNor.Repository.Runtime.RepositoryModel.WorkflowHistoryInstance>("WellaNor.Repository.RepositoryModel.FK_WorkflowHistoryResults_WorkflowHistoryInstances_WorkflowHistoryInstanceId", "WorkflowHistoryInstance", value);
				}
			}
		}
	}
	/// <summary>
	/// No Metadata Documentation available.
	/// </summary>
	[GeneratedCodeAttribute("WellaNor.Repository", "0.0.0.0"),
	 EdmEntityTypeAttribute(NamespaceName="WellaNor.Repository.RepositoryModel", Name="WorkflowInstance")]
	[Serializable(), DataContractAttribute(IsReference=true, Namespace="http://schemas.datacontract.org/2004/07/WellaNor.Repository.RepositoryModel")]
	public partial class WorkflowInstance : EntityObject
	{
		/// <summary>
		/// Create a new WorkflowInstance object.
		/// </summary>
		/// <param name="id">Initial value of the Id property.</param>
		/// <param name="executionState">Initial value of the ExecutionState property.</param>
		/// <param name="createdDatetime">Initial value of the CreatedDatetime property.</param>
		public static WorkflowInstance CreateWorkflowInstance(global::System.Int32 id, global::System.Int16 executionState, global::System.DateTime createdDatetime)
		{
			WorkflowInstance workflowInstance = new WorkflowInstance();
			workflowInstance.Id = id;
			workflowInstance.ExecutionState = executionState;
			workflowInstance.CreatedDatetime = createdDatetime;
			return workflowInstance;
		}
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
		[DataMemberAttribute()]
		public global::System.Int32 Id
		{
			get
			{
				return _Id;
			}
			set
			{
				if (_Id != value)
				{
					OnIdChanging(value);
					ReportPropertyChanging("Id");
					_Id = StructuralObject.SetValidValue(value);
					ReportPropertyChanged("Id");
					OnIdChanged();
				}
			}
		}
		private global::System.Int32 _Id;
		partial void OnIdChanging(global::System.Int32 value);
		partial void OnIdChanged();

		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[DataMemberAttribute()]
		public global::System.String TriggeringUser
		{
			get
			{
				return _TriggeringUser;
			}
			set
			{
				OnTriggeringUserChanging(value);
				ReportPropertyChanging("TriggeringUser");
				_TriggeringUser = StructuralObject.SetValidValue(value, true);
				ReportPropertyChanged("TriggeringUser");
				OnTriggeringUserChanged();
			}
		}
		private global::System.String _TriggeringUser;
		partial void OnTriggeringUserChanging(global::System.String value);
		partial void OnTriggeringUserChanged();

		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
		[DataMemberAttribute()]
		public global::System.Int16 ExecutionState
		{
			get
			{
				return _ExecutionState;
			}
			set
			{
				OnExecutionStateChanging(value);
				ReportPropertyChanging("ExecutionState");
				_ExecutionState = StructuralObject.SetValidValue(value);
				ReportPropertyChanged("ExecutionState");
				OnExecutionStateChanged();
			}
		}
		private global::System.Int16 _ExecutionState;
		partial void OnExecutionStateChanging(global::System.Int16 value);
		partial void OnExecutionStateChanged();

		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
		[DataMemberAttribute()]
		public global::System.DateTime CreatedDatetime
		{
			get
			{
				return _CreatedDatetime;
			}
			set
			{
				OnCreatedDatetimeChanging(value);
				ReportPropertyChanging("CreatedDatetime");
				_CreatedDatetime = StructuralObject.SetValidValue(value);
				ReportPropertyChanged("CreatedDatetime");
				OnCreatedDatetimeChanged();
			}
		}
		private global::System.DateTime _CreatedDatetime;
		partial void OnCreatedDatetimeChanging(global::System.DateTime value);
		partial void OnCreatedDatetimeChanged();

		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[DataMemberAttribute()]
		public Nullable<global::System.DateTime> ClaimedDatetime
		{
			get
			{
				return _ClaimedDatetime;
			}
			set
			{
				OnClaimedDatetimeChanging(value);
				ReportPropertyChanging("ClaimedDatetime");
				_ClaimedDatetime = StructuralObject.SetValidValue(value);
				ReportPropertyChanged("ClaimedDatetime");
				OnClaimedDatetimeChanged();
			}
		}
		private Nullable<global::System.DateTime> _ClaimedDatetime;
		partial void OnClaimedDatetimeChanging(Nullable<global::System.DateTime> value);
		partial void OnClaimedDatetimeChanged();

		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[DataMemberAttribute()]
		public Nullable<global::System.Guid> DEMSessionId
		{
			get
			{
				return _DEMSessionId;
			}
			set
			{
				OnDEMSessionIdChanging(value);
				ReportPropertyChanging("DEMSessionId");
				_DEMSessionId = StructuralObject.SetValidValue(value);
				ReportPropertyChanged("DEMSessionId");
				OnDEMSessionIdChanged();
			}
		}
		private Nullable<global::System.Guid> _DEMSessionId;
		partial void OnDEMSessionIdChanging(Nullable<global::System.Guid> value);
		partial void OnDEMSessionIdChanged();

		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[EdmRelationshipNavigationPropertyAttribute("WellaNor.Repository.RepositoryModel", "FK_WorkflowInstances_DEMs_DEMId", "DEM")]
		[XmlIgnoreAttribute()]
		[SoapIgnoreAttribute()]
		[DataMemberAttribute()]
		public global::WellaNor.Repository.Runtime.RepositoryModel.DEM DEM
		{
			get
			{
				return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<global::WellaNor.Repository.Runtime.RepositoryModel.DEM>("WellaNor.Repository.RepositoryModel.FK_WorkflowInstances_DEMs_DEMId", "DEM").Value;
			}
			set
			{
				((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<global::WellaNor.Repository.Runtime.RepositoryModel.DEM>("WellaNor.Repository.RepositoryModel.FK_WorkflowInstances_DEMs_DEMId", "DEM").Value = value;
			}
		}
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[BrowsableAttribute(false)]
		[DataMemberAttribute()]
		public EntityReference<global::WellaNor.Repository.Runtime.RepositoryModel.DEM> DEMReference
		{
			get
			{
				return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<global::WellaNor.Repository.Runtime.RepositoryModel.DEM>("WellaNor.Repository.RepositoryModel.FK_WorkflowInstances_DEMs_DEMId", "DEM");
			}
			set
			{
				if ((value != null))
				{
					((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<global::WellaNor.Repository.Runtime.RepositoryModel.DEM>("WellaNor.Repository.RepositoryModel.FK_WorkflowInstances_DEMs_DEMId", "DEM", value);
				}
			}
		}
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[EdmRelationshipNavigationPropertyAttribute("WellaNor.Repository.RepositoryModel", "FK_WorkflowInstances_WorkflowHistoryResults_WorkflowHistoryResultId", "WorkflowHistoryResult")]
		[XmlIgnoreAttribute()]
		[SoapIgnoreAttribute()]
		[DataMemberAttribute()]
		public global::WellaNor.Repository.Runtime.RepositoryModel.WorkflowHistoryResult WorkflowHistoryResult
		{
			get
			{
				return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<global::WellaNor.Repository.Runtime.RepositoryModel.WorkflowHistoryResult>("WellaNor.Repository.RepositoryModel.FK_WorkflowInstances_WorkflowHistoryResults_WorkflowHistoryResultId", "WorkflowHistoryResult").Value;
			}
			set
			{
				((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<global::WellaNor.Repository.Runtime.RepositoryModel.WorkflowHistoryResult>("WellaNor.Repository.RepositoryModel.FK_WorkflowInstances_WorkflowHistoryResults_WorkflowHistoryResultId", "WorkflowHistoryResult").Value = value;
			}
		}
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[BrowsableAttribute(false)]
		[DataMemberAttribute()]
		public EntityReference<global::WellaNor.Repository.Runtime.RepositoryModel.WorkflowHistoryResult> WorkflowHistoryResultReference
		{
			get
			{
				return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<global::WellaNor.Repository.Runtime.RepositoryModel.WorkflowHistoryResult>("WellaNor.Repository.RepositoryModel.FK_WorkflowInstances_WorkflowHistoryResults_WorkflowHistoryResultId", "WorkflowHistoryResult");
			}
			set
			{
				if ((value != null))
				{
					((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<global::WellaNor.Repository.Runtime.RepositoryModel.WorkflowHistoryResult>("WellaNor.Repository.RepositoryModel.FK_WorkflowInstances_WorkflowHistoryResults_WorkflowHistoryResultId", "WorkflowHistoryResult", value);
				}
			}
		}
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[EdmRelationshipNavigationPropertyAttribute("WellaNor.Repository.RepositoryModel", "FK_WorkflowInstanceArguments_WorkflowInstances_WorkflowInstanceId", "WorkflowInstanceArgument")]
		[SoapIgnoreAttribute()]
		[XmlIgnoreAttribute()]
		[DataMemberAttribute()]
		public EntityCollection<global::WellaNor.Repository.Runtime.RepositoryModel.WorkflowInstanceArgument> WorkflowInstanceArguments
		{
			get
			{
				return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<global::WellaNor.Repository.Runtime.RepositoryModel.WorkflowInstanceArgument>("WellaNor.Repository.RepositoryModel.FK_WorkflowInstanceArguments_WorkflowInstances_WorkflowI" +
						"nstanceId", "WorkflowInstanceArgument");
			}
			set
			{
				if ((value != null))
				{
					((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<global::WellaNor.Repository.Runtime.RepositoryModel.WorkflowInstanceArgument>("WellaNor.Repository.RepositoryModel.FK_WorkflowInstanceArguments_WorkflowInstances_WorkflowI" +
							"nstanceId", "WorkflowInstanceArgument", value);
				}
			}
		}
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[EdmRelationshipNavigationPropertyAttribute("WellaNor.Repository.RepositoryModel", "WorkflowInstanceSkills", "Skill")]
		[SoapIgnoreAttribute()]
		[XmlIgnoreAttribute()]
		[DataMemberAttribute()]
		public EntityCollection<global::WellaNor.Repository.Runtime.RepositoryModel.Skill> Skills
		{
			get
			{
				return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<global::WellaNor.Repository.Runtime.RepositoryModel.Skill>("WellaNor.Repository.RepositoryModel.WorkflowInstanceSkills", "Skill");
			}
			set
			{
				if ((value != null))
				{
					((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<global::WellaNor.Repository.Runtime.RepositoryModel.Skill>("WellaNor.Repository.RepositoryModel.WorkflowInstanceSkills", "Skill", value);
				}
			}
		}
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[EdmRelationshipNavigationPropertyAttribute("WellaNor.Repository.RepositoryModel", "FK_WorkflowSchedules_WorkflowInstances_WorkflowInstanceId", "WorkflowSchedule")]
		[XmlIgnoreAttribute()]
		[SoapIgnoreAttribute()]
		[DataMemberAttribute()]
		public global::WellaNor.Repository.Runtime.RepositoryModel.WorkflowSchedule WorkflowSchedule
		{
			get
			{
				return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<global::WellaNor.Repository.Runtime.RepositoryModel.WorkflowSchedule>("WellaNor.Repository.RepositoryModel.FK_WorkflowSchedules_WorkflowInstances_WorkflowInstanceId", "WorkflowSchedule").Value;
			}
			set
			{
				((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<global::WellaNor.Repository.Runtime.RepositoryModel.WorkflowSchedule>("WellaNor.Repository.RepositoryModel.FK_WorkflowSchedules_WorkflowInstances_WorkflowInstanceId", "WorkflowSchedule").Value = value;
			}
		}
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[BrowsableAttribute(false)]
		[DataMemberAttribute()]
		public EntityReference<global::WellaNor.Repository.Runtime.RepositoryModel.WorkflowSchedule> WorkflowScheduleReference
		{
			get
			{
				return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<global::WellaNor.Repository.Runtime.RepositoryModel.WorkflowSchedule>("WellaNor.Repository.RepositoryModel.FK_WorkflowSchedules_WorkflowInstances_WorkflowInstanceId", "WorkflowSchedule");
			}
			set
			{
				if ((value != null))
				{
					((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<global::WellaNor.Repository.Runtime.RepositoryModel.WorkflowSchedule>("WellaNor.Repository.RepositoryModel.FK_WorkflowSchedules_WorkflowInstances_WorkflowInstanceId", "WorkflowSchedule", value);
				}
			}
		}
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[EdmRelationshipNavigationPropertyAttribute("WellaNor.Repository.RepositoryModel", "FK_WorkflowInstances_WorkflowDefinitions_WorkflowDefinitionId", "WorkflowDefinition")]
		[XmlIgnoreAttribute()]
		[SoapIgnoreAttribute()]
		[DataMemberAttribute()]
		public global::WellaNor.Repository.Runtime.RepositoryModel.WorkflowDefinition WorkflowDefinition
		{
			get
			{
				return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<global::WellaNor.Repository.Runtime.RepositoryModel.WorkflowDefinition>("WellaNor.Repository.RepositoryModel.FK_WorkflowInstances_WorkflowDefinitions_WorkflowDefinitionId", "WorkflowDefinition").Value;
			}
			set
			{
				((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<global::WellaNor.Repository.Runtime.RepositoryModel.WorkflowDefinition>("WellaNor.Repository.RepositoryModel.FK_WorkflowInstances_WorkflowDefinitions_WorkflowDefinitionId", "WorkflowDefinition").Value = value;
			}
		}
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[BrowsableAttribute(false)]
		[DataMemberAttribute()]
		public EntityReference<global::WellaNor.Repository.Runtime.RepositoryModel.WorkflowDefinition> WorkflowDefinitionReference
		{
			get
			{
				return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<global::WellaNor.Repository.Runtime.RepositoryModel.WorkflowDefinition>("WellaNor.Repository.RepositoryModel.FK_WorkflowInstances_WorkflowDefinitions_WorkflowDefinitionId", "WorkflowDefinition");
			}
			set
			{
				if ((value != null))
				{
					((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<global::WellaNor.Repository.Runtime.RepositoryModel.WorkflowDefinition>("WellaNor.Repository.RepositoryModel.FK_WorkflowInstances_WorkflowDefinitions_WorkflowDefinitionId", "WorkflowDefinition", value);
				}
			}
		}
	}
}
