namespace WellaNor.ManagementModel {
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Services.Common;
    using System.Runtime.Serialization;
    using System.ComponentModel;
    
    
    /// <summary>
    /// There are no comments for PropertyAttribute in the schema.
    /// </summary>
    [GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [DataServiceKeyAttribute("Id")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public class PropertyAttribute : INotifyPropertyChanged {
        private int _Id;

        private int _PropertyDefinitionId;

        private string _AttributeName;

        private string _AttributeValue;

        private string _PropertyAttributeTypeName;

        /// <summary>
        /// There are no comments for Id in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public int Id {
            get {
                return this._Id;
            }
            set {
                if ((_Id != value)) {
                    this._Id = value;
                    this.OnPropertyChanged("Id");
                }
            }
        }

        /// <summary>
        /// There are no comments for PropertyDefinitionId in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public int PropertyDefinitionId {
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
        /// There are no comments for AttributeName in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public string AttributeName {
            get {
                return this._AttributeName;
            }
            set {
                if ((_AttributeName != value)) {
                    this._AttributeName = value;
                    this.OnPropertyChanged("AttributeName");
                }
            }
        }

        /// <summary>
        /// There are no comments for AttributeValue in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public string AttributeValue {
            get {
                return this._AttributeValue;
            }
            set {
                if ((_AttributeValue != value)) {
                    this._AttributeValue = value;
                    this.OnPropertyChanged("AttributeValue");
                }
            }
        }

        /// <summary>
        /// There are no comments for PropertyAttributeTypeName in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public string PropertyAttributeTypeName {
            get {
                return this._PropertyAttributeTypeName;
            }
            set {
                if ((_PropertyAttributeTypeName != value)) {
                    this._PropertyAttributeTypeName = value;
                    this.OnPropertyChanged("PropertyAttributeTypeName");
                }
            }
        }

        /// <summary>
        /// There are no comments for PropertyAttributeType in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public PropertyAttributeType PropertyAttributeType {
            get;
            set;
        }

        /// <summary>
        /// There are no comments for PropertyDefinition in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public PropertyDefinition PropertyDefinition {
            get;
            set;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName) {
            if ((this.PropertyChanged != null)) {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
