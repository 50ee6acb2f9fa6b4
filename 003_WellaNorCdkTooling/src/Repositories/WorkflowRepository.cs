/*
 * Maps the generic repository operations for workflow definitions onto the WorkflowDefinitions set
 * of the unit of work's context. The workflow selector reads all of them through GetAll, and Add,
 * Update and Delete only record changes on that shared context.
 */
using System.Linq;
using WellaNor.Repository;
using WellaNor.Repository.RepositoryModel;

namespace WellaNor.Cdk.Tooling.Repositories
{
    /// <summary>
    /// Repository for workflow definitions; all calls go through the context of the unit of work passed in.
    /// </summary>
    public class WorkflowRepository : BaseRepository<WorkflowDefinition, RepositoryModelEntities>,
                                   IRepository<WorkflowDefinition>
    {
        public WorkflowRepository(IUnitOfWork<RepositoryModelEntities> unitOfWork) : base(unitOfWork)
        {
        }

        public override WorkflowDefinition GetById(object id)
        {
            // Only a boxed int id is looked up. Anything else, and null, returns null.
            var intId = id as int?;
            if (intId != null)
            {
                // Single throws when the id matches no definition or several definitions.
                return Context.WorkflowDefinitions.Where(item => item.Id == intId.Value).Single();
            }
            return null;
        }

        public override RepositoryServiceQuery<WorkflowDefinition> GetAll()
        {
            // Returned as a query so that callers can order it before it runs, as the selector
            // does by name and revision.
            return Context.WorkflowDefinitions;
        }

        public override void Add(WorkflowDefinition item)
        {
            Context.AddToWorkflowDefinitions(item);
        }

        public override void Update(WorkflowDefinition item)
        {
            Context.UpdateObject(item);
        }

        public override void Delete(WorkflowDefinition item)
        {
            Context.DeleteObject(item);
        }
    }
}
