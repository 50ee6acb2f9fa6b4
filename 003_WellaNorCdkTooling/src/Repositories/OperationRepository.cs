/*
 * Repository over machine operations in the management model context. Unlike the int-keyed
 * repositories, it looks items up by Guid, and every other operation hands the entity to the
 * shared context.
 */
using System;
using System.Linq;
using WellaNor.Repository;
using WellaNor.ManagementModel;

namespace WellaNor.Cdk.Tooling.Repositories
{
    public class OperationRepository : BaseRepository<MachineOperation, ManagementModelEntities>,
                                      IRepository<MachineOperation>
    {
        public OperationRepository(IUnitOfWork<ManagementModelEntities> unitOfWork) : base(unitOfWork)
        {
        }

        public override MachineOperation GetById(object id)
        {
            // Only a boxed Guid passes. An int, or a string holding a Guid, is not converted and
            // returns null.
            var guidId = id as Guid?;
            if (guidId != null)
            {
                // Single throws when no operation, or more than one, has that Guid.
                return Context.MachineOperations.Where(op => op.Id == guidId.Value).Single();
            }
            return null;
        }

        public override RepositoryServiceQuery<MachineOperation> GetAll()
        {
            return Context.MachineOperations;
        }

        public override void Add(MachineOperation item)
        {
            Context.AddToMachineOperations(item);
        }

        public override void Update(MachineOperation item)
        {
            Context.UpdateObject(item);
        }

        public override void Delete(MachineOperation item)
        {
            Context.DeleteObject(item);
        }

    }
}
