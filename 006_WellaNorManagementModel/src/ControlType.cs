namespace WellaNor.ManagementModel {
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.ObjectModel;
    using System.Data.Services.Common;
    using System.Runtime.Serialization;
    using System.ComponentModel;
    
    
    /// <summary>
    /// There are no comments for ControlType in the schema.
    /// </summary>
    [GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [DataServiceKeyAttribute("Name")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public class ControlType : INotifyPropertyChanged {
        private string _Name;

        private string _FullDescription;

        private string _UserControlFileName;

        private string _AssemblyFQN;

        private Nullable<int> _PropertyDefinitionId;

        private Collection<PropertyDefinition> _PropertyDefinitions = new Collection<PropertyDefinition>();

        private Collection<PropertyAttributeType> _PropertyAttributeTypes = new Collection<PropertyAttributeType>();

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
        /// There are no comments for UserControlFileName in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public string UserControlFileName {
            get {
                return this._UserControlFileName;
            }
            set {
                if ((_UserControlFileName != value)) {
                    this._UserControlFileName = value;
                    this.OnPropertyChanged("UserControlFileName");
                }
            }
        }

        /// <summary>
        /// There are no comments for AssemblyFQN in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public string AssemblyFQN {
            get {
                return this._AssemblyFQN;
            }
            set {
                if ((_AssemblyFQN != value)) {
                    this._AssemblyFQN = value;
                    this.OnPropertyChanged("AssemblyFQN");
                }
            }
        }

        /// <summary>
        /// There are no comments for PropertyDefinitionId in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public Nullable<int> PropertyDefinitionId {
            get {
                return this._PropertyDefinitionId;
            }
            set {
                if ((_PropertyDefinitionId != value)) {
                    this._PropertyDefinitionId = value;
                    this.OnPropertyChanged("PropertyDefinitionId");
                }
            }
        }

        /// <summary>
        /// There are no comments for PropertyDefinitions in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public Collection<PropertyDefinition> PropertyDefinitions {
            get {
                return this._PropertyDefinitions;
            }
            set {
                if ((value != null)) {
                    this._PropertyDefinitions = value;
                }
            }
        }

        /// <summary>
        /// There are no comments for PropertyAttributeTypes in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public Collection<PropertyAttributeType> PropertyAttributeTypes {
            get {
                return this._PropertyAttributeTypes;
            }
            set {
                if ((value != null)) {
                    this._PropertyAttributeTypes = value;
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
