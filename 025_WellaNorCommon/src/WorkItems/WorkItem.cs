using System;
using System.Collections.Generic;

namespace WellaNor.Common.WorkItems
{
    /// <summary>
    /// This class holds the data that is sent to an agent with a work item to perform.
    /// </summary>
    [Serializable]
    public class WorkItem
    {
        /// <summary>
        /// The unique identifier for this WorkItem
        /// </summary>
        private Guid workItemID;

        /// <summary>
        /// The ID of the workflow to associate this work item with.  The work item can update responses for the associated workflow instance in
        /// this way.
        /// </summary>
        private Guid workflowID;

        /// <summary>
        /// The data collection status ID to update. This is only associated when discovering a machine. Otherwise this is Guid.Empty.
        /// </summary>
        private Guid dataCollectionStatusID;

        /// <summary>
        /// The ID of the agent that should handle this machine.
        /// </summary>
        private string agentID;

        /// <summary>
        /// The name of the action to perform on the agent.
        /// To see task names see TaskTypeStrings in this namespace.
        /// </summary>
        private string taskType;

        /// <summary>
        /// A list of parameters to the action.  These change depending on the task type.
        /// </summary>
        private Dictionary<string, string> parameters = new Dictionary<string, string>(StringComparer.InvariantCultureIgnoreCase);

        /// <summary>
        /// Signals whether or not values in the parameters dictionary are encrypted.
        /// </summary>
        private Dictionary<string, bool> parameterEncrypted = new Dictionary<string, bool>(StringComparer.InvariantCultureIgnoreCase);

        /// <summary>
        /// Gets or sets the unique identifier for this WorkItem.
        /// </summary>
        /// <value>The unique identifier for this WorkItem.</value>
        public Guid WorkItemID
        {
            get { return workItemID; }
            set { workItemID = value; }
        }

        /// <summary>
        /// Gets or sets the ID of the workflow that this work item is associated to.
        /// </summary>
        /// <value>
        /// The ID of the workflow to associate this work item with.  The work item can update responses for the associated workflow instance in
        /// this way.
        /// </value>
        public Guid WorkflowID
        {
            get { return workflowID; }
            set { workflowID = value; }
        }

        /// <summary>
        /// Gets or sets the data collection status IDUsed when discovering a machine to know which data collection status to update.
        /// </summary>
        /// <value>
        /// The data collection status ID to update. This is only associated when discovering a machine. Otherwise this is Guid.Empty.
        /// </value>
        public Guid DataCollectionStatusID
        {
            get { return dataCollectionStatusID; }
            set { dataCollectionStatusID = value; }
        }

        /// <summary>
        /// Gets or sets the agent ID for this work item.
        /// </summary>
        /// <value>The name of the agent.</value>
        public string AgentID
        {
            get { return agentID; }
            set { agentID = value; }
        }

        /// <summary>
        /// Gets or sets the type of task.
        /// </summary>
        /// <value>The name of the action to perform on the agent.</value>
        public string TaskType
        {
            get { return taskType; }
            set { taskType = value; }
        }

        /// <summary>
        /// Allows indexing of the parameters by name on the WorkItem.   Example: workItem['foo'];
        /// </summary>
        /// <param name="parameterName">Name of the parameter.</param>
        /// <value>The value of the property.</value>
        public string this[string parameterName]
        {
            // Reading a name that is not present throws KeyNotFoundException; check it first with
            // ContainsParameter. Lookups ignore case while the default comparer is in place.
            get { return parameters[parameterName]; }
            // Setting a name overwrites any existing value whose name differs only in case.
            set { parameters[parameterName] = value; }
        }

        /// <summary>
        /// Gets a collection of the work item parameter names.
        /// </summary>
        /// <value>A collection of the work item parameter names.</value>
        public System.Collections.Generic.ICollection<string> ParameterNames
        { get { return parameters.Keys; } }

        /// <summary>
        /// Gets or sets the properties collection.
        /// </summary>
        /// <value>A dictionary of properties.</value>
        public System.Collections.Generic.IDictionary<string, string> Properties
        {
            get { return parameters; }
            // Copies the given dictionary with a case-insensitive comparer, so later changes to
            // the caller's dictionary do not reach this one. Keys that differ only in case make
            // the copy throw ArgumentException.
            set { parameters = new Dictionary<string, string>(value, StringComparer.InvariantCultureIgnoreCase); } 
        }

        /// <summary>
        /// Gets or sets whether or not the value attached to a parameter name is encrypted.
        /// </summary>
        /// <value>A dictionary of boolean values, true means the corresponding parameter's value is encrypted.</value>
        public System.Collections.Generic.IDictionary<string, bool> PropertiesEncrypted
        {
            get { return parameterEncrypted; }
            // Copied case-insensitively like Properties; ParameterIsEncrypted reads this
            // dictionary first.
            set { parameterEncrypted = new Dictionary<string, bool>(value, StringComparer.InvariantCultureIgnoreCase); }
        }

        /// <summary>
        /// Determines whether or not the parameter is encrypted.
        /// </summary>
        /// <param name="parameterName">The parameter's name.</param>
        /// <returns>A value indicating whether or not the parameters value is encrypted (stored in <see cref="PropertiesEncrypted"/>.</returns>
        public bool ParameterIsEncrypted(string parameterName)
        {
            bool encrypted;

            if (parameterEncrypted.TryGetValue(parameterName, out encrypted))
            {
                return encrypted;
            }

            // Without an entry there, encryption is read from a sibling parameter named
            // "<name>.isencrypted", for example "password.isencrypted" = "True". A missing flag or
            // one that is not a bool counts as not encrypted.
            if (parameters.ContainsKey(parameterName + ".isencrypted") &&
                bool.TryParse(parameters[parameterName + ".isencrypted"], out encrypted))
            {
                return encrypted;
            }

            return false;
        }

        /// <summary>
        /// Indicates whether or not a parameter is contained in the work item with the given name.
        /// </summary>
        /// <param name="parameterName">The name of the parameter to search for.</param>
        /// <returns>A value indicating whether or not the work item contains the given parameter name.</returns>
        public bool ContainsParameter(string parameterName)
        {
            return parameters.ContainsKey(parameterName);
        }

        /// <summary>
        /// Removes a parameter with the specified name.
        /// </summary>
        /// <param name="parameterName">Name of the parameter.</param>
        /// <returns>
        /// True if the parameters was removed or false the name did not exist in the WorkItem.
        /// </returns>
        public bool RemoveParameter(string parameterName)
        {
            return parameters.Remove(parameterName);
        }

        /// <summary>
        /// Sets the parameter collections on the work item.
        /// </summary>
        /// <param name="parameters">The dictionary of parameters to set on the work item.</param>
        public void SetParameters(Dictionary<string, string> parameters)
        {
            // Unlike the Properties setter, this keeps the caller's own dictionary and its
            // comparer, so lookups may become case-sensitive and later outside changes show
            // through here.
            this.parameters = parameters;
        }
    }
}
