/*
 * Lists host reservations, each wrapped in a ReservationViewModel together with its stats and
 * provisioning group. The query runs inside a unit of work that is disposed on return.
 */
using System.Collections.Generic;
using System.Linq;
using WellaNor.Web.Common.Refactoring.Models;
using WellaNor.Web.Common.Refactoring.Repositories;
using WellaNor.ManagementModel;

namespace WellaNor.Web.Common.Refactoring.Logic
{
	public partial class ReservationLogic : IBaseLogic<ReservationViewModel, ReservationInputModel>
	{
		private readonly IUnitOfWorkFactory unitOfWorkFactory;

		public ReservationLogic( IUnitOfWorkFactory unitOfWorkFactory )
		{
			this.unitOfWorkFactory = unitOfWorkFactory;
		}

		public IEnumerable<ReservationViewModel> GetAll( params string[] tasks )
		{
			using( var unitOfWork = unitOfWorkFactory.CreateUnitOfWork() )
			{
				// Stats and provisioning group are requested with Expand before ToList executes
				// the query.
				var query = unitOfWork.GetRepository<HostReservation>().GetQueryable()
									.Expand( res => res.HostReservationStats )
									.Expand( res => res.ProvisioningGroup );
				var reservations = query.ToList();
				// The view models are built lazily from the loaded list when the caller
				// enumerates.
				return reservations.Select( res => new ReservationViewModel( res ) );
			}
		}
	}
}
