/*
 * Entity Framework entity for one name/value argument that belongs to a single WorkflowInstance
 * through a foreign-key association. Scalar setters call a partial hook, report the change to the
 * change tracker, store a checked value, report again and call a second hook, so an attached
 * ObjectContext sees each edit. The navigation property and its reference property resolve the
 * same association name and role through the RelationshipManager, so both act on one related end.
 */
namespace WellaNor.Repository.Runtime.RepositoryModel {
    
    #region Entities

    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [global::System.Data.Objects.DataClasses.EdmEntityTypeAttribute(NamespaceName="WellaNor.Repository.RepositoryModel", Name="WorkflowInstanceArgument")]
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true, Namespace="http://schemas.datacontract.org/2004/07/WellaNor.Repository.RepositoryModel")]
    [global::System.Serializable()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Repository", "0.0.0.0")]
    public partial class WorkflowInstanceArgument : global::System.Data.Objects.DataClasses.EntityObject {
        /// <summary>
        /// Create a new WorkflowInstanceArgument object.
        /// </summary>
        /// <param name="id">Initial value of the Id property.</param>
        /// <param name="name">Initial value of the Name property.</param>
        /// <param name="value">Initial value of the Value property.</param>
        public static WorkflowInstanceArgument CreateWorkflowInstanceArgument(int id, string name, string value) {
            // Assigning through the object initializer runs each property setter, so a null name
            // or value throws here rather than at save time.
            return new WorkflowInstanceArgument {
                Id = id, 
                Name = name, 
                Value = value, 
            };
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public int Id {
            get {
                return _Id;
            }
            set {
                // Assigning the key it already holds is skipped entirely, so neither hook nor
                // change notification fires.
                if (_Id != value) {
                    OnIdChanging(value);
                    ReportPropertyChanging("Id");
                    // For an int, SetValidValue returns the value unchanged; the call keeps the
                    // pattern uniform with the nullable-checked string setters.
                    _Id = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("Id");
                    OnIdChanged();
                }
            }
        }
        private int _Id;
        /// <summary>
        /// Partial hooks with no implementation elsewhere in the class are removed by the compiler,
        /// along with their calls.
        /// </summary>
        partial void OnIdChanging(int value);
        partial void OnIdChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Name {
            get {
                return _Name;
            }
            set {
                // Unlike Id, there is no equality check, so writing the same name still runs both
                // hooks and marks the property as changing.
                OnNameChanging(value);
                ReportPropertyChanging("Name");
                // The false argument marks the column as non-nullable, so a null name throws a
                // ConstraintException before the field is assigned.
                _Name = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("Name");
                OnNameChanged();
            }
        }
        private string _Name;
        partial void OnNameChanging(string value);
        partial void OnNameChanged();
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Value {
            get {
                return _Value;
            }
            set {
                // Same sequence as Name: hook, report changing, validate and store, report
                // changed, hook.
                OnValueChanging(value);
                ReportPropertyChanging("Value");
                // A null value is rejected here, so an argument with no value must be stored as an
                // empty string, not null.
                _Value = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, false);
                ReportPropertyChanged("Value");
                OnValueChanged();
            }
        }
        private string _Value;
        partial void OnValueChanging(string value);
        partial void OnValueChanged();

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmRelationshipNavigationPropertyAttribute("WellaNor.Repository.RepositoryModel", "FK_WorkflowInstanceArguments_WorkflowInstanc" +
            "es_WorkflowInstanceId", "WorkflowInstance")]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        [global::System.Xml.Serialization.SoapIgnoreAttribute()]
        public global::WellaNor.Repository.Runtime.RepositoryModel.WorkflowInstance WorkflowInstance {
            get {
                // Returns the entity held by the reference, which is null when no instance is
                // related or the related end has not been loaded into the context.
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)(this)).RelationshipManager.GetRelatedReference<global::WellaNor.Repository.Runtime.RepositoryModel.WorkflowInstance>("WellaNor.Repository.RepositoryModel.FK_WorkflowInstanceArguments_WorkflowIns" +
                        "tances_WorkflowInstanceId", "WorkflowInstance").Value;
            }
            // Setting through the shared EntityReference also updates the instance's side of the
            // association when both are tracked.
            set {
                ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)(this)).RelationshipManager.GetRelatedReference<global::WellaNor.Repository.Runtime.RepositoryModel.WorkflowInstance>("WellaNor.Repository.RepositoryModel.FK_WorkflowInstanceArguments_WorkflowIns" +
                        "tances_WorkflowInstanceId", "WorkflowInstance").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.ComponentModel.BrowsableAttribute(false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Data.Objects.DataClasses.EntityReference<global::WellaNor.Repository.Runtime.RepositoryModel.WorkflowInstance> WorkflowInstanceReference {
            get {
                // Uses the same association and role strings as WorkflowInstance, so this returns
                // the reference the navigation property reads and writes, and calling Load on it
                // fetches the related instance.
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)(this)).RelationshipManager.GetRelatedReference<global::WellaNor.Repository.Runtime.RepositoryModel.WorkflowInstance>("WellaNor.Repository.RepositoryModel.FK_WorkflowInstanceArguments_WorkflowIns" +
                        "tances_WorkflowInstanceId", "WorkflowInstance");
            }
            set {
                // A null assignment is ignored, so the existing reference stays in place; only a
                // non-null reference is wired into this entity's relationships.
                if ((value != null)) {
                    ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)(this)).RelationshipManager.InitializeRelatedReference<global::WellaNor.Repository.Runtime.RepositoryModel.WorkflowInstance>("WellaNor.Repository.RepositoryModel.FK_WorkflowInstanceArguments_WorkflowIns" +
                            "tances_WorkflowInstanceId", "WorkflowInstance", value);
                }
            }
        }
    }

    #endregion

    }
