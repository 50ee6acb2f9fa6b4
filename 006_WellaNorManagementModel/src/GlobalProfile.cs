namespace WellaNor.ManagementModel
{
    using System;
    using System.Collections.ObjectModel;
    using System.ComponentModel;
    using System.Data.Services.Common;
    using System.Runtime.Serialization;
    
    
    /// <summary>
    /// There are no comments for GlobalProfile in the schema.
    /// </summary>
    [DataContractAttribute(IsReference = true)]
    [DataServiceKeyAttribute("GlobalProfileID")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [Serializable()]
    public class GlobalProfile : INotifyPropertyChanged
    {
        private System.Guid _GlobalProfileID;

        private string _ProfileName;

        private string _Description;

        private Collection<global::WellaNor.ManagementModel.VirtualMachineTemplate> _VirtualMachineTemplates = new Collection<global::WellaNor.ManagementModel.VirtualMachineTemplate>();

        private Collection<global::WellaNor.ManagementModel.GlobalProfileProperty> _GlobalProfileProperties = new Collection<global::WellaNor.ManagementModel.GlobalProfileProperty>();

        #region Primitive Properties
        /// <summary>
        /// There are no comments for Property GlobalProfileID in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public System.Guid GlobalProfileID
        {
            get
            {
                return this._GlobalProfileID;
            }
            set
            {
                if ((this._GlobalProfileID != value))
                {
                    this._GlobalProfileID = value;
                    this.OnPropertyChanged("GlobalProfileID");
                }
            }
        }

        /// <summary>
        /// There are no comments for Property ProfileName in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public string ProfileName
        {
            get
            {
                return this._ProfileName;
            }
            set
            {
                if ((this._ProfileName != value))
                {
                    this._ProfileName = value;
                    this.OnPropertyChanged("ProfileName");
                }
            }
        }

        /// <summary>
        /// There are no comments for Property Description in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public string Description
        {
            get
            {
                return this._Description;
            }
            set
            {
                if ((this._Description != value))
                {
                    this._Description = value;
                    this.OnPropertyChanged("Description");
                }
            }
        }
        #endregion
        #region Navigation Properties
        /// <summary>
        /// There are no comments for VirtualMachineTemplates in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public Collection<global::WellaNor.ManagementModel.VirtualMachineTemplate> VirtualMachineTemplates
        {
            get
            {
                return this._VirtualMachineTemplates;
            }
            set
            {
                if ((value != null))
                {
                    this._VirtualMachineTemplates = value;
                }
            }
        }

        /// <summary>
        /// There are no comments for GlobalProfileProperties in the schema.
        /// </summary>
        [DataMemberAttribute()]
        public Collection<global::WellaNor.ManagementModel.GlobalProfileProperty> GlobalProfileProperties
        {
            get
            {
                return this._GlobalProfileProperties;
            }
            set
            {
                if ((value != null))
                {
                    this._GlobalProfileProperties = value;
                }
            }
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
