using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using WellaNor.Repository;
using WellaNor.Repository.RepositoryModel;

namespace WellaNor.Tools.Common
{
    /// <summary>
    /// Helper functions for agent management
    /// </summary>
    public static class AgentHelpers
    {
        /// <summary>
        /// Create an offline agent based on parameters
        /// </summary>
        /// <param name="instanceName">Name of the new agent</param>
        /// <param name="friendlyName">Friendly name of the new agent; 
        /// defaults to instanceName if not provided or empty</param>
        /// <param name="description">Description of the agent; can be empty str</param>
        /// <param name="isOrchestrator">Whether or not new agent being created will be an orchestrator agent </param>
        /// <exception cref="System.ArgumentNullException">The "instanceName" argument is null.</exception>
        public static void CreateAgent(string instanceName, string friendlyName, string description, bool isOrchestrator)
        {
            CreateAgent(instanceName, friendlyName, description, isOrchestrator, null, null);
        }

        /// <summary>
        /// Create an offline agent based on parameters
        /// </summary>
        /// <param name="instanceName">Name of the new agent</param>
        /// <param name="friendlyName">Friendly name of the new agent; 
        /// defaults to instanceName if not provided or empty</param>
        /// <param name="description">Description of the agent; can be empty str</param>
        /// <param name="isOrchestrator">Whether or not new agent being created will be an orchestrator agent </param>
        /// <param name="httpRootRepository"> http repository root where we should find the DEMs </param>
        /// <exception cref="System.ArgumentNullException">The "instanceName" argument is null.</exception>
        public static void CreateAgent(string instanceName, string friendlyName, string description, bool isOrchestrator, string httpRootRepository)
        {
            CreateAgent(instanceName, friendlyName, description, isOrchestrator, null, httpRootRepository);
        }

        /// <summary>
        /// Create an offline agent based on parameters
        /// </summary>
        /// <param name="instanceName">Name of the new agent</param>
        /// <param name="friendlyName">Friendly name of the new agent; 
        /// defaults to instanceName if not provided or empty</param>
        /// <param name="description">Description of the agent; can be empty str</param>
        /// <param name="isOrchestrator">Whether or not new agent being created will be an orchestrator agent</param>
        /// <param name="skills"> A list of skills this agent has</param>
        /// <exception cref="System.ArgumentNullException">The "instanceName" argument is null.</exception>
        public static void CreateAgent(string instanceName, string friendlyName, string description, bool isOrchestrator, IEnumerable<string> skills)
        {
            CreateAgent(instanceName, friendlyName, description, isOrchestrator, skills, null);
        }


        /// <summary>
        /// Create an offline agent based on parameters
        /// </summary>
        /// <param name="instanceName">Name of the new agent</param>
        /// <param name="friendlyName">Friendly name of the new agent; 
        /// defaults to instanceName if not provided or empty</param>
        /// <param name="description">Description of the agent; can be empty str</param>
        /// <param name="isOrchestrator">Whether or not new agent being created will be an orchestrator agent</param>
        /// <param name="skills"> A list of skills this agent has</param>
        /// <param name="httpRootRepository"> http repository root where we should find the DEMs </param>
        /// <exception cref="System.ArgumentNullException">The "instanceName" argument is null.</exception>
        public static void CreateAgent(string instanceName, string friendlyName, string description, bool isOrchestrator, IEnumerable<string> skills, string httpRootRepository)
        {
            if (instanceName == null)
                throw new ArgumentNullException("instanceName");
            if (string.IsNullOrEmpty(friendlyName))
                friendlyName = instanceName;

            // Each public call builds its own context against the "MetaModel" service; a null
            // httpRootRepository is passed through unchanged, so the factory decides the default
            // root.
            var dataContext = ModelContextFactory.CreateModelContext<RepositoryModelEntities>(ModelContextFactory.GetModelDataUri("MetaModel", httpRootRepository));

            // Uniqueness is checked here, before skills are validated or anything is added, so a
            // duplicate name fails without leaving a half-built agent tracked by the context.
            if (dataContext.DEMs.Where(d => d.InstanceName.Equals(instanceName)).FirstOrDefault() != null)
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, Resources.ToolStrings.AgentNameAlreadyExists, instanceName));

            // Friendly names must be unique too; because friendlyName was defaulted above,
            // creating "A" without a friendly name also fails if another agent already uses "A" as
            // its friendly name.
            if (dataContext.DEMs.Where(d => d.FriendlyName.Equals(friendlyName)).FirstOrDefault() != null)
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, Resources.ToolStrings.AgentFriendlyNameAlreadyExists, friendlyName));

            // Null skills means an agent with no skills; an empty list passes validation and adds
            // no links.
            if (skills != null)
                ValidateAgentSkills(skills, dataContext);

            // Only reached after every check has passed, so SaveAgent can assume each skill name
            // exists.
            SaveAgent(instanceName, friendlyName, description, isOrchestrator, skills, dataContext);
        }

        /// <summary>
        /// Get list of agents registered with the MetaModelService
        /// This list includes both online and offline agents
        /// </summary>
        public static IEnumerable<DEM> GetWorkflowAgents()
        {
            return GetWorkflowAgents(null);
        }

        /// <summary>
        /// Get list of agents registered with the MetaModelService
        /// This list includes both online and offline agents
        /// <param name="httpRootRepository"> http repository root where we should find the DEMs </param>
        /// </summary>
        public static IEnumerable<DEM> GetWorkflowAgents(string httpRootRepository)
        {
            var dataContext = ModelContextFactory.CreateModelContext<RepositoryModelEntities>(ModelContextFactory.GetModelDataUri("MetaModel", httpRootRepository));
            // Skills and WorkflowInstances are expanded so callers can read both without further
            // requests; the query is returned unexecuted and runs each time it is enumerated.
            return dataContext.DEMs.Expand(d => d.Skills).Expand(d => d.WorkflowInstances);
        }

        /// <summary>
        /// Add agent skills
        /// </summary>
        public static void AgentAddSkills(string instanceName, IEnumerable<string> skills)
        {
            AgentAddSkills(instanceName, skills, null);
        }

        /// <summary>
        /// Add agent skills
        /// <param name="httpRootRepository"> http repository root where we should find the DEMs </param>
        /// </summary>
        public static void AgentAddSkills(string instanceName, IEnumerable<string> skills, string httpRootRepository)
        {
            if (instanceName == null)
                throw new ArgumentNullException("instanceName");

            var dataContext = ModelContextFactory.CreateModelContext<RepositoryModelEntities>(ModelContextFactory.GetModelDataUri("MetaModel", httpRootRepository));
            // Existence is checked before skills, so an unknown agent is reported even when the
            // skill list is also bad.
            ValidateAgentExist(instanceName, dataContext);
            // Every name is checked before any link is added, so one unknown skill rejects the
            // whole request and nothing is saved.
            ValidateAgentSkills(skills, dataContext);

            AddSkills(instanceName, skills, dataContext);
        }

        /// <summary>
        /// Remove agent skills.
        /// </summary>
        public static void AgentRemoveSkills(string instanceName, IEnumerable<string> skills)
        {
            AgentRemoveSkills(instanceName, skills, null);
        }


        /// <summary>
        /// Remove agent skills.
        /// <param name="httpRootRepository"> http repository root where we should find the DEMs </param>
        /// </summary>
        public static void AgentRemoveSkills(string instanceName, IEnumerable<string> skills, string httpRootRepository)
        {
            if (instanceName == null)
                throw new ArgumentNullException("instanceName");

            var dataContext = ModelContextFactory.CreateModelContext<RepositoryModelEntities>(ModelContextFactory.GetModelDataUri("MetaModel", httpRootRepository));
            ValidateAgentExist(instanceName, dataContext);
            // Removal also requires every named skill to exist in the repository, even though
            // RemoveSkills quietly skips skills the agent does not have.
            ValidateAgentSkills(skills, dataContext);

            RemoveSkills(instanceName, skills, dataContext);
        }

        /// <summary>
        /// Remove a workflow agent and all its associations
        /// </summary>
        /// <param name="instanceName">Instance name of agent to be removed</param>
        public static void RemoveWorkflowAgent(string instanceName)
        {
            RemoveWorkflowAgent(instanceName, null);
        }

        /// <summary>
        /// Remove a workflow agent and all its associations
        /// </summary>
        /// <param name="instanceName">Instance name of agent to be removed</param>
        /// <param name="httpRootRepository">the root of the http repository</param>
        public static void RemoveWorkflowAgent(string instanceName, string httpRootRepository)
        {
            if (instanceName == null)
                throw new ArgumentNullException("instanceName");

            var dataContext = ModelContextFactory.CreateModelContext<RepositoryModelEntities>(ModelContextFactory.GetModelDataUri("MetaModel", httpRootRepository));

            // Throws unless the agent exists, is offline and has no workflow instances;
            // RemoveAgent depends on this and does not check for null.
            ValidateAgentRemovable(instanceName, dataContext);

            RemoveAgent(instanceName, dataContext);
        }

        private static void ValidateAgentExist(string instanceName, RepositoryModelEntities dataContext)
        {
            var agent = dataContext.DEMs
                .Where(d => d.InstanceName.Equals(instanceName)).FirstOrDefault();

            if (agent == null)
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, Resources.ToolStrings.AgentNotFound, instanceName));
        }

        /// <summary>
        /// WorkflowInstances must be expanded here, or the count below would see an empty
        /// collection and let an agent with running workflows be deleted.
        /// </summary>
        private static void ValidateAgentRemovable(string instanceName, RepositoryModelEntities dataContext)
        {
            var agent = dataContext.DEMs
                .Expand(d => d.WorkflowInstances)
                .Where(d => d.InstanceName.Equals(instanceName)).FirstOrDefault();

            if (agent == null)
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, Resources.ToolStrings.AgentNotFound, instanceName));
            if (agent.IsOnline)
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, Resources.ToolStrings.AgentStillOnline, instanceName));
            if (agent.WorkflowInstances.Count > 0)
                throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, Resources.ToolStrings.AgentHasInstance, instanceName));
        }

        private static void ValidateAgentSkills(IEnumerable<string> skills, RepositoryModelEntities dataContext)
        {
            // All skills are loaded once and matched in memory, so a long skill list costs one
            // request rather than one per name.
            var allSkills = dataContext.Skills.ToList();
            // A null skills list throws here when enumerated; only CreateAgent guards against null
            // before calling.
            foreach (string skill in skills)
            {
                // Names are matched with ordinal, case-sensitive string equality, so "Build" and
                // "build" are different skills.
                if (allSkills.Where(s => s.Name == skill).FirstOrDefault() == null)
                    throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, Resources.ToolStrings.SkillMissing, skill));
            }
        }

        private static void SaveAgent(string instanceName, string friendlyName, string description, bool isOrchestrator, IEnumerable<string> skills, RepositoryModelEntities dataContext)
        {
            // New agents always start offline, whatever the caller wants.
            var agent = new DEM() { FriendlyName = friendlyName, IsOnline = false, InstanceName = instanceName, IsOrchestrator = isOrchestrator, Description = description };
            dataContext.AddToDEMs(agent);
            if (skills != null)
            {
                var allSkills = dataContext.Skills.ToList();
                foreach (string skillName in skills)
                {
                    // Never null here, because CreateAgent validated every name first; an
                    // unvalidated name would throw on the next line.
                    var skill = allSkills.Where(s => s.Name == skillName).FirstOrDefault();

                    // add the many-to-many link
                    skill.DEMs.Add(agent);
                    // Adding to the local collection only updates the client-side graph; AddLink
                    // is what makes SaveChanges send the relationship.
                    dataContext.AddLink(skill, s => s.DEMs, agent);
                }
            }
            // The agent and all its links are sent in one SaveChanges call.
            dataContext.SaveChanges();
        }

        private static void AddSkills(string instanceName, IEnumerable<string> skills, RepositoryModelEntities dataContext)
        {
            // Skills are expanded so the duplicate check below can see the agent's current links.
            // The agent is already tracked from the validation query; only OverwriteChanges fills
            // its Skills from this one.
            dataContext.MergeOption = System.Data.Services.Client.MergeOption.OverwriteChanges;
            var agent = dataContext.DEMs.Expand(d => d.Skills)
                .Where(d => d.InstanceName.Equals(instanceName)).FirstOrDefault();

            // Orchestrator agents cannot take skills; this check comes after validation, so it is
            // only reached for an existing agent and known skills.
            if (agent.IsOrchestrator)
                throw new InvalidOperationException(Resources.ToolStrings.Exception_OrchestratorAddSkills);

            var allSkills = dataContext.Skills.ToList();

            foreach (string skillName in skills)
            {
                // Skills the agent already has are skipped, so adding an existing skill is a no-op
                // rather than a duplicate link.
                if (agent.Skills.Where(s => s.Name == skillName).Count() == 0)
                {
                    // The lookup uses allSkills, not agent.Skills, because the skill is not linked
                    // to the agent yet.
                    var skill = allSkills.Where(s => s.Name == skillName).FirstOrDefault();

                    // add the many-to-many link
                    skill.DEMs.Add(agent);
                    dataContext.AddLink(skill, s => s.DEMs, agent);
                }
            }

            dataContext.SaveChanges();
        }

        private static void RemoveSkills(string instanceName, IEnumerable<string> skills, RepositoryModelEntities dataContext)
        {
            // As in AddSkills: the agent tracked by the validation query gets its Skills only so.
            dataContext.MergeOption = System.Data.Services.Client.MergeOption.OverwriteChanges;
            var agent = dataContext.DEMs.Expand(d => d.Skills)
                .Where(d => d.InstanceName.Equals(instanceName)).FirstOrDefault();
            foreach (string skillName in skills)
            {
                // Skills the agent does not have are skipped without error.
                var skill = agent.Skills.Where(s => s.Name == skillName).FirstOrDefault();

                if (skill != null)
                {
                    // DeleteLink queues removal of the relationship; UpdateObject then marks the
                    // skill as changed.
                    dataContext.DeleteLink(skill, s => s.DEMs, agent);
                    dataContext.UpdateObject(skill);
                }
            }

            // Any removals queued above are sent together in one SaveChanges call.
            dataContext.SaveChanges();
        }

        private static void RemoveAgent(string instanceName, RepositoryModelEntities dataContext)
        {
            var dem = dataContext.DEMs.Expand(d => d.Skills)
                .Where(d => d.InstanceName.Equals(instanceName)).FirstOrDefault();
            // Every skill link is queued for deletion before the agent itself, so removing the
            // agent also removes its many-to-many associations.
            foreach (var skill in dem.Skills)
            {
                dataContext.DeleteLink(dem, a => a.Skills, skill);
            }
            // The delete and the link removals are sent together by the SaveChanges that follows.
            dataContext.DeleteObject(dem);
            dataContext.SaveChanges();
        }


    }
}
