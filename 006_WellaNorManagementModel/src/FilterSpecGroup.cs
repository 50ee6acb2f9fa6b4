/*
 * Holds a named, described group keyed by FilterSpecGroupID, with an optional ScheduleID. It links
 * to a collection of FilterSpec objects, to a collection of its own type (FilterSpecsGroup1) and
 * to a single instance of its own type (FilterSpecsGroup2). Groups can therefore nest or loop, and
 * IsReference on the data contract lets the serializer handle repeated and cyclic references.
 * Scalar setters notify through OnPropertyChanged only on real change; the navigation members do
 * not notify.
 */
using System;
using System.Data.Services.Common;
using System.Runtime.Serialization;
using System.ComponentModel;
using System.Collections.ObjectModel;

namespace WellaNor.ManagementModel
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [DataServiceKey("FilterSpecGroupID")]
    [Serializable]
    [DataContractAttribute(IsReference = true)]
    public partial class FilterSpecGroup : INotifyPropertyChanged
    {
        #region Primitive Properties
    
        /// <summary>
        /// DataServiceKey names this as the key. It is Guid.Empty until set.
        /// </summary>
        [DataMemberAttribute()]
        public global::System.Guid FilterSpecGroupID
        {
            get
            {
                return this._FilterSpecGroupID;
            }
            set
            {
                if (this._FilterSpecGroupID != value)
                {
                    this._FilterSpecGroupID = value;
                    this.OnPropertyChanged("FilterSpecGroupID");
                }
            }
        }
        private global::System.Guid _FilterSpecGroupID;
    
        [DataMemberAttribute()]
        public string FilterSpecGroupName
        {
            get
            {
                return this._FilterSpecGroupName;
            }
            set
            {
                // Case-sensitive content comparison decides whether the name changed.
                if (this._FilterSpecGroupName != value)
                {
                    this._FilterSpecGroupName = value;
                    this.OnPropertyChanged("FilterSpecGroupName");
                }
            }
        }
        private string _FilterSpecGroupName;
    
        [DataMemberAttribute()]
        public string FilterSpecGroupDesc
        {
            get
            {
                return this._FilterSpecGroupDesc;
            }
            set
            {
                if (this._FilterSpecGroupDesc != value)
                {
                    this._FilterSpecGroupDesc = value;
                    this.OnPropertyChanged("FilterSpecGroupDesc");
                }
            }
        }
        private string _FilterSpecGroupDesc;
    
        /// <summary>
        /// Only the id is kept; there is no navigation member to a schedule object, so nothing here
        /// checks that it exists. Null means no id, and null to a Guid raises the event.
        /// </summary>
        [DataMemberAttribute()]
        public global::System.Nullable<global::System.Guid> ScheduleID
        {
            get
            {
                return this._ScheduleID;
            }
            set
            {
                if (this._ScheduleID != value)
                {
                    this._ScheduleID = value;
                    this.OnPropertyChanged("ScheduleID");
                }
            }
        }
        private global::System.Nullable<global::System.Guid> _ScheduleID;

        #endregion
    
        #region Navigation Properties
    
        /// <summary>
        /// Items are of this same type, so a group can appear in its own collection. Nothing here
        /// stops that.
        /// </summary>
        [DataMemberAttribute()]
        public Collection<global::WellaNor.ManagementModel.FilterSpecGroup> FilterSpecsGroup1
        {
            get
            {
                return this._FilterSpecsGroup1;
            }
            set
            {
                // A null assignment is ignored, so the reference is never cleared through this
                // setter.
                if (value != null)
                {
                    this._FilterSpecsGroup1 = value;
                }
            }
        }
        /// <summary>
        /// Starts empty, so items can be added to a new group without assigning a collection.
        /// </summary>
        private Collection<global::WellaNor.ManagementModel.FilterSpecGroup> _FilterSpecsGroup1 = new Collection<global::WellaNor.ManagementModel.FilterSpecGroup>();
    
        /// <summary>
        /// A single reference of this group's own type, with no notification. Nothing keeps it
        /// consistent with any group's FilterSpecsGroup1 collection.
        /// </summary>
        [DataMemberAttribute()]
        public global::WellaNor.ManagementModel.FilterSpecGroup FilterSpecsGroup2 { get; set; }
    
        /// <summary>
        /// Adding a FilterSpec here does not set that spec's FilterSpecGroup member; both sides
        /// must be updated separately.
        /// </summary>
        [DataMemberAttribute()]
        public Collection<global::WellaNor.ManagementModel.FilterSpec> FilterSpecs
        {
            get
            {
                return this._FilterSpecs;
            }
            set
            {
                // Null is rejected and the current collection kept.
                if (value != null)
                {
                    this._FilterSpecs = value;
                }
            }
        }
        private Collection<global::WellaNor.ManagementModel.FilterSpec> _FilterSpecs = new Collection<global::WellaNor.ManagementModel.FilterSpec>();

        #endregion

        #region INotifyPropertyChanged Members
    
        /// <summary>
        /// Occurs when a property value changes.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Called when property changed.
        /// </summary>
        /// <param name="propertyName">Name of the property.</param>
        private void OnPropertyChanged(String propertyName)
        {
            // Nothing is raised when no handler is attached.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

    }
}
