/*
 * Creates, deletes and bulk-updates skill records and their links to DEMs and workflow definitions
 * through units of work built from the injected Unity container. Each public operation opens its
 * own unit of work, makes its changes on the context and commits before disposing it, so no
 * context is shared between calls. Creation first checks the name length and asks the repository
 * whether the name is taken. Deletion by name loads the skill with its links and passes it to the
 * entity overload, which refuses any skill that still has links. UpdateSkills walks the dirty view
 * items and turns each one into a delete, an insert or a link diff.
 */
using System;
using System.Collections.Generic;
using System.Data.Services.Client;
using System.Linq;
using Unity;
using WellaNor.Cdk.Tooling.Repositories;
using WellaNor.Repository.RepositoryModel;
using WellaNor.Cdk.Tooling.Model;
using System.Globalization;

namespace WellaNor.Cdk.Tooling.Services
{
    /// <summary>
    /// Provides skill services
    /// </summary>
    public class SkillService : ISkillService
    {
        /// <summary>
        /// Used only to build a fresh UnitOfWorkFactory inside each operation; no unit of work
        /// outlives the method that opened it.
        /// </summary>
        readonly IUnityContainer container;

        public SkillService(IUnityContainer container)
        {
            if (container == null)
            {
                throw new ArgumentNullException("container");
            }

            this.container = container;
        }

        public Skill CreateSkill(string skillName)
        {
            // Passes a null repository root, as do the other single-argument overloads.
            return CreateSkill(skillName, null);
        }

        public Skill CreateSkill(string skillName, string httpRepositoryRoot)
        {
            // Whitespace-only names are also reported as ArgumentNullException, not
            // ArgumentException.
            if (string.IsNullOrWhiteSpace(skillName))
            {
                throw new ArgumentNullException("skillName");
            }

            // Example: a 51-character name throws ArgumentException with 50 in the message, while
            // a 50-character name passes on to the conflict check.
            const int dbFieldLength = 50;
            if (skillName.Length > dbFieldLength)
            {
                throw new ArgumentException(String.Format(CultureInfo.CurrentUICulture, ApplicationResources.Skill_TooLong_Exception, dbFieldLength), "skillName");
            }

            // Check for name conflict
            if (SkillNameInUse(skillName, httpRepositoryRoot))
            {
                // skill conflict
                throw new InvalidOperationException(String.Format(CultureInfo.CurrentUICulture,
                    ApplicationResources.Exception_SkillAlreadyExists, skillName));
            }

            // The same instance that is added and committed is returned to the caller.
            var skill = new Skill() { Name = skillName };

            using (IUnitOfWork<RepositoryModelEntities> unitOfWork = new UnitOfWorkFactory(container).CreateUnitOfWork<RepositoryModelEntities>(httpRepositoryRoot))
            {
                unitOfWork.GetRepository<Skill>().Add(skill);
                unitOfWork.Commit();
            }

            return skill;
        }

        public void DeleteSkill(string skillName)
        {
            DeleteSkill(skillName, null);
        }
        public void DeleteSkill(string skillName, string httpRepositoryRoot)
        {
            if (string.IsNullOrWhiteSpace(skillName))
            {
                throw new ArgumentNullException("skillName");
            }
            using (IUnitOfWork<RepositoryModelEntities> unitOfWork = new UnitOfWorkFactory(container).CreateUnitOfWork<RepositoryModelEntities>(httpRepositoryRoot))
            {
                IRepository<Skill> skillRepository = unitOfWork.GetRepository<Skill>();

                // The two Expand calls load the skill's DEMs and WorkflowDefinitions with it, so
                // CanDeleteSkill sees the real links. If no skill has the name, FirstOrDefault
                // yields null and the overload below throws ArgumentNullException for skill.
                Skill skill = skillRepository.GetAll()
                    .Expand(s => s.DEMs)
                    .Expand(s => s.WorkflowDefinitions)
                    .Where(s => s.Name == skillName && true)
                    .FirstOrDefault();

                // The overload opens a second unit of work while this one is still open. This one
                // only serves the lookup and never commits.
                DeleteSkill(skill, httpRepositoryRoot);
            }

        }

        public void DeleteSkill(Skill skill)
        {
            DeleteSkill(skill, null);
        }
        public void DeleteSkill(Skill skill, string httpRepositoryRoot)
        {
            if (skill == null)
            {
                throw new ArgumentNullException("skill");
            }

            // Runs before any unit of work is opened, so a skill that still has links is rejected
            // with InvalidOperationException and nothing is sent.
            CanDeleteSkill(skill);

            using (IUnitOfWork<RepositoryModelEntities> unitOfWork = new UnitOfWorkFactory(container).CreateUnitOfWork<RepositoryModelEntities>(httpRepositoryRoot))
            {
                // The skill may come from another context, so it is attached to the Skills set
                // here first, letting the repository mark it for deletion.
                unitOfWork.Context.AttachTo("Skills", skill);
                unitOfWork.GetRepository<Skill>().Delete(skill);
                unitOfWork.Commit();
            }
        }

        public void UpdateSkills(SkillViewItemCollection skills)
        {
            if (skills == null)
            {
                throw new ArgumentNullException("skills");
            }

            // Only dirty items are touched, each in its own unit of work with its own commit. If a
            // later item throws, the items handled before it stay committed.
            foreach (SkillViewItem skillViewItem in skills.Where(svi => svi.IsDirty))
            {
                using (IUnitOfWork<RepositoryModelEntities> unitOfWork = new UnitOfWorkFactory(container).CreateUnitOfWork<RepositoryModelEntities>())
                {
                    // Deletion is checked before IsNew, so an item flagged both deleted and new
                    // takes the delete path.
                    if (skillViewItem.IsDeleted)
                    {
                        unitOfWork.Context.AttachIfNeeded("Skills", skillViewItem.Skill);
                        // Every existing DEM and workflow link is removed on the context before
                        // the skill itself is marked deleted, so the commit carries the link
                        // removals with the delete.
                        foreach (DEM dem in skillViewItem.Skill.DEMs)
                        {
                            unitOfWork.Context.AttachIfNeeded("DEMs", dem);
                            unitOfWork.Context.DeleteLink(skillViewItem.Skill, s => s.DEMs, dem);
                        }
                        foreach (WorkflowDefinition wf in skillViewItem.Skill.WorkflowDefinitions)
                        {
                            unitOfWork.Context.AttachIfNeeded("WorkflowDefinitions", wf);
                            unitOfWork.Context.DeleteLink(skillViewItem.Skill, s => s.WorkflowDefinitions, wf);
                        }
                        unitOfWork.Context.DeleteObject(skillViewItem.Skill);
                    }
                    else if (skillViewItem.IsNew)
                    {
                        // Links for a new skill come from the view item's DEM and workflow lists,
                        // not from Skill.DEMs or Skill.WorkflowDefinitions.
                        unitOfWork.Context.AddToSkills(skillViewItem.Skill);
                        foreach (DEM dem in skillViewItem.DEMs.Select(dvi => dvi.DEM))
                        {
                            unitOfWork.Context.AttachIfNeeded("DEMs", dem);
                            unitOfWork.Context.AddLink(skillViewItem.Skill, s => s.DEMs, dem);
                        }
                        foreach (WorkflowDefinition wf in skillViewItem.Workflows.Select(wvi => wvi.Workflow))
                        {
                            unitOfWork.Context.AttachIfNeeded("WorkflowDefinitions", wf);
                            unitOfWork.Context.AddLink(skillViewItem.Skill, s => s.WorkflowDefinitions, wf);
                        }
                    }
                    else
                    {
                        // Edited skill
                        unitOfWork.Context.AttachIfNeeded("Skills", skillViewItem.Skill);

                        // Attach each DEM and then determine deleted/new relationships
                        // Get the union of the DEMs to make sure we attach all the new and existing DEMs, 
                        // then use except to find new and removed
                        PropertyComparer<DEM> domainEqualityComparer = new PropertyComparer<DEM>(dem => dem.Id);
                        // The comparer matches DEMs by Id, so a DEM in both lists is attached
                        // once, using the instance from Skill.DEMs. Example: stored Ids {1,2} and
                        // view Ids {2,3} attach Ids 1, 2 and 3.
                        foreach (DEM dem in skillViewItem.Skill.DEMs.Union(skillViewItem.DEMs.Select(d => d.DEM), domainEqualityComparer))
                        {
                            unitOfWork.Context.AttachIfNeeded("DEMs", dem);
                        }
                        // Attach each workflow and then determine deleted/new relationships
                        // Get the union of the Workflows to make sure we attach all the new and existing Workflows, 
                        // then use except to find new and removed
                        PropertyComparer<WorkflowDefinition> wfEqualityComparer = new PropertyComparer<WorkflowDefinition>(wf => wf.Id);
                        // Same union by Id as for DEMs, so every workflow used by the diff below
                        // is already attached.
                        foreach (WorkflowDefinition wf in skillViewItem.Skill.WorkflowDefinitions.Union(skillViewItem.Workflows.Select(wf => wf.Workflow), wfEqualityComparer))
                        {
                            unitOfWork.Context.AttachIfNeeded("WorkflowDefinitions", wf);
                        }

                        // Save links to new and deleted domains
                        IEnumerable<DEM> newDems = skillViewItem.DEMs.Select(d => d.DEM).Except(skillViewItem.Skill.DEMs, domainEqualityComparer);
                        // Continuing the example, newDems yields Id 3 and deletedDems yields Id 1.
                        // Id 2 is untouched. Both sequences are lazy and are only evaluated by the
                        // loops below.
                        IEnumerable<DEM> deletedDems = skillViewItem.Skill.DEMs.Except(skillViewItem.DEMs.Select(d => d.DEM), domainEqualityComparer);

                        IEnumerable<WorkflowDefinition> newWFs = skillViewItem.Workflows.Select(w => w.Workflow).Except(skillViewItem.Skill.WorkflowDefinitions, wfEqualityComparer);
                        IEnumerable<WorkflowDefinition> deletedWFs = skillViewItem.Skill.WorkflowDefinitions.Except(skillViewItem.Workflows.Select(w => w.Workflow), wfEqualityComparer);


                        // Link removals are queued before link additions for DEMs, and again for
                        // workflows below.
                        foreach (DEM del in deletedDems)
                        {
                            unitOfWork.Context.DeleteLink(skillViewItem.Skill, s => s.DEMs, del);
                        }

                        foreach (DEM dem in newDems)
                        {
                            unitOfWork.Context.AddLink(skillViewItem.Skill, s => s.DEMs, dem);
                        }

                        foreach (WorkflowDefinition del in deletedWFs)
                        {
                            unitOfWork.Context.DeleteLink(skillViewItem.Skill, s => s.WorkflowDefinitions, del);
                        }

                        foreach (WorkflowDefinition wf in newWFs)
                        {
                            unitOfWork.Context.AddLink(skillViewItem.Skill, s => s.WorkflowDefinitions, wf);
                        }
                    }
                    // One commit per item sends that item's delete, insert or link changes
                    // together.
                    unitOfWork.Commit();
                }
            }
        }

        /// <summary>
        /// Throws when the skill still has any DEM or workflow link; the message names the skill
        /// (its text has no place for the DEM and workflow lists).
        /// </summary>
        private static void CanDeleteSkill(Skill skill)
        {
            if (skill == null)
            {
                throw new ArgumentNullException("skill");
            }
            // Collects the name lists for the message while recording whether either check failed.
            bool deleteFailed = false;
            string demsReferencingSkill = String.Empty;
            // Both checks run before throwing.
            if (skill.DEMs.Any())
            {
                deleteFailed = true;
                // Example: DEMs named A and B give "A, B". With no workflows, the workflow list
                // stays empty and the skill is still refused.
                demsReferencingSkill = String.Join(", ", skill.DEMs.Select(dem => dem.FriendlyName));
            }

            string workflowsReferencingSkill = String.Empty;
            if (skill.WorkflowDefinitions.Any())
            {
                deleteFailed = true;
                workflowsReferencingSkill = String.Join(", ", skill.WorkflowDefinitions.Select(wf => wf.Name));
            }

            if (deleteFailed)
            {
                // The format gets the skill name, the DEM list and the workflow list, in that
                // order.
                throw new InvalidOperationException(String.Format(CultureInfo.CurrentUICulture, ApplicationResources.Skill_CannotDelete_Exception,
                    skill.Name, demsReferencingSkill, workflowsReferencingSkill));
            }
        }

        /// <summary>
        /// Determines if a skill exists with the supplied name.
        /// </summary>
        /// <param name="skillName">Name of the skill.</param>
        /// <returns>true if skill name is in use, false otherwise</returns>
        private bool SkillNameInUse(string skillName, string httpRepositoryRoot)
        {
            // Set inside the using block so the unit of work is disposed before the result is
            // returned.
            bool skillFound = false;
            
            // The lookup asks the same repository the skill is created in.
            using (IUnitOfWork<RepositoryModelEntities> unitOfWork = new UnitOfWorkFactory(container).CreateUnitOfWork<RepositoryModelEntities>(httpRepositoryRoot))
            {
                IRepository<Skill> skillRepository = unitOfWork.GetRepository<Skill>();
                // True when at least one stored skill's Name equals skillName.
                skillFound = skillRepository.GetAll().Where(s => s.Name == skillName && true).FirstOrDefault() != null;
            }

            return skillFound;
        }
    }
}
