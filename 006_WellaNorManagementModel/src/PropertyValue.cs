using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Data.Services.Common;
using WellaNor.ManagementModel.Common;

namespace WellaNor.ManagementModel
{
    /// <summary>
    ///  This class represent Property Value entity type on the service.
    /// </summary>
    /// <remarks>
    ///  The class used for serialize\deserialize Property Value entity instances on the Service,
    ///  and also used for changes tracking.
    /// </remarks>
    [DataServiceKey("Id")]
    [DataContract(IsReference = true)]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [Serializable()]
    public class PropertyValue : INotifyPropertyChanged
    {
        /// <summary>
        /// Id is the service key. PropertyDefinitionPropertyDefinitionId holds the related
        /// definition's key as a plain number, next to the PropertyDefinition reference below.
        /// </summary>
        private int _Id;
        private string _Value;
        private string _FilterName;
        private string _FilterValue;
        private int _PropertyDefinitionPropertyDefinitionId;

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
                if (this._Id != value)
                {
                    this._Id = value;
                    this.OnPropertyChanged("Id");
                }
            }
        }
        /// <summary>
        /// There are no comments for Property Value in the schema.
        /// </summary>
        [DataMember()]
        public string Value
        {
            get
            {
                return this._Value;
            }
            set
            {
                // Contents are compared: "abc" over "abc" raises nothing, while null over ""
                // raises "Value".
                if (this._Value != value)
                {
                    this._Value = value;
                    this.OnPropertyChanged("Value");
                }
            }
        }
        /// <summary>
        /// There are no comments for Property FilterName in the schema.
        /// </summary>
        [DataMember()]
        public string FilterName
        {
            get
            {
                return this._FilterName;
            }
            set
            {
                if (this._FilterName != value)
                {
                    this._FilterName = value;
                    this.OnPropertyChanged("FilterName");
                }
            }
        }
        /// <summary>
        /// There are no comments for Property FilterValue in the schema.
        /// </summary>
        [DataMember()]
        public string FilterValue
        {
            get
            {
                return this._FilterValue;
            }
            set
            {
                if (this._FilterValue != value)
                {
                    this._FilterValue = value;
                    this.OnPropertyChanged("FilterValue");
                }
            }
        }
        /// <summary>
        /// There are no comments for Property PropertyDefinition_PropertyDefinitionId in the schema.
        /// </summary>
        [DataMember()]
        public int PropertyDefinitionPropertyDefinitionId
        {
            get
            {
                return this._PropertyDefinitionPropertyDefinitionId;
            }
            set
            {
                // Only a changed number raises an event. An int that was never assigned reads as
                // 0.
                if (this._PropertyDefinitionPropertyDefinitionId != value)
                {
                    this._PropertyDefinitionPropertyDefinitionId = value;
                    this.OnPropertyChanged("PropertyDefinitionPropertyDefinitionId");
                }
            }
        }

        #endregion
        #region Navigation Properties
    
        /// <summary>
        /// This auto-property raises no PropertyChanged. Nothing here keeps it in step with
        /// PropertyDefinitionPropertyDefinitionId, so setting one leaves the other as it was.
        /// </summary>
        [DataMember()]
        public PropertyDefinition PropertyDefinition
        {
            get;
            set;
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
            // Handlers run synchronously on the thread that set the property, in subscription
            // order.
            if (_PropertyChanged != null)
            {
                _PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
