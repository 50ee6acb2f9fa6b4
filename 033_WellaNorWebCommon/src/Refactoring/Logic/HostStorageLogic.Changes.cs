using System;
using WellaNor.ManagementModel;
using WellaNor.Web.Common.Refactoring.Models;

namespace WellaNor.Web.Common.Refactoring.Logic
{
	/// <summary>
	/// Host storages come from data collection, so they are neither created nor deleted here; an
	/// update sets the storage's cost profile and storage reservation policy.
	/// </summary>
	public partial class HostStorageLogic
	{
		public void Create( HostStorageInputModel item )
		{
			throw new NotSupportedException();
		}

		public void Update( HostStorageInputModel item )
		{
			using( var unitOfWork = unitOfWorkFactory.CreateUnitOfWork() )
			{
				var context = unitOfWork.GetContext<ManagementModelEntities>();
				var storage = unitOfWork.GetRepository<HostToStorage>().GetById( item.Id );
				// An id left empty clears the link.
				var costProfile = unitOfWork.GetRepository<StorageCostProfile>().GetById( item.StorageCostProfileId );
				var policy = unitOfWork.GetRepository<HostStorageReservationPolicy>().GetById( item.StorageReservationPolicyId );
				context.SetLink( storage, s => s.StorageCostProfile, costProfile );
				context.SetLink( storage, s => s.HostStorageReservationPolicy, policy );
				unitOfWork.Commit();
			}
		}

		public void Delete( HostStorageInputModel item )
		{
			throw new NotSupportedException();
		}
	}
}
