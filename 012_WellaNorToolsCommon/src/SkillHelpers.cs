using System.Linq;
using System.Collections.Generic;
using WellaNor.Repository;

using WellaNor.Repository.RepositoryModel;

namespace WellaNor.Tools.Common
{
    /// <summary>
    /// Provides methods for interacting with automation Skills in the Repository Model.
    /// </summary>
    public static class SkillHelpers
    {
        /// <summary>
        /// Creates a new Skill.
        /// </summary>
        /// <param name="name">Name of the new Skill.</param>
        public static void CreateSkill(string name)
        {
            // Passing -1 creates the skill without a group, and the null root address is handed on
            // to GetModelDataUri.
            CreateSkill(name, -1, null);
        }

        /// <summary>
        /// Creates a new Skill.
        /// </summary>
        /// <param name="name">Name of the new Skill.</param>
        /// <param name="httpRootRepository">Root service address for the ManagementODataService</param>
        public static void CreateSkill(string name, string httpRootRepository)
        {
            CreateSkill(name, -1, httpRootRepository);
        }

        /// <summary>
        /// Creates a new Skill.
        /// </summary>
        /// <param name="name">Name of the new Skill.</param>
        /// <param name="groupId">Id of the SkillGroup for the new Skill.</param>
        public static void CreateSkill(string name, int groupId)
        {
            CreateSkill(name, groupId, null);
        }

        /// <summary>
        /// Creates a new Skill.
        /// </summary>
        /// <param name="name">Name of the new Skill.</param>
        /// <param name="groupId">Id of the SkillGroup for the new Skill.</param>
        /// <param name="httpRootRepository">Root service address for the ManagementODataService</param>
        public static void CreateSkill(string name, int groupId, string httpRootRepository)
        {
            // Each call builds its own context, so entities from one helper are not tracked by
            // another; a null httpRootRepository is passed on to GetModelDataUri unchanged.
            RepositoryModelEntities modelContext = ModelContextFactory.CreateModelContext<RepositoryModelEntities>(ModelContextFactory.GetModelDataUri("MetaModel", httpRootRepository));

            Skill existingSkill = modelContext.Skills.Where(s => s.Name == name).FirstOrDefault();
            if (existingSkill != null)
            {
                // Skill names must be unique; the check and the insert are separate requests, so
                // two callers racing on the same name can both get past this check.
                throw Diagnostics.InvalidOperationException(ToolStrings.SkillExists, name);
            }

            Skill skill = new Skill
                {
                    Name = name
                };
            modelContext.AddToSkills(skill);

            // A groupId of zero or less means no group, which is why the overloads without a group
            // pass -1.
            if (groupId > 0)
            {
                // The group is looked up after AddToSkills, but nothing is sent until SaveChanges,
                // so an unknown group throws before the skill is ever created on the service.
                SkillGroup skillGroup = modelContext.SkillGroups.Where(g => g.Id == groupId).FirstOrDefault();
                if (skillGroup == null)
                {
                    throw Diagnostics.InvalidOperationException(ToolStrings.SkillGroupIdNotFound, groupId);
                }
                skill.SkillGroup = skillGroup;
                // Setting the navigation property only changes the local object; SetLink is what
                // records the relationship in the context so that SaveChanges sends it to the
                // service.
                modelContext.SetLink(skill, s => s.SkillGroup, skillGroup);
            }

            modelContext.SaveChanges();
        }

        /// <summary>
        /// Gets the sequence of all Skills.
        /// </summary>
        /// <returns>The sequence of all Skills.</returns>
        public static IEnumerable<Skill> GetSkills()
        {
            return GetSkills(null);
        }

        /// <summary>
        /// Gets the sequence of all Skills.
        /// </summary>
        /// <param name="httpRootRepository">Root service address for the ManagementODataService</param>
        /// <returns>The sequence of all Skills.</returns>
        public static IEnumerable<Skill> GetSkills(string httpRootRepository)
        {
            RepositoryModelEntities modelContext = ModelContextFactory.CreateModelContext<RepositoryModelEntities>(ModelContextFactory.GetModelDataUri("MetaModel", httpRootRepository));

            // The query is deferred: it runs against the service each time the sequence is
            // enumerated, and every enumeration sends a new request.
            return modelContext.Skills;
        }

        /// <summary>
        /// Gets the sequence of all Skills, expanding SkillGroup links.
        /// </summary>
        /// <returns>The sequence of all Skills, with SkillGroup links expanded.</returns>
        public static IEnumerable<Skill> GetSkillsExpandGroup()
        {
            return GetSkillsExpandGroup(null);
        }

        /// <summary>
        /// Gets the sequence of all Skills, expanding SkillGroup links.
        /// </summary>
        /// <param name="httpRootRepository">Root service address for the ManagementODataService</param>
        /// <returns>The sequence of all Skills, with SkillGroup links expanded.</returns>
        public static IEnumerable<Skill> GetSkillsExpandGroup(string httpRootRepository)
        {
            RepositoryModelEntities modelContext = ModelContextFactory.CreateModelContext<RepositoryModelEntities>(ModelContextFactory.GetModelDataUri("MetaModel", httpRootRepository));

            // Expand brings each skill's SkillGroup back in the same response, so reading it later
            // costs no extra request; SkillGroup is null for a skill with no group.
            return modelContext.Skills.Expand(s => s.SkillGroup);
        }

        /// <summary>
        /// Removes a Skill.
        /// </summary>
        /// <param name="name">Name of the Skill to remove.</param>
        public static void RemoveSkill(string name)
        {
            RemoveSkill(name, null);
        }

        /// <summary>
        /// Removes a Skill.
        /// </summary>
        /// <param name="name">Name of the Skill to remove.</param>
        /// <param name="httpRootRepository">Root service address for the ManagementODataService</param>
        public static void RemoveSkill(string name, string httpRootRepository)
        {
            RepositoryModelEntities modelContext = ModelContextFactory.CreateModelContext<RepositoryModelEntities>(ModelContextFactory.GetModelDataUri("MetaModel", httpRootRepository));

            // The three Expand calls load the DEM, WorkflowDefinition and WorkflowInstance links
            // in the same query; without them these collections would be empty on the client and
            // the loops below would detach nothing.
            Skill skill = modelContext.Skills.Expand(s => s.DEMs).Expand(s => s.WorkflowDefinitions).Expand(s => s.WorkflowInstances).Where(s => s.Name == name).FirstOrDefault();
            if (skill == null)
            {
                throw Diagnostics.InvalidOperationException(ToolStrings.SkillNotFound, name);
            }

            // DeleteLink only queues link removals; they are sent together with the delete by the
            // single SaveChanges below, so the skill never leaves DEM, workflow definition or
            // workflow instance links pointing at a removed entity.
            foreach (DEM d in skill.DEMs)
            {
                modelContext.DeleteLink(skill, s => s.DEMs, d);
            }

            foreach (WorkflowDefinition w in skill.WorkflowDefinitions)
            {
                modelContext.DeleteLink(skill, s => s.WorkflowDefinitions, w);
            }

            foreach (WorkflowInstance i in skill.WorkflowInstances)
            {
                modelContext.DeleteLink(skill, s => s.WorkflowInstances, i);
            }

            modelContext.DeleteObject(skill);
            // All queued link deletions and the object delete go out in this one call; if it
            // fails, the skill stays on the service.
            modelContext.SaveChanges();
        }

        /// <summary>
        /// Creates a new SkillGroup, with a given Id.
        /// </summary>
        /// <param name="id">Id of the new SkillGroup</param>
        /// <param name="name">Name of the new SkillGroup</param>
        public static void CreateSkillGroup(int id, string name)
        {
            CreateSkillGroup(id, name, null);
        }

        /// <summary>
        /// Creates a new SkillGroup, with a given Id.
        /// </summary>
        /// <param name="id">Id of the new SkillGroup</param>
        /// <param name="name">Name of the new SkillGroup</param>
        /// <param name="httpRootRepository">Root service address for the ManagementODataService</param>
        public static void CreateSkillGroup(int id, string name, string httpRootRepository)
        {
            RepositoryModelEntities modelContext = ModelContextFactory.CreateModelContext<RepositoryModelEntities>(ModelContextFactory.GetModelDataUri("MetaModel", httpRootRepository));

            // A group is rejected if either its name or its id is already in use, because the id
            // is supplied by the caller instead of being assigned by the service.
            SkillGroup existingSkillGroup = modelContext.SkillGroups.Where(g => g.Name == name || g.Id == id).FirstOrDefault();
            if (existingSkillGroup != null)
            {
                // The message reports the name even when the clash was on the id.
                throw Diagnostics.InvalidOperationException(ToolStrings.SkillGroupExists, name);
            }

            modelContext.AddToSkillGroups(new SkillGroup
                {
                    Id = id,
                    Name = name
                });

            modelContext.SaveChanges();
        }

        /// <summary>
        /// Gets the sequence of all SkillGroups.
        /// </summary>
        /// <returns>The sequence of all SkillGroups.</returns>
        public static IEnumerable<SkillGroup> GetSkillGroups()
        {
            return GetSkillGroups(null);
        }

        /// <summary>
        /// Gets the sequence of all SkillGroups.
        /// </summary>
        /// <param name="httpRootRepository">Root service address for the ManagementODataService</param>
        /// <returns>The sequence of all SkillGroups.</returns>
        public static IEnumerable<SkillGroup> GetSkillGroups(string httpRootRepository)
        {
            RepositoryModelEntities modelContext = ModelContextFactory.CreateModelContext<RepositoryModelEntities>(ModelContextFactory.GetModelDataUri("MetaModel", httpRootRepository));

            return modelContext.SkillGroups;
        }

        /// <summary>
        /// Removes a SkillGroup.
        /// </summary>
        /// <param name="id">Id of the SkillGroup to remove.</param>
        public static void RemoveSkillGroup(int id)
        {
            RemoveSkillGroup(id, null);
        }

        /// <summary>
        /// Removes a SkillGroup.
        /// </summary>
        /// <param name="id">Id of the SkillGroup to remove.</param>
        /// <param name="httpRootRepository">Root service address for the ManagementODataService</param>
        public static void RemoveSkillGroup(int id, string httpRootRepository)
        {
            RepositoryModelEntities modelContext = ModelContextFactory.CreateModelContext<RepositoryModelEntities>(ModelContextFactory.GetModelDataUri("MetaModel", httpRootRepository));

            SkillGroup skillGroup = modelContext.SkillGroups.Where(g => g.Id == id).FirstOrDefault();
            if (skillGroup == null)
            {
                throw Diagnostics.InvalidOperationException(ToolStrings.SkillGroupMissing, id);
            }

            // Unlike RemoveSkill, no links are detached here, so whether a group that still has
            // skills can be removed depends on the service.
            modelContext.DeleteObject(skillGroup);
            modelContext.SaveChanges();
        }
    }
}
