using System;

namespace WellaNor.Common.WorkItems
{
    /// <summary>
    /// This class adds some data that is returned from the agents to the workflow host about success/failure for the host.
    /// </summary>
    [Serializable]
    public class WorkItemResponse : WorkItem
    {
        /// <summary>
        /// If the task succeeds or fails.
        /// </summary>
        private bool _succeeded;

        /// <summary>
        /// Response returned from the task.
        /// </summary>
        private string _message;

        /// <summary>
        /// Gets a value indicating whether if this work item was successful..
        /// </summary>
        /// <value>A value indicating whether if this work item was successful..</value>
        public bool Succeeded
        {
            get
            {
                return _succeeded;
            }
            set
            {
                _succeeded = value;
            }
        }

        /// <summary>
        /// Gets or sets the response returned from the work item task.
        /// </summary>
        /// <value>A response returned from the work item task.</value>
        public string Message
        {
            get
            {
                return _message;
            }
            set
            {
                _message = value;
            }
        }
    }
}
