namespace WellaNor.ManagementModel {
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.ObjectModel;
    using System.Data.Services.Common;
    using System.Runtime.Serialization;
    using System.ComponentModel;
    
    
    /// <summary>
    /// There are no comments for PropertyAttributeType in the schema.
    /// </summary>
    [GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [DataServiceKeyAttribute("Name")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public class PropertyAttributeType : INotifyPropertyChanged {
        private string _Name;

        private string _FullDescription;

        private bool _IsRule;

        private Collection<PropertyAttribute> _PropertyAttributes = new Collection<PropertyAttribute>();

        private Collection<ControlType> _ControlTypes = new Collection<ControlType>();

        /// <summary>
        /// There are no comments for Name in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public string Name {
            get {
                return this._Name;
            }
            set {
                if ((_Name != value)) {
                    this._Name = value;
                    this.OnPropertyChanged("Name");
                }
            }
        }

        /// <summary>
        /// There are no comments for FullDescription in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public string FullDescription {
            get {
                return this._FullDescription;
            }
            set {
                if ((_FullDescription != value)) {
                    this._FullDescription = value;
                    this.OnPropertyChanged("FullDescription");
                }
            }
        }

        /// <summary>
        /// There are no comments for IsRule in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public bool IsRule {
            get {
                return this._IsRule;
            }
            set {
                if ((_IsRule != value)) {
                    this._IsRule = value;
                    this.OnPropertyChanged("IsRule");
                }
            }
        }

        /// <summary>
        /// There are no comments for PropertyAttributes in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public Collection<PropertyAttribute> PropertyAttributes {
            get {
                return this._PropertyAttributes;
            }
            set {
                if ((value != null)) {
                    this._PropertyAttributes = value;
                }
            }
        }

        /// <summary>
        /// There are no comments for ControlTypes in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public Collection<ControlType> ControlTypes {
            get {
                return this._ControlTypes;
            }
            set {
                if ((value != null)) {
                    this._ControlTypes = value;
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName) {
            if ((this.PropertyChanged != null)) {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
