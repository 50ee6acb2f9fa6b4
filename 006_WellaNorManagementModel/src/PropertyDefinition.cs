namespace WellaNor.ManagementModel {
    using System;
    using System.CodeDom.Compiler;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Data.Services.Common;
    using System.Linq;
    using System.Runtime.Serialization;
    using System.ComponentModel;
    
    
    /// <summary>
    /// There are no comments for PropertyDefinition in the schema.
    /// </summary>
    [GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [DataServiceKeyAttribute("Id")]
    [Serializable()]
    [DataContractAttribute(IsReference=true)]
    public class PropertyDefinition : INotifyPropertyChanged {
        private int _Id;

        private string _PropertyName;

        private string _PropertyValue;

        private string _DisplayName;

        private string _FullDescription;

        private bool _IsDefault;

        private bool _IsRequired;

        private bool _IsHidden;

        private bool _IsRuntime;

        private bool _IsEncrypted;

        private Nullable<int> _PropertyDefinitionSetId;

        private string _ControlTypeName;

        private Collection<ControlInstance> _ControlInstances = new Collection<ControlInstance>();

        private Collection<PropertyAttribute> _PropertyAttributes = new Collection<PropertyAttribute>();

        private Collection<PropertyValue> _PropertyValues = new Collection<PropertyValue>();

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
        /// There are no comments for PropertyName in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public string PropertyName {
            get {
                return this._PropertyName;
            }
            set {
                if ((_PropertyName != value)) {
                    this._PropertyName = value;
                    this.OnPropertyChanged("PropertyName");
                }
            }
        }

        /// <summary>
        /// There are no comments for PropertyValue in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public string PropertyValue {
            get {
                return this._PropertyValue;
            }
            set {
                if ((_PropertyValue != value)) {
                    this._PropertyValue = value;
                    this.OnPropertyChanged("PropertyValue");
                }
            }
        }

        /// <summary>
        /// There are no comments for DisplayName in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public string DisplayName {
            get {
                return this._DisplayName;
            }
            set {
                if ((_DisplayName != value)) {
                    this._DisplayName = value;
                    this.OnPropertyChanged("DisplayName");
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
        /// There are no comments for IsDefault in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public bool IsDefault {
            get {
                return this._IsDefault;
            }
            set {
                if ((_IsDefault != value)) {
                    this._IsDefault = value;
                    this.OnPropertyChanged("IsDefault");
                }
            }
        }

        /// <summary>
        /// There are no comments for IsRequired in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public bool IsRequired {
            get {
                return this._IsRequired;
            }
            set {
                if ((_IsRequired != value)) {
                    this._IsRequired = value;
                    this.OnPropertyChanged("IsRequired");
                }
            }
        }

        /// <summary>
        /// There are no comments for IsHidden in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public bool IsHidden {
            get {
                return this._IsHidden;
            }
            set {
                if ((_IsHidden != value)) {
                    this._IsHidden = value;
                    this.OnPropertyChanged("IsHidden");
                }
            }
        }

        /// <summary>
        /// There are no comments for IsRuntime in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public bool IsRuntime {
            get {
                return this._IsRuntime;
            }
            set {
                if ((_IsRuntime != value)) {
                    this._IsRuntime = value;
                    this.OnPropertyChanged("IsRuntime");
                }
            }
        }

        /// <summary>
        /// There are no comments for IsEncrypted in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public bool IsEncrypted {
            get {
                return this._IsEncrypted;
            }
            set {
                if ((_IsEncrypted != value)) {
                    this._IsEncrypted = value;
                    this.OnPropertyChanged("IsEncrypted");
                }
            }
        }

        /// <summary>
        /// There are no comments for PropertyDefinitionSetId in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public Nullable<int> PropertyDefinitionSetId {
            get {
                return this._PropertyDefinitionSetId;
            }
            set {
                if ((_PropertyDefinitionSetId != value)) {
                    this._PropertyDefinitionSetId = value;
                    this.OnPropertyChanged("PropertyDefinitionSetId");
                }
            }
        }

        /// <summary>
        /// There are no comments for ControlTypeName in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public string ControlTypeName {
            get {
                return this._ControlTypeName;
            }
            set {
                if ((_ControlTypeName != value)) {
                    this._ControlTypeName = value;
                    this.OnPropertyChanged("ControlTypeName");
                }
            }
        }

        /// <summary>
        /// There are no comments for ControlInstances in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public Collection<ControlInstance> ControlInstances {
            get {
                return this._ControlInstances;
            }
            set {
                if ((value != null)) {
                    this._ControlInstances = value;
                }
            }
        }

        /// <summary>
        /// There are no comments for ControlType in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public ControlType ControlType {
            get;
            set;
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
        /// There are no comments for PropertyDefinitionSet in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public PropertyDefinitionSet PropertyDefinitionSet {
            get;
            set;
        }

        /// <summary>
        /// There are no comments for PropertyValues in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public Collection<PropertyValue> PropertyValues {
            get {
                return this._PropertyValues;
            }
            set {
                if ((value != null)) {
                    this._PropertyValues = value;
                }
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName) {
            if ((this.PropertyChanged != null)) {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        public string GetAttributeValue(string attributeName)
        {
            var attrib = PropertyAttributes.Where(pa => pa.AttributeName == attributeName).FirstOrDefault();
            if (attrib != null)
                return attrib.AttributeValue;

            return string.Empty;
        }

        public string GetAttributeValueByType(PropertyAttributeTypeEnum attributeType)
        {
            var attrib = PropertyAttributes.Where(pa => pa.PropertyAttributeTypeName == attributeType.ToString()).FirstOrDefault();
            if (attrib != null)
                return attrib.AttributeValue;

            return string.Empty;
        }

        public string GetAttributeValueByType(string attributeTypeName)
        {
            var attrib = PropertyAttributes.Where(pa => pa.PropertyAttributeTypeName == attributeTypeName).FirstOrDefault();
            if (attrib != null)
                return attrib.AttributeValue;

            return string.Empty;
        }

        public List<string> GetPropertyValueList()
        {
            string valueListString = GetAttributeValueByType(PropertyAttributeTypeEnum.ValueList);
            if (string.IsNullOrEmpty(valueListString))
                return new List<string>();

            System.Text.RegularExpressions.Regex re = new System.Text.RegularExpressions.Regex(",(?=(?:[^\"]*\"[^\"]*\")*(?![^\"]*\"))");

            string[] valueListArray = re.Split(valueListString);
            for (int i = 0; i < valueListArray.Length; i++)
            {
                string str = valueListArray[i].Trim();
                if (str.StartsWith("\"") && str.EndsWith("\""))
                {
                    str = str.Substring(1, str.Length - 2);
                    if (str.Contains("\"\""))
                        str = str.Replace("\"\"", "\"");
                }
                valueListArray[i] = str;
            }
            return valueListArray.ToList();
        }

        public string RegEx()
        {
            return GetAttributeValueByType(PropertyAttributeTypeEnum.RegEx);
        }

        public string HelpText()
        {
            return GetAttributeValueByType(PropertyAttributeTypeEnum.HelpText);
        }

        public string MinValue()
        {
            return GetAttributeValueByType(PropertyAttributeTypeEnum.MinValue);
        }

        public string MaxValue()
        {
            return GetAttributeValueByType(PropertyAttributeTypeEnum.MaxValue);
        }

        public string Interval()
        {
            return GetAttributeValueByType(PropertyAttributeTypeEnum.Interval);
        }

        public string ValueList()
        {
            return GetAttributeValueByType(PropertyAttributeTypeEnum.ValueList);
        }

        public string ValueExpression()
        {
            return GetAttributeValueByType(PropertyAttributeTypeEnum.ValueExpression);
        }

        public string Relationship()
        {
            return GetAttributeValueByType(PropertyAttributeTypeEnum.Relationship);
        }

        public string OrderIndex()
        {
            return GetAttributeValueByType(PropertyAttributeTypeEnum.OrderIndex);
        }

        public string ReadOnly()
        {
            return GetAttributeValueByType(PropertyAttributeTypeEnum.ReadOnly);
        }
    }
}
