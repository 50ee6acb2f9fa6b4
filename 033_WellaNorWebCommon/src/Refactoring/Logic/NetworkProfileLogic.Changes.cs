/*
 * Each method opens its own unit of work from unitOfWorkFactory, gets the StaticIPv4NetworkProfile
 * repository, makes one change and calls Commit before the using block disposes the unit, so the
 * methods share only the factory.
 */
using System;
using WellaNor.ManagementModel;
using WellaNor.Web.Common.Refactoring.Models;

namespace WellaNor.Web.Common.Refactoring.Logic
{
	/// <summary>
	/// Creates, renames and deletes network profiles, each in its own unit of work.
	/// </summary>
	public partial class NetworkProfileLogic
	{
		public void Create( NetworkProfileInputModel item )
		{
			using( var unitOfWork = unitOfWorkFactory.CreateUnitOfWork() )
			{
				var now = DateTime.UtcNow;
				// An empty Guid in the input gets a new one; both dates take the same instant, so
				// CreatedDate equals LastModifiedDate at first.
				unitOfWork.GetRepository<StaticIPv4NetworkProfile>().Create( new StaticIPv4NetworkProfile
				{
					ID = item.Id == default( Guid ) ? Guid.NewGuid() : item.Id,
					StaticIPv4NetworkProfileName = item.Name,
					CreatedDate = now,
					LastModifiedDate = now
				} );
				unitOfWork.Commit();
			}
		}

		public void Update( NetworkProfileInputModel item )
		{
			using( var unitOfWork = unitOfWorkFactory.CreateUnitOfWork() )
			{
				// The stored profile is changed rather than replaced, so its other fields stay.
				var repository = unitOfWork.GetRepository<StaticIPv4NetworkProfile>();
				var profile = repository.GetById( item.Id );
				// Only the name and the modification date are touched here.
				profile.StaticIPv4NetworkProfileName = item.Name;
				profile.LastModifiedDate = DateTime.UtcNow;
				repository.Update( profile );
				unitOfWork.Commit();
			}
		}

		public void Delete( NetworkProfileInputModel item )
		{
			using( var unitOfWork = unitOfWorkFactory.CreateUnitOfWork() )
			{
				var repository = unitOfWork.GetRepository<StaticIPv4NetworkProfile>();
				// The entity is loaded by id first, because Delete takes the entity, not its key.
				repository.Delete( repository.GetById( item.Id ) );
				unitOfWork.Commit();
			}
		}
	}
}
