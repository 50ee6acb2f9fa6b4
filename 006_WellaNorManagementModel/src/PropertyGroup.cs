namespace WellaNor.ManagementModel
{
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Data.Services.Common;
    using System.Runtime.Serialization;
    
    
    /// <summary>
    /// There are no comments for PropertyGroup in the schema.
    /// </summary>
    [DataContractAttribute(IsReference = true)]
    [DataServiceKeyAttribute("PropertyGroupID")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [Serializable()]
    public class PropertyGroup : INotifyPropertyChanged
    {
        private byte _PropertyGroupID = default(byte);

        private string _PropertyGroupName = default(string);

        private string _PropertyGroupDesc = default(string);

        private Collection<global::WellaNor.ManagementModel.PropertyGroup> _PropertiesGroup1 = new Collection<global::WellaNor.ManagementModel.PropertyGroup>();

        #region Primitive Properties
        /// <summary>
        /// There are no comments for Property PropertyGroupID in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public byte PropertyGroupID
        {
            get
            {
                return this._PropertyGroupID;
            }
            set
            {
                if ((this._PropertyGroupID != value))
                {
                    this._PropertyGroupID = value;
                    this.OnPropertyChanged("PropertyGroupID");
                }
            }
        }

        /// <summary>
        /// There are no comments for Property PropertyGroupName in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public string PropertyGroupName
        {
            get
            {
                return this._PropertyGroupName;
            }
            set
            {
                if ((this._PropertyGroupName != value))
                {
                    this._PropertyGroupName = value;
                    this.OnPropertyChanged("PropertyGroupName");
                }
            }
        }

        /// <summary>
        /// There are no comments for Property PropertyGroupDesc in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public string PropertyGroupDesc
        {
            get
            {
                return this._PropertyGroupDesc;
            }
            set
            {
                if ((this._PropertyGroupDesc != value))
                {
                    this._PropertyGroupDesc = value;
                    this.OnPropertyChanged("PropertyGroupDesc");
                }
            }
        }
        #endregion
        #region Navigation Properties
        /// <summary>
        /// There are no comments for PropertiesGroup1 in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public Collection<global::WellaNor.ManagementModel.PropertyGroup> PropertiesGroup1
        {
            get
            {
                return this._PropertiesGroup1;
            }
            set
            {
                if ((value != null))
                {
                    this._PropertiesGroup1 = value;
                }
            }
        }

        /// <summary>
        /// There are no comments for PropertiesGroup2 in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public global::WellaNor.ManagementModel.PropertyGroup PropertiesGroup2
        {
            get;
            set;
        }
        #endregion
        /// <summary>
        /// This event is raised when the value of the property is changed
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        /// <summary>
        /// This method is called when the value of any property is changed
        /// </summary>
        /// <param name="propertyName">The name of the property whose value is changed</param>
        private void OnPropertyChanged(String propertyName)
        {
            if((this.PropertyChanged != null))
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
