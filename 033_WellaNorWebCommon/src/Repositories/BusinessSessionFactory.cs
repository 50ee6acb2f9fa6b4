/*
 * Creates BusinessSession instances that share one Unity container. CreateSession passes a null
 * user, so its contexts come from the current HTTP request, while CreateSessionForUser builds
 * contexts for the named user.
 */
using System;
using Unity;
using WellaNor.Repository;

namespace WellaNor.Web.Common.Repositories
{
	public class BusinessSessionFactory : IBusinessSessionFactory
	{
		private readonly Unity.IUnityContainer container;

		public BusinessSessionFactory(IUnityContainer container)
		{
			this.container = container;
		}

		public IBusinessSession CreateSession(params Tuple<Type, string[]>[] contextTasks)
		{
			return new BusinessSession(container, null, contextTasks);
		}

		public IBusinessSession CreateSessionForUser(string userName, params Tuple<Type, string[]>[] contextTasks)
		{
			return new BusinessSession(container, userName, contextTasks);
		}
	}
}
