/*
 * Serves DataCollectionStatus records from the management model context. The shared GetAll query
 * expands each record's FilterSpec and that spec's FilterSpecGroup, and GetById filters that same
 * query by a Guid key.
 */
using System;
using System.Data.Services.Client;
using System.Linq;
using WellaNor.ManagementModel;
using WellaNor.Web.Common.Models;
using WellaNor.Repository;

namespace WellaNor.Web.Common.Repositories
{
    public class DataCollectionStatusRepository : BaseRepository<DataCollectionStatus, ManagementModelEntities>, IRepository<DataCollectionStatus>
    {
        public DataCollectionStatusRepository(IBusinessSession session)
            : base(session)
        {
        }

        public override IServerBackedCollection<DataCollectionStatus> GetAll()
        {
            var all = this.Context.DataCollectionStatuses;
            return ServerBackedCollectionFactory.Create(all).Expand(dcs => dcs.FilterSpec.FilterSpecGroup);
        }

        public override DataCollectionStatus GetById(object id)
        {
            // The as Guid? cast gives null for any id that is not a boxed Guid, such as a string
            // or an int, so GetById returns null without querying.
            var guidId = id as Guid?;

            return (!guidId.HasValue) ? null :
                GetAll().Filter(d => d.DataCollectionStatusID == guidId.Value)
                .FirstOrDefault();
        }
    }
}
