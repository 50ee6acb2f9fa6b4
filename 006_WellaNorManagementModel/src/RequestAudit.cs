/*
 * Holds one request-audit record as a set of change-notifying properties for data-service and
 * data-contract serialization. Each primitive property keeps its value in a private backing field.
 * A setter calls OnPropertyChanged with the property's own name only when the new value differs
 * from the stored one, and that call raises PropertyChanged for any listener. The Request
 * navigation property is a plain auto-property, so assigning it raises no event.
 */
using System;
using System.ComponentModel;
using System.Data.Services.Common;
using WellaNor.Repository;

namespace WellaNor.ManagementModel
{
    [global::System.Data.Services.Common.DataServiceKeyAttribute("RequestAuditID")]
    [global::System.Runtime.Serialization.DataContractAttribute(IsReference=true)]
    [global::System.Serializable()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    public class RequestAudit : INotifyPropertyChanged
    {
        #region Primitive Properties
    
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Guid RequestAuditID
        {
            get
            {
                return _RequestAuditID;
            }
            set
            {
                // Re-assigning the same Guid raises nothing, and because the field starts as
                // Guid.Empty, setting Guid.Empty on a new instance is silent as well.
                if (_RequestAuditID != value)
                {
                    _RequestAuditID = value;
                    // The field is written before the event is raised, so a handler that reads
                    // RequestAuditID back sees the new value; the string passed must match the
                    // property name exactly for bindings to react.
                    OnPropertyChanged("RequestAuditID");
                }
            }
        }
        private global::System.Guid _RequestAuditID;
    
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string RequestAuditDescription
        {
            get
            {
                return _RequestAuditDescription;
            }
            set
            {
                // String != compares contents, not references, so assigning an equal string built
                // elsewhere raises no event, while null to "" counts as a change.
                if (_RequestAuditDescription != value)
                {
                    _RequestAuditDescription = value;
                    OnPropertyChanged("RequestAuditDescription");
                }
            }
        }
        private string _RequestAuditDescription;
    
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public Nullable<global::System.DateTime> RequestAuditDate
        {
            get
            {
                return _RequestAuditDate;
            }
            set
            {
                // Nullable comparison is lifted: null to null is no change, and null to a date or
                // a date to null is a change. Two DateTime values compare by ticks only, so values
                // that differ only in Kind count as equal and raise nothing.
                if (_RequestAuditDate != value)
                {
                    _RequestAuditDate = value;
                    OnPropertyChanged("RequestAuditDate");
                }
            }
        }
        private Nullable<global::System.DateTime> _RequestAuditDate;
    
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string RequestAuditUser
        {
            get
            {
                return _RequestAuditUser;
            }
            set
            {
                if (_RequestAuditUser != value)
                {
                    _RequestAuditUser = value;
                    OnPropertyChanged("RequestAuditUser");
                }
            }
        }
        private string _RequestAuditUser;
    
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public Nullable<global::System.Int64> Flags
        {
            get
            {
                return _Flags;
            }
            set
            {
                // Null and 0 are distinct here, so setting 0 over null, or null over 0, raises
                // PropertyChanged.
                if (_Flags != value)
                {
                    _Flags = value;
                    OnPropertyChanged("Flags");
                }
            }
        }
        private Nullable<global::System.Int64> _Flags;
    
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Text1
        {
            get
            {
                return _Text1;
            }
            set
            {
                if (_Text1 != value)
                {
                    _Text1 = value;
                    OnPropertyChanged("Text1");
                }
            }
        }
        private string _Text1;
    
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string Text2
        {
            get
            {
                return _Text2;
            }
            set
            {
                if (_Text2 != value)
                {
                    _Text2 = value;
                    OnPropertyChanged("Text2");
                }
            }
        }
        private string _Text2;
    
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public Nullable<global::System.Byte> RequestAuditTypeID
        {
            get
            {
                return _RequestAuditTypeID;
            }
            set
            {
                // Same nullable rule as the other optional values: null to null is silent, and
                // null to 0 is a change.
                if (_RequestAuditTypeID != value)
                {
                    _RequestAuditTypeID = value;
                    OnPropertyChanged("RequestAuditTypeID");
                }
            }
        }
        private Nullable<global::System.Byte> _RequestAuditTypeID;
    
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public string RequestAuditState
        {
            get
            {
                return _RequestAuditState;
            }
            set
            {
                if (_RequestAuditState != value)
                {
                    _RequestAuditState = value;
                    OnPropertyChanged("RequestAuditState");
                }
            }
        }
        private string _RequestAuditState;
    
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public global::System.Int64 RequestAuditCounter
        {
            get
            {
                return _RequestAuditCounter;
            }
            set
            {
                // This counter is not nullable and starts at 0, so assigning 0 to a new instance
                // raises no event.
                if (_RequestAuditCounter != value)
                {
                    _RequestAuditCounter = value;
                    OnPropertyChanged("RequestAuditCounter");
                }
            }
        }
        private global::System.Int64 _RequestAuditCounter;

        #endregion

        #region Navigation Properties
    
        /// <summary>
        /// As an auto-property, assigning Request neither raises PropertyChanged nor touches any of
        /// the primitive properties above.
        /// </summary>
        [global::System.Runtime.Serialization.DataMemberAttribute()]
        public Request Request { get; set; }

        #endregion

        #region INotifyPropertyChanged members
    
        /// <summary>
        /// Raised only through OnPropertyChanged, with this instance as sender and the changed
        /// property's name in the event args.
        /// </summary>
        public event global::System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
    
        private void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the event is null and nothing happens, so setters work the same
            // on an instance that nobody observes.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new global::System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
