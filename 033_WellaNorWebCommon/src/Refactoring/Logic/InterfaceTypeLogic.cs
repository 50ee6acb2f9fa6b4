/*
 * Reads interface types and wraps each one in an InterfaceTypeViewModel. Both methods open a unit
 * of work from the injected factory and dispose it when they return.
 */
using System.Collections.Generic;
using System.Linq;
using WellaNor.Web.Common.Refactoring.Models;
using WellaNor.Web.Common.Refactoring.Repositories;
using WellaNor.ManagementModel;

namespace WellaNor.Web.Common.Refactoring.Logic
{
	public partial class InterfaceTypeLogic : IBaseLogic<InterfaceTypeViewModel, InterfaceTypeInputModel>
	{
		private readonly IUnitOfWorkFactory unitOfWorkFactory;

		public InterfaceTypeLogic( IUnitOfWorkFactory unitOfWorkFactory )
		{
			this.unitOfWorkFactory = unitOfWorkFactory;
		}

		public IEnumerable<InterfaceTypeViewModel> GetAll( params string[] tasks )
		{
			using( var unitOfWork = unitOfWorkFactory.CreateUnitOfWork() )
			{
				// Select is deferred, so each view model is created only when the caller
				// enumerates the result.
				return unitOfWork.GetRepository<InterfaceType>().GetAll().Select( it => new InterfaceTypeViewModel( it ) );
			}
		}

		public InterfaceTypeViewModel GetById( object id )
		{
			using( var unitOfWork = unitOfWorkFactory.CreateUnitOfWork() )
			{
				var entity = unitOfWork.GetRepository<InterfaceType>().GetById( id );
				// An unknown id gives null instead of a view model.
				if( entity == null )
				{
					return null;
				}

				return new InterfaceTypeViewModel( entity );
			}
		}
	}
}
