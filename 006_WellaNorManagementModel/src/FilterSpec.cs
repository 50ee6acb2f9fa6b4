/*
 * Holds a named specification, keyed by FilterSpecID, with description, namespace, path, query and
 * script strings plus an AgentCapabilityName. It links to a collection of DataCollectionStatus
 * objects and to one FilterSpecGroup. Each DataCollectionStatus has its own FilterSpec member, so
 * graphs can contain cycles, and the reference-preserving data contract writes each instance once.
 * Changes to the scalar properties reach PropertyChanged subscribers through OnPropertyChanged,
 * and only when the value differs. The navigation members raise nothing.
 */
using System;
using System.Data.Services.Common;
using System.Runtime.Serialization;
using System.ComponentModel;
using System.Collections.ObjectModel;

namespace WellaNor.ManagementModel
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [DataServiceKey("FilterSpecID")]
    [Serializable]
    [DataContractAttribute(IsReference = true)]
    public partial class FilterSpec : INotifyPropertyChanged
    {
        #region Primitive Properties
    
        /// <summary>
        /// DataServiceKey names this as the entity key. It defaults to Guid.Empty until assigned.
        /// </summary>
        [DataMemberAttribute()]
        public global::System.Guid FilterSpecID
        {
            get
            {
                return this._FilterSpecID;
            }
            set
            {
                if (this._FilterSpecID != value)
                {
                    this._FilterSpecID = value;
                    this.OnPropertyChanged("FilterSpecID");
                }
            }
        }
        private global::System.Guid _FilterSpecID;
    
        [DataMemberAttribute()]
        public string FilterSpecName
        {
            get
            {
                return this._FilterSpecName;
            }
            set
            {
                // Comparison is by string contents and case-sensitive, so "A" to "a" is a change
                // and raises "FilterSpecName".
                if (this._FilterSpecName != value)
                {
                    this._FilterSpecName = value;
                    this.OnPropertyChanged("FilterSpecName");
                }
            }
        }
        private string _FilterSpecName;
    
        [DataMemberAttribute()]
        public string FilterSpecDesc
        {
            get
            {
                return this._FilterSpecDesc;
            }
            set
            {
                if (this._FilterSpecDesc != value)
                {
                    this._FilterSpecDesc = value;
                    this.OnPropertyChanged("FilterSpecDesc");
                }
            }
        }
        private string _FilterSpecDesc;
    
        [DataMemberAttribute()]
        public string FilterSpecNamespace
        {
            get
            {
                return this._FilterSpecNamespace;
            }
            set
            {
                if (this._FilterSpecNamespace != value)
                {
                    this._FilterSpecNamespace = value;
                    this.OnPropertyChanged("FilterSpecNamespace");
                }
            }
        }
        private string _FilterSpecNamespace;
    
        [DataMemberAttribute()]
        public string FilterSpecPath
        {
            get
            {
                return this._FilterSpecPath;
            }
            set
            {
                // Stored as given, with no path checks or normalisation in this class.
                if (this._FilterSpecPath != value)
                {
                    this._FilterSpecPath = value;
                    this.OnPropertyChanged("FilterSpecPath");
                }
            }
        }
        private string _FilterSpecPath;
    
        [DataMemberAttribute()]
        public string FilterSpecQuery
        {
            get
            {
                return this._FilterSpecQuery;
            }
            set
            {
                // The whole query text is compared on every assignment, and only a differing
                // string is stored and reported.
                if (this._FilterSpecQuery != value)
                {
                    this._FilterSpecQuery = value;
                    this.OnPropertyChanged("FilterSpecQuery");
                }
            }
        }
        private string _FilterSpecQuery;
    
        [DataMemberAttribute()]
        public string FilterSpecScript
        {
            get
            {
                return this._FilterSpecScript;
            }
            set
            {
                // Script text is kept as an opaque string; nothing here parses or runs it.
                if (this._FilterSpecScript != value)
                {
                    this._FilterSpecScript = value;
                    this.OnPropertyChanged("FilterSpecScript");
                }
            }
        }
        private string _FilterSpecScript;
    
        [DataMemberAttribute()]
        public string AgentCapabilityName
        {
            get
            {
                return this._AgentCapabilityName;
            }
            set
            {
                // A plain string with no link to any capability object, so a mismatch with other
                // data is not detected here.
                if (this._AgentCapabilityName != value)
                {
                    this._AgentCapabilityName = value;
                    this.OnPropertyChanged("AgentCapabilityName");
                }
            }
        }
        private string _AgentCapabilityName;

        #endregion
    
        #region Navigation Properties
    
        /// <summary>
        /// Changing items in this collection raises no PropertyChanged.
        /// </summary>
        [DataMemberAttribute()]
        public Collection<global::WellaNor.ManagementModel.DataCollectionStatus> DataCollectionStatuses
        {
            get
            {
                return this._DataCollectionStatuses;
            }
            set
            {
                // A null assignment is ignored and the existing collection, with its items, stays
                // in place.
                if (value != null)
                {
                    this._DataCollectionStatuses = value;
                }
            }
        }
        /// <summary>
        /// Starts empty so a new FilterSpec can take statuses without assigning a collection first.
        /// </summary>
        private Collection<global::WellaNor.ManagementModel.DataCollectionStatus> _DataCollectionStatuses = new Collection<global::WellaNor.ManagementModel.DataCollectionStatus>();
    
        /// <summary>
        /// This auto-property raises no event. Setting it does not add this spec to the group's
        /// FilterSpecs collection.
        /// </summary>
        [DataMemberAttribute()]
        public global::WellaNor.ManagementModel.FilterSpecGroup FilterSpecGroup { get; set; }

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
            // With no handlers attached the event is null, and the call does nothing.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

    }
}
