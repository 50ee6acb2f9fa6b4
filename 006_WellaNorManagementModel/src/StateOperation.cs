using System;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Linq;
using System.Runtime.Serialization;
using System.Data.Services.Common;
using WellaNor.ManagementModel.Common;
using WellaNor.Repository;

namespace WellaNor.ManagementModel
{
    /// <summary>
    ///  This class represent StateOperation entity type on the service.
    /// </summary>
    /// <remarks>
    ///  The class used for serialize\deserialize State Operation entity instances on the Service,
    ///  and also used for changes tracking.
    /// </remarks>
    [DataServiceKey("Id")]
    [DataContract(IsReference = true)]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [Serializable()]
    public class StateOperation : CustomPropertyBase<StateOperationProperty>, INotifyPropertyChanged
    {
        /// <summary>
        /// IsReference on the contract keeps object identity during serialization. Cycles in this
        /// graph, such as an operation pointing to its definition whose StateOperations list points
        /// back, are therefore written once rather than recursed into.
        /// </summary>
        private int _Id;
        /// <summary>
        /// UniqueId and EntityId are nullable, so null means not set and compares unequal to any
        /// Guid; a change between null and a value raises an event.
        /// </summary>
        private Nullable<Guid> _UniqueId;
        private Nullable<Guid> _EntityId;
        private string _EntityTypeName;
        private string _SummaryText;
        private Nullable<System.DateTime> _ScheduleDatetime;
        private bool _IsBlocking;
        private Nullable<System.DateTime> _CreatedDatetime;
        private string _CompletionText;
        private Collection<StateOperationProperty> _StateOperationProperties = new Collection<StateOperationProperty>();
        private Collection<ApprovalInstance> _ApprovalInstances = new Collection<ApprovalInstance>();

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
        /// There are no comments for Property UniqueId in the schema.
        /// </summary>
        [DataMember()]
        public Nullable<Guid> UniqueId
        {
            get
            {
                return this._UniqueId;
            }
            set
            {
                if (this._UniqueId != value)
                {
                    this._UniqueId = value;
                    this.OnPropertyChanged("UniqueId");
                }
            }
        }
        /// <summary>
        /// There are no comments for Property EntityId in the schema.
        /// </summary>
        [DataMember()]
        public Nullable<Guid> EntityId
        {
            get
            {
                return this._EntityId;
            }
            set
            {
                if (this._EntityId != value)
                {
                    this._EntityId = value;
                    this.OnPropertyChanged("EntityId");
                }
            }
        }
        /// <summary>
        /// There are no comments for Property EntityTypeName in the schema.
        /// </summary>
        [DataMember()]
        public string EntityTypeName
        {
            get
            {
                return this._EntityTypeName;
            }
            set
            {
                if (this._EntityTypeName != value)
                {
                    this._EntityTypeName = value;
                    this.OnPropertyChanged("EntityTypeName");
                }
            }
        }
        /// <summary>
        /// There are no comments for Property SummaryText in the schema.
        /// </summary>
        [DataMember()]
        public string SummaryText
        {
            get
            {
                return this._SummaryText;
            }
            set
            {
                if (this._SummaryText != value)
                {
                    this._SummaryText = value;
                    this.OnPropertyChanged("SummaryText");
                }
            }
        }
        /// <summary>
        /// There are no comments for Property ScheduleDatetime in the schema.
        /// </summary>
        [DataMember()]
        public Nullable<System.DateTime> ScheduleDatetime
        {
            get
            {
                return this._ScheduleDatetime;
            }
            set
            {
                // Only ticks are compared, so changing just the Kind of an equal value raises
                // nothing.
                if (this._ScheduleDatetime != value)
                {
                    this._ScheduleDatetime = value;
                    this.OnPropertyChanged("ScheduleDatetime");
                }
            }
        }
        /// <summary>
        /// There are no comments for Property IsBlocking in the schema.
        /// </summary>
        [DataMember()]
        public bool IsBlocking
        {
            get
            {
                return this._IsBlocking;
            }
            set
            {
                if (this._IsBlocking != value)
                {
                    this._IsBlocking = value;
                    this.OnPropertyChanged("IsBlocking");
                }
            }
        }
        /// <summary>
        /// There are no comments for Property CreatedDatetime in the schema.
        /// </summary>
        [DataMember()]
        public Nullable<System.DateTime> CreatedDatetime
        {
            get
            {
                return this._CreatedDatetime;
            }
            set
            {
                if (this._CreatedDatetime != value)
                {
                    this._CreatedDatetime = value;
                    this.OnPropertyChanged("CreatedDatetime");
                }
            }
        }
        /// <summary>
        /// There are no comments for Property CompletionText in the schema.
        /// </summary>
        [DataMember()]
        public string CompletionText
        {
            get
            {
                return this._CompletionText;
            }
            set
            {
                if (this._CompletionText != value)
                {
                    this._CompletionText = value;
                    this.OnPropertyChanged("CompletionText");
                }
            }
        }

        #endregion
        #region Navigation Properties
    
        /// <summary>
        /// There are no comments for Property StateOperationDefinition in the schema.
        /// </summary>
        [DataMember()]
        public StateOperationDefinition StateOperationDefinition
        {
            // The navigation references below are auto-properties. Assigning them raises no
            // PropertyChanged, and nothing in this class records a link change with the context
            // when they are reassigned.
            get;
            set;
        }
        /// <summary>
        /// There are no comments for Property User in the schema.
        /// </summary>
        [DataMember()]
        public User TriggeringUser
        {
            get;
            set;
        }
        /// <summary>
        /// There are no comments for Property VirtualMachine in the schema.
        /// </summary>
        [DataMember()]
        public VirtualMachine VirtualMachine
        {
            get;
            set;
        }
        /// <summary>
        /// There are no comments for Property StateOperationExecutionState in the schema.
        /// </summary>
        [DataMember()]
        public StateOperationExecutionState StateOperationExecutionState
        {
            get;
            set;
        }
        /// <summary>
        /// There are no comments for Property StateOperationProperties in the schema.
        /// </summary>
        [DataMember()]
        public Collection<StateOperationProperty> StateOperationProperties
        {
            get
            {
                return this._StateOperationProperties;
            }
            set
            {
                // A null assignment is ignored and the existing collection kept; ApprovalInstances
                // behaves the same way.
                if (value != null)
                {
                    this._StateOperationProperties = value;
                }
            }
        }
        /// <summary>
        /// There are no comments for Property ApprovalInstances in the schema.
        /// </summary>
        [DataMember()]
        public Collection<ApprovalInstance> ApprovalInstances
        {
            get
            {
                return this._ApprovalInstances;
            }
            set
            {
                if (value != null)
                {
                    this._ApprovalInstances = value;
                }
            }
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
            // No subscribers leaves the delegate null, hence the check.
            if (_PropertyChanged != null)
            {
                _PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

        #region CustomPropertyBase implementations
        protected override StateOperationProperty GetProperty(string propertyName)
        {
            // Local, case-sensitive search of StateOperationProperties. Returns null when the name
            // is absent and the first match on duplicates; properties not loaded into the
            // collection are not found.
            return StateOperationProperties.Where(p => p.PropertyName == propertyName).FirstOrDefault();
        }

        protected override void AddPropertyToOwner(RepositoryServiceContext dataContext, StateOperationProperty property)
        {
            // dataContext must be a ManagementModelEntities for the add step.
            ManagementModelEntities context = dataContext as ManagementModelEntities;
            // The new property is registered for insertion, mirrored in the local collection, and
            // then linked. The link refers to the property, so it is added to the context first.
            context.AddToStateOperationProperties(property);
            StateOperationProperties.Add(property);
            dataContext.AddLink(this, d => d.StateOperationProperties, property);
        }
        #endregion
    }
}
