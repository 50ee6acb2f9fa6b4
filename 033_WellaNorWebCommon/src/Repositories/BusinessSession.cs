/*
 * Unit of work that hands out repositories and creates one service context per context type on
 * first use, keeping each for the session's lifetime. With no user name, a context comes from the
 * current HTTP context; with a user name, it is built for that user. Either way it gets the tasks
 * registered for its type. Repositories are resolved from the container with this session
 * injected, so they share its contexts, and Save commits each open context in turn.
 */
using System;
using System.Collections.Generic;
using WellaNor.Repository;
using System.Data.Services.Client;
using Unity;
using Unity.Resolution;
using System.Web;

namespace WellaNor.Web.Common.Repositories
{
	public class BusinessSession : IBusinessSession
	{
		private readonly IUnityContainer container;
		private readonly IDictionary<Type, RepositoryServiceContext> contexts;
		private readonly string userName;
		private readonly IDictionary<Type, string[]> contextTasks;

		public BusinessSession(IUnityContainer container, string userName, params Tuple<Type, string[]>[] contextTasks)
		{
			this.container = container;
			contexts = new Dictionary<Type, RepositoryServiceContext>();
			this.userName = userName;
			this.contextTasks = new Dictionary<Type, string[]>();
			if (contextTasks != null)
			{
				foreach (Tuple<Type, string[]> ctx in contextTasks)
				{
					// If a type appears more than once, the last task list given for it is kept.
					this.contextTasks[ctx.Item1] = ctx.Item2;
				}
			}
		}

		#region IBusinessSession Members

		public T GetContext<T>() where T : RepositoryServiceContext
		{
			Type t = typeof(T);

			if (contexts.ContainsKey(t))
				return (T)contexts[t];

			// A context type with no registered tasks gets an empty task list.
			string[] currentContextTasks = contextTasks.ContainsKey(t) ? contextTasks[t] : new string[0];

			var result = userName == null ? HttpContext.Current.GetServiceContext<T>(currentContextTasks)
				: ModelContextFactory.CreateModelContext<T>(userName, currentContextTasks);

			contexts[typeof(T)] = result;

			return result;
		}

		public void Save()
		{
			try
			{
				foreach (RepositoryServiceContext context in contexts.Values)
				{
					context.SaveChanges();
				}
			}
			catch (Exception e)
			{
				Services.LoggingService.LogException(e);
				// Any failure is logged and rethrown as a validation error that carries only the
				// exception message; contexts earlier in the loop have already had SaveChanges
				// called.
				throw new Web.Common.Services.ServiceValidationException { ValidationErrors = new[] { e.Message } };
			}
		}

		#endregion

		#region IRepositoryFactory Members

		public IRepository<TItem> GetRepository<TItem>()
		{
			return container.Resolve<IRepository<TItem>>(new ParameterOverride("session", this));
		}

		#endregion

		/// <summary>
		/// Drops the session's contexts; changes not saved are lost.
		/// </summary>
		public void Dispose()
		{
			contexts.Clear();
		}
	}
}
