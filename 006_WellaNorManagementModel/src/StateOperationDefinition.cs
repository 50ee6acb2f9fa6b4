/*
 * Client-side entity for a named state operation definition that a data service context can track
 * and serialize. Each scalar setter raises PropertyChanged only when the new value differs from
 * the stored one, so change tracking sees real edits only. The collection navigation properties
 * keep their current collection when assigned null. The static Get looks a definition up by name,
 * optionally loading its custom properties in the same query, and throws when none matches.
 * GetProperty and AddPropertyToOwner supply the CustomPropertyBase hooks, both working on
 * StateOperationDefinitionProperties.
 */
using System;
using System.Globalization;
using System.Linq;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Runtime.Serialization;
using System.Data.Services.Common;
using WellaNor.ManagementModel.Common;
using WellaNor.Repository;

namespace WellaNor.ManagementModel
{
    /// <summary>
    ///  This class represent State Operation Definition entity type on the service.
    /// </summary>
    /// <remarks>
    ///  The class used for serialize\deserialize State Operation Definition entity instances on the Service,
    ///  and also used for changes tracking.
    /// </remarks>
    [DataServiceKey("Id")]
    [DataContract(IsReference = true)]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [Serializable()]
    public class StateOperationDefinition : CustomPropertyBase<StateOperationDefinitionProperty>, INotifyPropertyChanged
    {
        private int _Id;
        private string _Name;
        private string _Description;
        private Nullable<bool> _IsUniquePerEntity;
        private Nullable<System.DateTime> _CreatedDatetime;
        /// <summary>
        /// Both collections start empty, so callers can add to them without a null check.
        /// </summary>
        private Collection<StateOperation> _StateOperations = new Collection<StateOperation>();
        private Collection<StateOperationDefinitionProperty> _StateOperationDefinitionProperties = new Collection<StateOperationDefinitionProperty>();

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
                // The guard means that assigning an equal value, such as 5 over 5, raises no
                // event.
                if (this._Id != value)
                {
                    this._Id = value;
                    this.OnPropertyChanged("Id");
                }
            }
        }
        /// <summary>
        /// There are no comments for Property Name in the schema.
        /// </summary>
        [DataMember()]
        public string Name
        {
            get
            {
                return this._Name;
            }
            set
            {
                // String inequality compares contents, so assigning an equal string held in
                // another instance raises no event.
                if (this._Name != value)
                {
                    this._Name = value;
                    this.OnPropertyChanged("Name");
                }
            }
        }
        /// <summary>
        /// There are no comments for Property Description in the schema.
        /// </summary>
        [DataMember()]
        public string Description
        {
            get
            {
                return this._Description;
            }
            set
            {
                if (this._Description != value)
                {
                    this._Description = value;
                    this.OnPropertyChanged("Description");
                }
            }
        }
        /// <summary>
        /// There are no comments for Property IsUniquePerEntity in the schema.
        /// </summary>
        [DataMember()]
        public Nullable<bool> IsUniquePerEntity
        {
            get
            {
                return this._IsUniquePerEntity;
            }
            set
            {
                // Lifted comparison treats null as distinct from false, so changing null to false
                // raises the event, while null to null does not.
                if (this._IsUniquePerEntity != value)
                {
                    this._IsUniquePerEntity = value;
                    this.OnPropertyChanged("IsUniquePerEntity");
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
                // Nullable dates compare the same way: null to a date, or one date to another,
                // raises the event.
                if (this._CreatedDatetime != value)
                {
                    this._CreatedDatetime = value;
                    this.OnPropertyChanged("CreatedDatetime");
                }
            }
        }

        #endregion
        #region Navigation Properties
    
        /// <summary>
        /// There are no comments for StateOperations in the schema.
        /// </summary>
        [DataMember()]
        public Collection<StateOperation> StateOperations
        {
            get
            {
                return this._StateOperations;
            }
            set
            {
                // A null assignment is silently ignored and the previous collection stays in
                // place; replacing the collection raises no PropertyChanged.
                if (value != null)
                {
                    this._StateOperations = value;
                }
            }
        }
        /// <summary>
        /// There are no comments for StateOperationDefinitionProperties in the schema.
        /// </summary>
        [DataMember()]
        public Collection<StateOperationDefinitionProperty> StateOperationDefinitionProperties
        {
            get
            {
                return this._StateOperationDefinitionProperties;
            }
            set
            {
                if (value != null)
                {
                    this._StateOperationDefinitionProperties = value;
                }
            }
        }

        #endregion

        /// <summary>
        /// Gets a StateOperationDefinition by name.
        /// </summary>
        /// <param name="operationName">Name of StateOperationDefinition to fetch.</param>
        public static StateOperationDefinition Get(ManagementModelEntities dataContext, string operationName, bool expandProperties = false)
        {
            StateOperationDefinition stateOperation = null;
            // Without expansion the query does not fill StateOperationDefinitionProperties on the
            // result, so GetProperty on it would only see properties already present locally.
            if (!expandProperties)
            {
                // If several definitions share the name, the first one the service returns is
                // used.
                stateOperation = dataContext.StateOperationDefinitions.Where(d => d.Name == operationName).FirstOrDefault();
            }
            else
            {
                // Expand asks the service to return the related properties in the same response as
                // the definition.
                stateOperation = dataContext.StateOperationDefinitions.Expand(d => (d.StateOperationDefinitionProperties))
                    .Where(d => d.Name == operationName).FirstOrDefault();
            }

            // A missing name is reported by throwing rather than by returning null, so callers
            // never receive null from this method.
            if (stateOperation == null)
            {
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "State Operation Definition '{0}' not found.", operationName));
            }

            return stateOperation;
        }

        #region CustomPropertyBase implementations
        protected override StateOperationDefinitionProperty GetProperty(string propertyName)
        {
            // Returns null when no property has the name, and the first match when there are
            // duplicates; the comparison is case-sensitive.
            return StateOperationDefinitionProperties.Where(p => p.PropertyName == propertyName).FirstOrDefault();
        }

        protected override void AddPropertyToOwner(RepositoryServiceContext dataContext, StateOperationDefinitionProperty property)
        {
            // The context passed in must be a ManagementModelEntities; with any other context,
            // context is null here and the next line fails.
            ManagementModelEntities context = dataContext as ManagementModelEntities;
            // The new property is registered with the context before AddLink below, because
            // AddLink needs both ends already tracked.
            context.AddToStateOperationDefinitionProperties(property);
            // Adding to the local collection lets a later GetProperty on this instance find the
            // property before anything is saved.
            StateOperationDefinitionProperties.Add(property);
            // AddLink records the relationship so that saving the context also links the property
            // to this definition.
            context.AddLink(this, d => d.StateOperationDefinitionProperties, property);
        }
        #endregion

        #region INotifyPropertyChanged Members
        event PropertyChangedEventHandler _PropertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            // The accessors keep subscribers in the private delegate field, which
            // OnPropertyChanged invokes.
            add { _PropertyChanged += value; }
            remove { _PropertyChanged -= value; } 
        }
               
        private void OnPropertyChanged(string propertyName)
        {
            // With no subscribers the delegate is null, so the check skips raising the event.
            if (_PropertyChanged != null)
            {
                _PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
