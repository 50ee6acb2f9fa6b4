/*
 * Reads host-to-storage links and wraps each in a HostStorageViewModel together with its cost
 * profile, reservation policy, storage, host reservations and host. Both methods open a unit of
 * work from the injected factory and dispose it before returning.
 */
using System.Collections.Generic;
using System.Linq;
using WellaNor.Web.Common.Refactoring.Models;
using WellaNor.Web.Common.Refactoring.Repositories;
using WellaNor.ManagementModel;

namespace WellaNor.Web.Common.Refactoring.Logic
{
	public partial class HostStorageLogic : IBaseLogic<HostStorageViewModel, HostStorageInputModel>
	{
		private readonly IUnitOfWorkFactory unitOfWorkFactory;

		public HostStorageLogic( IUnitOfWorkFactory unitOfWorkFactory )
		{
			this.unitOfWorkFactory = unitOfWorkFactory;
		}

		public IEnumerable<HostStorageViewModel> GetAll( params string[] tasks )
		{
			using( var unitOfWork = unitOfWorkFactory.CreateUnitOfWork() )
			{
				// The five relations are requested through Expand, and ToList runs the query while
				// the unit of work is still open.
				var query = unitOfWork.GetRepository<HostToStorage>().GetQueryable()
					.Expand( h => h.StorageCostProfile )
					.Expand( h => h.HostStorageReservationPolicy )
					.Expand( h => h.Storage )
					.Expand( h => h.HostReservationToStorages )
					.Expand( h => h.Host );
				var storages = query.ToList();
				// Select is deferred, so the view models are built when the caller enumerates,
				// over the already loaded list.
				return storages.Select( storage => new HostStorageViewModel( storage ) );
			}
		}

		public HostStorageViewModel GetById( object id )
		{
			using( var unitOfWork = unitOfWorkFactory.CreateUnitOfWork() )
			{
				var entity = unitOfWork.GetRepository<HostToStorage>().GetById( id );
				// An unknown id returns null before any related property is loaded.
				if( entity == null ) return null;
				// The same five relations as GetAll are loaded one at a time, so both methods pass
				// the view model the same set of relations.
				unitOfWork.GetContext<ManagementModelEntities>().LoadProperty( entity, h => h.StorageCostProfile );
				unitOfWork.GetContext<ManagementModelEntities>().LoadProperty( entity, h => h.HostStorageReservationPolicy );
				unitOfWork.GetContext<ManagementModelEntities>().LoadProperty( entity, h => h.Storage );
				unitOfWork.GetContext<ManagementModelEntities>().LoadProperty( entity, h => h.HostReservationToStorages );
				unitOfWork.GetContext<ManagementModelEntities>().LoadProperty( entity, h => h.Host );
				return new HostStorageViewModel( entity );
			}
		}
	}
}
