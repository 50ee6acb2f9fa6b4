/*
 * Holds a request keyed by WorkflowID that carries a NextState string and an optional IsEvent
 * flag. Each setter stores a value only when it differs from the current one, then calls
 * OnPropertyChanged with the property's name, so PropertyChanged subscribers hear only of real
 * changes. IsReference on the data contract makes the serializer write a shared instance once and
 * refer back to it afterwards.
 */
using System;
using System.Data.Services.Common;
using System.Runtime.Serialization;
using System.ComponentModel;

namespace WellaNor.ManagementModel
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [DataServiceKey("WorkflowID")]
    [Serializable]
    [DataContractAttribute(IsReference = true)]
    public partial class ChangeStateRequest : INotifyPropertyChanged
    {
        #region Primitive Properties
    
        /// <summary>
        /// DataServiceKey names this as the entity key. It starts as Guid.Empty, so assigning
        /// Guid.Empty to a new instance raises no event.
        /// </summary>
        [DataMemberAttribute()]
        public global::System.Guid WorkflowID
        {
            get
            {
                return this._WorkflowID;
            }
            set
            {
                if (this._WorkflowID != value)
                {
                    this._WorkflowID = value;
                    this.OnPropertyChanged("WorkflowID");
                }
            }
        }
        private global::System.Guid _WorkflowID;
    
        [DataMemberAttribute()]
        public string NextState
        {
            get
            {
                return this._NextState;
            }
            set
            {
                // String inequality compares contents, so an equal but distinct string raises
                // nothing, while null to empty string counts as a change.
                if (this._NextState != value)
                {
                    this._NextState = value;
                    this.OnPropertyChanged("NextState");
                }
            }
        }
        private string _NextState;
    
        [DataMemberAttribute()]
        public global::System.Nullable<global::System.Boolean> IsEvent
        {
            get
            {
                return this._IsEvent;
            }
            set
            {
                // This is a lifted comparison on the nullable, so null to null is no change, but
                // null to false or false to null raises the event.
                if (this._IsEvent != value)
                {
                    this._IsEvent = value;
                    this.OnPropertyChanged("IsEvent");
                }
            }
        }
        private global::System.Nullable<global::System.Boolean> _IsEvent;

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
            if (this.PropertyChanged != null)
            {
                // PropertyChangedEventArgs carries only the name, so a handler must read the
                // property itself to get the new value.
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

    }
}
