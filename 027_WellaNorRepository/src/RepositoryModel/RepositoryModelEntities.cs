namespace WellaNor.Repository.RepositoryModel {
    using System;
    using System.Data.Services.Common;
    using System.Collections.Generic;
	using System.Globalization;
	using System.Linq;
	using System.Web;

    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("WellaNor.Repository.Reposvcutil", "7.6.0.0")]
    public class RepositoryModelEntities : RepositoryServiceContext {
        
        /// <summary>
        /// Initialize a new RepositoryModelEntities object.
        /// </summary>
        public RepositoryModelEntities(global::System.Uri serviceRoot) : 
                base(serviceRoot) {
        }




        public const string CacheDependencyObjectsEntitySetName = "CacheDependencyObjects";
        public RepositoryServiceQuery<CacheDependencyObject> CacheDependencyObjects {
            get {
                return new RepositoryServiceQuery<CacheDependencyObject>(this, RepositoryModelEntities.CacheDependencyObjectsEntitySetName);
            }
        }

        /// <summary>
        /// Deprecated Method for adding a new object to the CacheDependencyObjects EntitySet. Consider using the .Add method off the RepositoryServiceQuery.
        /// </summary>
        public void AddToCacheDependencyObjects(CacheDependencyObject value) {
            this.AddObject(RepositoryModelEntities.CacheDependencyObjectsEntitySetName, value);
        }





        public const string RepositoryEntitiesEntitySetName = "RepositoryEntities";
        public RepositoryServiceQuery<RepositoryEntity> RepositoryEntities {
            get {
                return new RepositoryServiceQuery<RepositoryEntity>(this, RepositoryModelEntities.RepositoryEntitiesEntitySetName);
            }
        }

        /// <summary>
        /// Deprecated Method for adding a new object to the RepositoryEntities EntitySet. Consider using the .Add method off the RepositoryServiceQuery.
        /// </summary>
        public void AddToRepositoryEntities(RepositoryEntity value) {
            this.AddObject(RepositoryModelEntities.RepositoryEntitiesEntitySetName, value);
        }





        public const string EntityEventDefinitionsEntitySetName = "EntityEventDefinitions";
        public RepositoryServiceQuery<EntityEventDefinition> EntityEventDefinitions {
            get {
                return new RepositoryServiceQuery<EntityEventDefinition>(this, RepositoryModelEntities.EntityEventDefinitionsEntitySetName);
            }
        }

        /// <summary>
        /// Deprecated Method for adding a new object to the EntityEventDefinitions EntitySet. Consider using the .Add method off the RepositoryServiceQuery.
        /// </summary>
        public void AddToEntityEventDefinitions(EntityEventDefinition value) {
            this.AddObject(RepositoryModelEntities.EntityEventDefinitionsEntitySetName, value);
        }





        public const string ModelsEntitySetName = "Models";
        public RepositoryServiceQuery<Model> Models {
            get {
                return new RepositoryServiceQuery<Model>(this, RepositoryModelEntities.ModelsEntitySetName);
            }
        }

        /// <summary>
        /// Deprecated Method for adding a new object to the Models EntitySet. Consider using the .Add method off the RepositoryServiceQuery.
        /// </summary>
        public void AddToModels(Model value) {
            this.AddObject(RepositoryModelEntities.ModelsEntitySetName, value);
        }





        public const string SkillsEntitySetName = "Skills";
        public RepositoryServiceQuery<Skill> Skills {
            get {
                return new RepositoryServiceQuery<Skill>(this, RepositoryModelEntities.SkillsEntitySetName);
            }
        }

        /// <summary>
        /// Deprecated Method for adding a new object to the Skills EntitySet. Consider using the .Add method off the RepositoryServiceQuery.
        /// </summary>
        public void AddToSkills(Skill value) {
            this.AddObject(RepositoryModelEntities.SkillsEntitySetName, value);
        }





        public const string WorkflowInstanceArgumentsEntitySetName = "WorkflowInstanceArguments";
        public RepositoryServiceQuery<WorkflowInstanceArgument> WorkflowInstanceArguments {
            get {
                return new RepositoryServiceQuery<WorkflowInstanceArgument>(this, RepositoryModelEntities.WorkflowInstanceArgumentsEntitySetName);
            }
        }

        /// <summary>
        /// Deprecated Method for adding a new object to the WorkflowInstanceArguments EntitySet. Consider using the .Add method off the RepositoryServiceQuery.
        /// </summary>
        public void AddToWorkflowInstanceArguments(WorkflowInstanceArgument value) {
            this.AddObject(RepositoryModelEntities.WorkflowInstanceArgumentsEntitySetName, value);
        }





        public const string EntityEventFiltersEntitySetName = "EntityEventFilters";
        public RepositoryServiceQuery<EntityEventFilter> EntityEventFilters {
            get {
                return new RepositoryServiceQuery<EntityEventFilter>(this, RepositoryModelEntities.EntityEventFiltersEntitySetName);
            }
        }

        /// <summary>
        /// Deprecated Method for adding a new object to the EntityEventFilters EntitySet. Consider using the .Add method off the RepositoryServiceQuery.
        /// </summary>
        public void AddToEntityEventFilters(EntityEventFilter value) {
            this.AddObject(RepositoryModelEntities.EntityEventFiltersEntitySetName, value);
        }





        public const string EntityPermissionFiltersEntitySetName = "EntityPermissionFilters";
        public RepositoryServiceQuery<EntityPermissionFilter> EntityPermissionFilters {
            get {
                return new RepositoryServiceQuery<EntityPermissionFilter>(this, RepositoryModelEntities.EntityPermissionFiltersEntitySetName);
            }
        }

        /// <summary>
        /// Deprecated Method for adding a new object to the EntityPermissionFilters EntitySet. Consider using the .Add method off the RepositoryServiceQuery.
        /// </summary>
        public void AddToEntityPermissionFilters(EntityPermissionFilter value) {
            this.AddObject(RepositoryModelEntities.EntityPermissionFiltersEntitySetName, value);
        }





        public const string EntityPermissionsEntitySetName = "EntityPermissions";
        public RepositoryServiceQuery<EntityPermission> EntityPermissions {
            get {
                return new RepositoryServiceQuery<EntityPermission>(this, RepositoryModelEntities.EntityPermissionsEntitySetName);
            }
        }

        /// <summary>
        /// Deprecated Method for adding a new object to the EntityPermissions EntitySet. Consider using the .Add method off the RepositoryServiceQuery.
        /// </summary>
        public void AddToEntityPermissions(EntityPermission value) {
            this.AddObject(RepositoryModelEntities.EntityPermissionsEntitySetName, value);
        }





        public const string RepositoryAssembliesEntitySetName = "RepositoryAssemblies";
        public RepositoryServiceQuery<RepositoryAssembly> RepositoryAssemblies {
            get {
                return new RepositoryServiceQuery<RepositoryAssembly>(this, RepositoryModelEntities.RepositoryAssembliesEntitySetName);
            }
        }

        /// <summary>
        /// Deprecated Method for adding a new object to the RepositoryAssemblies EntitySet. Consider using the .Add method off the RepositoryServiceQuery.
        /// </summary>
        public void AddToRepositoryAssemblies(RepositoryAssembly value) {
            this.AddObject(RepositoryModelEntities.RepositoryAssembliesEntitySetName, value);
        }





        public const string ClrTypesEntitySetName = "ClrTypes";
        public RepositoryServiceQuery<ClrType> ClrTypes {
            get {
                return new RepositoryServiceQuery<ClrType>(this, RepositoryModelEntities.ClrTypesEntitySetName);
            }
        }

        /// <summary>
        /// Deprecated Method for adding a new object to the ClrTypes EntitySet. Consider using the .Add method off the RepositoryServiceQuery.
        /// </summary>
        public void AddToClrTypes(ClrType value) {
            this.AddObject(RepositoryModelEntities.ClrTypesEntitySetName, value);
        }





        public const string WorkflowHistoryResultsEntitySetName = "WorkflowHistoryResults";
        public RepositoryServiceQuery<WorkflowHistoryResult> WorkflowHistoryResults {
            get {
                return new RepositoryServiceQuery<WorkflowHistoryResult>(this, RepositoryModelEntities.WorkflowHistoryResultsEntitySetName);
            }
        }

        /// <summary>
        /// Deprecated Method for adding a new object to the WorkflowHistoryResults EntitySet. Consider using the .Add method off the RepositoryServiceQuery.
        /// </summary>
        public void AddToWorkflowHistoryResults(WorkflowHistoryResult value) {
            this.AddObject(RepositoryModelEntities.WorkflowHistoryResultsEntitySetName, value);
        }





        public const string DEMsEntitySetName = "DEMs";
        public RepositoryServiceQuery<DEM> DEMs {
            get {
                return new RepositoryServiceQuery<DEM>(this, RepositoryModelEntities.DEMsEntitySetName);
            }
        }

        /// <summary>
        /// Deprecated Method for adding a new object to the DEMs EntitySet. Consider using the .Add method off the RepositoryServiceQuery.
        /// </summary>
        public void AddToDEMs(DEM value) {
            this.AddObject(RepositoryModelEntities.DEMsEntitySetName, value);
        }





        public const string WorkflowHistoryArgumentsEntitySetName = "WorkflowHistoryArguments";
        public RepositoryServiceQuery<WorkflowHistoryArgument> WorkflowHistoryArguments {
            get {
                return new RepositoryServiceQuery<WorkflowHistoryArgument>(this, RepositoryModelEntities.WorkflowHistoryArgumentsEntitySetName);
            }
        }

        /// <summary>
        /// Deprecated Method for adding a new object to the WorkflowHistoryArguments EntitySet. Consider using the .Add method off the RepositoryServiceQuery.
        /// </summary>
        public void AddToWorkflowHistoryArguments(WorkflowHistoryArgument value) {
            this.AddObject(RepositoryModelEntities.WorkflowHistoryArgumentsEntitySetName, value);
        }





        public const string WorkflowInstancesEntitySetName = "WorkflowInstances";
        public RepositoryServiceQuery<WorkflowInstance> WorkflowInstances {
            get {
                return new RepositoryServiceQuery<WorkflowInstance>(this, RepositoryModelEntities.WorkflowInstancesEntitySetName);
            }
        }

        /// <summary>
        /// Deprecated Method for adding a new object to the WorkflowInstances EntitySet. Consider using the .Add method off the RepositoryServiceQuery.
        /// </summary>
        public void AddToWorkflowInstances(WorkflowInstance value) {
            this.AddObject(RepositoryModelEntities.WorkflowInstancesEntitySetName, value);
        }





        public const string WorkflowSchedulesEntitySetName = "WorkflowSchedules";
        public RepositoryServiceQuery<WorkflowSchedule> WorkflowSchedules {
            get {
                return new RepositoryServiceQuery<WorkflowSchedule>(this, RepositoryModelEntities.WorkflowSchedulesEntitySetName);
            }
        }

        /// <summary>
        /// Deprecated Method for adding a new object to the WorkflowSchedules EntitySet. Consider using the .Add method off the RepositoryServiceQuery.
        /// </summary>
        public void AddToWorkflowSchedules(WorkflowSchedule value) {
            this.AddObject(RepositoryModelEntities.WorkflowSchedulesEntitySetName, value);
        }





        public const string WorkflowDefinitionsEntitySetName = "WorkflowDefinitions";
        public RepositoryServiceQuery<WorkflowDefinition> WorkflowDefinitions {
            get {
                return new RepositoryServiceQuery<WorkflowDefinition>(this, RepositoryModelEntities.WorkflowDefinitionsEntitySetName);
            }
        }

        /// <summary>
        /// Deprecated Method for adding a new object to the WorkflowDefinitions EntitySet. Consider using the .Add method off the RepositoryServiceQuery.
        /// </summary>
        public void AddToWorkflowDefinitions(WorkflowDefinition value) {
            this.AddObject(RepositoryModelEntities.WorkflowDefinitionsEntitySetName, value);
        }





        public const string WorkflowHistoryInstancesEntitySetName = "WorkflowHistoryInstances";
        public RepositoryServiceQuery<WorkflowHistoryInstance> WorkflowHistoryInstances {
            get {
                return new RepositoryServiceQuery<WorkflowHistoryInstance>(this, RepositoryModelEntities.WorkflowHistoryInstancesEntitySetName);
            }
        }

        /// <summary>
        /// Deprecated Method for adding a new object to the WorkflowHistoryInstances EntitySet. Consider using the .Add method off the RepositoryServiceQuery.
        /// </summary>
        public void AddToWorkflowHistoryInstances(WorkflowHistoryInstance value) {
            this.AddObject(RepositoryModelEntities.WorkflowHistoryInstancesEntitySetName, value);
        }





        public const string SkillGroupsEntitySetName = "SkillGroups";
        public RepositoryServiceQuery<SkillGroup> SkillGroups {
            get {
                return new RepositoryServiceQuery<SkillGroup>(this, RepositoryModelEntities.SkillGroupsEntitySetName);
            }
        }

        /// <summary>
        /// Deprecated Method for adding a new object to the SkillGroups EntitySet. Consider using the .Add method off the RepositoryServiceQuery.
        /// </summary>
        public void AddToSkillGroups(SkillGroup value) {
            this.AddObject(RepositoryModelEntities.SkillGroupsEntitySetName, value);
        }





        public const string WorkflowDefinitionSkillExpressionsEntitySetName = "WorkflowDefinitionSkillExpressions";
        public RepositoryServiceQuery<WorkflowDefinitionSkillExpression> WorkflowDefinitionSkillExpressions {
            get {
                return new RepositoryServiceQuery<WorkflowDefinitionSkillExpression>(this, RepositoryModelEntities.WorkflowDefinitionSkillExpressionsEntitySetName);
            }
        }

        /// <summary>
        /// Deprecated Method for adding a new object to the WorkflowDefinitionSkillExpressions EntitySet. Consider using the .Add method off the RepositoryServiceQuery.
        /// </summary>
        public void AddToWorkflowDefinitionSkillExpressions(WorkflowDefinitionSkillExpression value) {
            this.AddObject(RepositoryModelEntities.WorkflowDefinitionSkillExpressionsEntitySetName, value);
        }





        public const string DEMActiveOrchestratorsEntitySetName = "DEMActiveOrchestrators";
        public RepositoryServiceQuery<DEMActiveOrchestrator> DEMActiveOrchestrators {
            get {
                return new RepositoryServiceQuery<DEMActiveOrchestrator>(this, RepositoryModelEntities.DEMActiveOrchestratorsEntitySetName);
            }
        }

        /// <summary>
        /// Deprecated Method for adding a new object to the DEMActiveOrchestrators EntitySet. Consider using the .Add method off the RepositoryServiceQuery.
        /// </summary>
        public void AddToDEMActiveOrchestrators(DEMActiveOrchestrator value) {
            this.AddObject(RepositoryModelEntities.DEMActiveOrchestratorsEntitySetName, value);
        }





        public const string OrchestratorTasksEntitySetName = "OrchestratorTasks";
        public RepositoryServiceQuery<OrchestratorTask> OrchestratorTasks {
            get {
                return new RepositoryServiceQuery<OrchestratorTask>(this, RepositoryModelEntities.OrchestratorTasksEntitySetName);
            }
        }

        /// <summary>
        /// Deprecated Method for adding a new object to the OrchestratorTasks EntitySet. Consider using the .Add method off the RepositoryServiceQuery.
        /// </summary>
        public void AddToOrchestratorTasks(OrchestratorTask value) {
            this.AddObject(RepositoryModelEntities.OrchestratorTasksEntitySetName, value);
        }





        public const string WorkflowHistoryLatestResultViewsEntitySetName = "WorkflowHistoryLatestResultViews";
        public RepositoryServiceQuery<WorkflowHistoryLatestResultView> WorkflowHistoryLatestResultViews {
            get {
                return new RepositoryServiceQuery<WorkflowHistoryLatestResultView>(this, RepositoryModelEntities.WorkflowHistoryLatestResultViewsEntitySetName);
            }
        }

        /// <summary>
        /// Deprecated Method for adding a new object to the WorkflowHistoryLatestResultViews EntitySet. Consider using the .Add method off the RepositoryServiceQuery.
        /// </summary>
        public void AddToWorkflowHistoryLatestResultViews(WorkflowHistoryLatestResultView value) {
            this.AddObject(RepositoryModelEntities.WorkflowHistoryLatestResultViewsEntitySetName, value);
        }





        public const string WorkflowScheduleArgumentsEntitySetName = "WorkflowScheduleArguments";
        public RepositoryServiceQuery<WorkflowScheduleArgument> WorkflowScheduleArguments {
            get {
                return new RepositoryServiceQuery<WorkflowScheduleArgument>(this, RepositoryModelEntities.WorkflowScheduleArgumentsEntitySetName);
            }
        }

        /// <summary>
        /// Deprecated Method for adding a new object to the WorkflowScheduleArguments EntitySet. Consider using the .Add method off the RepositoryServiceQuery.
        /// </summary>
        public void AddToWorkflowScheduleArguments(WorkflowScheduleArgument value) {
            this.AddObject(RepositoryModelEntities.WorkflowScheduleArgumentsEntitySetName, value);
        }





        public const string TimeoutsEntitySetName = "Timeouts";
        public RepositoryServiceQuery<Timeout> Timeouts {
            get {
                return new RepositoryServiceQuery<Timeout>(this, RepositoryModelEntities.TimeoutsEntitySetName);
            }
        }

        /// <summary>
        /// Deprecated Method for adding a new object to the Timeouts EntitySet. Consider using the .Add method off the RepositoryServiceQuery.
        /// </summary>
        public void AddToTimeouts(Timeout value) {
            this.AddObject(RepositoryModelEntities.TimeoutsEntitySetName, value);
        }





        /// <summary>
        /// This method is an entry point to invoke the bound action DEMClaimInstances.
        /// </summary>
        public void DEMClaimInstances(int demId, Guid sessionId, int requiredCount, IEnumerable<string> workflowDefinitions = null)
        {
            var relativeUri = string.Format(CultureInfo.InvariantCulture, "/DEMClaimInstances?demId={0}&sessionId=guid'{1}'&requiredCount={2}&workflowDefinitions='{3}'", demId, sessionId, requiredCount, workflowDefinitions != null ? string.Join(",", workflowDefinitions) : string.Empty);
			var uri = new Uri(relativeUri, UriKind.Relative);
            Execute<WorkflowInstance>(uri);
        }

        /// <summary>
        /// This method is an entry point to invoke the bound action DEMUnclaimAllInstances.
        /// </summary>
        public void DEMUnclaimAllInstances(Guid sessionId, string resultText)
        {
            resultText = resultText.Replace('\'', '"');
            var relativeUri = string.Format(CultureInfo.InvariantCulture, "/DEMUnclaimAllInstances?sessionId=guid'{0}'&resultText='{1}'", sessionId, HttpUtility.UrlEncode(resultText));
			var uri = new Uri(relativeUri, UriKind.Relative);
            Execute<int>(uri);
        }

        /// <summary>
        /// This method is an entry point to invoke the bound action DEMInstanceCompletedSuccess.
        /// </summary>
        public bool DEMInstanceCompletedSuccess(Guid sessionId, int instanceId, int historyResultId, string resultText)
        {
            resultText = resultText.Replace('\'', '"');
            var relativeUri = string.Format(CultureInfo.InvariantCulture, "/DEMInstanceCompletedSuccess?sessionId=guid'{0}'&instanceId={1}&historyResultId={2}&resultText='{3}'", sessionId, instanceId, historyResultId, HttpUtility.UrlEncode(resultText));
			var uri = new Uri(relativeUri, UriKind.Relative);
            return Execute<bool>(uri).FirstOrDefault();
        }

        /// <summary>
        /// This method is an entry point to invoke the bound action DEMInstanceCompletedFailed.
        /// </summary>
        public bool DEMInstanceCompletedFailed(Guid sessionId, int instanceId, int historyResultId, string resultText, int exceptionLogItemId, bool copyWorkflowDef)
        {
            resultText = resultText.Replace('\'', '"');
            var relativeUri = string.Format(CultureInfo.InvariantCulture, "/DEMInstanceCompletedFailed?sessionId=guid'{0}'&instanceId={1}&historyResultId={2}&resultText='{3}'&exceptionLogItemId={4}&copyWorkflowDef={5}", sessionId, instanceId, historyResultId, HttpUtility.UrlEncode(resultText), exceptionLogItemId, copyWorkflowDef ? "true" : "false");
			var uri = new Uri(relativeUri, UriKind.Relative);
            return Execute<bool>(uri).FirstOrDefault();
        }

        /// <summary>
        /// This method is an entry point to invoke the bound action DEMSetPingDate.
        /// </summary>
        public bool DEMSetPingDate(int demId, double minutesSinceLastCompletedWorkflow)
        {
            var relativeUri = string.Format(CultureInfo.InvariantCulture, "/DEMSetPingDate?demId={0}&minutesSinceLastCompletedWorkflow={1}", demId, minutesSinceLastCompletedWorkflow);
			var uri = new Uri(relativeUri, UriKind.Relative);
            return Execute<bool>(uri).FirstOrDefault();
        }

        /// <summary>
        /// This method is an entry point to invoke the bound action CheckActiveOrchestrator.
        /// </summary>
        /// <param name="assumeDEMOfflineSeconds">Parameter assumeDEMOfflineSeconds of Edm.Int32 shadowing an action import parameter.</param>
        /// <param name="demId">Parameter demId of Edm.Int32 shadowing an action import parameter.</param>
        /// <param name="forceSetStartTime">Parameter forceSetStartTime of Edm.Boolean shadowing an action import parameter.</param>
        public bool CheckActiveOrchestrator(int demId, bool forceSetStartTime, int assumeDEMOfflineSeconds)
        {
            var relativeUri = string.Format(CultureInfo.InvariantCulture, "/CheckActiveOrchestrator?demId={0}&forceSetStartTime={1}&assumeDEMOfflineSeconds={2}", demId, forceSetStartTime ? "true" : "false", assumeDEMOfflineSeconds);
			var uri = new Uri(relativeUri, UriKind.Relative);
            return Execute<bool>(uri).FirstOrDefault();
        }
    }

}
