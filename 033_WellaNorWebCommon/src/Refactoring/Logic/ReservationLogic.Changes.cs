using System;
using System.Linq;
using WellaNor.ManagementModel;
using WellaNor.Web.Common.Refactoring.Models;

namespace WellaNor.Web.Common.Refactoring.Logic
{
	/// <summary>
	/// Reservations of any machine type: read one and delete one. Creating and updating need the
	/// type's own fields, so they go through the virtual, physical and cloud reservation logic.
	/// </summary>
	public partial class ReservationLogic
	{
		public ReservationViewModel GetById( object id )
		{
			using( var unitOfWork = unitOfWorkFactory.CreateUnitOfWork() )
			{
				var reservation = unitOfWork.GetRepository<HostReservation>().GetQueryable()
									.Expand( res => res.Host )
									.Expand( res => res.HostReservationPolicy )
									.Expand( res => res.HostReservationProperties )
									.Expand( res => res.HostReservationStats )
									.Expand( res => res.ProvisioningGroup )
									.Where( res => res.HostReservationID == ( id as Guid? ) && true )
									.FirstOrDefault();
				return reservation == null ? null : new ReservationViewModel( reservation );
			}
		}

		public void Create( ReservationInputModel item )
		{
			throw new NotSupportedException();
		}

		public void Update( ReservationInputModel item )
		{
			throw new NotSupportedException();
		}

		public void Delete( ReservationInputModel item )
		{
			using( var unitOfWork = unitOfWorkFactory.CreateUnitOfWork() )
			{
				var repository = unitOfWork.GetRepository<HostReservation>();
				repository.Delete( repository.GetById( item.Id ) );
				unitOfWork.Commit();
			}
		}
	}
}
