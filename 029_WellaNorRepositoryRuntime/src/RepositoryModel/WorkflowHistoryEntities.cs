/*
 * Maps three workflow-history tables onto Entity Framework ObjectContext entities that are also
 * data-contract serializable, and silences the missing-XML-comment warning for their public
 * members. Every scalar setter reports the change before and after storing the value, so the
 * inherited EntityObject change tracker sees the edit. Each value also passes through
 * StructuralObject.SetValidValue, which rejects null for string columns marked non-nullable.
 * Navigation properties keep no fields; they read and write through the RelationshipManager by
 * relationship name, so an argument, its instance and the instance's latest-result view stay
 * linked in one object graph. The static Create methods fill exactly the non-nullable scalars of
 * their type, leaving nullable columns null and every relationship empty.
 */
#pragma warning disable 1591

namespace WellaNor.Repository.Runtime.RepositoryModel
{
	#region Entities
	
	/// <summary>
	/// No Metadata Documentation available.
	/// </summary>
	[global::System.Runtime.Serialization.DataContractAttribute(IsReference=true, Namespace="http://schemas.datacontract.org/2004/07/WellaNor.Repository.RepositoryModel")]
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Repository", "0.0.0.0")]
	[global::System.Data.Objects.DataClasses.EdmEntityTypeAttribute(NamespaceName="WellaNor.Repository.RepositoryModel", Name="WorkflowHistoryArgument")]
	[global::System.Serializable()]
	public class WorkflowHistoryArgument : global::System.Data.Objects.DataClasses.EntityObject
	{
		#region Factory Method
		
		/// <summary>
		/// Create a new WorkflowHistoryArgument object.
		/// </summary>
		/// <param name="id">Initial value of the Id property.</param>
		/// <param name="name">Initial value of the Name property.</param>
		/// <param name="value">Initial value of the Value property.</param>
		public static WorkflowHistoryArgument CreateWorkflowHistoryArgument(global::System.Int32 id, global::System.String name, global::System.String value)
		{
			// The new object is not attached to any context, and each assignment below runs
			// through the property setter rather than the field. A null name or value therefore
			// throws here, not later at save time; for example, CreateWorkflowHistoryArgument(1,
			// null, "x") fails on the Name assignment.
			WorkflowHistoryArgument workflowHistoryArgument = new WorkflowHistoryArgument();
			workflowHistoryArgument.Id = id;
			workflowHistoryArgument.Name = name;
			workflowHistoryArgument.Value = value;
			// The returned argument has no owning instance, so WorkflowHistoryInstance reads null
			// until one is assigned or attached.
			return workflowHistoryArgument;
		}

		#endregion

		#region Simple Properties
		/// <summary>
		/// The data contract uses IsReference=true because an argument points back to its instance
		/// and the instance holds the argument in a collection. Without it, DataContractSerializer
		/// cannot write that cycle. The contract namespace ends in
		/// WellaNor.Repository.RepositoryModel, not the CLR namespace with Runtime. Clients match on
		/// that string, so keep it even if the class moves.
		/// </summary>
		private global::System.Int32 _Id;
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
		[global::System.Runtime.Serialization.DataMemberAttribute()]
		public global::System.Int32 Id
		{
			get
			{
				return _Id;
			}
			set
			{
				// The equality guard means assigning the current key again does nothing at all. On
				// an entity already tracked by a context, reporting a change to a key property
				// throws, so re-setting the same Id would otherwise fail.
				if (_Id != value)
				{
					// Reporting before the store lets the change tracker capture the old value as
					// the original; if the field were written first, the tracker would record the
					// new value as original.
					ReportPropertyChanging("Id");
					// The Int32 overload accepts any int, including 0 and negatives, and returns
					// it unchanged.
					_Id = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
					// This call marks the property modified for the next save and raises
					// PropertyChanged for any bound listeners.
					ReportPropertyChanged("Id");
				}
			}
		}
		/// <summary>
		/// Backing field for a required column; it stays null only on an object built with new and
		/// never given a name.
		/// </summary>
		private global::System.String _Name;
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
		[global::System.Runtime.Serialization.DataMemberAttribute()]
		public global::System.String Name
		{
			get
			{
				return _Name;
			}
			set
			{
				// Unlike the key setter, there is no equality check here, so every assignment,
				// even of an equal string, goes through both change reports.
				ReportPropertyChanging("Name");
				// Passing false makes SetValidValue throw a ConstraintException on null. An empty
				// string is not null and passes.
				_Name = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, false);
				ReportPropertyChanged("Name");
			}
		}
		/// <summary>
		/// Backing field for the second required string of an argument, paired with Name.
		/// </summary>
		private global::System.String _Value;
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
		[global::System.Runtime.Serialization.DataMemberAttribute()]
		public global::System.String Value
		{
			get
			{
				return _Value;
			}
			set
			{
				ReportPropertyChanging("Value");
				// A null value throws here, after ReportPropertyChanging has run but before the
				// field is written, so _Value keeps its old text.
				_Value = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, false);
				ReportPropertyChanged("Value");
			}
		}
		#endregion
		#region Navigation Properties
		
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[global::System.Data.Objects.DataClasses.EdmRelationshipNavigationPropertyAttribute("WellaNor.Repository.RepositoryModel", "FK_WorkflowHistoryArguments_WorkflowHistoryInstances_WorkflowHistoryInstanceId", "WorkflowHistoryInstance")]
		[global::System.Xml.Serialization.XmlIgnoreAttribute]
		[global::System.Xml.Serialization.SoapIgnoreAttribute]
		[global::System.Runtime.Serialization.DataMemberAttribute()]
		public WorkflowHistoryInstance WorkflowHistoryInstance
		{
			get
			{
				// Reads the instance at the other end of the foreign-key relationship from the
				// EntityReference rather than from a field. It is null while no instance is
				// attached to that end.
				return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<WorkflowHistoryInstance>("WellaNor.Repository.RepositoryModel.FK_WorkflowHistoryArguments_WorkflowHistoryInstances_WorkflowHistoryInstanceId", "WorkflowHistoryInstance").Value;
			}
			// Assigning a new instance moves the argument. The RelationshipManager updates both
			// ends, so the argument joins the new instance's WorkflowHistoryArguments and leaves
			// the old one's; assigning null detaches it from its owner.
			set
			{
				((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<WorkflowHistoryInstance>("WellaNor.Repository.RepositoryModel.FK_WorkflowHistoryArguments_WorkflowHistoryInstances_WorkflowHistoryInstanceId", "WorkflowHistoryInstance").Value = value;
			}
		}
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[global::System.ComponentModel.Browsable(false)]
		[global::System.Runtime.Serialization.DataMemberAttribute()]
		public global::System.Data.Objects.DataClasses.EntityReference<WorkflowHistoryInstance> WorkflowHistoryInstanceReference
		{
			get
			{
				// Returns the EntityReference itself, so callers can call Load, test IsLoaded or
				// read the EntityKey without going through Value. The relationship name must match
				// the one used by WorkflowHistoryInstance.WorkflowHistoryArguments for the two
				// ends to pair.
				return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<WorkflowHistoryInstance>("WellaNor.Repository.RepositoryModel.FK_WorkflowHistoryArguments_WorkflowHistoryInstances_WorkflowHistoryInstanceId", "WorkflowHistoryInstance");
			}
			set
			{
				// A null assignment is ignored and the existing reference stays. A non-null one is
				// attached through InitializeRelatedReference, which is the path the data-contract
				// deserializer takes through the DataMember on this property.
				if ((value != null))
				{
					((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<WorkflowHistoryInstance>("WellaNor.Repository.RepositoryModel.FK_WorkflowHistoryArguments_WorkflowHistoryInstances_WorkflowHistoryInstanceId", "WorkflowHistoryInstance", value);
				}
			}
		}

		#endregion
	}
	
	/// <summary>
	/// No Metadata Documentation available.
	/// </summary>
	[global::System.Runtime.Serialization.DataContractAttribute(IsReference=true, Namespace="http://schemas.datacontract.org/2004/07/WellaNor.Repository.RepositoryModel")]
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Repository", "0.0.0.0")]
	[global::System.Data.Objects.DataClasses.EdmEntityTypeAttribute(NamespaceName="WellaNor.Repository.RepositoryModel", Name="WorkflowHistoryInstance")]
	[global::System.Serializable()]
	public class WorkflowHistoryInstance : global::System.Data.Objects.DataClasses.EntityObject
	{
		#region Factory Method
		
		/// <summary>
		/// Create a new WorkflowHistoryInstance object.
		/// </summary>
		/// <param name="id">Initial value of the Id property.</param>
		/// <param name="workflowInstanceId">Initial value of the WorkflowInstanceId property.</param>
		/// <param name="workflowDefinitionId">Initial value of the WorkflowDefinitionId property.</param>
		/// <param name="workflowDefinitionName">Initial value of the WorkflowDefinitionName property.</param>
		/// <param name="createdDatetime">Initial value of the CreatedDatetime property.</param>
		public static WorkflowHistoryInstance CreateWorkflowHistoryInstance(global::System.Int32 id, global::System.Int32 workflowInstanceId, global::System.Int32 workflowDefinitionId, global::System.String workflowDefinitionName, global::System.DateTime createdDatetime)
		{
			// WorkflowDefinitionName is the only string set here and the only required string on
			// the instance, so passing null for it throws. WorkflowScheduleId,
			// WorkflowScheduleName, Skills, TriggeringUser and WorkflowDefinitionXAML all stay
			// null.
			WorkflowHistoryInstance workflowHistoryInstance = new WorkflowHistoryInstance();
			workflowHistoryInstance.Id = id;
			workflowHistoryInstance.WorkflowInstanceId = workflowInstanceId;
			workflowHistoryInstance.WorkflowDefinitionId = workflowDefinitionId;
			workflowHistoryInstance.WorkflowDefinitionName = workflowDefinitionName;
			// The DateTime overload of SetValidValue returns its input unchanged, so the Kind is
			// kept as given and default(DateTime) is accepted.
			workflowHistoryInstance.CreatedDatetime = createdDatetime;
			// The new instance has empty argument and result collections and no latest-result view
			// attached.
			return workflowHistoryInstance;
		}

		#endregion

		#region Simple Properties
		/// <summary>
		/// Entity key of the history row; see the Id setter for the unchanged-value guard.
		/// </summary>
		private global::System.Int32 _Id;
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
		[global::System.Runtime.Serialization.DataMemberAttribute()]
		public global::System.Int32 Id
		{
			get
			{
				return _Id;
			}
			set
			{
				// The same guard as the argument key: an unchanged Id skips the change reports,
				// which would throw on a tracked entity.
				if (_Id != value)
				{
					ReportPropertyChanging("Id");
					_Id = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
					ReportPropertyChanged("Id");
				}
			}
		}
		/// <summary>
		/// This is a plain required column, distinct from the Id key, with no relationship declared
		/// for it. Nothing in this class stops several history rows from carrying the same
		/// WorkflowInstanceId.
		/// </summary>
		private global::System.Int32 _WorkflowInstanceId;
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
		[global::System.Runtime.Serialization.DataMemberAttribute()]
		public global::System.Int32 WorkflowInstanceId
		{
			get
			{
				return _WorkflowInstanceId;
			}
			set
			{
				// Only key setters compare before reporting, so assigning an unchanged
				// WorkflowInstanceId still goes through both change reports.
				ReportPropertyChanging("WorkflowInstanceId");
				_WorkflowInstanceId = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
				ReportPropertyChanged("WorkflowInstanceId");
			}
		}
		/// <summary>
		/// Nullable column; the Create method leaves it null.
		/// </summary>
		private global::System.Nullable<global::System.Int32> _WorkflowScheduleId;
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[global::System.Runtime.Serialization.DataMemberAttribute()]
		public global::System.Nullable<global::System.Int32> WorkflowScheduleId
		{
			get
			{
				return _WorkflowScheduleId;
			}
			set
			{
				ReportPropertyChanging("WorkflowScheduleId");
				// The Nullable<int> overload accepts null as well as any int, so no value is
				// rejected here.
				_WorkflowScheduleId = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
				ReportPropertyChanged("WorkflowScheduleId");
			}
		}
		/// <summary>
		/// Optional text column; null is stored as null, not as an empty string.
		/// </summary>
		private global::System.String _WorkflowScheduleName;
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[global::System.Runtime.Serialization.DataMemberAttribute()]
		public global::System.String WorkflowScheduleName
		{
			get
			{
				return _WorkflowScheduleName;
			}
			set
			{
				ReportPropertyChanging("WorkflowScheduleName");
				// Passing true allows null, unlike WorkflowDefinitionName, whose setter passes
				// false.
				_WorkflowScheduleName = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, true);
				ReportPropertyChanged("WorkflowScheduleName");
			}
		}
		/// <summary>
		/// Required int column with no range check; SetValidValue accepts 0 and negatives.
		/// </summary>
		private global::System.Int32 _WorkflowDefinitionId;
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
		[global::System.Runtime.Serialization.DataMemberAttribute()]
		public global::System.Int32 WorkflowDefinitionId
		{
			get
			{
				return _WorkflowDefinitionId;
			}
			set
			{
				ReportPropertyChanging("WorkflowDefinitionId");
				_WorkflowDefinitionId = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
				ReportPropertyChanged("WorkflowDefinitionId");
			}
		}
		/// <summary>
		/// The only instance string declared non-nullable in its EDM attribute; see the setter for
		/// what null does.
		/// </summary>
		private global::System.String _WorkflowDefinitionName;
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
		[global::System.Runtime.Serialization.DataMemberAttribute()]
		public global::System.String WorkflowDefinitionName
		{
			get
			{
				return _WorkflowDefinitionName;
			}
			set
			{
				ReportPropertyChanging("WorkflowDefinitionName");
				// Passing false makes a null name throw a ConstraintException, after
				// ReportPropertyChanging but before the field changes.
				_WorkflowDefinitionName = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, false);
				ReportPropertyChanged("WorkflowDefinitionName");
			}
		}
		/// <summary>
		/// Stored as one string; this class neither splits nor validates its contents, and null is
		/// allowed.
		/// </summary>
		private global::System.String _Skills;
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[global::System.Runtime.Serialization.DataMemberAttribute()]
		public global::System.String Skills
		{
			get
			{
				return _Skills;
			}
			set
			{
				ReportPropertyChanging("Skills");
				_Skills = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, true);
				ReportPropertyChanged("Skills");
			}
		}
		/// <summary>
		/// Optional string column; null passes because the setter calls SetValidValue with true.
		/// </summary>
		private global::System.String _TriggeringUser;
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[global::System.Runtime.Serialization.DataMemberAttribute()]
		public global::System.String TriggeringUser
		{
			get
			{
				return _TriggeringUser;
			}
			set
			{
				ReportPropertyChanging("TriggeringUser");
				_TriggeringUser = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, true);
				ReportPropertyChanged("TriggeringUser");
			}
		}
		/// <summary>
		/// Required, but a value type, so it can never be null; an unset object holds
		/// DateTime.MinValue.
		/// </summary>
		private global::System.DateTime _CreatedDatetime;
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
		[global::System.Runtime.Serialization.DataMemberAttribute()]
		public global::System.DateTime CreatedDatetime
		{
			get
			{
				return _CreatedDatetime;
			}
			set
			{
				ReportPropertyChanging("CreatedDatetime");
				_CreatedDatetime = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
				ReportPropertyChanged("CreatedDatetime");
			}
		}
		/// <summary>
		/// Held as raw text and never parsed here. Because it is a DataMember, the whole text
		/// travels with every serialized instance.
		/// </summary>
		private global::System.String _WorkflowDefinitionXAML;
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[global::System.Runtime.Serialization.DataMemberAttribute()]
		public global::System.String WorkflowDefinitionXAML
		{
			get
			{
				return _WorkflowDefinitionXAML;
			}
			set
			{
				ReportPropertyChanging("WorkflowDefinitionXAML");
				_WorkflowDefinitionXAML = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, true);
				ReportPropertyChanged("WorkflowDefinitionXAML");
			}
		}
		#endregion
		#region Navigation Properties
		
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[global::System.Data.Objects.DataClasses.EdmRelationshipNavigationPropertyAttribute("WellaNor.Repository.RepositoryModel", "FK_WorkflowHistoryArguments_WorkflowHistoryInstances_WorkflowHistoryInstanceId", "WorkflowHistoryArgument")]
		[global::System.Xml.Serialization.XmlIgnoreAttribute]
		[global::System.Xml.Serialization.SoapIgnoreAttribute]
		[global::System.Runtime.Serialization.DataMemberAttribute()]
		public global::System.Data.Objects.DataClasses.EntityCollection<WorkflowHistoryArgument> WorkflowHistoryArguments
		{
			get
			{
				// Returns the live EntityCollection for the argument relationship. Adding an
				// argument here sets that argument's WorkflowHistoryInstance, and removing one
				// clears it, because both ends share the same relationship name.
				return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<WorkflowHistoryArgument>("WellaNor.Repository.RepositoryModel.FK_WorkflowHistoryArguments_WorkflowHistoryInstances_WorkflowHistoryInstanceId", "WorkflowHistoryArgument");
			}
			set
			{
				// A null assignment is ignored and the current collection stays. A non-null
				// collection is attached through InitializeRelatedCollection, the path the
				// data-contract deserializer reaches through this DataMember.
				if ((value != null))
				{
					((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<WorkflowHistoryArgument>("WellaNor.Repository.RepositoryModel.FK_WorkflowHistoryArguments_WorkflowHistoryInstances_WorkflowHistoryInstanceId", "WorkflowHistoryArgument", value);
				}
			}
		}
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[global::System.Data.Objects.DataClasses.EdmRelationshipNavigationPropertyAttribute("WellaNor.Repository.RepositoryModel", "FK_WorkflowHistoryResults_WorkflowHistoryInstances_WorkflowHistoryInstanceId", "WorkflowHistoryResult")]
		[global::System.Xml.Serialization.XmlIgnoreAttribute]
		[global::System.Xml.Serialization.SoapIgnoreAttribute]
		[global::System.Runtime.Serialization.DataMemberAttribute()]
		public global::System.Data.Objects.DataClasses.EntityCollection<WorkflowHistoryResult> WorkflowHistoryResults
		{
			get
			{
				// The result rows use their own relationship and EntityCollection, separate from
				// the arguments, so each collection is loaded and tracked independently.
				return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<WorkflowHistoryResult>("WellaNor.Repository.RepositoryModel.FK_WorkflowHistoryResults_WorkflowHistoryInstances_WorkflowHistoryInstanceId", "WorkflowHistoryResult");
			}
			set
			{
				// The same rule as the argument collection: null leaves the existing collection in
				// place, and a non-null one is initialized rather than copied item by item.
				if ((value != null))
				{
					((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<WorkflowHistoryResult>("WellaNor.Repository.RepositoryModel.FK_WorkflowHistoryResults_WorkflowHistoryInstances_WorkflowHistoryInstanceId", "WorkflowHistoryResult", value);
				}
			}
		}
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[global::System.Data.Objects.DataClasses.EdmRelationshipNavigationPropertyAttribute("WellaNor.Repository.RepositoryModel", "WorkflowHistoryLatestResultViewWorkflowHistoryInstance", "WorkflowHistoryLatestResultView")]
		[global::System.Xml.Serialization.XmlIgnoreAttribute]
		[global::System.Xml.Serialization.SoapIgnoreAttribute]
		[global::System.Runtime.Serialization.DataMemberAttribute()]
		public WorkflowHistoryLatestResultView WorkflowHistoryLatestResultView
		{
			get
			{
				// A single reference, not a collection, so an instance reaches at most one
				// latest-result view through this relationship. It reads null when none is
				// attached.
				return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<WorkflowHistoryLatestResultView>("WellaNor.Repository.RepositoryModel.WorkflowHistoryLatestResultViewWorkflowHistoryInstance", "WorkflowHistoryLatestResultView").Value;
			}
			// Setting this also updates the view's WorkflowHistoryInstance end through the shared
			// relationship name; assigning null unlinks both ends.
			set
			{
				((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<WorkflowHistoryLatestResultView>("WellaNor.Repository.RepositoryModel.WorkflowHistoryLatestResultViewWorkflowHistoryInstance", "WorkflowHistoryLatestResultView").Value = value;
			}
		}
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[global::System.ComponentModel.Browsable(false)]
		[global::System.Runtime.Serialization.DataMemberAttribute()]
		public global::System.Data.Objects.DataClasses.EntityReference<WorkflowHistoryLatestResultView> WorkflowHistoryLatestResultViewReference
		{
			get
			{
				// Exposes the underlying EntityReference for Load, IsLoaded or EntityKey access
				// without touching Value.
				return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<WorkflowHistoryLatestResultView>("WellaNor.Repository.RepositoryModel.WorkflowHistoryLatestResultViewWorkflowHistoryInstance", "WorkflowHistoryLatestResultView");
			}
			set
			{
				// Null is ignored. A non-null reference, as produced by deserialization, is
				// attached through InitializeRelatedReference.
				if ((value != null))
				{
					((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<WorkflowHistoryLatestResultView>("WellaNor.Repository.RepositoryModel.WorkflowHistoryLatestResultViewWorkflowHistoryInstance", "WorkflowHistoryLatestResultView", value);
				}
			}
		}

		#endregion
	}
	
	/// <summary>
	/// No Metadata Documentation available.
	/// </summary>
	[global::System.Runtime.Serialization.DataContractAttribute(IsReference=true, Namespace="http://schemas.datacontract.org/2004/07/WellaNor.Repository.RepositoryModel")]
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Repository", "0.0.0.0")]
	[global::System.Data.Objects.DataClasses.EdmEntityTypeAttribute(NamespaceName="WellaNor.Repository.RepositoryModel", Name="WorkflowHistoryLatestResultView")]
	[global::System.Serializable()]
	public class WorkflowHistoryLatestResultView : global::System.Data.Objects.DataClasses.EntityObject
	{
		#region Factory Method
		
		/// <summary>
		/// Create a new WorkflowHistoryLatestResultView object.
		/// </summary>
		/// <param name="workflowHistoryInstanceId">Initial value of the WorkflowHistoryInstanceId property.</param>
		/// <param name="workflowHistoryResultId">Initial value of the WorkflowHistoryResultId property.</param>
		public static WorkflowHistoryLatestResultView CreateWorkflowHistoryLatestResultView(global::System.Int32 workflowHistoryInstanceId, global::System.Int32 workflowHistoryResultId)
		{
			// The entity key is WorkflowHistoryInstanceId, so one context holds at most one view
			// per instance id. For example, attaching two views created with
			// workflowHistoryInstanceId 7 fails on the duplicate key.
			WorkflowHistoryLatestResultView workflowHistoryLatestResultView = new WorkflowHistoryLatestResultView();
			workflowHistoryLatestResultView.WorkflowHistoryInstanceId = workflowHistoryInstanceId;
			// WorkflowHistoryResultId is required but not range-checked, so 0 is accepted; every
			// other column of the view starts as null.
			workflowHistoryLatestResultView.WorkflowHistoryResultId = workflowHistoryResultId;
			// The returned view has no WorkflowHistoryInstance attached, even though its key holds
			// that instance's id; the relationship has to be set or loaded separately.
			return workflowHistoryLatestResultView;
		}

		#endregion

		#region Simple Properties
		/// <summary>
		/// Key field; the setter below compares first, like the other key setters.
		/// </summary>
		private global::System.Int32 _WorkflowHistoryInstanceId;
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
		[global::System.Runtime.Serialization.DataMemberAttribute()]
		public global::System.Int32 WorkflowHistoryInstanceId
		{
			get
			{
				return _WorkflowHistoryInstanceId;
			}
			set
			{
				// An unchanged key assignment is skipped, so it cannot trigger the
				// key-modification error on a tracked view.
				if (_WorkflowHistoryInstanceId != value)
				{
					ReportPropertyChanging("WorkflowHistoryInstanceId");
					_WorkflowHistoryInstanceId = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
					ReportPropertyChanged("WorkflowHistoryInstanceId");
				}
			}
		}
		/// <summary>
		/// Three states: true, false or null. A test such as Scheduled == false is false for a null
		/// value.
		/// </summary>
		private global::System.Nullable<global::System.Boolean> _Scheduled;
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[global::System.Runtime.Serialization.DataMemberAttribute()]
		public global::System.Nullable<global::System.Boolean> Scheduled
		{
			get
			{
				return _Scheduled;
			}
			set
			{
				ReportPropertyChanging("Scheduled");
				// The Nullable<bool> overload accepts all three states unchanged.
				_Scheduled = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
				ReportPropertyChanged("Scheduled");
			}
		}
		/// <summary>
		/// A plain int column; no navigation property in this class resolves it to a result entity.
		/// </summary>
		private global::System.Int32 _WorkflowHistoryResultId;
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
		[global::System.Runtime.Serialization.DataMemberAttribute()]
		public global::System.Int32 WorkflowHistoryResultId
		{
			get
			{
				return _WorkflowHistoryResultId;
			}
			set
			{
				ReportPropertyChanging("WorkflowHistoryResultId");
				_WorkflowHistoryResultId = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
				ReportPropertyChanged("WorkflowHistoryResultId");
			}
		}
		/// <summary>
		/// Nullable int column, stored exactly as given; null and 0 remain distinct values.
		/// </summary>
		private global::System.Nullable<global::System.Int32> _DEMId;
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[global::System.Runtime.Serialization.DataMemberAttribute()]
		public global::System.Nullable<global::System.Int32> DEMId
		{
			get
			{
				return _DEMId;
			}
			set
			{
				ReportPropertyChanging("DEMId");
				_DEMId = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
				ReportPropertyChanged("DEMId");
			}
		}
		/// <summary>
		/// Optional string column; passing true lets null through.
		/// </summary>
		private global::System.String _DEMName;
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[global::System.Runtime.Serialization.DataMemberAttribute()]
		public global::System.String DEMName
		{
			get
			{
				return _DEMName;
			}
			set
			{
				ReportPropertyChanging("DEMName");
				_DEMName = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, true);
				ReportPropertyChanged("DEMName");
			}
		}
		/// <summary>
		/// Nullable timestamp; null and DateTime.MinValue stay distinct because the field is
		/// Nullable&lt;DateTime&gt;.
		/// </summary>
		private global::System.Nullable<global::System.DateTime> _ClaimedDatetime;
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[global::System.Runtime.Serialization.DataMemberAttribute()]
		public global::System.Nullable<global::System.DateTime> ClaimedDatetime
		{
			get
			{
				return _ClaimedDatetime;
			}
			set
			{
				ReportPropertyChanging("ClaimedDatetime");
				_ClaimedDatetime = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
				ReportPropertyChanged("ClaimedDatetime");
			}
		}
		/// <summary>
		/// Nullable timestamp, independent of ClaimedDatetime. Nothing here requires it to be later
		/// than ClaimedDatetime, or requires either one to be set before the other.
		/// </summary>
		private global::System.Nullable<global::System.DateTime> _CompletedDatetime;
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[global::System.Runtime.Serialization.DataMemberAttribute()]
		public global::System.Nullable<global::System.DateTime> CompletedDatetime
		{
			get
			{
				return _CompletedDatetime;
			}
			set
			{
				ReportPropertyChanging("CompletedDatetime");
				_CompletedDatetime = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
				ReportPropertyChanged("CompletedDatetime");
			}
		}
		/// <summary>
		/// Int16, not Int32, so only -32768 to 32767 fit. A caller holding an int must cast, and an
		/// unchecked cast of 40000 wraps to -25536.
		/// </summary>
		private global::System.Nullable<global::System.Int16> _ResultCode;
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[global::System.Runtime.Serialization.DataMemberAttribute()]
		public global::System.Nullable<global::System.Int16> ResultCode
		{
			get
			{
				return _ResultCode;
			}
			set
			{
				ReportPropertyChanging("ResultCode");
				// The Nullable<short> overload accepts null and any short unchanged; narrowing has
				// already happened at the caller's cast.
				_ResultCode = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
				ReportPropertyChanged("ResultCode");
			}
		}
		/// <summary>
		/// Optional text column; no length limit is checked in this class.
		/// </summary>
		private global::System.String _ResultText;
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[global::System.Runtime.Serialization.DataMemberAttribute()]
		public global::System.String ResultText
		{
			get
			{
				return _ResultText;
			}
			set
			{
				ReportPropertyChanging("ResultText");
				_ResultText = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, true);
				ReportPropertyChanged("ResultText");
			}
		}
		/// <summary>
		/// Nullable int column, stored as given; no relationship is declared for it here.
		/// </summary>
		private global::System.Nullable<global::System.Int32> _TrackingLogItemId;
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[global::System.Runtime.Serialization.DataMemberAttribute()]
		public global::System.Nullable<global::System.Int32> TrackingLogItemId
		{
			get
			{
				return _TrackingLogItemId;
			}
			set
			{
				ReportPropertyChanging("TrackingLogItemId");
				_TrackingLogItemId = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
				ReportPropertyChanged("TrackingLogItemId");
			}
		}
		/// <summary>
		/// Nullable flag with the same three-state caveat as Scheduled.
		/// </summary>
		private global::System.Nullable<global::System.Boolean> _MultipleAttempts;
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
		[global::System.Runtime.Serialization.DataMemberAttribute()]
		public global::System.Nullable<global::System.Boolean> MultipleAttempts
		{
			get
			{
				return _MultipleAttempts;
			}
			set
			{
				ReportPropertyChanging("MultipleAttempts");
				_MultipleAttempts = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
				ReportPropertyChanged("MultipleAttempts");
			}
		}
		#endregion
		#region Navigation Properties
		
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[global::System.Data.Objects.DataClasses.EdmRelationshipNavigationPropertyAttribute("WellaNor.Repository.RepositoryModel", "WorkflowHistoryLatestResultViewWorkflowHistoryInstance", "WorkflowHistoryInstance")]
		[global::System.Xml.Serialization.XmlIgnoreAttribute]
		[global::System.Xml.Serialization.SoapIgnoreAttribute]
		[global::System.Runtime.Serialization.DataMemberAttribute()]
		public WorkflowHistoryInstance WorkflowHistoryInstance
		{
			get
			{
				// The view-side end of the same relationship used by
				// WorkflowHistoryInstance.WorkflowHistoryLatestResultView. It reads null until the
				// instance is attached.
				return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<WorkflowHistoryInstance>("WellaNor.Repository.RepositoryModel.WorkflowHistoryLatestResultViewWorkflowHistoryInstance", "WorkflowHistoryInstance").Value;
			}
			// Setting this links both ends, so the instance's WorkflowHistoryLatestResultView then
			// returns this view.
			set
			{
				((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<WorkflowHistoryInstance>("WellaNor.Repository.RepositoryModel.WorkflowHistoryLatestResultViewWorkflowHistoryInstance", "WorkflowHistoryInstance").Value = value;
			}
		}
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		[global::System.ComponentModel.Browsable(false)]
		[global::System.Runtime.Serialization.DataMemberAttribute()]
		public global::System.Data.Objects.DataClasses.EntityReference<WorkflowHistoryInstance> WorkflowHistoryInstanceReference
		{
			get
			{
				// Returns the EntityReference, so callers can load or inspect the linked instance
				// by EntityKey without reading Value.
				return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<WorkflowHistoryInstance>("WellaNor.Repository.RepositoryModel.WorkflowHistoryLatestResultViewWorkflowHistoryInstance", "WorkflowHistoryInstance");
			}
			set
			{
				// A null assignment is ignored. A non-null one is attached through
				// InitializeRelatedReference, which the deserializer reaches through this
				// DataMember.
				if ((value != null))
				{
					((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<WorkflowHistoryInstance>("WellaNor.Repository.RepositoryModel.WorkflowHistoryLatestResultViewWorkflowHistoryInstance", "WorkflowHistoryInstance", value);
				}
			}
		}

		#endregion
	}

	#endregion

}
