/*
 * Defines two Entity Framework entity classes that form a tree of settings. Each
 * GlobalPropertyItem points to one GlobalPropertySubGroup, and a sub-group lists its items as a
 * collection and points on to a GlobalPropertyGroup. Every scalar setter wraps the field write in
 * ReportPropertyChanging and ReportPropertyChanged, so an attached ObjectContext can track edits.
 * Each setter also passes the value through StructuralObject.SetValidValue, which rejects null for
 * columns marked non-nullable. Both ends of each relationship are read and written through the
 * RelationshipManager under the same relationship name, so setting an item's sub-group and adding
 * the item to that sub-group's collection change the same link. GlobalPropertyItem also lets
 * outside code run caller-supplied string functions over Value, gated by its IsEncrypted flag.
 */
#define CODE_ANALYSIS

namespace WellaNor.Repository.Runtime.CoreModel {
    
    /// <summary>
    /// A single named setting. Id is the entity key, Name and the three flags are required, and
    /// DisplayName, Description and Value may be null. The SuppressMessage attribute here only
    /// reaches the compiled type when the CODE_ANALYSIS symbol is defined, which is what the define
    /// at the top of the file provides.
    /// </summary>
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true, Namespace="http://schemas.datacontract.org/2004/07/WellaNor.Repository.CoreModel")]
    [global::System.Serializable()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Repository", "0.0.0.0")]
    [global::System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.StyleCop.CSharp.MaintainabilityRules", "SA1402:FileMayOnlyContainASingleClass", Justification = "Partial classes related to encryption should be in the same file.")]
    [global::System.Data.Objects.DataClasses.EdmEntityTypeAttribute(NamespaceName="WellaNor.Repository.CoreModel", Name="GlobalPropertyItem")]
    public class GlobalPropertyItem : global::System.Data.Objects.DataClasses.EntityObject, global::WellaNor.Common.Entity.IEncryptable, global::WellaNor.Common.Entity.IScrambleable {
        #region Factory Method
    
        /// <summary>
        /// Create a new GlobalPropertyItem object.
        /// </summary>
        /// <param name="id">Initial value of the Id property.</param>
        /// <param name="name">Initial value of the Name property.</param>
        /// <param name="isEncrypted">Initial value of the IsEncrypted property.</param>
        /// <param name="isReadOnly">Initial value of the IsReadOnly property.</param>
        /// <param name="isHidden">Initial value of the IsHidden property.</param>
        public static GlobalPropertyItem CreateGlobalPropertyItem(int id, string name, bool isEncrypted, bool isReadOnly, bool isHidden) {
            // If name is null, the Name setter throws a ConstraintException from SetValidValue, so
            // the factory never returns an item without a name. Value, DisplayName, Description
            // and the sub-group link are left unset for the caller to fill in afterwards.
            GlobalPropertyItem globalPropertyItem = new GlobalPropertyItem();
            globalPropertyItem.Id = id;
            globalPropertyItem.Name = name;
            globalPropertyItem.IsEncrypted = isEncrypted;
            globalPropertyItem.IsReadOnly = isReadOnly;
            globalPropertyItem.IsHidden = isHidden;
            return globalPropertyItem;
        }
        #endregion

        #region Primitive Properties

        /// <summary>
        /// Entity key of the item. It is the only setter in this class that skips the change events
        /// when the new value equals the current one.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        public int Id
        {
            get {
                return _Id;
            }
            set {
                // Change events fire only when the key really differs, so assigning 0 to a fresh
                // object whose _Id is already 0 leaves the change tracker untouched. The other
                // setters report every assignment, even one of an equal value.
                if (_Id != value) {
                    this.ReportPropertyChanging("Id");
                    _Id = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("Id");
                }
            }
        }
        private int _Id;
    
        /// <summary>
        /// Required text. The false passed to SetValidValue below is what enforces this.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        public string Name
        {
            get {
                return _Name;
            }
            set {
                this.ReportPropertyChanging("Name");
                // With false, a null value throws after ReportPropertyChanging has already run.
                // _Name then keeps its old value and ReportPropertyChanged is not raised.
                _Name = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("Name");
            }
        }
        private string _Name;

        /// <summary>
        /// Optional. The true passed to SetValidValue lets null through, so DisplayName can be
        /// cleared by assigning null.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        public string DisplayName
        {
            get {
                return _DisplayName;
            }
            set {
                this.ReportPropertyChanging("DisplayName");
                _DisplayName = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("DisplayName");
            }
        }
        private string _DisplayName;

        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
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

        /// <summary>
        /// The setting's text. When IsEncrypted is true, this is the field that Encrypt, Decrypt,
        /// Scramble and Unscramble rewrite in place through this same setter.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Value
        {
            get {
                return _Value;
            }
            set {
                this.ReportPropertyChanging("Value");
                _Value = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("Value");
            }
        }
        private string _Value;

        /// <summary>
        /// Gates all four transform methods at the end of the class. While it is false they leave
        /// Value untouched, so it must already be true when Encrypt or Scramble runs and still be
        /// true when Decrypt or Unscramble runs.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsEncrypted
        {
            get {
                return _IsEncrypted;
            }
            set {
                this.ReportPropertyChanging("IsEncrypted");
                _IsEncrypted = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("IsEncrypted");
            }
        }
        private bool _IsEncrypted;

        /// <summary>
        /// Stored and tracked like the other flags. Nothing in this class reads it: the Value
        /// setter and the transform methods accept writes whatever IsReadOnly holds.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsReadOnly
        {
            get {
                return _IsReadOnly;
            }
            set {
                this.ReportPropertyChanging("IsReadOnly");
                _IsReadOnly = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("IsReadOnly");
            }
        }
        private bool _IsReadOnly;

        /// <summary>
        /// A plain required flag. This class only stores and reports it and gives it no behaviour
        /// of its own.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public bool IsHidden
        {
            get {
                return _IsHidden;
            }
            set {
                this.ReportPropertyChanging("IsHidden");
                _IsHidden = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("IsHidden");
            }
        }
        private bool _IsHidden;

        #endregion

        #region Navigation Properties
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmRelationshipNavigationPropertyAttribute("WellaNor.Repository.CoreModel", "FK_GlobalPropertyItem_GlobalPropertySubGroup_SubGroupId", "GlobalPropertySubGroup")]
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        [global::System.Xml.Serialization.SoapIgnoreAttribute()]
        public GlobalPropertySubGroup GlobalPropertySubGroup
        {
            // Returns the linked sub-group through the relationship manager. It is null when the
            // item has no sub-group or the sub-group has not been loaded into the context.
            get {
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<GlobalPropertySubGroup>("WellaNor.Repository.CoreModel.FK_GlobalPropertyItem_GlobalPropertySubGroup_SubGroupId", "GlobalPropertySubGroup").Value;
            }
            // Assigning here also updates the other end, the sub-group's GlobalPropertyItems
            // collection, because both use
            // FK_GlobalPropertyItem_GlobalPropertySubGroup_SubGroupId. Assigning null removes the
            // link.
            set {
                ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<GlobalPropertySubGroup>("WellaNor.Repository.CoreModel.FK_GlobalPropertyItem_GlobalPropertySubGroup_SubGroupId", "GlobalPropertySubGroup").Value = value;
            }
        }
        /// <summary>
        /// Exposes the EntityReference object itself, for calls such as Load or checks of IsLoaded.
        /// Browsable(false) keeps it out of designer property grids.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.ComponentModel.Browsable(false)]
        public global::System.Data.Objects.DataClasses.EntityReference<GlobalPropertySubGroup> GlobalPropertySubGroupReference
        {
            get {
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<GlobalPropertySubGroup>("WellaNor.Repository.CoreModel.FK_GlobalPropertyItem_GlobalPropertySubGroup_SubGroupId", "GlobalPropertySubGroup");
            }
            set {
                // A null assignment is ignored and does not detach anything. A non-null reference
                // is installed as this end of the relationship through InitializeRelatedReference.
                if ((value != null)) {
                    ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<GlobalPropertySubGroup>("WellaNor.Repository.CoreModel.FK_GlobalPropertyItem_GlobalPropertySubGroup_SubGroupId", "GlobalPropertySubGroup", value);
                }
            }
        }

        #endregion

        #region IEncryptable Members
    
        /// <summary>
        /// Replaces Value with encryptFunc(Value) only while IsEncrypted is true. A null Value is
        /// passed to the function as null. encryptFunc may be null while the flag is false, but
        /// when the flag is true a null delegate makes Invoke throw a NullReferenceException.
        /// </summary>
        public void Encrypt(global::System.Func<string,string> encryptFunc)
        {
            if (IsEncrypted)
            {
                // Going through the Value setter raises the change events, so on an attached item
                // the context sees the transformed text as a modification of Value.
                Value = encryptFunc.Invoke(Value);
            }
        }
    
        /// <summary>
        /// Mirror of Encrypt. Nothing records whether Value is currently transformed, so calling
        /// Decrypt twice applies decryptFunc twice, for example decryptFunc(decryptFunc(Value)).
        /// </summary>
        public void Decrypt(global::System.Func<string,string> decryptFunc)
        {
            if (IsEncrypted)
            {
                Value = decryptFunc.Invoke(Value);
            }
        }

        #endregion
    
        #region IScrambleable Members
    
        /// <summary>
        /// Gated by the same IsEncrypted flag as Encrypt, not by a flag of its own, so a setting is
        /// subject either to both kinds of transform or to neither.
        /// </summary>
        public void Scramble(global::System.Func<string,string> scrambleFunc)
        {
            if (IsEncrypted)
            {
                Value = scrambleFunc.Invoke(Value);
            }
        }
    
        /// <summary>
        /// Applies unscrambleFunc to Value under the same gate and with the same null behaviour as
        /// Scramble.
        /// </summary>
        public void Unscramble(global::System.Func<string,string> unscrambleFunc)
        {
            if (IsEncrypted)
            {
                Value = unscrambleFunc.Invoke(Value);
            }
        }

        #endregion
    }
}
namespace WellaNor.Repository.Runtime.CoreModel {
    
    /// <summary>
    /// Middle level of the tree: it belongs to one GlobalPropertyGroup and holds a collection of
    /// GlobalPropertyItem. Unlike the item and group classes, its Description is required, which is
    /// why the factory takes it.
    /// </summary>
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true, Namespace="http://schemas.datacontract.org/2004/07/WellaNor.Repository.CoreModel")]
    [global::System.Serializable()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Repository", "0.0.0.0")]
    [global::System.Data.Objects.DataClasses.EdmEntityTypeAttribute(NamespaceName="WellaNor.Repository.CoreModel", Name="GlobalPropertySubGroup")]
    public class GlobalPropertySubGroup : global::System.Data.Objects.DataClasses.EntityObject {

        #region Factory Method
    
        /// <summary>
        /// Create a new GlobalPropertySubGroup object.
        /// </summary>
        /// <param name="id">Initial value of the Id property.</param>
        /// <param name="name">Initial value of the Name property.</param>
        /// <param name="description">Initial value of the Description property.</param>
        public static GlobalPropertySubGroup CreateGlobalPropertySubGroup(int id, string name, string description) {
            // Name and Description are both non-nullable here, so null for either throws a
            // ConstraintException from its setter before the object is returned.
            GlobalPropertySubGroup globalPropertySubGroup = new GlobalPropertySubGroup();
            globalPropertySubGroup.Id = id;
            globalPropertySubGroup.Name = name;
            globalPropertySubGroup.Description = description;
            return globalPropertySubGroup;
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
                // Same key rule as the item: the change events fire only when the new Id differs
                // from the stored one.
                if (_Id != value) {
                    this.ReportPropertyChanging("Id");
                    _Id = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("Id");
                }
            }
        }
        private int _Id;
    
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        public string Name
        {
            get {
                return _Name;
            }
            set {
                this.ReportPropertyChanging("Name");
                _Name = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("Name");
            }
        }
        private string _Name;

        [global::System.Data.Objects.DataClasses.EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Description
        {
            get {
                return _Description;
            }
            set { 
                this.ReportPropertyChanging("Description");
                // Non-nullable, unlike Description on GlobalPropertyItem and GlobalPropertyGroup.
                // An empty string passes, and only null is rejected.
                _Description = global::System.Data.Objects.DataClasses.StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("Description");
            }
        }
        private string _Description;

        #endregion

        #region Navigation Properties

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Data.Objects.DataClasses.EdmRelationshipNavigationPropertyAttribute("WellaNor.Repository.CoreModel", "FK_GlobalPropertySubGroup_GlobalPropertyGroup_GroupId", "GlobalPropertyGroup")]
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        [global::System.Xml.Serialization.SoapIgnoreAttribute()]
        public GlobalPropertyGroup GlobalPropertyGroup
        {
            get
            {
                // Null when the sub-group has no group or the group has not been loaded. Setting
                // it updates that group's GlobalPropertySubGroups collection through the shared
                // relationship name.
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<GlobalPropertyGroup>("WellaNor.Repository.CoreModel.FK_GlobalPropertySubGroup_GlobalPropertyGroup_GroupId", "GlobalPropertyGroup").Value;
            }
            set
            {
                ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<GlobalPropertyGroup>("WellaNor.Repository.CoreModel.FK_GlobalPropertySubGroup_GlobalPropertyGroup_GroupId", "GlobalPropertyGroup").Value = value;
            }
        }

        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.ComponentModel.Browsable(false)]
        public global::System.Data.Objects.DataClasses.EntityReference<GlobalPropertyGroup> GlobalPropertyGroupReference
        {
            get
            {
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<GlobalPropertyGroup>("WellaNor.Repository.CoreModel.FK_GlobalPropertySubGroup_GlobalPropertyGroup_GroupId", "GlobalPropertyGroup");
            }
            set
            {
                // As with the item's reference, a null assignment is ignored and a non-null
                // EntityReference is installed through InitializeRelatedReference.
                if ((value != null))
                {
                    ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<GlobalPropertyGroup>("WellaNor.Repository.CoreModel.FK_GlobalPropertySubGroup_GlobalPropertyGroup_GroupId", "GlobalPropertyGroup", value);
                }
            }
        }

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [global::System.Data.Objects.DataClasses.EdmRelationshipNavigationPropertyAttribute("WellaNor.Repository.CoreModel", "FK_GlobalPropertyItem_GlobalPropertySubGroup_SubGroupId", "GlobalPropertyItem")]
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        [global::System.Xml.Serialization.XmlIgnoreAttribute()]
        [global::System.Xml.Serialization.SoapIgnoreAttribute()]
        public global::System.Data.Objects.DataClasses.EntityCollection<GlobalPropertyItem> GlobalPropertyItems
        {
            // The relationship manager creates the collection on first access, so the getter does
            // not return null. Adding an item here sets that item's GlobalPropertySubGroup, and
            // removing it clears it.
            get {
                return ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<GlobalPropertyItem>("WellaNor.Repository.CoreModel.FK_GlobalPropertyItem_GlobalPropertySubGroup_SubGroupId", "GlobalPropertyItem");
            }
            set {
                // Only a non-null collection is accepted. InitializeRelatedCollection attaches it
                // as this end of the relationship.
                if ((value != null)) {
                    ((global::System.Data.Objects.DataClasses.IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<GlobalPropertyItem>("WellaNor.Repository.CoreModel.FK_GlobalPropertyItem_GlobalPropertySubGroup_SubGroupId", "GlobalPropertyItem", value);
                }
            }
        }

        #endregion
    }
}
