/*
 * Reads static IPv4 network profiles and wraps each one in a NetworkProfileViewModel. Both methods
 * open a unit of work from the injected factory and dispose it before returning.
 */
using System.Collections.Generic;
using System.Linq;
using WellaNor.Web.Common.Refactoring.Models;
using WellaNor.Web.Common.Refactoring.Repositories;
using WellaNor.ManagementModel;

namespace WellaNor.Web.Common.Refactoring.Logic
{
	public partial class NetworkProfileLogic : IBaseLogic<NetworkProfileViewModel, NetworkProfileInputModel>
	{
		private readonly IUnitOfWorkFactory unitOfWorkFactory;

		public NetworkProfileLogic( IUnitOfWorkFactory unitOfWorkFactory )
		{
			this.unitOfWorkFactory = unitOfWorkFactory;
		}

		public IEnumerable<NetworkProfileViewModel> GetAll( params string[] tasks )
		{
			using( var unitOfWork = unitOfWorkFactory.CreateUnitOfWork() )
			{
				// Select is deferred, so the view models are constructed when the caller
				// enumerates the sequence.
				return unitOfWork.GetRepository<StaticIPv4NetworkProfile>().GetAll().Select( p => new NetworkProfileViewModel( p ) );
			}
		}

		public NetworkProfileViewModel GetById( object id )
		{
			using( var unitOfWork = unitOfWorkFactory.CreateUnitOfWork() )
			{
				var entity = unitOfWork.GetRepository<StaticIPv4NetworkProfile>().GetById( id );
				// A missing profile yields null, not an exception.
				if( entity == null )
				{
					return null;
				}

				return new NetworkProfileViewModel( entity );
			}
		}
	}
}
