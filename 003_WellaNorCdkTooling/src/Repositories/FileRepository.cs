/*
 * Gives the same repository operations over the File set of the management model context rather
 * than the repository model one, so it is built from a unit of work over ManagementModelEntities.
 */
using System.Linq;
using WellaNor.Repository;
using WellaNor.ManagementModel;

namespace WellaNor.Cdk.Tooling.Repositories
{
    public class FileRepository : BaseRepository<File, ManagementModelEntities>,
                                      IRepository<File>
    {
        public FileRepository(IUnitOfWork<ManagementModelEntities> unitOfWork) : base(unitOfWork)
        {
        }

        public override File GetById(object id)
        {
            // The id must be a boxed int; a Guid or a string returns null.
            var intId = id as int?;
            if (intId != null)
            {
                // Throws when no file or more than one file has the id.
                return Context.Files.Where(file => file.Id == intId.Value).Single();
            }
            return null;
        }

        public override RepositoryServiceQuery<File> GetAll()
        {
            return Context.Files;
        }

        public override void Add(File item)
        {
            Context.AddToFiles(item);
        }

        public override void Update(File item)
        {
            Context.UpdateObject(item);
        }

        public override void Delete(File item)
        {
            Context.DeleteObject(item);
        }

    }
}
