/*
 * Holds a Name/Value pair keyed by ManagementEndpointPropertyID, with a separate int Id and a link
 * to one ManagementEndpoint. IsHidden, IsRuntime and IsEncrypted override members of
 * CustomProperty. Code holding a CustomProperty reference therefore reads and writes this class's
 * fields and triggers its PropertyChanged. Every scalar setter stores and notifies only when the
 * value differs.
 */
using System;
using System.Data.Services.Common;
using System.Runtime.Serialization;
using System.ComponentModel;

namespace WellaNor.ManagementModel
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [DataServiceKey("ManagementEndpointPropertyID")]
    [Serializable]
    [DataContractAttribute(IsReference = true)]
    public partial class ManagementEndpointProperty : CustomProperty, INotifyPropertyChanged
    {
        #region Primitive Properties
    
        /// <summary>
        /// The name is compared by content and case-sensitively. Duplicate names across instances
        /// are not checked here.
        /// </summary>
        [DataMemberAttribute()]
        public string Name
        {
            get
            {
                return this._Name;
            }
            set
            {
                if (this._Name != value)
                {
                    this._Name = value;
                    this.OnPropertyChanged("Name");
                }
            }
        }
        private string _Name;
    
        /// <summary>
        /// The value is stored and compared exactly as given.
        /// </summary>
        [DataMemberAttribute()]
        public string Value
        {
            get
            {
                return this._Value;
            }
            set
            {
                if (this._Value != value)
                {
                    this._Value = value;
                    this.OnPropertyChanged("Value");
                }
            }
        }
        private string _Value;
    
        /// <summary>
        /// DataServiceKey names this Guid, not Id, as the entity key.
        /// </summary>
        [DataMemberAttribute()]
        public global::System.Guid ManagementEndpointPropertyID
        {
            get
            {
                return this._ManagementEndpointPropertyID;
            }
            set
            {
                if (this._ManagementEndpointPropertyID != value)
                {
                    this._ManagementEndpointPropertyID = value;
                    this.OnPropertyChanged("ManagementEndpointPropertyID");
                }
            }
        }
        private global::System.Guid _ManagementEndpointPropertyID;
    
        /// <summary>
        /// A separate int that defaults to 0, so assigning 0 to a new instance raises no event.
        /// </summary>
        [DataMemberAttribute()]
        public global::System.Int32 Id
        {
            get
            {
                return this._Id;
            }
            set
            {
                if (this._Id != value)
                {
                    this._Id = value;
                    this.OnPropertyChanged("Id");
                }
            }
        }
        private global::System.Int32 _Id;
    
        /// <summary>
        /// This override means the flag lives in this class's field; a base-typed caller setting it
        /// reaches this setter and raises "IsHidden".
        /// </summary>
        [DataMemberAttribute()]
        public override global::System.Boolean IsHidden
        {
            get
            {
                return this._IsHidden;
            }
            set
            {
                if (this._IsHidden != value)
                {
                    this._IsHidden = value;
                    this.OnPropertyChanged("IsHidden");
                }
            }
        }
        private global::System.Boolean _IsHidden;
    
        /// <summary>
        /// Starts false like the other flags; only a true/false change raises "IsRuntime".
        /// </summary>
        [DataMemberAttribute()]
        public override global::System.Boolean IsRuntime
        {
            get
            {
                return this._IsRuntime;
            }
            set
            {
                if (this._IsRuntime != value)
                {
                    this._IsRuntime = value;
                    this.OnPropertyChanged("IsRuntime");
                }
            }
        }
        private global::System.Boolean _IsRuntime;
    
        /// <summary>
        /// Only a flag is kept here. Value is stored and compared as given, with no transformation
        /// in this class.
        /// </summary>
        [DataMemberAttribute()]
        public override global::System.Boolean IsEncrypted
        {
            get
            {
                return this._IsEncrypted;
            }
            set
            {
                if (this._IsEncrypted != value)
                {
                    this._IsEncrypted = value;
                    this.OnPropertyChanged("IsEncrypted");
                }
            }
        }
        private global::System.Boolean _IsEncrypted;

        #endregion
    
        #region Navigation Properties
    
        /// <summary>
        /// This auto-property raises no PropertyChanged when the endpoint reference is replaced.
        /// </summary>
        [DataMemberAttribute()]
        public global::WellaNor.ManagementModel.ManagementEndpoint ManagementEndpoint { get; set; }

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
            // Handlers get this instance as sender and must read the named property for its new
            // value.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

    }
}
