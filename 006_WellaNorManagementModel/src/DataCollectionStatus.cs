/*
 * Holds the state of one data collection for an entity, keyed by DataCollectionStatusID: two
 * timestamps, a nullable success flag, an error code and message, a frequency and a disabled flag.
 * Scalar setters raise PropertyChanged through OnPropertyChanged only when the stored value
 * actually changes. The navigation members Agent, FilterSpec and WorkItems raise nothing.
 * FilterSpec and WorkItem each have members that can point back at a DataCollectionStatus, so an
 * object graph can loop. IsReference on the data contract lets the serializer write each shared
 * instance once instead of recursing.
 */
using System;
using System.Data.Services.Common;
using System.Runtime.Serialization;
using System.ComponentModel;
using System.Collections.ObjectModel;

namespace WellaNor.ManagementModel
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [DataServiceKey("DataCollectionStatusID")]
    [Serializable]
    [DataContractAttribute(IsReference = true)]
    public partial class DataCollectionStatus : INotifyPropertyChanged
    {
        #region Primitive Properties
    
        [DataMemberAttribute()]
        public global::System.Nullable<global::System.DateTime> LastCollectedTime
        {
            get
            {
                return this._LastCollectedTime;
            }
            set
            {
                // DateTime equality compares ticks only. A value that differs from the stored one
                // only in Kind, such as Utc against Local with the same ticks, counts as equal and
                // is neither stored nor reported.
                if (this._LastCollectedTime != value)
                {
                    this._LastCollectedTime = value;
                    this.OnPropertyChanged("LastCollectedTime");
                }
            }
        }
        private global::System.Nullable<global::System.DateTime> _LastCollectedTime;
    
        [DataMemberAttribute()]
        public global::System.Nullable<global::System.Boolean> LastCollectedStatus
        {
            get
            {
                return this._LastCollectedStatus;
            }
            set
            {
                // There are three states here: null, true and false. Moving from null to false is
                // a change and raises the event.
                if (this._LastCollectedStatus != value)
                {
                    this._LastCollectedStatus = value;
                    this.OnPropertyChanged("LastCollectedStatus");
                }
            }
        }
        private global::System.Nullable<global::System.Boolean> _LastCollectedStatus;
    
        [DataMemberAttribute()]
        public global::System.Nullable<global::System.Guid> EntityID
        {
            get
            {
                return this._EntityID;
            }
            set
            {
                // For example, moving from a Guid to null raises "EntityID", and null to null does
                // nothing.
                if (this._EntityID != value)
                {
                    this._EntityID = value;
                    this.OnPropertyChanged("EntityID");
                }
            }
        }
        private global::System.Nullable<global::System.Guid> _EntityID;
    
        [DataMemberAttribute()]
        public global::System.Nullable<global::System.DateTime> CollectionStartTime
        {
            get
            {
                return this._CollectionStartTime;
            }
            set
            {
                // The same tick-only comparison as for LastCollectedTime applies, so a Kind-only
                // difference is dropped.
                if (this._CollectionStartTime != value)
                {
                    this._CollectionStartTime = value;
                    this.OnPropertyChanged("CollectionStartTime");
                }
            }
        }
        private global::System.Nullable<global::System.DateTime> _CollectionStartTime;
    
        /// <summary>
        /// DataServiceKey names this as the key. It is non-nullable and defaults to Guid.Empty.
        /// </summary>
        [DataMemberAttribute()]
        public global::System.Guid DataCollectionStatusID
        {
            get
            {
                return this._DataCollectionStatusID;
            }
            set
            {
                if (this._DataCollectionStatusID != value)
                {
                    this._DataCollectionStatusID = value;
                    this.OnPropertyChanged("DataCollectionStatusID");
                }
            }
        }
        private global::System.Guid _DataCollectionStatusID;
    
        [DataMemberAttribute()]
        public global::System.Nullable<global::System.Int64> ErrorCode
        {
            get
            {
                return this._ErrorCode;
            }
            set
            {
                // Null and 0 are distinct here, so clearing an error code of 0 to null raises the
                // event.
                if (this._ErrorCode != value)
                {
                    this._ErrorCode = value;
                    this.OnPropertyChanged("ErrorCode");
                }
            }
        }
        private global::System.Nullable<global::System.Int64> _ErrorCode;
    
        [DataMemberAttribute()]
        public string ErrorMessage
        {
            get
            {
                return this._ErrorMessage;
            }
            set
            {
                if (this._ErrorMessage != value)
                {
                    this._ErrorMessage = value;
                    this.OnPropertyChanged("ErrorMessage");
                }
            }
        }
        private string _ErrorMessage;
    
        [DataMemberAttribute()]
        public string EntityName
        {
            get
            {
                return this._EntityName;
            }
            set
            {
                if (this._EntityName != value)
                {
                    this._EntityName = value;
                    this.OnPropertyChanged("EntityName");
                }
            }
        }
        private string _EntityName;
    
        [DataMemberAttribute()]
        public global::System.Nullable<global::System.Int32> Frequency
        {
            get
            {
                return this._Frequency;
            }
            set
            {
                // Nothing checks the range, so zero or negative values are stored as given.
                if (this._Frequency != value)
                {
                    this._Frequency = value;
                    this.OnPropertyChanged("Frequency");
                }
            }
        }
        private global::System.Nullable<global::System.Int32> _Frequency;
    
        [DataMemberAttribute()]
        public global::System.Boolean IsDisabled
        {
            get
            {
                return this._IsDisabled;
            }
            set
            {
                // This is non-nullable and starts false, so the first assignment of false raises
                // no event.
                if (this._IsDisabled != value)
                {
                    this._IsDisabled = value;
                    this.OnPropertyChanged("IsDisabled");
                }
            }
        }
        private global::System.Boolean _IsDisabled;

        #endregion
    
        #region Navigation Properties
    
        /// <summary>
        /// This auto-property raises no PropertyChanged, so binding code is not told when Agent is
        /// swapped.
        /// </summary>
        [DataMemberAttribute()]
        public global::WellaNor.ManagementModel.Agent Agent { get; set; }
    
        /// <summary>
        /// Assigning here does not add this status to the FilterSpec's DataCollectionStatuses;
        /// keeping both sides consistent is left to callers.
        /// </summary>
        [DataMemberAttribute()]
        public global::WellaNor.ManagementModel.FilterSpec FilterSpec { get; set; }
    
        /// <summary>
        /// Neither replacing this collection nor adding or removing items raises PropertyChanged,
        /// because Collection&lt;T&gt; has no change notification.
        /// </summary>
        [DataMemberAttribute()]
        public Collection<global::WellaNor.ManagementModel.WorkItem> WorkItems
        {
            get
            {
                return this._WorkItems;
            }
            set
            {
                // A null assignment is ignored and the current collection kept, so a caller cannot
                // clear the reference through this setter.
                if (value != null)
                {
                    this._WorkItems = value;
                }
            }
        }
        /// <summary>
        /// Starts empty so items can be added to a new instance without assigning a collection
        /// first.
        /// </summary>
        private Collection<global::WellaNor.ManagementModel.WorkItem> _WorkItems = new Collection<global::WellaNor.ManagementModel.WorkItem>();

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
            // With no subscribers the event field is null, and nothing is raised.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

    }
}
