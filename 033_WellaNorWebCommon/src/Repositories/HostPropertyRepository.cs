/*
 * Repository for HostProperty. GetAll expands each property's Host, the host's first reservation
 * and that reservation's ProvisioningGroup. GetById filters that query by integer Id and returns
 * null for any other type of id.
 */
using System.Linq;
using WellaNor.ManagementModel;
using WellaNor.Repository;
using WellaNor.Web.Common.Services;

namespace WellaNor.Web.Common.Repositories
{
	public class HostPropertyRepository : BaseRepository<HostProperty, ManagementModelEntities>, IRepository<HostProperty>
	{
		public HostPropertyRepository(IBusinessSession session)
			: base(session)
		{
		}

		public override Models.IServerBackedCollection<HostProperty> GetAll()
		{
			RepositoryServiceQuery<HostProperty> rsq = Context.HostProperties;

			return Models.ServerBackedCollectionFactory.Create(rsq)
				.Expand(ep => ep.Host.HostReservations.First().ProvisioningGroup);
		}

		public override HostProperty GetById(object id)
		{
			int? intId = id as int?;
			if (!intId.HasValue)
				return null;

			return GetAll().Filter(hp => hp.Id == intId.Value).FirstOrDefault();
		}
	}
}
