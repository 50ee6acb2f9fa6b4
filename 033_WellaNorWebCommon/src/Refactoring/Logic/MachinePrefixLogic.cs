/*
 * Lists, reads, creates, updates and deletes host name prefixes, exposing them as
 * MachinePrefixViewModel and accepting MachinePrefixInputModel. Every method opens its own unit of
 * work from the injected factory. The write methods build a new entity from the input and save it
 * with Commit inside that same unit of work.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using WellaNor.Web.Common.Refactoring.Models;
using WellaNor.Web.Common.Refactoring.Repositories;
using WellaNor.ManagementModel;

namespace WellaNor.Web.Common.Refactoring.Logic
{
	public class MachinePrefixLogic : IBaseLogic<MachinePrefixViewModel, MachinePrefixInputModel>
	{
		private readonly IUnitOfWorkFactory unitOfWorkFactory;

		public MachinePrefixLogic( IUnitOfWorkFactory unitOfWorkFactory )
		{
			this.unitOfWorkFactory = unitOfWorkFactory;
		}

		public IEnumerable<MachinePrefixViewModel> GetAll( params string[] tasks )
		{
			using( var unitOfWork = unitOfWorkFactory.CreateUnitOfWork() )
			{
				var query = unitOfWork.GetRepository<HostNamePrefix>().GetQueryable();
				var prefixes = query.ToList();
				// ToList reads the rows while the unit of work is open; Select then maps them
				// lazily when the caller enumerates.
				return prefixes.Select( pref => new MachinePrefixViewModel( pref ) );
			}
		}

		public MachinePrefixViewModel GetById( object id )
		{
			using( var unitOfWork = unitOfWorkFactory.CreateUnitOfWork() )
			{
				var entity = unitOfWork.GetRepository<HostNamePrefix>().GetById( id );
				if( entity == null )
				{
					return null;
				}

				return new MachinePrefixViewModel( entity );
			}
		}

		public void Create( MachinePrefixInputModel item )
		{
			using( var unitOfWork = unitOfWorkFactory.CreateUnitOfWork() )
			{
				// The entity is built fresh from the input rather than loaded, so the repository
				// receives only the values the caller supplied.
				var prefix = Convert( item );
				unitOfWork.GetRepository<HostNamePrefix>().Create( prefix );
				unitOfWork.Commit();
			}
		}

		public void Update( MachinePrefixInputModel item )
		{
			using( var unitOfWork = unitOfWorkFactory.CreateUnitOfWork() )
			{
				var prefix = Convert( item );
				// Update and Delete identify the row only through HostnamePrefixID, which Convert
				// copies from item.Id.
				unitOfWork.GetRepository<HostNamePrefix>().Update( prefix );
				unitOfWork.Commit();
			}
		}

		public void Delete( MachinePrefixInputModel item )
		{
			using( var unitOfWork = unitOfWorkFactory.CreateUnitOfWork() )
			{
				var prefix = Convert( item );
				unitOfWork.GetRepository<HostNamePrefix>().Delete( prefix );
				unitOfWork.Commit();
			}
		}

		/// <summary>
		/// Maps fields one to one. For example, Id 5, Prefix "AB", NumberOfDigits 4 and NextNumber
		/// 12 give HostnamePrefixID 5, MachinePrefix "AB", MachineNumberLength 4 and NextMachineNo
		/// 12.
		/// </summary>
		private static HostNamePrefix Convert( MachinePrefixInputModel item )
		{
			return new HostNamePrefix
			{
				HostnamePrefixID = item.Id, MachinePrefix = item.Prefix, MachineNumberLength = item.NumberOfDigits, NextMachineNo = item.NextNumber
			};
		}
	}
}
