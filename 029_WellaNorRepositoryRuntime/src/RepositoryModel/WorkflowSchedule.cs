namespace WellaNor.Repository.Runtime.RepositoryModel {
	using System;
	using System.CodeDom.Compiler;
	using System.Data.Objects.DataClasses;
	using System.Runtime.Serialization;
	using System.Xml.Serialization;
	using System.Diagnostics.CodeAnalysis;
	using Runtime;
	using System.ComponentModel;

/// <summary>
/// No Metadata Documentation available.
/// </summary>
[EdmEntityTypeAttribute(NamespaceName="WellaNor.Repository.RepositoryModel", Name="WorkflowSchedule")]
[Serializable()]
[DataContractAttribute(IsReference=true, Namespace="http://schemas.datacontract.org/2004/07/WellaNor.Repository.RepositoryModel")]
[GeneratedCode("WellaNor.Repository", "0.0.0.0")]
public partial class WorkflowSchedule : EntityObject
{
	/// <summary>
	/// Create a new WorkflowSchedule object.
	/// </summary>
	/// <param name="id">Initial value of the Id property.</param>
	/// <param name="name">Initial value of the Name property.</param>
	/// <param name="description">Initial value of the Description property.</param>
	/// <param name="isActive">Initial value of the IsActive property.</param>
	/// <param name="isSystemGenerated">Initial value of the IsSystemGenerated property.</param>
	public static WorkflowSchedule CreateWorkflowSchedule(global::System.Int32 id, global::System.String name, global::System.String description, global::System.Boolean isActive, global::System.Boolean isSystemGenerated)
	{
		WorkflowSchedule workflowSchedule = new WorkflowSchedule();
		workflowSchedule.Id = id;
		workflowSchedule.Name = name;
		workflowSchedule.Description = description;
		workflowSchedule.IsActive = isActive;
		workflowSchedule.IsSystemGenerated = isSystemGenerated;
		return workflowSchedule;
	}
	#region Primitive Properties
	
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
	[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
	[DataMemberAttribute()]
	public global::System.String Name
	{
		get
		{
			return _Name;
		}
		set
		{
			OnNameChanging(value);
			ReportPropertyChanging("Name");
			_Name = StructuralObject.SetValidValue(value, false);
			ReportPropertyChanged("Name");
			OnNameChanged();
		}
	}
	private global::System.String _Name;
	partial void OnNameChanging(global::System.String value);
	partial void OnNameChanged();
	
	/// <summary>
	/// No Metadata Documentation available.
	/// </summary>
	[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
	[DataMemberAttribute()]
	public global::System.String Description
	{
		get
		{
			return _Description;
		}
		set
		{
			OnDescriptionChanging(value);
			ReportPropertyChanging("Description");
			_Description = StructuralObject.SetValidValue(value, false);
			ReportPropertyChanged("Description");
			OnDescriptionChanged();
		}
	}
	private global::System.String _Description;
	partial void OnDescriptionChanging(global::System.String value);
	partial void OnDescriptionChanged();
	
	/// <summary>
	/// No Metadata Documentation available.
	/// </summary>
	[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
	[DataMemberAttribute()]
	public Nullable<global::System.DateTime> NextRunDatetime
	{
		get
		{
			return _NextRunDatetime;
		}
		set
		{
			OnNextRunDatetimeChanging(value);
			ReportPropertyChanging("NextRunDatetime");
			_NextRunDatetime = StructuralObject.SetValidValue(value);
			ReportPropertyChanged("NextRunDatetime");
			OnNextRunDatetimeChanged();
		}
	}
	private Nullable<global::System.DateTime> _NextRunDatetime;
	partial void OnNextRunDatetimeChanging(Nullable<global::System.DateTime> value);
	partial void OnNextRunDatetimeChanged();
	
	/// <summary>
	/// No Metadata Documentation available.
	/// </summary>
	[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
	[DataMemberAttribute()]
	public Nullable<global::System.DateTime> LastRunDatetime
	{
		get
		{
			return _LastRunDatetime;
		}
		set
		{
			OnLastRunDatetimeChanging(value);
			ReportPropertyChanging("LastRunDatetime");
			_LastRunDatetime = StructuralObject.SetValidValue(value);
			ReportPropertyChanged("LastRunDatetime");
			OnLastRunDatetimeChanged();
		}
	}
	private Nullable<global::System.DateTime> _LastRunDatetime;
	partial void OnLastRunDatetimeChanging(Nullable<global::System.DateTime> value);
	partial void OnLastRunDatetimeChanged();
	
	/// <summary>
	/// No Metadata Documentation available.
	/// </summary>
	[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
	[DataMemberAttribute()]
	public Nullable<global::System.DateTime> LastSuccessfulRunDatetime
	{
		get
		{
			return _LastSuccessfulRunDatetime;
		}
		set
		{
			OnLastSuccessfulRunDatetimeChanging(value);
			ReportPropertyChanging("LastSuccessfulRunDatetime");
			_LastSuccessfulRunDatetime = StructuralObject.SetValidValue(value);
			ReportPropertyChanged("LastSuccessfulRunDatetime");
			OnLastSuccessfulRunDatetimeChanged();
		}
	}
	private Nullable<global::System.DateTime> _LastSuccessfulRunDatetime;
	partial void OnLastSuccessfulRunDatetimeChanging(Nullable<global::System.DateTime> value);
	partial void OnLastSuccessfulRunDatetimeChanged();
	
	/// <summary>
	/// No Metadata Documentation available.
	/// </summary>
	[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
	[DataMemberAttribute()]
	public Nullable<global::System.DateTime> StartDatetime
	{
		get
		{
			return _StartDatetime;
		}
		set
		{
			OnStartDatetimeChanging(value);
			ReportPropertyChanging("StartDatetime");
			_StartDatetime = StructuralObject.SetValidValue(value);
			ReportPropertyChanged("StartDatetime");
			OnStartDatetimeChanged();
		}
	}
	private Nullable<global::System.DateTime> _StartDatetime;
	partial void OnStartDatetimeChanging(Nullable<global::System.DateTime> value);
	partial void OnStartDatetimeChanged();
	
	/// <summary>
	/// No Metadata Documentation available.
	/// </summary>
	[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
	[DataMemberAttribute()]
	public Nullable<global::System.Int32> TimeOfDay
	{
		get
		{
			return _TimeOfDay;
		}
		set
		{
			OnTimeOfDayChanging(value);
			ReportPropertyChanging("TimeOfDay");
			_TimeOfDay = StructuralObject.SetValidValue(value);
			ReportPropertyChanged("TimeOfDay");
			OnTimeOfDayChanged();
		}
	}
	private Nullable<global::System.Int32> _TimeOfDay;
	partial void OnTimeOfDayChanging(Nullable<global::System.Int32> value);
	partial void OnTimeOfDayChanged();
	
	/// <summary>
	/// No Metadata Documentation available.
	/// </summary>
	[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
	[DataMemberAttribute()]
	public Nullable<global::System.Int16> DayOfWeek
	{
		get
		{
			return _DayOfWeek;
		}
		set
		{
			OnDayOfWeekChanging(value);
			ReportPropertyChanging("DayOfWeek");
			_DayOfWeek = StructuralObject.SetValidValue(value);
			ReportPropertyChanged("DayOfWeek");
			OnDayOfWeekChanged();
		}
	}
	private Nullable<global::System.Int16> _DayOfWeek;
	partial void OnDayOfWeekChanging(Nullable<global::System.Int16> value);
	partial void OnDayOfWeekChanged();
	
	/// <summary>
	/// No Metadata Documentation available.
	/// </summary>
	[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
	[DataMemberAttribute()]
	public Nullable<global::System.Int16> OccurrenceOfMonth
	{
		get
		{
			return _OccurrenceOfMonth;
		}
		set
		{
			OnOccurrenceOfMonthChanging(value);
			ReportPropertyChanging("OccurrenceOfMonth");
			_OccurrenceOfMonth = StructuralObject.SetValidValue(value);
			ReportPropertyChanged("OccurrenceOfMonth");
			OnOccurrenceOfMonthChanged();
		}
	}
	private Nullable<global::System.Int16> _OccurrenceOfMonth;
	partial void OnOccurrenceOfMonthChanging(Nullable<global::System.Int16> value);
	partial void OnOccurrenceOfMonthChanged();
	
	/// <summary>
	/// No Metadata Documentation available.
	/// </summary>
	[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
	[DataMemberAttribute()]
	public Nullable<global::System.Int32> IntervalMinutes
	{
		get
		{
			return _IntervalMinutes;
		}
		set
		{
			OnIntervalMinutesChanging(value);
			ReportPropertyChanging("IntervalMinutes");
			_IntervalMinutes = StructuralObject.SetValidValue(value);
			ReportPropertyChanged("IntervalMinutes");
			OnIntervalMinutesChanged();
		}
	}
	private Nullable<global::System.Int32> _IntervalMinutes;
	partial void OnIntervalMinutesChanging(Nullable<global::System.Int32> value);
	partial void OnIntervalMinutesChanged();
	
	/// <summary>
	/// No Metadata Documentation available.
	/// </summary>
	[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
	[DataMemberAttribute()]
	public global::System.Boolean IsActive
	{
		get
		{
			return _IsActive;
		}
		set
		{
			OnIsActiveChanging(value);
			ReportPropertyChanging("IsActive");
			_IsActive = StructuralObject.SetValidValue(value);
			ReportPropertyChanged("IsActive");
			OnIsActiveChanged();
		}
	}
	private global::System.Boolean _IsActive;
	partial void OnIsActiveChanging(global::System.Boolean value);
	partial void OnIsActiveChanged();
	
	/// <summary>
	/// No Metadata Documentation available.
	/// </summary>
	[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
	[DataMemberAttribute()]
	public global::System.Boolean IsSystemGenerated
	{
		get
		{
			return _IsSystemGenerated;
		}
		set
		{
			OnIsSystemGeneratedChanging(value);
			ReportPropertyChanging("IsSystemGenerated");
			_IsSystemGenerated = StructuralObject.SetValidValue(value);
			ReportPropertyChanged("IsSystemGenerated");
			OnIsSystemGeneratedChanged();
		}
	}
	private global::System.Boolean _IsSystemGenerated;
	partial void OnIsSystemGeneratedChanging(global::System.Boolean value);
	partial void OnIsSystemGeneratedChanged();
	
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

	#endregion

	#region Navigation Properties
	
	/// <summary>
	/// No Metadata Documentation available.
	/// </summary>
	[XmlIgnore]
	[SoapIgnore]
	[DataMemberAttribute()]
	[EdmRelationshipNavigationPropertyAttribute("WellaNor.Repository.RepositoryModel", "FK_WorkflowSchedules_WorkflowInstances_WorkflowInstanceId", "WorkflowInstance")]
	public WorkflowInstance WorkflowInstance
	{
		get
		{
			return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<WorkflowInstance>("WellaNor.Repository.RepositoryModel.FK_WorkflowSchedules_WorkflowInstances_WorkflowInstanceId", "WorkflowInstance").Value;
		}
		set
		{
			((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<WorkflowInstance>("WellaNor.Repository.RepositoryModel.FK_WorkflowSchedules_WorkflowInstances_WorkflowInstanceId", "WorkflowInstance").Value = value;
		}
	}
	/// <summary>
	/// No Metadata Documentation available.
	/// </summary>
	[BrowsableAttribute(false)]
	[DataMemberAttribute()]
	public EntityReference<WorkflowInstance> WorkflowInstanceReference
	{
		get
		{
			return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<WorkflowInstance>("WellaNor.Repository.RepositoryModel.FK_WorkflowSchedules_WorkflowInstances_WorkflowInstanceId", "WorkflowInstance");
		}
		set
		{
			if ((value != null))
			{
				((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<WorkflowInstance>("WellaNor.Repository.RepositoryModel.FK_WorkflowSchedules_WorkflowInstances_WorkflowInstanceId", "WorkflowInstance", value);
			}
		}
	}
	/// <summary>
	/// No Metadata Documentation available.
	/// </summary>
	[XmlIgnore]
	[SoapIgnore]
	[DataMemberAttribute()]
	[EdmRelationshipNavigationPropertyAttribute("WellaNor.Repository.RepositoryModel", "FK_WorkflowSchedules_WorkflowDefinitions__WorkflowDefinitionId", "WorkflowDefinition")]
	public WorkflowDefinition WorkflowDefinition
	{
		get
		{
			return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<WorkflowDefinition>("WellaNor.Repository.RepositoryModel.FK_WorkflowSchedules_WorkflowDefinitions__WorkflowDefinitionId", "WorkflowDefinition").Value;
		}
		set
		{
			((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<WorkflowDefinition>("WellaNor.Repository.RepositoryModel.FK_WorkflowSchedules_WorkflowDefinitions__WorkflowDefinitionId", "WorkflowDefinition").Value = value;
		}
	}
	/// <summary>
	/// No Metadata Documentation available.
	/// </summary>
	[BrowsableAttribute(false)]
	[DataMemberAttribute()]
	public EntityReference<WorkflowDefinition> WorkflowDefinitionReference
	{
		get
		{
			return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<WorkflowDefinition>("WellaNor.Repository.RepositoryModel.FK_WorkflowSchedules_WorkflowDefinitions__WorkflowDefinitionId", "WorkflowDefinition");
		}
		set
		{
			if ((value != null))
			{
				((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<WorkflowDefinition>("WellaNor.Repository.RepositoryModel.FK_WorkflowSchedules_WorkflowDefinitions__WorkflowDefinitionId", "WorkflowDefinition", value);
			}
		}
	}
	/// <summary>
	/// No Metadata Documentation available.
	/// </summary>
	[XmlIgnore]
	[SoapIgnore]
	[DataMemberAttribute()]
	[EdmRelationshipNavigationPropertyAttribute("WellaNor.Repository.RepositoryModel", "FK_WorkflowScheduleArguments_WorkflowSchedules_WorkflowScheduleId", "WorkflowScheduleArgument")]
	public EntityCollection<WorkflowScheduleArgument> WorkflowScheduleArguments
	{
		get
		{
			return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<WorkflowScheduleArgument>("WellaNor.Repository.RepositoryModel.FK_WorkflowScheduleArguments_WorkflowSchedules_WorkflowScheduleId", "WorkflowScheduleArgument");
		}
		set
		{
			if ((value != null))
			{
				((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<WorkflowScheduleArgument>("WellaNor.Repository.RepositoryModel.FK_WorkflowScheduleArguments_WorkflowSchedules_WorkflowScheduleId", "WorkflowScheduleArgument", value);
			}
		}
	}

	#endregion

}

/// <summary>
/// No Metadata Documentation available.
/// </summary>
[EdmEntityTypeAttribute(NamespaceName="WellaNor.Repository.RepositoryModel", Name="WorkflowScheduleArgument")]
[Serializable()]
[DataContractAttribute(IsReference=true, Namespace="http://schemas.datacontract.org/2004/07/WellaNor.Repository.RepositoryModel")]
[GeneratedCode("WellaNor.Repository", "0.0.0.0")]
public partial class WorkflowScheduleArgument : EntityObject
{
	/// <summary>
	/// Create a new WorkflowScheduleArgument object.
	/// </summary>
	/// <param name="id">Initial value of the Id property.</param>
	/// <param name="name">Initial value of the Name property.</param>
	/// <param name="value">Initial value of the Value property.</param>
	public static WorkflowScheduleArgument CreateWorkflowScheduleArgument(global::System.Int32 id, global::System.String name, global::System.String value)
	{
		WorkflowScheduleArgument workflowScheduleArgument = new WorkflowScheduleArgument();
		workflowScheduleArgument.Id = id;
		workflowScheduleArgument.Name = name;
		workflowScheduleArgument.Value = value;
		return workflowScheduleArgument;
	}
	#region Primitive Properties
	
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
	[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
	[DataMemberAttribute()]
	public global::System.String Name
	{
		get
		{
			return _Name;
		}
		set
		{
			OnNameChanging(value);
			ReportPropertyChanging("Name");
			_Name = StructuralObject.SetValidValue(value, false);
			ReportPropertyChanged("Name");
			OnNameChanged();
		}
	}
	private global::System.String _Name;
	partial void OnNameChanging(global::System.String value);
	partial void OnNameChanged();
	
	/// <summary>
	/// No Metadata Documentation available.
	/// </summary>
	[EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
	[DataMemberAttribute()]
	public global::System.String Value
	{
		get
		{
			return _Value;
		}
		set
		{
			OnValueChanging(value);
			ReportPropertyChanging("Value");
			_Value = StructuralObject.SetValidValue(value, false);
			ReportPropertyChanged("Value");
			OnValueChanged();
		}
	}
	private global::System.String _Value;
	partial void OnValueChanging(global::System.String value);
	partial void OnValueChanged();

	#endregion

	#region Navigation Properties
	
	/// <summary>
	/// No Metadata Documentation available.
	/// </summary>
	[XmlIgnore]
	[SoapIgnore]
	[DataMemberAttribute()]
	[EdmRelationshipNavigationPropertyAttribute("WellaNor.Repository.RepositoryModel", "FK_WorkflowScheduleArguments_WorkflowSchedules_WorkflowScheduleId", "WorkflowSchedule")]
	public WorkflowSchedule WorkflowSchedule
	{
		get
		{
			return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<WorkflowSchedule>("WellaNor.Repository.RepositoryModel.FK_WorkflowScheduleArguments_WorkflowSchedules_WorkflowScheduleId", "WorkflowSchedule").Value;
		}
		set
		{
			((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<WorkflowSchedule>("WellaNor.Repository.RepositoryModel.FK_WorkflowScheduleArguments_WorkflowSchedules_WorkflowScheduleId", "WorkflowSchedule").Value = value;
		}
	}
	/// <summary>
	/// No Metadata Documentation available.
	/// </summary>
	[BrowsableAttribute(false)]
	[DataMemberAttribute()]
	public EntityReference<WorkflowSchedule> WorkflowScheduleReference
	{
		get
		{
			return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<WorkflowSchedule>("WellaNor.Repository.RepositoryModel.FK_WorkflowScheduleArguments_WorkflowSchedules_WorkflowScheduleId", "WorkflowSchedule");
		}
		set
		{
			if ((value != null))
			{
				((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<WorkflowSchedule>("WellaNor.Repository.RepositoryModel.FK_WorkflowScheduleArguments_WorkflowSchedules_WorkflowScheduleId", "WorkflowSchedule", value);
			}
		}
	}

	#endregion

}
}
