/*
 * Top level of the global-property tree: a group with an Id key, an optional Name and Description,
 * and the collection of GlobalPropertySubGroup entities that point to it. Changes to the scalar
 * members are reported to the object context. The collection is served by the RelationshipManager
 * under the same relationship name the sub-group uses for its GlobalPropertyGroup reference, so
 * editing either side updates the other.
 */
namespace WellaNor.Repository.Runtime.CoreModel {
    
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true, Namespace="http://schemas.datacontract.org/2004/07/WellaNor.Repository.CoreModel")]
    [global::System.Serializable()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Repository", "0.0.0.0")]
    [global::System.Data.Objects.DataClasses.EdmEntityTypeAttribute(NamespaceName="WellaNor.Repository.CoreModel", Name="GlobalPropertyGroup")]
    public class GlobalPropertyGroup : global::System.Data.Objects.DataClasses.EntityObject {
        #region Factory Method
    
        /// <summary>
        /// Create a new GlobalPropertyGroup object.
        /// </summary>
        /// <param name="id">Initial value of the Id property.</param>
        public static GlobalPropertyGroup CreateGlobalPropertyGroup(int id) {
            // Only Id is required. Name and Description are nullable here, unlike Name on the
            // sub-group and item, so a group can exist with neither set.
            GlobalPropertyGroup globalPropertyGroup = new GlobalPropertyGroup();
            globalPropertyGroup.Id = id;
            return globalPropertyGroup;
        }
        #endregion

        #region Primitive Properties

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        public int Id
        {
            get {
                return _Id;
            }
            set {
                // Change events fire only when the key differs. The Name and Description setters
                // report every assignment.
                if (_Id != value) {
                    this.ReportPropertyChanging("Id");
                    _Id = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("Id");
                }
            }
        }
        private int _Id;
    
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        public string Name
        {
            get {
                return _Name;
            }
            set {
                // The true passed to SetValidValue allows null, so the group name can be absent or
                // cleared.
                this.ReportPropertyChanging("Name");
                _Name = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("Name");
            }
        }
        private string _Name;

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        public string Description
        {
            get {
                return _Description;
            }
            set {
                this.ReportPropertyChanging("Description");
                _Description = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("Description");
            }
        }
        private string _Description;

        #endregion

        #region Navigation Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmRelationshipNavigationPropertyAttribute("WellaNor.Repository.CoreModel", "FK_GlobalPropertySubGroup_GlobalPropertyGroup_GroupId", "GlobalPropertySubGroup")]
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        [global::System.Xml.Serialization.SoapIgnoreAttribute()]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Data.Objects.DataClasses.EntityCollection<GlobalPropertySubGroup> GlobalPropertySubGroups
        {
            get {
                // The relationship manager creates the collection on first access, so the getter
                // does not return null. Adding a sub-group here sets that sub-group's
                // GlobalPropertyGroup.
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<GlobalPropertySubGroup>("WellaNor.Repository.CoreModel.FK_GlobalPropertySubGroup_GlobalPropertyGroup_GroupId", "GlobalPropertySubGroup");
            }
            set {
                // A null assignment is ignored and keeps the current collection. A non-null one is
                // attached as this end of the relationship through InitializeRelatedCollection.
                if ((value != null)) {
                    ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<GlobalPropertySubGroup>("WellaNor.Repository.CoreModel.FK_GlobalPropertySubGroup_GlobalPropertyGroup_GroupId", "GlobalPropertySubGroup", value);
                }
            }
        }

        #endregion
    }
}
