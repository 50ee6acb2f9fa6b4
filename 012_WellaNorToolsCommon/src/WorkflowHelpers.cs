/*
 * Manages named, revisioned workflow definitions held in a repository data service. It installs a
 * name at revision 0, adds revisions, rolls back, uninstalls and changes linked skills. Each
 * public operation builds its own RepositoryModelEntities context from ModelContextFactory for the
 * "MetaModel" data at the given address. It runs the private validators, queues inserts, link
 * changes, updates or deletes on that context, and sends them with one SaveChanges at the end.
 * Each new revision takes over the event definitions, schedules and skill expressions of the
 * previous newest one, and copies its skill links.
 */
namespace WellaNor.Tools.Common
{
    using System;
    using System.Collections.Generic;
    using System.Data.Services.Client;
    using System.Linq;
    using System.Activities.XamlIntegration;
    using System.IO;
    using System.Globalization;
    using Repository;
    using Repository.RepositoryModel;

    public static class WorkflowHelpers
    {
        /// <summary>
        /// Shortest form: the XAML is validated (checkDefinition true) and null is passed as the
        /// repository address.
        /// </summary>
        public static void InstallWorkflow(string workflowName, string xamlWorkflowDefinition, bool isProtected, bool isRunOneOnly, string description,
            IEnumerable<string> skills)
        {
            InstallWorkflow(workflowName, xamlWorkflowDefinition, isProtected, isRunOneOnly, description, skills, true, null);
        }

        public static void InstallWorkflow(string workflowName, string xamlWorkflowDefinition, bool isProtected, bool isRunOneOnly, string description,
            IEnumerable<string> skills, bool checkDefinition)
        {
            InstallWorkflow(workflowName, xamlWorkflowDefinition, isProtected, isRunOneOnly, description, skills, checkDefinition, null);
        }

        /// <summary>
        /// Overload without isRunOneOnly; the workflow is installed with IsRunOneOnly set to false.
        /// </summary>
        public static void InstallWorkflow(string workflowName, string xamlWorkflowDefinition, bool isProtected, string description, IEnumerable<string> skills, bool checkDefinition, string repositoryAddress)
        {
            InstallWorkflow(workflowName, xamlWorkflowDefinition, isProtected, false, description, skills, checkDefinition, repositoryAddress);
        }

        /// <summary>
        /// Checks run in the order name, XAML, skills, and all of them finish before anything is
        /// queued, so a failing check leaves the repository unchanged. Skipping checkDefinition
        /// lets XAML be stored that ActivityXamlServices cannot load. SaveNewWorkflowRevision
        /// always validates, so such a workflow can later be revised only with loadable XAML.
        /// </summary>
        public static void InstallWorkflow(string workflowName, string xamlWorkflowDefinition, bool isProtected, bool isRunOneOnly, string description,
            IEnumerable<string> skills, bool checkDefinition, string repositoryAddress)
        {
            RepositoryModelEntities entities = ModelContextFactory.CreateModelContext<RepositoryModelEntities>(ModelContextFactory.GetModelDataUri("MetaModel", repositoryAddress));

            ValidateWorkflowName(entities, workflowName);

            if (checkDefinition)
            {
                ValidateWorkflowDefinition(xamlWorkflowDefinition);
            }

            ValidateSkills(entities, skills);

            SaveNewWorkflow(entities, workflowName, xamlWorkflowDefinition, isProtected, isRunOneOnly, description, skills);
        }

        public static IEnumerable<WorkflowDefinition> GetWorkflowDefinitions()
        {
            return GetWorkflowDefinitions(null);
        }

        public static IEnumerable<WorkflowDefinition> GetWorkflowDefinitions(string repositoryAddress)
        {
            RepositoryModelEntities entities = ModelContextFactory.CreateModelContext<RepositoryModelEntities>(ModelContextFactory.GetModelDataUri("MetaModel", repositoryAddress));

            // Returns a deferred query: nothing is requested until the caller enumerates it, and
            // skills are expanded into the same response. Results are sorted by name, then
            // revision, so the revisions of one name are adjacent and ascending.
            return entities.WorkflowDefinitions
                .Expand(wd => wd.Skills)
                .OrderBy(wd => wd.Name)
                .ThenBy(wd => wd.Revision);
        }

        public static void SaveNewWorkflowRevision(string workflowName, string xamlDefinition, string description)
        {
            SaveNewWorkflowRevision(workflowName, xamlDefinition, description, null);
        }

        public static void SaveNewWorkflowRevision(string workflowName, string xamlDefinition, string description, string repositoryAddress)
        {
            RepositoryModelEntities dataContext = ModelContextFactory.CreateModelContext<RepositoryModelEntities>(ModelContextFactory.GetModelDataUri("MetaModel", repositoryAddress));

            // The XAML is checked before any lookup, so an unloadable definition fails even for a
            // name that does not exist.
            ValidateWorkflowDefinition(xamlDefinition);

            WorkflowDefinition latestRevision = GetLatestWorkflowRevision(dataContext, workflowName);

            if (latestRevision.IsProtected)
            {
                throw Diagnostics.InvalidOperationException(ToolStrings.CannotVersionProtectedWorkflow, workflowName);
            }

            // Check if some instance of this workflow definition
            // is being executed. If yes - throw an exception as
            // we can't create a new version of it.
            foreach (WorkflowInstance wi in latestRevision.WorkflowInstances)
            {
                // Only instances with ClaimedDatetime set block the new revision; unclaimed ones
                // stay linked to the old revision.
                if (wi.ClaimedDatetime.HasValue)
                {
                    throw Diagnostics.InvalidOperationException(ToolStrings.WorkflowDefInUse, workflowName);
                }
            }

            // The new revision number is one above the highest existing one, so installing at 0
            // and saving twice gives revisions 1 and 2. IsRunOneOnly is copied from the latest
            // revision.
            WorkflowDefinition newRevision = new WorkflowDefinition()
            {
                Name = latestRevision.Name,
                Description = description,
                EntityEventDefinitions = latestRevision.EntityEventDefinitions,
                IsProtected = latestRevision.IsProtected,
                IsRunOneOnly = latestRevision.IsRunOneOnly,
                CreatedDatetime = DateTime.UtcNow,
                WorkflowSchedules = latestRevision.WorkflowSchedules,
                XamlDefinition = xamlDefinition,
                Revision = latestRevision.Revision + 1
            };

            // The new entity is added to the context first because the link calls below refer to
            // it, and the context records links only between entities it tracks.
            dataContext.AddToWorkflowDefinitions(newRevision);

            // Event definitions, schedules and skill expressions are moved rather than copied.
            // Each is re-pointed in memory and queued as a link plus an update, so after
            // SaveChanges the older revision no longer has them.
            foreach (EntityEventDefinition eed in latestRevision.EntityEventDefinitions)
            {
                eed.WorkflowDefinition = newRevision;

                dataContext.SetLink(eed, e => e.WorkflowDefinition, newRevision);
                dataContext.UpdateObject(eed);
            }

            foreach (WorkflowSchedule ws in latestRevision.WorkflowSchedules)
            {
                ws.WorkflowDefinition = newRevision;

                dataContext.SetLink(ws, s => s.WorkflowDefinition, newRevision);
                dataContext.UpdateObject(ws);
            }

            foreach (WorkflowDefinitionSkillExpression expr in latestRevision.WorkflowDefinitionSkillExpressions)
            {
                expr.WorkflowDefinition = newRevision;

                dataContext.SetLink(expr, e => e.WorkflowDefinition, newRevision);
                dataContext.UpdateObject(expr);
            }

            // Skills are a many-to-many link, so they are added to the new revision while the old
            // revision keeps its own links.
            foreach (Skill skill in latestRevision.Skills)
            {
                dataContext.AddLink(newRevision, wf => wf.Skills, skill);
            }

            // This single SaveChanges sends the insert, the re-pointed references and the skill
            // links. If any check above threw, none of it is sent.
            dataContext.SaveChanges();
        }

        public static void RollbackWorkflow(string workflowName, int revision)
        {
            RollbackWorkflow(workflowName, revision, null);
        }

        /// <summary>
        /// A rollback never rewrites history: the chosen revision's XAML is saved as a new revision
        /// on top. With revisions 0, 1 and 2, asking for 1 creates revision 3, whose description is
        /// revision 1's description followed by " (Previously revision 1)". The save runs in a
        /// fresh context through SaveNewWorkflowRevision, so protection, the in-use check and XAML
        /// validation all apply.
        /// </summary>
        public static void RollbackWorkflow(string workflowName, int revision, string repositoryAddress)
        {
            RepositoryModelEntities entities = ModelContextFactory.CreateModelContext<RepositoryModelEntities>(ModelContextFactory.GetModelDataUri("MetaModel", repositoryAddress));

            WorkflowDefinition definition = GetWorkflowRevision(entities, workflowName, revision);

            string description = string.Format(CultureInfo.CurrentCulture, "{0} (Previously revision {1})", definition.Description, revision);

            SaveNewWorkflowRevision(workflowName, definition.XamlDefinition, description, repositoryAddress);
        }

        public static void RollbackWorkflowPreviousVersion(string workflowName)
        {
            RollbackWorkflowPreviousVersion(workflowName, null);
        }

        public static void RollbackWorkflowPreviousVersion(string workflowName, string repositoryAddress)
        {
            var entities = ModelContextFactory.CreateModelContext<RepositoryModelEntities>(ModelContextFactory.GetModelDataUri("MetaModel", repositoryAddress));

            var wfVersions = 
                (from wf in entities.WorkflowDefinitions
                 where wf.Name == workflowName
                 orderby wf.Revision
                 select wf);

            var count = wfVersions.Count();

            // No match and a single revision raise different errors; with only one revision there
            // is nothing older to restore.
            if (count == 0)
            {
                throw Diagnostics.InvalidOperationException(ToolStrings.WorkflowNotFound, workflowName);
            }
            else if (count == 1)
            {
                throw Diagnostics.InvalidOperationException(ToolStrings.NoRevisionsOfWorkflowToRollBack, workflowName);
            }

            // Revisions are ordered ascending by number; with revisions 0,1,2 (count 3) this
            // picks the element at index 1, the one
            // before the newest. Count and the fetch are two separate round trips; the element is
            // picked from the fetched revisions (a data-service query has no ElementAt).
            var previousWorkflow = wfVersions.AsEnumerable().ElementAt(count - 2);

            RollbackWorkflow(workflowName, previousWorkflow.Revision, repositoryAddress);
        }

        public static void UninstallWorkflow(string workflowName)
        {
            UninstallWorkflow(workflowName, null);
        }

        public static void UninstallWorkflow(string workflowName, string repositoryAddress)
        {
            // Every revision under the name is deleted, not just the newest, but the checks look
            // only at the newest revision's links and instances.
            RepositoryModelEntities entities = ModelContextFactory.CreateModelContext<RepositoryModelEntities>(ModelContextFactory.GetModelDataUri("MetaModel", repositoryAddress));

            // Validation also queues deletion of unclaimed instances in this same context, so they
            // are removed by the SaveChanges below together with the definitions.
            ValidateWorkflowUninstall(entities, workflowName);

            var definitions = entities.WorkflowDefinitions
                .Expand(wf => wf.Skills)
                .Where(wf => wf.Name == workflowName);

            foreach (var def in definitions)
            {
                // The skills were expanded into the query so these links are known here; each one
                // is queued for deletion before the definition itself.
                foreach (var skill in def.Skills)
                {
                    entities.DeleteLink(def, wf => wf.Skills, skill);
                }

                entities.DeleteObject(def);
            }

            entities.SaveChanges();
        }

        public static void AddWorkflowSkills(string workflowName, IEnumerable<string> skills)
        {
            AddWorkflowSkills(workflowName, skills, null);
        }

        /// <summary>
        /// Only the newest revision gets the skills. Except drops the names it already has, along
        /// with repeats: with A and B linked and input B, C, C, only C is linked. Names are not
        /// validated first, so a name matching no stored skill makes Single in LinkSkills throw
        /// before SaveChanges.
        /// </summary>
        public static void AddWorkflowSkills(string workflowName, IEnumerable<string> skills, string repositoryAddress)
        {
            RepositoryModelEntities entities =
                ModelContextFactory.CreateModelContext<RepositoryModelEntities>(
                    ModelContextFactory.GetModelDataUri("MetaModel", repositoryAddress));

            WorkflowDefinition definition = GetLatestWorkflowRevision(entities, workflowName);

            LinkSkills(entities, definition, skills.Except(definition.Skills.Select(ds => ds.Name)));

            entities.SaveChanges();
        }

        public static void RemoveWorkflowSkills(string workflowName, IEnumerable<string> skills)
        {
            RemoveWorkflowSkills(workflowName, skills, null);
        }

        /// <summary>
        /// Only names present both in the input and on the newest revision are unlinked: with A and
        /// B linked and input B, C, only B is removed and C is ignored. Each removal updates the
        /// in-memory collection and queues a DeleteLink.
        /// </summary>
        public static void RemoveWorkflowSkills(string workflowName, IEnumerable<string> skills, string repositoryAddress)
        {
            RepositoryModelEntities entities =
                ModelContextFactory.CreateModelContext<RepositoryModelEntities>(
                    ModelContextFactory.GetModelDataUri("MetaModel", repositoryAddress));

            WorkflowDefinition definition = GetLatestWorkflowRevision(entities, workflowName);

            List<Skill> allSkills = entities.Skills.ToList();

            foreach (string skillName in skills.Intersect(definition.Skills.Select(ds => ds.Name)))
            {
                Skill ds = allSkills.Single(s => s.Name == skillName);
                definition.Skills.Remove(ds);
                entities.DeleteLink(definition, d => d.Skills, ds);
            }

            entities.SaveChanges();
        }

        /// <summary>
        /// Called only after validation. It creates revision 0 and stores a null description as an
        /// empty string. A null skills list leaves the workflow without skills, and the insert and
        /// its links go out in one SaveChanges.
        /// </summary>
        private static void SaveNewWorkflow(RepositoryModelEntities dataContext, string workflowName, string xamlWorkflowDefinition, bool isProtected,
            bool isRunOneOnly, string description, IEnumerable<string> skills)
        {
            WorkflowDefinition definition = new WorkflowDefinition()
            {
                Name = workflowName,
                XamlDefinition = xamlWorkflowDefinition,
                IsProtected = isProtected,
                Description = description ?? string.Empty,
                Revision = 0,
                CreatedDatetime = DateTime.UtcNow,
                IsRunOneOnly = isRunOneOnly
            };

            dataContext.AddToWorkflowDefinitions(definition);

            if (skills != null)
            {
                LinkSkills(dataContext, definition, skills);
            }

            dataContext.SaveChanges();
        }

        /// <summary>
        /// All skills are fetched once and matched in memory with ordinal string equality. Single
        /// throws when a name matches no skill or several. Each match is added to the in-memory
        /// collection and queued with AddLink, so the link is sent on the caller's SaveChanges.
        /// </summary>
        private static void LinkSkills(RepositoryModelEntities dataContext, WorkflowDefinition definition, IEnumerable<string> skills)
        {
            List<Skill> allSkills = dataContext.Skills.ToList();

            foreach (string skillName in skills)
            {
                Skill ss = allSkills.Single(s => s.Name == skillName);
                definition.Skills.Add(ss);
                dataContext.AddLink(definition, d => d.Skills, ss);
            }
        }

        /// <summary>
        /// Picks the highest revision of the name; with revisions 0, 1 and 2 it returns 2. The five
        /// related sets are expanded into the same request so callers can walk them without further
        /// loads. An unknown name throws instead of returning null.
        /// </summary>
        private static WorkflowDefinition GetLatestWorkflowRevision(RepositoryModelEntities dataContext, string workflowName)
        {
            WorkflowDefinition revision =
                (from wf in
                     dataContext.WorkflowDefinitions
                     .Expand(wf => wf.EntityEventDefinitions)
                     .Expand(wf => wf.Skills)
                     .Expand(wf => wf.WorkflowSchedules)
                     .Expand(wf => wf.WorkflowInstances)
                     .Expand(wf => wf.WorkflowDefinitionSkillExpressions)
                 where wf.Name == workflowName
                 orderby wf.Revision descending
                 select wf).FirstOrDefault();

            if (revision == null)
            {
                throw Diagnostics.InvalidOperationException(ToolStrings.WorkflowNonexistent, workflowName);
            }

            return revision;
        }

        /// <summary>
        /// Requires an exact name and revision match; a missing pair throws with both values in the
        /// message.
        /// </summary>
        private static WorkflowDefinition GetWorkflowRevision(RepositoryModelEntities dataContext, string workflowName, int revision)
        {
            WorkflowDefinition definition =
                 (from wf in dataContext.WorkflowDefinitions
                     .Expand(wf => wf.EntityEventDefinitions)
                     .Expand(wf => wf.Skills)
                     .Expand(wf => wf.WorkflowSchedules)
                 where wf.Name == workflowName && wf.Revision == revision
                 select wf).FirstOrDefault();

            if (definition == null)
            {

                throw Diagnostics.InvalidOperationException(ToolStrings.WorkflowVersionNonexistent, workflowName, revision);
            }

            return definition;
        }

        /// <summary>
        /// Any existing revision of the name, whatever its number, blocks installation. A name is
        /// therefore installed once and grows only through new revisions.
        /// </summary>
        private static void ValidateWorkflowName(RepositoryModelEntities dataContext, string workflowName)
        {
            int count =
                (from wf in dataContext.WorkflowDefinitions
                 where wf.Name == workflowName
                 select wf).Count();

            if (count > 0)
            {
                throw Diagnostics.InvalidOperationException(ToolStrings.WorkflowNameInUse, workflowName);
            }
        }

        /// <summary>
        /// Validation works by loading: ActivityXamlServices.Load throws on XAML it cannot build
        /// into an activity, and the loaded result is discarded. A null definition already fails at
        /// the StringReader constructor.
        /// </summary>
        private static void ValidateWorkflowDefinition(string xamlDefinition)
        {
            using (StringReader stringReader = new StringReader(xamlDefinition))
            {
                ActivityXamlServices.Load(stringReader);
            }
        }

        /// <summary>
        /// A null or empty list passes. Otherwise each name must equal a stored skill name,
        /// compared in memory with ordinal equality, and the first unknown name raises an
        /// ArgumentException.
        /// </summary>
        private static void ValidateSkills(RepositoryModelEntities dataContext, IEnumerable<string> skills)
        {
            if (skills != null)
            {
                var descriptors = dataContext.Skills.ToList();

                foreach (string skill in skills)
                {
                    if (!descriptors.Any(s => s.Name == skill))
                    {
                        throw Diagnostics.ArgumentException(ToolStrings.SkillMissing, skill);
                    }
                }
            }
        }

        private static void ValidateWorkflowUninstall(RepositoryModelEntities dataContext, string workflowName)
        {
            WorkflowDefinition definition = GetLatestWorkflowRevision(dataContext, workflowName);            
            if (definition == null)
            {
                throw Diagnostics.ArgumentException(ToolStrings.WorkflowNonexistent, workflowName);
            }

            // Refuses while the newest revision still has event definitions, schedules or skill
            // expressions, checked in that order.
            if (definition.EntityEventDefinitions.Count() > 0)
            {
                throw Diagnostics.InvalidOperationException(ToolStrings.WorkflowDefinitionEventExists, workflowName);
            }

            if (definition.WorkflowSchedules.Count() > 0)
            {
                throw Diagnostics.InvalidOperationException(ToolStrings.WorkflowDefinitionScheduleExists, workflowName);
            }

            if (definition.WorkflowDefinitionSkillExpressions.Count() > 0)
            {
                throw Diagnostics.InvalidOperationException(ToolStrings.WorkflowDefinitionSkillExpressionExists, workflowName);
            }

            // check to see if there are any in-progress instances
            foreach (WorkflowInstance instance in definition.WorkflowInstances)
            {
                if (!instance.ClaimedDatetime.HasValue)
                {
                    dataContext.DeleteObject(instance);
                }
                else
                {
                    throw Diagnostics.InvalidOperationException(ToolStrings.WorkflowDefInUse, workflowName);
                }
            }
        }
    }
}
