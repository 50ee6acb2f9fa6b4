/*
 * Links a skill both ways to a DEM and a workflow, then checks that the view items wrap the same
 * objects and start clean.
 */
using System.Linq;
using WellaNor.Cdk.Tooling.Model;
using WellaNor.Repository.RepositoryModel;
using Xunit;

namespace WellaNor.Cdk.Tooling.Tests
{
    public class ViewItemTests
    {
        [Fact]
        public void SkillViewOfASkillLinkedBothWaysToItsDemAndWorkflow()
        {
            var skill = new Skill { Id = 1, Name = "Build" };
            var dem = new DEM { Id = 2, FriendlyName = "Worker-A" };
            var workflow = new WorkflowDefinition { Id = 3, Name = "Deploy" };
            skill.DEMs.Add(dem);
            dem.Skills.Add(skill);
            skill.WorkflowDefinitions.Add(workflow);
            workflow.Skills.Add(skill);

            var view = new SkillViewItem(skill);

            Assert.Same(dem, view.DEMs.Single().DEM);
            Assert.Same(workflow, view.Workflows.Single().Workflow);
            Assert.Equal(1, view.DEMs.Single().Skills.Single().Id);
            Assert.False(view.IsDirty);
            // Walking from the DEM's view through skill, DEM and skill back to the first skill
            // checks that both ends of each link are wrapped.
            Assert.Same(skill, new DEMViewItem(dem).Skills.Single().DEMs.Single().Skills.Single().Skill);
        }
    }
}
