/*
 * Holds the identifiers of a running workflow: the instance id, the executing DEM id, the
 * definition id and the triggering user name. The constructor fixes all four values and read-only
 * properties expose them. Activities read it through the workflow extension mechanism, as
 * GetDEMExtensionObject does.
 */
namespace WellaNor.Repository.Activities.Internal
{
    public class DEMWorkflowExtension
    {
        private int workflowInstanceId;
        private int executingDEMId;
        private string userName;
        private int workflowDefinitionId;

        /// <summary>
        /// The values are stored without checks. triggeringUser becomes UserName, and a null user
        /// name passes through as is.
        /// </summary>
        public DEMWorkflowExtension(int workflowInstanceId, int executingDEMId, string triggeringUser, int workflowDefinitionId)
        {
            this.workflowInstanceId = workflowInstanceId;
            this.executingDEMId = executingDEMId;
            userName = triggeringUser;
            this.workflowDefinitionId = workflowDefinitionId;
        }

        public int WorkflowInstanceId
        {
            get
            {
                return this.workflowInstanceId;
            }
        }

        public int ExecutingDEMId
        {
            get
            {
                return this.executingDEMId;
            }
        }

        public string UserName
        {
            get
            {
                return this.userName;
            }
        }

        public int WorkflowDefinitionId
        {
            get
            {
                return this.workflowDefinitionId;
            }
        }
    }
}
