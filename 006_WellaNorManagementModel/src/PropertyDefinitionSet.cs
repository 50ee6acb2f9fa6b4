using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using System.Data.Services.Common;
using WellaNor.ManagementModel.Common;

namespace WellaNor.ManagementModel
{
    /// <summary>
    ///  This class represent Property Definition Set entity type on the service.
    /// </summary>
    /// <remarks>
    ///  The class used for serialize\deserialize Property Definition Set entity instances on the Service,
    ///  and also used for changes tracking.
    /// </remarks>
    [DataServiceKey("Id")]
    [DataContract(IsReference = true)]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [Serializable()]
    public class PropertyDefinitionSet : INotifyPropertyChanged
    {
        /// <summary>
        /// Id is the key named in DataServiceKey, so the service context uses it to tell instances
        /// of this set apart. The other fields are plain values copied to and from the service.
        /// </summary>
        private int _Id;
        private string _SetName;
        private string _FullDescription;
        private bool _IsReadOnly;
        private bool _IsEnabled;
        private bool _IsDefault;
        /// <summary>
        /// The set owns this list of definitions. It starts empty rather than null so callers can
        /// add to it straight away.
        /// </summary>
        private Collection<PropertyDefinition> _PropertyDefinitions = new Collection<PropertyDefinition>();
    
        #region Primitive Properties
    
        /// <summary>
        /// There are no comments for Property Id in the schema.
        /// </summary>
        [DataMember()]
        public int Id
        {
            get
            {
                return this._Id;
            }
            set
            {
                // Notification is raised only when the value actually changes. Assigning the same
                // Id again raises nothing, so listeners see no spurious edits.
                if (this._Id != value)
                {
                    this._Id = value;
                    this.OnPropertyChanged("Id");
                }
            }
        }
        /// <summary>
        /// There are no comments for Property SetName in the schema.
        /// </summary>
        [DataMember()]
        public string SetName
        {
            get
            {
                return this._SetName;
            }
            set
            {
                // String inequality compares contents, so assigning an equal but separate string
                // raises no event. Going between null and empty does raise one.
                if (this._SetName != value)
                {
                    this._SetName = value;
                    this.OnPropertyChanged("SetName");
                }
            }
        }
        /// <summary>
        /// There are no comments for Property FullDescription in the schema.
        /// </summary>
        [DataMember()]
        public string FullDescription
        {
            get
            {
                return this._FullDescription;
            }
            set
            {
                if (this._FullDescription != value)
                {
                    this._FullDescription = value;
                    this.OnPropertyChanged("FullDescription");
                }
            }
        }
        /// <summary>
        /// There are no comments for Property IsReadOnly in the schema.
        /// </summary>
        [DataMember()]
        public bool IsReadOnly
        {
            get
            {
                return this._IsReadOnly;
            }
            set
            {
                if (this._IsReadOnly != value)
                {
                    this._IsReadOnly = value;
                    this.OnPropertyChanged("IsReadOnly");
                }
            }
        }
        /// <summary>
        /// There are no comments for Property IsEnabled in the schema.
        /// </summary>
        [DataMember()]
        public bool IsEnabled
        {
            get
            {
                return this._IsEnabled;
            }
            set
            {
                if (this._IsEnabled != value)
                {
                    this._IsEnabled = value;
                    this.OnPropertyChanged("IsEnabled");
                }
            }
        }
        /// <summary>
        /// There are no comments for Property IsDefault in the schema.
        /// </summary>
        [DataMember()]
        public bool IsDefault
        {
            get
            {
                return this._IsDefault;
            }
            set
            {
                if (this._IsDefault != value)
                {
                    this._IsDefault = value;
                    this.OnPropertyChanged("IsDefault");
                }
            }
        }

        #endregion
        #region Navigation Properties
    
        /// <summary>
        /// There are no comments for PropertyDefinitions in the schema.
        /// </summary>
        [DataMember()]
        public Collection<PropertyDefinition> PropertyDefinitions
        {
            get
            {
                return this._PropertyDefinitions;
            }
            set
            {
                // A null assignment is ignored and the current collection is kept. Code adding
                // definitions through the getter does not have to guard against null after a set.
                if (value != null)
                {
                    this._PropertyDefinitions = value;
                }
            }
        }

        #endregion

        #region INotifyPropertyChanged Members
        event PropertyChangedEventHandler _PropertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _PropertyChanged += value; }
            remove { _PropertyChanged -= value; } 
        }
               
        private void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the delegate is null, hence the check before the call.
            if (_PropertyChanged != null)
            {
                _PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
