#pragma warning disable 1591

namespace WellaNor.Repository.Runtime.RepositoryModel
{
	/// <summary>
	/// No Metadata Documentation available.
	/// </summary>
	[global::System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Repository", "0.0.0.0")]
	public partial class RepositoryModelEntities : global::System.Data.Objects.ObjectContext
	{
		#region Constructors
	
		/// <summary>
		/// Initializes a new RepositoryModelEntities object using the connection string found in the 'RepositoryModelEntities' section of the application configuration file.
		/// </summary>
		public RepositoryModelEntities() : base("name=RepositoryModelEntities", "RepositoryModelEntities")
		{
			this.OnContextCreated();
		}

		/// <summary>
		/// Initialize a new RepositoryModelEntities object.
		/// </summary>
		public RepositoryModelEntities(string connectionString) : base(connectionString, "RepositoryModelEntities")
		{
			this.OnContextCreated();
		}

		/// <summary>
		/// Initialize a new RepositoryModelEntities object.
		/// </summary>
		public RepositoryModelEntities(global::System.Data.EntityClient.EntityConnection connection) : base(connection, "RepositoryModelEntities")
		{
			this.OnContextCreated();
		}
	
		#endregion

		#region Partial Methods

		partial void OnContextCreated();

		#endregion
	
		#region ObjectSet Properties
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		public global::System.Data.Objects.ObjectSet<CacheDependencyObject> CacheDependencyObjects
		{
			get
			{
				if ((_CacheDependencyObjects == null))
				{
					_CacheDependencyObjects = base.CreateObjectSet<CacheDependencyObject>("CacheDependencyObjects");
				}
				return _CacheDependencyObjects;
			}
		}
		private global::System.Data.Objects.ObjectSet<CacheDependencyObject> _CacheDependencyObjects;
	
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		public global::System.Data.Objects.ObjectSet<RepositoryEntity> RepositoryEntities
		{
			get
			{
				if ((_RepositoryEntities == null))
				{
					_RepositoryEntities = base.CreateObjectSet<RepositoryEntity>("RepositoryEntities");
				}
				return _RepositoryEntities;
			}
		}
		private global::System.Data.Objects.ObjectSet<RepositoryEntity> _RepositoryEntities;
	
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		public global::System.Data.Objects.ObjectSet<EntityEventDefinition> EntityEventDefinitions
		{
			get
			{
				if ((_EntityEventDefinitions == null))
				{
					_EntityEventDefinitions = base.CreateObjectSet<EntityEventDefinition>("EntityEventDefinitions");
				}
				return _EntityEventDefinitions;
			}
		}
		private global::System.Data.Objects.ObjectSet<EntityEventDefinition> _EntityEventDefinitions;
	
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		public global::System.Data.Objects.ObjectSet<Model> Models
		{
			get
			{
				if ((_Models == null))
				{
					_Models = base.CreateObjectSet<Model>("Models");
				}
				return _Models;
			}
		}
		private global::System.Data.Objects.ObjectSet<Model> _Models;
	
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		public global::System.Data.Objects.ObjectSet<Skill> Skills
		{
			get
			{
				if ((_Skills == null))
				{
					_Skills = base.CreateObjectSet<Skill>("Skills");
				}
				return _Skills;
			}
		}
		private global::System.Data.Objects.ObjectSet<Skill> _Skills;
	
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		public global::System.Data.Objects.ObjectSet<WorkflowInstanceArgument> WorkflowInstanceArguments
		{
			get
			{
				if ((_WorkflowInstanceArguments == null))
				{
					_WorkflowInstanceArguments = base.CreateObjectSet<WorkflowInstanceArgument>("WorkflowInstanceArguments");
				}
				return _WorkflowInstanceArguments;
			}
		}
		private global::System.Data.Objects.ObjectSet<WorkflowInstanceArgument> _WorkflowInstanceArguments;
	
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		public global::System.Data.Objects.ObjectSet<EntityEventFilter> EntityEventFilters
		{
			get
			{
				if ((_EntityEventFilters == null))
				{
					_EntityEventFilters = base.CreateObjectSet<EntityEventFilter>("EntityEventFilters");
				}
				return _EntityEventFilters;
			}
		}
		private global::System.Data.Objects.ObjectSet<EntityEventFilter> _EntityEventFilters;
	
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		public global::System.Data.Objects.ObjectSet<EntityPermissionFilter> EntityPermissionFilters
		{
			get
			{
				if ((_EntityPermissionFilters == null))
				{
					_EntityPermissionFilters = base.CreateObjectSet<EntityPermissionFilter>("EntityPermissionFilters");
				}
				return _EntityPermissionFilters;
			}
		}
		private global::System.Data.Objects.ObjectSet<EntityPermissionFilter> _EntityPermissionFilters;
	
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		public global::System.Data.Objects.ObjectSet<EntityPermission> EntityPermissions
		{
			get
			{
				if ((_EntityPermissions == null))
				{
					_EntityPermissions = base.CreateObjectSet<EntityPermission>("EntityPermissions");
				}
				return _EntityPermissions;
			}
		}
		private global::System.Data.Objects.ObjectSet<EntityPermission> _EntityPermissions;
	
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		public global::System.Data.Objects.ObjectSet<RepositoryAssembly> RepositoryAssemblies
		{
			get
			{
				if ((_RepositoryAssemblies == null))
				{
					_RepositoryAssemblies = base.CreateObjectSet<RepositoryAssembly>("RepositoryAssemblies");
				}
				return _RepositoryAssemblies;
			}
		}
		private global::System.Data.Objects.ObjectSet<RepositoryAssembly> _RepositoryAssemblies;
	
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		public global::System.Data.Objects.ObjectSet<ClrType> ClrTypes
		{
			get
			{
				if ((_ClrTypes == null))
				{
					_ClrTypes = base.CreateObjectSet<ClrType>("ClrTypes");
				}
				return _ClrTypes;
			}
		}
		private global::System.Data.Objects.ObjectSet<ClrType> _ClrTypes;
	
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		public global::System.Data.Objects.ObjectSet<WorkflowHistoryResult> WorkflowHistoryResults
		{
			get
			{
				if ((_WorkflowHistoryResults == null))
				{
					_WorkflowHistoryResults = base.CreateObjectSet<WorkflowHistoryResult>("WorkflowHistoryResults");
				}
				return _WorkflowHistoryResults;
			}
		}
		private global::System.Data.Objects.ObjectSet<WorkflowHistoryResult> _WorkflowHistoryResults;
	
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		public global::System.Data.Objects.ObjectSet<DEM> DEMs
		{
			get
			{
				if ((_DEMs == null))
				{
					_DEMs = base.CreateObjectSet<DEM>("DEMs");
				}
				return _DEMs;
			}
		}
		private global::System.Data.Objects.ObjectSet<DEM> _DEMs;
	
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		public global::System.Data.Objects.ObjectSet<WorkflowHistoryArgument> WorkflowHistoryArguments
		{
			get
			{
				if ((_WorkflowHistoryArguments == null))
				{
					_WorkflowHistoryArguments = base.CreateObjectSet<WorkflowHistoryArgument>("WorkflowHistoryArguments");
				}
				return _WorkflowHistoryArguments;
			}
		}
		private global::System.Data.Objects.ObjectSet<WorkflowHistoryArgument> _WorkflowHistoryArguments;
	
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		public global::System.Data.Objects.ObjectSet<WorkflowInstance> WorkflowInstances
		{
			get
			{
				if ((_WorkflowInstances == null))
				{
					_WorkflowInstances = base.CreateObjectSet<WorkflowInstance>("WorkflowInstances");
				}
				return _WorkflowInstances;
			}
		}
		private global::System.Data.Objects.ObjectSet<WorkflowInstance> _WorkflowInstances;
	
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		public global::System.Data.Objects.ObjectSet<WorkflowSchedule> WorkflowSchedules
		{
			get
			{
				if ((_WorkflowSchedules == null))
				{
					_WorkflowSchedules = base.CreateObjectSet<WorkflowSchedule>("WorkflowSchedules");
				}
				return _WorkflowSchedules;
			}
		}
		private global::System.Data.Objects.ObjectSet<WorkflowSchedule> _WorkflowSchedules;
	
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		public global::System.Data.Objects.ObjectSet<WorkflowDefinition> WorkflowDefinitions
		{
			get
			{
				if ((_WorkflowDefinitions == null))
				{
					_WorkflowDefinitions = base.CreateObjectSet<WorkflowDefinition>("WorkflowDefinitions");
				}
				return _WorkflowDefinitions;
			}
		}
		private global::System.Data.Objects.ObjectSet<WorkflowDefinition> _WorkflowDefinitions;
	
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		public global::System.Data.Objects.ObjectSet<WorkflowHistoryInstance> WorkflowHistoryInstances
		{
			get
			{
				if ((_WorkflowHistoryInstances == null))
				{
					_WorkflowHistoryInstances = base.CreateObjectSet<WorkflowHistoryInstance>("WorkflowHistoryInstances");
				}
				return _WorkflowHistoryInstances;
			}
		}
		private global::System.Data.Objects.ObjectSet<WorkflowHistoryInstance> _WorkflowHistoryInstances;
	
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		public global::System.Data.Objects.ObjectSet<SkillGroup> SkillGroups
		{
			get
			{
				if ((_SkillGroups == null))
				{
					_SkillGroups = base.CreateObjectSet<SkillGroup>("SkillGroups");
				}
				return _SkillGroups;
			}
		}
		private global::System.Data.Objects.ObjectSet<SkillGroup> _SkillGroups;
	
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		public global::System.Data.Objects.ObjectSet<WorkflowDefinitionSkillExpression> WorkflowDefinitionSkillExpressions
		{
			get
			{
				if ((_WorkflowDefinitionSkillExpressions == null))
				{
					_WorkflowDefinitionSkillExpressions = base.CreateObjectSet<WorkflowDefinitionSkillExpression>("WorkflowDefinitionSkillExpressions");
				}
				return _WorkflowDefinitionSkillExpressions;
			}
		}
		private global::System.Data.Objects.ObjectSet<WorkflowDefinitionSkillExpression> _WorkflowDefinitionSkillExpressions;
	
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		public global::System.Data.Objects.ObjectSet<DEMActiveOrchestrator> DEMActiveOrchestrators
		{
			get
			{
				if ((_DEMActiveOrchestrators == null))
				{
					_DEMActiveOrchestrators = base.CreateObjectSet<DEMActiveOrchestrator>("DEMActiveOrchestrators");
				}
				return _DEMActiveOrchestrators;
			}
		}
		private global::System.Data.Objects.ObjectSet<DEMActiveOrchestrator> _DEMActiveOrchestrators;
	
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		public global::System.Data.Objects.ObjectSet<OrchestratorTask> OrchestratorTasks
		{
			get
			{
				if ((_OrchestratorTasks == null))
				{
					_OrchestratorTasks = base.CreateObjectSet<OrchestratorTask>("OrchestratorTasks");
				}
				return _OrchestratorTasks;
			}
		}
		private global::System.Data.Objects.ObjectSet<OrchestratorTask> _OrchestratorTasks;
	
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		public global::System.Data.Objects.ObjectSet<WorkflowHistoryLatestResultView> WorkflowHistoryLatestResultViews
		{
			get
			{
				if ((_WorkflowHistoryLatestResultViews == null))
				{
					_WorkflowHistoryLatestResultViews = base.CreateObjectSet<WorkflowHistoryLatestResultView>("WorkflowHistoryLatestResultViews");
				}
				return _WorkflowHistoryLatestResultViews;
			}
		}
		private global::System.Data.Objects.ObjectSet<WorkflowHistoryLatestResultView> _WorkflowHistoryLatestResultViews;
	
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		public global::System.Data.Objects.ObjectSet<WorkflowScheduleArgument> WorkflowScheduleArguments
		{
			get
			{
				if ((_WorkflowScheduleArguments == null))
				{
					_WorkflowScheduleArguments = base.CreateObjectSet<WorkflowScheduleArgument>("WorkflowScheduleArguments");
				}
				return _WorkflowScheduleArguments;
			}
		}
		private global::System.Data.Objects.ObjectSet<WorkflowScheduleArgument> _WorkflowScheduleArguments;
	
		/// <summary>
		/// No Metadata Documentation available.
		/// </summary>
		public global::System.Data.Objects.ObjectSet<Timeout> Timeouts
		{
			get
			{
				if ((_Timeouts == null))
				{
					_Timeouts = base.CreateObjectSet<Timeout>("Timeouts");
				}
				return _Timeouts;
			}
		}
		private global::System.Data.Objects.ObjectSet<Timeout> _Timeouts;

		#endregion
		#region AddTo Methods
	
		/// <summary>
		/// Deprecated Method for adding a new object to the CacheDependencyObjects EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
		/// </summary>
		public void AddToCacheDependencyObjects(CacheDependencyObject cacheDependencyObject)
		{
			base.AddObject("CacheDependencyObjects", cacheDependencyObject);
		}
	
		/// <summary>
		/// Deprecated Method for adding a new object to the RepositoryEntities EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
		/// </summary>
		public void AddToRepositoryEntities(RepositoryEntity repositoryEntity)
		{
			base.AddObject("RepositoryEntities", repositoryEntity);
		}
	
		/// <summary>
		/// Deprecated Method for adding a new object to the EntityEventDefinitions EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
		/// </summary>
		public void AddToEntityEventDefinitions(EntityEventDefinition entityEventDefinition)
		{
			base.AddObject("EntityEventDefinitions", entityEventDefinition);
		}
	
		/// <summary>
		/// Deprecated Method for adding a new object to the Models EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
		/// </summary>
		public void AddToModels(Model model)
		{
			base.AddObject("Models", model);
		}
	
		/// <summary>
		/// Deprecated Method for adding a new object to the Skills EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
		/// </summary>
		public void AddToSkills(Skill skill)
		{
			base.AddObject("Skills", skill);
		}
	
		/// <summary>
		/// Deprecated Method for adding a new object to the WorkflowInstanceArguments EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
		/// </summary>
		public void AddToWorkflowInstanceArguments(WorkflowInstanceArgument workflowInstanceArgument)
		{
			base.AddObject("WorkflowInstanceArguments", workflowInstanceArgument);
		}
	
		/// <summary>
		/// Deprecated Method for adding a new object to the EntityEventFilters EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
		/// </summary>
		public void AddToEntityEventFilters(EntityEventFilter entityEventFilter)
		{
			base.AddObject("EntityEventFilters", entityEventFilter);
		}
	
		/// <summary>
		/// Deprecated Method for adding a new object to the EntityPermissionFilters EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
		/// </summary>
		public void AddToEntityPermissionFilters(EntityPermissionFilter entityPermissionFilter)
		{
			base.AddObject("EntityPermissionFilters", entityPermissionFilter);
		}
	
		/// <summary>
		/// Deprecated Method for adding a new object to the EntityPermissions EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
		/// </summary>
		public void AddToEntityPermissions(EntityPermission entityPermission)
		{
			base.AddObject("EntityPermissions", entityPermission);
		}
	
		/// <summary>
		/// Deprecated Method for adding a new object to the RepositoryAssemblies EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
		/// </summary>
		public void AddToRepositoryAssemblies(RepositoryAssembly repositoryAssembly)
		{
			base.AddObject("RepositoryAssemblies", repositoryAssembly);
		}
	
		/// <summary>
		/// Deprecated Method for adding a new object to the ClrTypes EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
		/// </summary>
		public void AddToClrTypes(ClrType clrType)
		{
			base.AddObject("ClrTypes", clrType);
		}
	
		/// <summary>
		/// Deprecated Method for adding a new object to the WorkflowHistoryResults EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
		/// </summary>
		public void AddToWorkflowHistoryResults(WorkflowHistoryResult workflowHistoryResult)
		{
			base.AddObject("WorkflowHistoryResults", workflowHistoryResult);
		}
	
		/// <summary>
		/// Deprecated Method for adding a new object to the DEMs EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
		/// </summary>
		public void AddToDEMs(DEM dEM)
		{
			base.AddObject("DEMs", dEM);
		}
	
		/// <summary>
		/// Deprecated Method for adding a new object to the WorkflowHistoryArguments EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
		/// </summary>
		public void AddToWorkflowHistoryArguments(WorkflowHistoryArgument workflowHistoryArgument)
		{
			base.AddObject("WorkflowHistoryArguments", workflowHistoryArgument);
		}
	
		/// <summary>
		/// Deprecated Method for adding a new object to the WorkflowInstances EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
		/// </summary>
		public void AddToWorkflowInstances(WorkflowInstance workflowInstance)
		{
			base.AddObject("WorkflowInstances", workflowInstance);
		}
	
		/// <summary>
		/// Deprecated Method for adding a new object to the WorkflowSchedules EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
		/// </summary>
		public void AddToWorkflowSchedules(WorkflowSchedule workflowSchedule)
		{
			base.AddObject("WorkflowSchedules", workflowSchedule);
		}
	
		/// <summary>
		/// Deprecated Method for adding a new object to the WorkflowDefinitions EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
		/// </summary>
		public void AddToWorkflowDefinitions(WorkflowDefinition workflowDefinition)
		{
			base.AddObject("WorkflowDefinitions", workflowDefinition);
		}
	
		/// <summary>
		/// Deprecated Method for adding a new object to the WorkflowHistoryInstances EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
		/// </summary>
		public void AddToWorkflowHistoryInstances(WorkflowHistoryInstance workflowHistoryInstance)
		{
			base.AddObject("WorkflowHistoryInstances", workflowHistoryInstance);
		}
	
		/// <summary>
		/// Deprecated Method for adding a new object to the SkillGroups EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
		/// </summary>
		public void AddToSkillGroups(SkillGroup skillGroup)
		{
			base.AddObject("SkillGroups", skillGroup);
		}
	
		/// <summary>
		/// Deprecated Method for adding a new object to the WorkflowDefinitionSkillExpressions EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
		/// </summary>
		public void AddToWorkflowDefinitionSkillExpressions(WorkflowDefinitionSkillExpression workflowDefinitionSkillExpression)
		{
			base.AddObject("WorkflowDefinitionSkillExpressions", workflowDefinitionSkillExpression);
		}
	
		/// <summary>
		/// Deprecated Method for adding a new object to the DEMActiveOrchestrators EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
		/// </summary>
		public void AddToDEMActiveOrchestrators(DEMActiveOrchestrator dEMActiveOrchestrator)
		{
			base.AddObject("DEMActiveOrchestrators", dEMActiveOrchestrator);
		}
	
		/// <summary>
		/// Deprecated Method for adding a new object to the OrchestratorTasks EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
		/// </summary>
		public void AddToOrchestratorTasks(OrchestratorTask orchestratorTask)
		{
			base.AddObject("OrchestratorTasks", orchestratorTask);
		}
	
		/// <summary>
		/// Deprecated Method for adding a new object to the WorkflowHistoryLatestResultViews EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
		/// </summary>
		public void AddToWorkflowHistoryLatestResultViews(WorkflowHistoryLatestResultView workflowHistoryLatestResultView)
		{
			base.AddObject("WorkflowHistoryLatestResultViews", workflowHistoryLatestResultView);
		}
	
		/// <summary>
		/// Deprecated Method for adding a new object to the WorkflowScheduleArguments EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
		/// </summary>
		public void AddToWorkflowScheduleArguments(WorkflowScheduleArgument workflowScheduleArgument)
		{
			base.AddObject("WorkflowScheduleArguments", workflowScheduleArgument);
		}
	
		/// <summary>
		/// Deprecated Method for adding a new object to the Timeouts EntitySet. Consider using the .Add method of the associated ObjectSet&lt;T&gt; property instead.
		/// </summary>
		public void AddToTimeouts(Timeout timeout)
		{
			base.AddObject("Timeouts", timeout);
		}

		#endregion
	}

    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true, Namespace="http://schemas.datacontract.org/2004/07/WellaNor.Repository.RepositoryModel")]
    [global::System.Serializable()]
    [global::System.Data.Objects.DataClasses.EdmEntityTypeAttribute(NamespaceName="WellaNor.Repository.RepositoryModel", Name="CacheDependencyObject")]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Repository", "0.0.0.0")]
    public partial class CacheDependencyObject : global::System.Data.Objects.DataClasses.EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new CacheDependencyObject object.
        /// </summary>
        /// <param name="dependencyName">Initial value of the DependencyName property.</param>
        /// <param name="lastUpdateDate">Initial value of the LastUpdateDate property.</param>
        public static CacheDependencyObject CreateCacheDependencyObject(global::System.String dependencyName, global::System.DateTime lastUpdateDate)
        {
            CacheDependencyObject cacheDependencyObject = new CacheDependencyObject();
            cacheDependencyObject.DependencyName = dependencyName;
            cacheDependencyObject.LastUpdateDate = lastUpdateDate;
            return cacheDependencyObject;
        }

        #endregion
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        public global::System.String DependencyName
        {
            get
            {
                return _DependencyName;
            }
            set
            {
                if (_DependencyName != value)
                {
                    OnDependencyNameChanging(value);
                    ReportPropertyChanging("DependencyName");
                    _DependencyName = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, false);
                    ReportPropertyChanged("DependencyName");
                    OnDependencyNameChanged();
                }
            }
        }
        private global::System.String _DependencyName;
        partial void OnDependencyNameChanging(global::System.String value);
        partial void OnDependencyNameChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        public global::System.DateTime LastUpdateDate
        {
            get
            {
                return _LastUpdateDate;
            }
            set
            {
                OnLastUpdateDateChanging(value);
                ReportPropertyChanging("LastUpdateDate");
                _LastUpdateDate = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                ReportPropertyChanged("LastUpdateDate");
                OnLastUpdateDateChanged();
            }
        }
        private global::System.DateTime _LastUpdateDate;
        partial void OnLastUpdateDateChanging(global::System.DateTime value);
        partial void OnLastUpdateDateChanged();
    }

    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true, Namespace="http://schemas.datacontract.org/2004/07/WellaNor.Repository.RepositoryModel")]
    [global::System.Serializable()]
    [global::System.Data.Objects.DataClasses.EdmEntityTypeAttribute(NamespaceName="WellaNor.Repository.RepositoryModel", Name="ClrType")]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Repository", "0.0.0.0")]
    public partial class ClrType : global::System.Data.Objects.DataClasses.EntityObject
    {
        #region Factory Method
    
        /// <summary>
        /// Create a new ClrType object.
        /// </summary>
        /// <param name="id">Initial value of the Id property.</param>
        /// <param name="typeName">Initial value of the TypeName property.</param>
        /// <param name="namespace">Initial value of the Namespace property.</param>
        public static ClrType CreateClrType(global::System.Int32 id, global::System.String typeName, global::System.String @namespace)
        {
            ClrType clrType = new ClrType();
            clrType.Id = id;
            clrType.TypeName = typeName;
            clrType.Namespace = @namespace;
            return clrType;
        }

        #endregion
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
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
                    _Id = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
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
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        public global::System.String TypeName
        {
            get
            {
                return _TypeName;
            }
            set
            {
                OnTypeNameChanging(value);
                ReportPropertyChanging("TypeName");
                _TypeName = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("TypeName");
                OnTypeNameChanged();
            }
        }
        private global::System.String _TypeName;
        partial void OnTypeNameChanging(global::System.String value);
        partial void OnTypeNameChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        public global::System.String Namespace
        {
            get
            {
                return _Namespace;
            }
            set
            {
                OnNamespaceChanging(value);
                ReportPropertyChanging("Namespace");
                _Namespace = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("Namespace");
                OnNamespaceChanged();
            }
        }
        private global::System.String _Namespace;
        partial void OnNamespaceChanging(global::System.String value);
        partial void OnNamespaceChanged();

        #region Navigation Properties

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
		[global::System.Xml.Serialization.SoapIgnore]
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        [global::System.Data.Objects.DataClasses.EdmRelationshipNavigationPropertyAttribute("WellaNor.Repository.RepositoryModel", "FK_ClrTypes_Assemblies_AssemblyId", "RepositoryAssembly")]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public RepositoryAssembly Assembly
        {
            get
            {
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<RepositoryAssembly>("WellaNor.Repository.RepositoryModel.FK_ClrTypes_Assemblies_AssemblyId", "RepositoryAssembly").Value;
            }
            set
            {
                ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<RepositoryAssembly>("WellaNor.Repository.RepositoryModel.FK_ClrTypes_Assemblies_AssemblyId", "RepositoryAssembly").Value = value;
            }
        }

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.ComponentModel.Browsable(false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Data.Objects.DataClasses.EntityReference<RepositoryAssembly> AssemblyReference
        {
            get
            {
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<RepositoryAssembly>("WellaNor.Repository.RepositoryModel.FK_ClrTypes_Assemblies_AssemblyId", "RepositoryAssembly");
            }
            set
            {
                if ((value != null))
                {
                    ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<RepositoryAssembly>("WellaNor.Repository.RepositoryModel.FK_ClrTypes_Assemblies_AssemblyId", "RepositoryAssembly", value);
                }
            }
        }
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
		[global::System.Xml.Serialization.SoapIgnore]
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        [global::System.Data.Objects.DataClasses.EdmRelationshipNavigationPropertyAttribute("WellaNor.Repository.RepositoryModel", "FK_Models_ClrTypes_ClrTypeId", "Model")]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Data.Objects.DataClasses.EntityCollection<Model> Models
        {
            get
            {
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<Model>("WellaNor.Repository.RepositoryModel.FK_Models_ClrTypes_ClrTypeId", "Model");
            }
            set
            {
                if ((value != null))
                {
                    ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<Model>("WellaNor.Repository.RepositoryModel.FK_Models_ClrTypes_ClrTypeId", "Model", value);
                }
            }
        }

        #endregion
    }
}
