/*
 * Holds one work item keyed by WorkItemID: an optional WorkflowID, a Dispatched flag, a content
 * string, an optional creation time and an AgentName, with a link to one DataCollectionStatus.
 * Scalar setters report changes through OnPropertyChanged only when the value differs. The link
 * raises nothing and is not mirrored into the status's WorkItems collection.
 */
using System;
using System.Data.Services.Common;
using System.Runtime.Serialization;
using System.ComponentModel;

namespace WellaNor.ManagementModel
{
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Common.Entities.Client", "5.2.0.0")]
    [DataServiceKey("WorkItemID")]
    [Serializable]
    [DataContractAttribute(IsReference = true)]
    public partial class WorkItem : INotifyPropertyChanged
    {
        #region Primitive Properties
    
        /// <summary>
        /// DataServiceKey names this as the key. It starts as Guid.Empty.
        /// </summary>
        [DataMemberAttribute()]
        public global::System.Guid WorkItemID
        {
            get
            {
                return this._WorkItemID;
            }
            set
            {
                if (this._WorkItemID != value)
                {
                    this._WorkItemID = value;
                    this.OnPropertyChanged("WorkItemID");
                }
            }
        }
        private global::System.Guid _WorkItemID;
    
        /// <summary>
        /// Nullable here, unlike ChangeStateRequest.WorkflowID, so a work item can have no workflow
        /// id. Null to null raises nothing.
        /// </summary>
        [DataMemberAttribute()]
        public global::System.Nullable<global::System.Guid> WorkflowID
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
        private global::System.Nullable<global::System.Guid> _WorkflowID;
    
        /// <summary>
        /// Starts false, so only a switch to true raises the first "Dispatched" event.
        /// </summary>
        [DataMemberAttribute()]
        public global::System.Boolean Dispatched
        {
            get
            {
                return this._Dispatched;
            }
            set
            {
                if (this._Dispatched != value)
                {
                    this._Dispatched = value;
                    this.OnPropertyChanged("Dispatched");
                }
            }
        }
        private global::System.Boolean _Dispatched;
    
        [DataMemberAttribute()]
        public string WorkItemContent
        {
            get
            {
                return this._WorkItemContent;
            }
            set
            {
                // The content string is compared in full on each assignment.
                if (this._WorkItemContent != value)
                {
                    this._WorkItemContent = value;
                    this.OnPropertyChanged("WorkItemContent");
                }
            }
        }
        private string _WorkItemContent;
    
        [DataMemberAttribute()]
        public global::System.Nullable<global::System.DateTime> CreatedAt
        {
            get
            {
                return this._CreatedAt;
            }
            set
            {
                // DateTime equality uses ticks only, so a Kind-only difference is neither stored
                // nor reported.
                if (this._CreatedAt != value)
                {
                    this._CreatedAt = value;
                    this.OnPropertyChanged("CreatedAt");
                }
            }
        }
        private global::System.Nullable<global::System.DateTime> _CreatedAt;
    
        [DataMemberAttribute()]
        public string AgentName
        {
            get
            {
                return this._AgentName;
            }
            set
            {
                // Only the name string is kept, with no link to an Agent object.
                if (this._AgentName != value)
                {
                    this._AgentName = value;
                    this.OnPropertyChanged("AgentName");
                }
            }
        }
        private string _AgentName;

        #endregion
    
        #region Navigation Properties
    
        /// <summary>
        /// Setting this does not add the item to DataCollectionStatus.WorkItems.
        /// </summary>
        [DataMemberAttribute()]
        public global::WellaNor.ManagementModel.DataCollectionStatus DataCollectionStatus { get; set; }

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
            // With no handlers the event is null, and nothing is raised.
            if (this.PropertyChanged != null)
            {
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        #endregion

    }
}
