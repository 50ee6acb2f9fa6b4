using System;
using System.Collections.Generic;
using System.Linq;
using WellaNor.Repository;
using WellaNor.Repository.RepositoryModel;
using System.Globalization;
using System.Activities.XamlIntegration;
using System.IO;

namespace WellaNor.Tools.Common
{
    /// <summary>
    /// Class of static methods to manage Orchestrator Tasks.
    /// </summary>
    public static class OrchestratorTaskHelpers
    {
        #region Public Methods

        /// <summary>
        /// Installs a new instance of an orchestrator task to be executed by the Runbook Server.
        /// </summary>
        /// <param name="workflowName">The name of the new orchestrator task.</param>
        /// <param name="xamlOrchestratorTask">XAML of the orchestrator task.</param>
        /// <param name="description">Human readable description of the orchestrator task.</param>
        /// <param name="intervalSeconds">The frequency in seconds at which the Orchestrator Task should be run.</param>
        public static void Install(string workflowName, string xamlOrchestratorTask, string description, int intervalSeconds)
        {
            // Passes null for the repository root, which leaves the address to GetModelDataUri.
            Install(workflowName, xamlOrchestratorTask, description, intervalSeconds, null);
        }
        
        /// <summary>
        /// Installs a new instance of an orchestrator task to be executed by the Runbook Server.
        /// </summary>
        /// <param name="workflowName">The name of the new orchestrator task.</param>
        /// <param name="xamlOrchestratorTask">XAML of the orchestrator task.</param>
        /// <param name="description">Human readable description of the orchestrator task.</param>
        /// <param name="intervalSeconds">The frequency in seconds at which the Orchestrator Task should be run.</param>
        /// <param name="httpRootRepository">The root Uri of the repository like 'http://myserver/mdr'</param>
        public static void Install(string workflowName, string xamlOrchestratorTask, string description, int intervalSeconds, string httpRootRepository)
        {
            //Init vars
            Uri m_dataUri = ModelContextFactory.GetModelDataUri("MetaModel", httpRootRepository);
            // Each call builds its own context. No tracked state is shared between calls, and
            // every query reads the repository afresh.
            RepositoryModelEntities dataContext = ModelContextFactory.CreateModelContext<RepositoryModelEntities>(m_dataUri);

            //check to make sure we don't have any other workflow definitions
            var existingOrchestratorTasks = from ot in dataContext.OrchestratorTasks where ot.Name == workflowName select ot;
            // A single existing row of any revision blocks the install. This check runs before the
            // XAML is validated, so a name clash is reported first.
            if (existingOrchestratorTasks.Count() > 0)
            {
                throw Diagnostics.InvalidOperationException(ToolStrings.WorkflowNameInUse, workflowName);
            }

            //validate incoming workflow actually deserializes
            ValidateWorkflow(xamlOrchestratorTask);

            //if not, add this one
            OrchestratorTask definition = new OrchestratorTask
            {
                Name = workflowName,
                XamlDefinition = xamlOrchestratorTask,
                Description = description,
                ExecutionIntervalSeconds = intervalSeconds,
                Revision = 0,
                CreatedDatetime = DateTime.UtcNow
            };
            // The first row of a name is always revision 0, and later revisions count up from it.
            dataContext.AddToOrchestratorTasks(definition);
            dataContext.SaveChanges();
        }

        /// <summary>
        /// Adds a new revision of an existing workflow.
        /// </summary>
        /// <param name="workflowName">The name of the runbook.</param>
        /// <param name="xamlDefinition">XAML of the new revision of the orchestrator task.</param>
        public static void AddNewWorkflowVersion(string workflowName, string xamlDefinition, string description)
        {
            // Passes null for the repository root. A null or empty description keeps the previous
            // one.
            AddNewWorkflowVersion(workflowName, xamlDefinition, description, null);
        }

        /// <summary>
        /// Adds a new revision of an existing workflow.
        /// </summary>
        /// <param name="workflowName">The name of the runbook.</param>
        /// <param name="xamlDefinition">XAML of the new revision of the orchestrator task.</param>
        /// <param name="httpRootRepository">The root Uri of the repository like 'http://myserver/mdr'</param>
        public static void AddNewWorkflowVersion(string workflowName, string xamlDefinition, string description, string httpRootRepository)
        {
            //validate incoming workflow actually deserializes
            ValidateWorkflow(xamlDefinition);

            //Init vars
            Uri m_dataUri = ModelContextFactory.GetModelDataUri("MetaModel", httpRootRepository);
            RepositoryModelEntities dataContext = ModelContextFactory.CreateModelContext<RepositoryModelEntities>(m_dataUri);

            // This throws if the name has no revision, so a task must be installed before it can
            // take a new version.
            OrchestratorTask latestWorkflow = GetLatestWorkflowRevision(dataContext, workflowName);

            // The new row carries over the name, description and interval of the highest revision.
            // Its number is one above it, so a latest revision of 3 produces revision 4. The
            // CreatedDatetime is always UTC.
            OrchestratorTask newWorkflow = new OrchestratorTask
            {
                Name = latestWorkflow.Name,
                Description = latestWorkflow.Description,
                CreatedDatetime = DateTime.UtcNow,
                XamlDefinition = xamlDefinition,
                ExecutionIntervalSeconds = latestWorkflow.ExecutionIntervalSeconds,
                Revision = latestWorkflow.Revision + 1
            };

            // A null or empty description keeps the text copied from the latest revision.
            if (!String.IsNullOrEmpty(description))
            {
                newWorkflow.Description = description;
            }
            dataContext.AddToOrchestratorTasks(newWorkflow);

            dataContext.SaveChanges();
        }

        /// <summary>
        /// Updates properties of the Workflow Definition without changing its within the definition.
        /// </summary>
        /// <param name="workflowName">The name of the runbook.</param>
        public static void Update(string workflowName, string description, int intervalSeconds)
        {
            // Passes null for the repository root. As in the full overload, an interval of zero or
            // less leaves the stored interval unchanged.
            Update(workflowName, description, intervalSeconds, null);
        }

        /// <summary>
        /// Updates properties of the Workflow Definition without changing its within the definition.
        /// </summary>
        /// <param name="workflowName">The name of the runbook.</param>
        /// <param name="httpRootRepository">The root Uri of the repository like 'http://myserver/mdr'</param>
        public static void Update(string workflowName, string description, int intervalSeconds, string httpRootRepository)
        {
            // Init Vars
            Uri m_dataUri = ModelContextFactory.GetModelDataUri("MetaModel", httpRootRepository);
            RepositoryModelEntities dataContext = ModelContextFactory.CreateModelContext<RepositoryModelEntities>(m_dataUri);

            // Only the highest revision is edited in place. Earlier revisions keep their old
            // description and interval, and no new revision is created.
            OrchestratorTask latestWorkflow = GetLatestWorkflowRevision(dataContext, workflowName);

            if (!String.IsNullOrEmpty(description))
            {
                latestWorkflow.Description = description;
            }

            // Zero means don't update this property
            if (intervalSeconds > 0)
            {
                // Negative values fail the check above as well, so only positive intervals are
                // written.
                latestWorkflow.ExecutionIntervalSeconds = intervalSeconds;
            }

            // The context must be told the entity changed. Otherwise SaveChanges has nothing to
            // send for it.
            dataContext.UpdateObject(latestWorkflow);
            dataContext.SaveChanges();
        }

        /// <summary>
        /// Rolls back a workflow to a specific version, marking that the latest version is active.
        /// </summary>
        /// <param name="workflowName">The name of the runbook.</param>
        /// <param name="revision">The revision number to roll back to.</param>
        public static void Rollback(string workflowName, int revision)
        {
            Rollback(workflowName, revision, null);
        }

        /// <summary>
        /// Rolls back a workflow to a specific version, marking that the latest version is active.
        /// </summary>
        /// <param name="workflowName">The name of the runbook.</param>
        /// <param name="revision">The revision number to roll back to.</param>
        /// <param name="httpRootRepository">The root Uri of the repository like 'http://myserver/mdr'</param>
        public static void Rollback(string workflowName, int revision, string httpRootRepository)
        {
            //Init vars
            Uri m_dataUri = ModelContextFactory.GetModelDataUri("MetaModel", httpRootRepository);
            RepositoryModelEntities dataContext = ModelContextFactory.CreateModelContext<RepositoryModelEntities>(m_dataUri);

            //look for the revision requested
            OrchestratorTask result = (from ot in dataContext.OrchestratorTasks
                                       where ot.Name == workflowName && ot.Revision == revision
                                       select ot).FirstOrDefault();
            if (result == null)
            {
                // The name and revision must match exactly. A missing revision stops the rollback
                // before any row is written.
                throw Diagnostics.InvalidOperationException(ToolStrings.WorkflowVersionNonexistent, workflowName, revision);
            }

            //looks like it is there, so copy it in to a new persisted workflow version and save
            string description = String.Format(CultureInfo.CurrentCulture, "{0} (Previously revision {1})", result.Description, revision);
            // Rollback never deletes or reactivates the old row. It copies the older XAML into a
            // new revision numbered one above the highest. For example, if revision 2 is restored
            // while the latest is 5, revision 6 is created with the description "Nightly
            // (Previously revision 2)". The copied XAML is validated again, and the interval is
            // taken from the latest revision, not from the restored one.
            AddNewWorkflowVersion(workflowName, result.XamlDefinition, description, httpRootRepository);
        }

        /// <summary>
        /// Rolls back a workflow to the release previous to the current revision, marking that the latest version is active.
        /// </summary>
        /// <param name="workflowName">The name of the runbook.</param>
        public static void RollbackToPreviousVersion(string workflowName)
        {
            RollbackToPreviousVersion(workflowName, null);
        }

        /// <summary>
        /// Rolls back a workflow to the release previous to the current revision, marking that the latest version is active.
        /// </summary>
        /// <param name="workflowName">The name of the runbook.</param>
        /// <param name="httpRootRepository">The root Uri of the repository like 'http://myserver/mdr'</param>
        public static void RollbackToPreviousVersion(string workflowName, string httpRootRepository)
        {
            //Init vars
            Uri m_dataUri = ModelContextFactory.GetModelDataUri("MetaModel", httpRootRepository);
            RepositoryModelEntities dataContext = ModelContextFactory.CreateModelContext<RepositoryModelEntities>(m_dataUri);

            //look for the workflow requested
            var workflows = from ot in dataContext.OrchestratorTasks
                            where ot.Name == workflowName
                            orderby ot.Revision
                            select ot;
            int workflowCount;
            workflowCount = workflows.Count();
            if (workflowCount == 0)
            {
                // An unknown name is reported here, before the count of one is checked.
                throw Diagnostics.InvalidOperationException(ToolStrings.WorkflowNotFound, workflowName);
            }
            if (workflowCount == 1)
            {
                // A task with only its first revision has nothing earlier to roll back to.
                throw Diagnostics.InvalidOperationException(ToolStrings.NoRevisionsOfWorkflowToRollBack, workflowName);
            }

            // Takes the second-to-last row in ascending revision order. With three
            // revisions the count is 3 and the index is 1. The two checks above guarantee at least
            // two rows, so the index is never negative. The row is picked from the fetched rows,
            // because a data-service query has no ElementAt.
            var previousWorkflow = workflows.AsEnumerable().ElementAt(workflowCount - 2);
            Rollback(workflowName, previousWorkflow.Revision, httpRootRepository);
        }

        /// <summary>
        /// Gets all OrchestratorTask in the repository, sorted by name and then by version in ascending order.
        /// </summary>
        /// <returns>IEnumerable of OrchestratorTask objects.</returns>
        public static IEnumerable<OrchestratorTask> GetOrchestratorTasks()
        {
            return GetOrchestratorTasks(null);
        }

        /// <summary>
        /// Gets all OrchestratorTask in the repository, sorted by name and then by version in ascending order.
        /// </summary>
        /// <param name="httpRootRepository">The root Uri of the repository like 'http://myserver/mdr'</param>
        /// <returns>IEnumerable of OrchestratorTask objects.</returns>
        public static IEnumerable<OrchestratorTask> GetOrchestratorTasks(string httpRootRepository)
        {
            //Init vars , find all not just the active ones
            Uri m_dataUri = ModelContextFactory.GetModelDataUri("MetaModel", httpRootRepository);
            RepositoryModelEntities dataContext = ModelContextFactory.CreateModelContext<RepositoryModelEntities>(m_dataUri);
            // The query is deferred and only runs against the service when the caller enumerates
            // it. Rows are ordered by name and then by ascending revision, so revision 0 of each
            // name comes first.
            return from wf in dataContext.OrchestratorTasks
                   orderby wf.Name, wf.Revision
                   select wf;
        }

        /// <summary>
        /// Removes all revisions of a specified workflow.  Workflow will not be available to run after removal.
        /// </summary>
        /// <param name="workflowName">The name of the runbook.</param>
        public static void Uninstall(string workflowName)
        {
            Uninstall(workflowName, null);
        }

        /// <summary>
        /// Removes all revisions of a specified workflow.  Workflow will not be available to run after removal.
        /// </summary>
        /// <param name="workflowName">The name of the runbook.</param>
        /// <param name="httpRootRepository">The root Uri of the repository like 'http://myserver/mdr'</param>
        public static void Uninstall(string workflowName, string httpRootRepository)
        {
            //Init vars
            Uri m_dataUri = ModelContextFactory.GetModelDataUri("MetaModel", httpRootRepository);
            RepositoryModelEntities dataContext = ModelContextFactory.CreateModelContext<RepositoryModelEntities>(m_dataUri);
            // With this flag set, a query that matches nothing yields an empty sequence instead of
            // throwing. Uninstalling an unknown name then does nothing.
            dataContext.IgnoreResourceNotFoundException = true;

            //look for the workflow requested
            var existingWorkflows = from ot in dataContext.OrchestratorTasks where ot.Name == workflowName select ot; ;
            if (existingWorkflows != null)
            {
                foreach (OrchestratorTask orchestratorTask in existingWorkflows)
                {
                    dataContext.DeleteObject(orchestratorTask);
                }

                // Every deletion queued in the loop is sent in this one SaveChanges call. Nothing
                // is removed from the repository until this line runs.
                dataContext.SaveChanges();
            }
        }

        #endregion

        #region Internal Methods

        /// <summary>
        /// Finds the highest revision number as the 'latest'
        /// </summary>
        /// <param name="dataContext">RepositoryModelEntities instance.</param>
        /// <param name="workflowName">Name of the orchestrator task.</param>
        /// <returns></returns>
        private static OrchestratorTask GetLatestWorkflowRevision(RepositoryModelEntities dataContext, string workflowName)
        {
            //find the current active one to update it
            OrchestratorTask latestWorkflow = (from ot in dataContext.OrchestratorTasks
                                               where ot.Name == workflowName
                                               orderby ot.Revision descending
                                               select ot).FirstOrDefault();
            //at a minimum if it isn't there, throw an exception
            if (latestWorkflow == null)
            {
                // Every caller depends on this throwing, so a null result is never returned.
                throw Diagnostics.InvalidOperationException(ToolStrings.WorkflowNonexistent, workflowName);
            }

            return latestWorkflow;
        }

        /// <summary>
        /// Validate that the details of the workflow being added or modified are valid
        /// </summary>
        /// <param name="xamlDefinition">XAML of the new revision of the orchestrator task.</param>
        private static void ValidateWorkflow(string xamlDefinition)
        {
            // Attempt to deserialize XamlDefinition, sanity check that the XAML is not badly formed
            using (var xmlReader = new StringReader(xamlDefinition))
            {
                // The loaded activity is discarded. The call is made only so that XAML which
                // cannot be loaded throws here, before anything is written to the repository.
                ActivityXamlServices.Load(xmlReader);
            }
        }

        #endregion
    }
}
