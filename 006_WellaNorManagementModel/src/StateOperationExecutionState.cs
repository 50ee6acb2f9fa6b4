using System;
using System.Globalization;
using System.Linq;
using System.ComponentModel;
using System.Collections.ObjectModel;
using System.Runtime.Serialization;
using System.Data.Services.Common;
using WellaNor.ManagementModel.Common;

namespace WellaNor.ManagementModel
{
    /// <summary>
    ///  This class represent State Operation Execution State entity type on the service.
    /// </summary>
    /// <remarks>
    ///  The class used for serialize\deserialize State Operation Execution State entity instances on the Service,
    ///  and also used for changes tracking.
    /// </remarks>
    [DataServiceKey("Id")]
    [DataContract(IsReference = true)]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [Serializable()]
    public class StateOperationExecutionState : INotifyPropertyChanged
    {
        /// <summary>
        /// Execution states are looked up by Name through Get below. StateOperations holds the
        /// related operations.
        /// </summary>
        private int _Id;
        private string _Name;
        private Collection<StateOperation> _StateOperations = new Collection<StateOperation>();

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
                // Only a changed name raises "Name"; equal contents raise nothing.
                if (this._Name != value)
                {
                    this._Name = value;
                    this.OnPropertyChanged("Name");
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
                // Null assignments are ignored, keeping the existing collection.
                if (value != null)
                {
                    this._StateOperations = value;
                }
            }
        }

        #endregion

        /// <summary>
        /// Gets a StateOperationExecutionState by name.
        /// </summary>
        /// <param name="stateName">Name of StateOperationExecutionState to fetch.</param>
        public static StateOperationExecutionState Get(ManagementModelEntities dataContext, string stateName)
        {
            // Exact Name match. If several states share a name, the first one returned is used.
            StateOperationExecutionState state = dataContext.StateOperationExecutionStates.Where(e => e.Name == stateName).FirstOrDefault();

            // A missing name throws InvalidOperationException instead of returning null, so
            // callers can use the result directly. The message uses the invariant culture.
            if (state == null)
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "State Operation Execution State '{0}' not found.", stateName));

            return state;
        }

        #region INotifyPropertyChanged Members
        event PropertyChangedEventHandler _PropertyChanged;
        public event PropertyChangedEventHandler PropertyChanged
        {
            add { _PropertyChanged += value; }
            remove { _PropertyChanged -= value; } 
        }
               
        private void OnPropertyChanged(string propertyName)
        {
            if (_PropertyChanged != null)
            {
                _PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion
    }
}
