/*
 * Maps one DEM row of the repository model to an Entity Framework object that tracks its own
 * changes, holding its key, names, online and orchestrator flags, ping and session values, and
 * links to skills, workflow instances and active-orchestrator records. Callers build a detached
 * instance through CreateDEM, which fills every non-nullable column, or let the object context
 * materialize one from a query. Each scalar setter wraps its write in ReportPropertyChanging and
 * ReportPropertyChanged so the context records the old and new state before saving. The three
 * collections are not held in fields; they are fetched from the RelationshipManager on every read,
 * so they show whatever the context has loaded or linked.
 */
namespace WellaNor.Repository.Runtime.RepositoryModel
{
    using System;
    using System.Data.Objects.DataClasses;
    using System.Runtime.Serialization;
    using System.Xml;
    using System.Xml.Serialization;
    
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [EdmEntityTypeAttribute(NamespaceName="WellaNor.Repository.RepositoryModel", Name="DEM")]
    [Serializable()]
    [DataContractAttribute(IsReference=true, Namespace="http://schemas.datacontract.org/2004/07/WellaNor.Repository.RepositoryModel")]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Repository", "0.0.0.0")]
    public class DEM : EntityObject
    {
        #region Factory Method
        
        /// <summary>
        /// Create a new DEM object.
        /// </summary>
        /// <param name="id">Initial value of the Id property.</param>
        /// <param name="friendlyName">Initial value of the FriendlyName property.</param>
        /// <param name="instanceName">Initial value of the InstanceName property.</param>
        /// <param name="isOnline">Initial value of the IsOnline property.</param>
        /// <param name="isOrchestrator">Initial value of the IsOrchestrator property.</param>
        public static DEM CreateDEM(global::System.Int32 id, global::System.String friendlyName, global::System.String instanceName, global::System.Boolean isOnline, global::System.Boolean isOrchestrator)
        {
            // The parameterless constructor leaves every field at its default, so the factory
            // assigns each column marked non-nullable, while Description, LastPing, HostName,
            // SessionId and LastCompletedWorkflowDatetime stay null until set. Passing null for
            // friendlyName or instanceName throws from those setters, because they validate with
            // nullability false.
            DEM dEM = new DEM();
            dEM.Id = id;
            dEM.FriendlyName = friendlyName;
            dEM.InstanceName = instanceName;
            dEM.IsOnline = isOnline;
            dEM.IsOrchestrator = isOrchestrator;
            return dEM;
        }
        #endregion
        #region Primitive Properties
        /// <summary>
        /// Backing field for the entity key; in this class every scalar field is written only
        /// inside its property setter, so the change tracker hears of each update.
        /// </summary>
        private global::System.Int32 _Id;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMember()]
        public global::System.Int32 Id
        {
            get
            {
                return _Id;
            }
            set
            {
                // Only the key setter skips equal values: setting Id to 7 when it is already 7
                // reports nothing, while a real change is reported, and Entity Framework refuses
                // key changes on an entity it already tracks.
                if (_Id != value)
                {
                    this.ReportPropertyChanging("Id");
                    // For an Int32 there is no null to reject, so SetValidValue returns the value
                    // as given.
                    this._Id = StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("Id");
                }
            }
        }

        private string _FriendlyName;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public string FriendlyName
        {
            get
            {
                return _FriendlyName;
            }
            set
            {
                // Unlike Id, this setter reports a change even when the new name equals the old
                // one, so the change tracker is notified on every assignment.
                this.ReportPropertyChanging("FriendlyName");
                // Passing false forbids null: assigning null throws a ConstraintException before
                // the field is written, so the previous name stays.
                this._FriendlyName = StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("FriendlyName");
            }
        }

        private string _InstanceName;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public string InstanceName
        {
            get
            {
                return _InstanceName;
            }
            set
            {
                this.ReportPropertyChanging("InstanceName");
                // Same non-null rule as FriendlyName; the factory requires both.
                this._InstanceName = StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("InstanceName");
            }
        }

        private string _Description;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMember()]
        public string Description
        {
            get
            {
                return _Description;
            }
            set
            {
                this.ReportPropertyChanging("Description");
                // Passing true allows null, matching IsNullable=true on the attribute, so clearing
                // the description is a valid write.
                this._Description = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("Description");
            }
        }

        /// <summary>
        /// Nullable column; null means no ping time is stored, and the factory never sets it.
        /// </summary>
        private global::System.Nullable<global::System.DateTime> _LastPing;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMember()]
        public global::System.Nullable<global::System.DateTime> LastPing
        {
            get
            {
                return _LastPing;
            }
            set
            {
                this.ReportPropertyChanging("LastPing");
                this._LastPing = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("LastPing");
            }
        }

        private global::System.Boolean _IsOnline;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public global::System.Boolean IsOnline
        {
            get
            {
                return _IsOnline;
            }
            set
            {
                this.ReportPropertyChanging("IsOnline");
                // Boolean flags have no null state, so SetValidValue passes the value through, and
                // false is a real stored value rather than an absent one.
                this._IsOnline = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("IsOnline");
            }
        }

        private string _HostName;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMember()]
        public string HostName
        {
            get
            {
                return _HostName;
            }
            set
            {
                this.ReportPropertyChanging("HostName");
                // Nullable like Description, so a null host name is accepted and stored.
                this._HostName = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("HostName");
            }
        }

        private global::System.Nullable<global::System.Guid> _SessionId;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMember()]
        public global::System.Nullable<global::System.Guid> SessionId
        {
            get
            {
                return _SessionId;
            }
            set
            {
                this.ReportPropertyChanging("SessionId");
                this._SessionId = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("SessionId");
            }
        }

        private global::System.Nullable<global::System.DateTime> _LastCompletedWorkflowDatetime;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMember()]
        public global::System.Nullable<global::System.DateTime> LastCompletedWorkflowDatetime
        {
            get
            {
                return _LastCompletedWorkflowDatetime;
            }
            set
            {
                this.ReportPropertyChanging("LastCompletedWorkflowDatetime");
                this._LastCompletedWorkflowDatetime = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("LastCompletedWorkflowDatetime");
            }
        }

        private global::System.Boolean _IsOrchestrator;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMember()]
        public global::System.Boolean IsOrchestrator
        {
            get
            {
                return _IsOrchestrator;
            }
            set
            {
                this.ReportPropertyChanging("IsOrchestrator");
                this._IsOrchestrator = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("IsOrchestrator");
            }
        }

        #endregion

        #region Navigation Properties
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmRelationshipNavigationPropertyAttribute("WellaNor.Repository.RepositoryModel", "DEMSkills", "Skill")]
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        [global::System.Xml.Serialization.SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        public EntityCollection<Skill> Skills
        {
            get
            {
                // Each read asks the RelationshipManager for the Skill end of the DEMSkills
                // association, so adding a Skill to the returned collection creates a link that
                // the context can save.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<Skill>("WellaNor.Repository.RepositoryModel.DEMSkills", "Skill");
            }
            set
            {
                // A null assignment is ignored and leaves the existing collection; a non-null one
                // goes to InitializeRelatedCollection, which is how deserialization attaches a
                // collection built outside the context.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<Skill>("WellaNor.Repository.RepositoryModel.DEMSkills", "Skill", value);
                }
            }
        }
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmRelationshipNavigationPropertyAttribute("WellaNor.Repository.RepositoryModel", "FK_WorkflowInstances_DEMs_DEMId", "WorkflowInstance")]
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        [global::System.Xml.Serialization.SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        public EntityCollection<WorkflowInstance> WorkflowInstances
        {
            // Navigation properties are skipped by XML and SOAP serialization but kept for data
            // contracts, where IsReference on the class lets a DEM and its related rows point back
            // to each other without looping.
            get
            {
                // Looks up the WorkflowInstance end of FK_WorkflowInstances_DEMs_DEMId; an empty
                // result can mean none are linked or that they have not been loaded into the
                // context.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<WorkflowInstance>("WellaNor.Repository.RepositoryModel.FK_WorkflowInstances_DEMs_DEMId", "WorkflowInstance");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<WorkflowInstance>("WellaNor.Repository.RepositoryModel.FK_WorkflowInstances_DEMs_DEMId", "WorkflowInstance", value);
                }
            }
        }
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmRelationshipNavigationPropertyAttribute("WellaNor.Repository.RepositoryModel", "FK_DEMActiveOrchestrator_DEMs_DEMId", "DEMActiveOrchestrator")]
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        [global::System.Xml.Serialization.SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        public EntityCollection<DEMActiveOrchestrator> DEMActiveOrchestrators
        {
            get
            {
                // Uses the same association name as DEMActiveOrchestrator.DEM, so the two
                // properties are the two ends of one relationship and Entity Framework updates one
                // side when the other changes.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<DEMActiveOrchestrator>("WellaNor.Repository.RepositoryModel.FK_DEMActiveOrchestrator_DEMs_DEMId", "DEMActiveOrchestrator");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<DEMActiveOrchestrator>("WellaNor.Repository.RepositoryModel.FK_DEMActiveOrchestrator_DEMs_DEMId", "DEMActiveOrchestrator", value);
                }
            }
        }

        #endregion

    }
}
